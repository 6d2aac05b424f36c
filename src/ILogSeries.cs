/*
 * Reads one column of a LogSet newest first, as points with their times or as bare values, either
 * whole or in windows of seconds counted back from the set's current time.
 */
using System.Collections.Generic;

namespace Lorlatro.RealtimeWellLog
{
    /// <summary>
    /// One column of a LogSet, read newest first.
    /// </summary>
    public interface ILogSeries<T>
    {
        ILogSet LogSet { get; }

        string Name { get; }

        IEnumerable<ILogPoint<T>> GetPoints();

        List<ILogPoint<T>> GetPointsInSeconds(int seconds);

        List<ILogPoint<T>> GetPointsInSeconds(int start, int end);

        IEnumerable<T> GetValues();

        List<T> GetValuesInSeconds(int seconds);

        List<T> GetValuesInSeconds(int start, int end);
    }
}
