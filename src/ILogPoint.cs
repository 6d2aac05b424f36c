using System;

namespace Lorlatro.RealtimeWellLog
{
    /// <summary>
    /// One sampled value of a series with its record time.
    /// </summary>
    public interface ILogPoint<T>
    {
        DateTime Time { get; }

        T Value { get; }
    }
}
