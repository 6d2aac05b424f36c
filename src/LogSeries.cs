using ijw.Next;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorlatro.RealtimeWellLog
{
    /// <summary>
    /// LogSet 的回顾工具, 提供一些"方法", 以便其他代码可方便使用 LogSet .
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class LogSeries<T> : ILogSeries<T>
    {
        /// <summary>
        /// A series holds no data of its own: each call reads the current rows of the set through
        /// the column selector.
        /// </summary>
        public LogSeries(ILogSet dataset, Func<ILogRecord, T> getColumnFunc, string name)
        {
            dataset.ShouldBeNotNullArgument(nameof(dataset));
            getColumnFunc.ShouldBeNotNullArgument(nameof(getColumnFunc));
            name.ShouldBeNotNullArgument(nameof(name));

            this.LogSet = dataset;
            _getColumnFunc = getColumnFunc;
            this.Name = name;
        }

        private Dictionary<int, List<ILogPoint<T>>> _pointsCache;
        private Dictionary<int, List<T>> _valuesCache;
        private readonly Func<ILogRecord, T> _getColumnFunc;

        /// <summary>
        /// The initial value differs from a fresh set's CurrentTime, which is the default DateTime,
        /// so the first lookup always clears the cache.
        /// </summary>
        private DateTime _lastClearTime = DateTime.Now;

        public ILogSet LogSet { get; }

        public string Name { get; }

        /// <summary>
        /// Points come newest first, the same order as LogSet.GetAllRecords, and are rebuilt on
        /// every call.
        /// </summary>
        public IEnumerable<ILogPoint<T>> GetPoints() =>
            this.LogSet
            .GetAllRecords()
            .Select(r => new LogPoint<T>(r.TIME, _getColumnFunc.Invoke(r)));

        /// <summary>
        /// The start of -1 makes the window begin at the newest record, as worked out in getData.
        /// </summary>
        public List<ILogPoint<T>> GetPointsInSeconds(int seconds) => GetPointsInSeconds(-1, seconds);
        public List<ILogPoint<T>> GetPointsInSeconds(int start, int end) => getData(start, end, PointsCache, () => GetPoints());

        private Dictionary<int, List<ILogPoint<T>>> PointsCache
        {
            get
            {
                if (_pointsCache == null)
                {
                    _pointsCache = new Dictionary<int, List<ILogPoint<T>>>();
                }
                return _pointsCache;
            }
        }

        /// <summary>
        /// The values are rebuilt on every call, newest first.
        /// </summary>
        public IEnumerable<T> GetValues()
            => this.LogSet
            .GetAllRecords()
            .Select(r => _getColumnFunc.Invoke(r));

        public List<T> GetValuesInSeconds(int seconds) => GetValuesInSeconds(-1, seconds);
        public List<T> GetValuesInSeconds(int start, int end) => getData(start, end, ValuesCache, () => GetValues());

        private Dictionary<int, List<T>> ValuesCache
        {
            get
            {
                if (_valuesCache == null)
                {
                    _valuesCache = new Dictionary<int, List<T>>();
                }
                return _valuesCache;
            }
        }

        /// <summary>
        /// Works on a newest-first sequence. Take keeps everything up to and including the first
        /// item at least `end` seconds old. Skip then drops everything up to and including the
        /// first item at least `start` seconds old; a start of -1 skips nothing. With one record per
        /// second at ages 0..9, end=5 keeps ages 0..5, and start=2 then leaves ages 3, 4 and 5.
        /// </summary>
        private List<V> getData<V>(int start, int end, Dictionary<int, List<V>> cache, Func<IEnumerable<V>> getValues)
        {
            // start must be below end and no lower than -1, so the skipped prefix never reaches
            // past the kept prefix's cutoff.
            start.ShouldLessThan(end);
            start.ShouldNotLessThan(-1);

            // Cached prefixes are valid only for one CurrentTime; any new record moves it and
            // makes every cached window stale, points and values alike, since they share the time.
            if (this._lastClearTime != this.LogSet.CurrentTime)
            {
                PointsCache.Clear();
                ValuesCache.Clear();
                this._lastClearTime = this.LogSet.CurrentTime;
            }

            // Only the `end` prefix is cached, keyed by end. The `start` skip is applied fresh
            // each call, so windows sharing an end reuse one list.
            if (!cache.TryGetValue(end, out var source))
            {
                source = getValues.Invoke()
                       .Take(this.LogSet.GetFirstRecordIndexForPast(end) + 1)
                       .ToList();

                cache[end] = source;
            }

            return source
                .Skip(start < 0 ? 0 : this.LogSet.GetFirstRecordIndexForPast(start) + 1)
                .ToList();
        }
    }
}
