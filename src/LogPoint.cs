/*
 * Pairs a timestamp with one value of type T; both stay settable after construction.
 */
using System;

namespace Lorlatro.RealtimeWellLog
{
    public sealed class LogPoint<T> : ILogPoint<T>
    {
        public LogPoint(DateTime time, T value)
        {
            Time = time;
            Value = value;
        }

        public DateTime Time { get; set; }

        public T Value { get; set; }
    }
}
