/*
 * Holds one well's log records newest-first in a bounded in-memory list and serves time windows
 * over them. Records arrive through AppendRecord or a single LoadHistoryRecords call; each
 * accepted live record updates CurrentTime, CurrentDepth and the time-distance change marker, then
 * the list is trimmed once it runs past a slack above MaxCount. Readers ask for windows measured
 * in seconds back from CurrentTime, resolved by GetFirstRecordIndexForPast and cached per window
 * end until CurrentTime moves. The constructor also builds one LogSeries per record column, each
 * reading this set's rows and resetting its own caches on the same CurrentTime change.
 */
using ijw.Next;
using ijw.Next.Collection;
using ijw.Next.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorlatro.RealtimeWellLog
{
    /// <summary>
    /// 井日志记录集
    /// </summary>
    public sealed class LogSet : ILogSet
    {
        #region Public

        /// <summary>
        /// Creates an empty set with its column series; CurrentTime stays default(DateTime) and
        /// CurrentDepth 0 until a record arrives.
        /// </summary>
        public LogSet(string wellID, int maxCount = 5000, ILogger logger = null)
        {
            // Requires a positive size limit and a non-null well ID before anything is built.
            maxCount.ShouldLargerThan(0);
            wellID.ShouldBeNotNullArgument(nameof(wellID));

            JTH = wellID;
            MaxCount = maxCount;
            _logger = logger; 

            // Substring(11) cuts the 11-character "DataSeries_" prefix, so this series is named
            // "DEPTH". Every line below uses the same pattern, so a property renamed to something
            // shorter than 11 characters would make Substring throw.
            DataSeries_DEPTH = new LogSeries<decimal?>(this, r => r.DEPTH, nameof(DataSeries_DEPTH).Substring(11));
            DataSeries_TVB = new LogSeries<decimal?>(this, r => r.TVB, nameof(DataSeries_TVB).Substring(11));
            DataSeries_LAGDEPTH = new LogSeries<decimal?>(this, r => r.LAGDEPTH, nameof(DataSeries_LAGDEPTH).Substring(11));
            DataSeries_BITDEP = new LogSeries<decimal?>(this, r => r.BITDEP, nameof(DataSeries_BITDEP).Substring(11));
            DataSeries_BLOCKPOS = new LogSeries<decimal?>(this, r => r.BLOCKPOS, nameof(DataSeries_BLOCKPOS).Substring(11));
            DataSeries_TIMEDIST_INST = new LogSeries<decimal?>(this, r => r.TIMEDIST_INST, nameof(DataSeries_TIMEDIST_INST).Substring(11));
            DataSeries_RPM = new LogSeries<decimal?>(this, r => r.RPM, nameof(DataSeries_RPM).Substring(11));
            DataSeries_WOB = new LogSeries<decimal?>(this, r => r.WOB, nameof(DataSeries_WOB).Substring(11));
            DataSeries_HKLOAD = new LogSeries<decimal?>(this, r => r.HKLOAD, nameof(DataSeries_HKLOAD).Substring(11));
            DataSeries_SPP = new LogSeries<decimal?>(this, r => r.SPP, nameof(DataSeries_SPP).Substring(11));
            DataSeries_CUP = new LogSeries<decimal?>(this, r => r.CUP, nameof(DataSeries_CUP).Substring(11));
            DataSeries_TORQUE = new LogSeries<decimal?>(this, r => r.TORQUE, nameof(DataSeries_TORQUE).Substring(11));
            DataSeries_SPM1 = new LogSeries<decimal?>(this, r => r.SPM1, nameof(DataSeries_SPM1).Substring(11));
            DataSeries_SPM2 = new LogSeries<decimal?>(this, r => r.SPM2, nameof(DataSeries_SPM2).Substring(11));
            DataSeries_SPM3 = new LogSeries<decimal?>(this, r => r.SPM3, nameof(DataSeries_SPM3).Substring(11));
            DataSeries_PIT1 = new LogSeries<decimal?>(this, r => r.PIT1, nameof(DataSeries_PIT1).Substring(11));
            DataSeries_PIT2 = new LogSeries<decimal?>(this, r => r.PIT2, nameof(DataSeries_PIT2).Substring(11));
            DataSeries_PIT3 = new LogSeries<decimal?>(this, r => r.PIT3, nameof(DataSeries_PIT3).Substring(11));
            DataSeries_PIT4 = new LogSeries<decimal?>(this, r => r.PIT4, nameof(DataSeries_PIT4).Substring(11));
            DataSeries_PIT5 = new LogSeries<decimal?>(this, r => r.PIT5, nameof(DataSeries_PIT5).Substring(11));
            DataSeries_PIT6 = new LogSeries<decimal?>(this, r => r.PIT6, nameof(DataSeries_PIT6).Substring(11));
            DataSeries_TPIT = new LogSeries<decimal?>(this, r => r.TPIT, nameof(DataSeries_TPIT).Substring(11));
            DataSeries_MTI = new LogSeries<decimal?>(this, r => r.MTI, nameof(DataSeries_MTI).Substring(11));
            DataSeries_MTO = new LogSeries<decimal?>(this, r => r.MTO, nameof(DataSeries_MTO).Substring(11));
            DataSeries_MCI = new LogSeries<decimal?>(this, r => r.MCI, nameof(DataSeries_MCI).Substring(11));
            DataSeries_MCO = new LogSeries<decimal?>(this, r => r.MCO, nameof(DataSeries_MCO).Substring(11));
            DataSeries_MWI = new LogSeries<decimal?>(this, r => r.MWI, nameof(DataSeries_MWI).Substring(11));
            DataSeries_MWO = new LogSeries<decimal?>(this, r => r.MWO, nameof(DataSeries_MWO).Substring(11));
            DataSeries_MFI = new LogSeries<decimal?>(this, r => r.MFI, nameof(DataSeries_MFI).Substring(11));
            DataSeries_FLOWOUT = new LogSeries<decimal?>(this, r => r.FLOWOUT, nameof(DataSeries_FLOWOUT).Substring(11));
            DataSeries_GAS = new LogSeries<decimal?>(this, r => r.GAS, nameof(DataSeries_GAS).Substring(11));
            DataSeries_C1 = new LogSeries<decimal?>(this, r => r.C1, nameof(DataSeries_C1).Substring(11));
            DataSeries_C2 = new LogSeries<decimal?>(this, r => r.C2, nameof(DataSeries_C2).Substring(11));
            DataSeries_C3 = new LogSeries<decimal?>(this, r => r.C3, nameof(DataSeries_C3).Substring(11));
            DataSeries_IC4 = new LogSeries<decimal?>(this, r => r.IC4, nameof(DataSeries_IC4).Substring(11));
            DataSeries_NC4 = new LogSeries<decimal?>(this, r => r.NC4, nameof(DataSeries_NC4).Substring(11));
            DataSeries_IC5 = new LogSeries<decimal?>(this, r => r.IC5, nameof(DataSeries_IC5).Substring(11));
            DataSeries_NC5 = new LogSeries<decimal?>(this, r => r.NC5, nameof(DataSeries_NC5).Substring(11));
            DataSeries_CO2 = new LogSeries<decimal?>(this, r => r.CO2, nameof(DataSeries_CO2).Substring(11));
            DataSeries_H2 = new LogSeries<decimal?>(this, r => r.H2, nameof(DataSeries_H2).Substring(11));
            DataSeries_H2S1 = new LogSeries<decimal?>(this, r => r.H2S1, nameof(DataSeries_H2S1).Substring(11));
            DataSeries_H2S2 = new LogSeries<decimal?>(this, r => r.H2S2, nameof(DataSeries_H2S2).Substring(11));
            DataSeries_H2S3 = new LogSeries<decimal?>(this, r => r.H2S3, nameof(DataSeries_H2S3).Substring(11));
            DataSeries_H2S4 = new LogSeries<decimal?>(this, r => r.H2S4, nameof(DataSeries_H2S4).Substring(11));
            DataSeries_GAINLOSSTOT = new LogSeries<decimal?>(this, r => r.GAINLOSSTOT, nameof(DataSeries_GAINLOSSTOT).Substring(11));
            DataSeries_DCEXP = new LogSeries<decimal?>(this, r => r.DCEXP, nameof(DataSeries_DCEXP).Substring(11));
            DataSeries_DEXP = new LogSeries<decimal?>(this, r => r.DEXP, nameof(DataSeries_DEXP).Substring(11));
            // GK is the only text column, so its series is typed string instead of decimal?.
            DataSeries_GK = new LogSeries<string>(this, r => r.GK, nameof(DataSeries_GK).Substring(11));
            DataSeries_ZBC = new LogSeries<decimal?>(this, r => r.ZBC, nameof(DataSeries_ZBC).Substring(11));
        }

        /// <summary>
        /// Size the trimming aims for; the list may grow to MaxCount + 10 before a trim happens.
        /// </summary>
        public int MaxCount { get; }

        public string JTH { get; }
       
        /// <summary>
        /// Time of the newest accepted record. Every seconds-back window is measured from it, and a
        /// change in it clears the window caches here and in each LogSeries.
        /// </summary>
        public DateTime CurrentTime { get; private set; }

        /// <summary>
        /// Newest record, because AppendRecord inserts at index 0; null while the set is empty.
        /// </summary>
        public ILogRecord CurrentData => this._rows.FirstOrDefault();

        /// <summary>
        /// Last non-null DEPTH seen; a record with null DEPTH leaves it unchanged.
        /// </summary>
        public decimal CurrentDepth { get; private set; }

        /// <summary>
        /// The record that was current just before TIMEDIST_INST last changed, so it holds the
        /// final row carrying the previous value.
        /// </summary>
        public ILogRecord LastTimeDistChangedRecord { get; private set; }

        public ILogSeries<decimal?> DataSeries_DEPTH { get; }        
        public ILogSeries<decimal?> DataSeries_TVB { get; }
        public ILogSeries<decimal?> DataSeries_LAGDEPTH { get; }
        public ILogSeries<decimal?> DataSeries_BITDEP { get; }
        public ILogSeries<decimal?> DataSeries_BLOCKPOS { get; }
        public ILogSeries<decimal?> DataSeries_TIMEDIST_INST { get; }         
        public ILogSeries<decimal?> DataSeries_RPM { get; }
        public ILogSeries<decimal?> DataSeries_WOB { get; }
        public ILogSeries<decimal?> DataSeries_HKLOAD { get; }
        public ILogSeries<decimal?> DataSeries_SPP { get; }
        public ILogSeries<decimal?> DataSeries_CUP { get; }
        public ILogSeries<decimal?> DataSeries_TORQUE { get; }
        public ILogSeries<decimal?> DataSeries_SPM1 { get; }
        public ILogSeries<decimal?> DataSeries_SPM2 { get; }
        public ILogSeries<decimal?> DataSeries_SPM3 { get; }
        public ILogSeries<decimal?> DataSeries_PIT1 { get; }
        public ILogSeries<decimal?> DataSeries_PIT2 { get; }
        public ILogSeries<decimal?> DataSeries_PIT3 { get; }
        public ILogSeries<decimal?> DataSeries_PIT4 { get; }
        public ILogSeries<decimal?> DataSeries_PIT5 { get; }
        public ILogSeries<decimal?> DataSeries_PIT6 { get; }
        public ILogSeries<decimal?> DataSeries_TPIT { get; }
        public ILogSeries<decimal?> DataSeries_MTI { get; }
        public ILogSeries<decimal?> DataSeries_MTO { get; }
        public ILogSeries<decimal?> DataSeries_MCI { get; }
        public ILogSeries<decimal?> DataSeries_MCO { get; }
        public ILogSeries<decimal?> DataSeries_MWI { get; }
        public ILogSeries<decimal?> DataSeries_MWO { get; }
        public ILogSeries<decimal?> DataSeries_MFI { get; }
        public ILogSeries<decimal?> DataSeries_FLOWOUT { get; }
        public ILogSeries<decimal?> DataSeries_GAS { get; }
        public ILogSeries<decimal?> DataSeries_C1 { get; }
        public ILogSeries<decimal?> DataSeries_C2 { get; }
        public ILogSeries<decimal?> DataSeries_C3 { get; }
        public ILogSeries<decimal?> DataSeries_IC4 { get; }
        public ILogSeries<decimal?> DataSeries_NC4 { get; }
        public ILogSeries<decimal?> DataSeries_IC5 { get; }
        public ILogSeries<decimal?> DataSeries_NC5 { get; }
        public ILogSeries<decimal?> DataSeries_CO2 { get; }
        public ILogSeries<decimal?> DataSeries_H2 { get; }
        public ILogSeries<decimal?> DataSeries_H2S1 { get; }
        public ILogSeries<decimal?> DataSeries_H2S2 { get; }
        public ILogSeries<decimal?> DataSeries_H2S3 { get; }
        public ILogSeries<decimal?> DataSeries_H2S4 { get; }
        public ILogSeries<decimal?> DataSeries_GAINLOSSTOT { get; }
        public ILogSeries<decimal?> DataSeries_DCEXP { get; }
        public ILogSeries<decimal?> DataSeries_DEXP { get; }
        public ILogSeries<string> DataSeries_GK { get; }
        public ILogSeries<decimal?> DataSeries_ZBC { get; }

        #endregion        

        #region Internal (for data collector and source)

        /// <summary>
        /// Adds one live record at the front. A record older than CurrentTime is dropped silently,
        /// while one with the same time is accepted, so two rows can share a timestamp.
        /// </summary>
        internal void AppendRecord(LogRecord record)
        {
            // Dropping out-of-order records keeps the rows sorted newest-first, which
            // GetFirstRecordIndexForPast relies on when it stops at the first row that is old
            // enough.
            if (record.TIME < this.CurrentTime)
            {                
                return;
            }
           
            // Compared before the insert, while CurrentData is still the previous record. Nullable
            // comparison means a switch between null and a value also counts: current 2.5,
            // incoming 3.0 marks the 2.5 row as LastTimeDistChangedRecord.
            if (this.CurrentData != null && record.TIMEDIST_INST != this.CurrentData.TIMEDIST_INST)
            {
                LastTimeDistChangedRecord = this.CurrentData;
                _logger?.WriteTrace($"{JTH} 在 {record.TIME}, 钻时发生变化: {this.CurrentData.TIMEDIST_INST} => {record.TIMEDIST_INST}");
            }

            // Moving CurrentTime here is what makes the next window query drop its cached
            // prefixes.
            this.CurrentTime = record.TIME;            
            CurrentDepth = record.DEPTH ?? CurrentDepth;
            // Index 0 keeps the list newest-first; each insert shifts every existing row.
            this._rows.Insert(0, record);

            _logger?.WriteTrace($"{this.JTH} 数据集追加 1 条记录: {record.TIME}");

            // Runs after the insert so the new record is counted against the limit.
            cleanInternalSetIfNeeded();
        }

        /// <summary>
        /// Applies AppendRecord in sequence order, so input should be oldest-first: given times
        /// 10:05 then 10:03, the 10:03 record is dropped.
        /// </summary>
        internal void AppendRecords(IEnumerable<LogRecord> records)
            => records.ForEach(r => this.AppendRecord(r));

        /// <summary>
        /// Seeds the set with past records, appended after any rows already present. The first
        /// element becomes CurrentTime, so the list is expected newest-first like the live rows. A
        /// second call throws.
        /// </summary>
        internal void LoadHistoryRecords(List<LogRecord> records, ILogRecord lastTimeDistChangedRecord)
        {
            if (_historyLoaded)
            {
                throw new Exception("无法装载历史数据: 数据集已经加载过历史数据!");
            }

            _historyLoaded = true;

            // No trimming happens here, so an oversized list is refused instead of truncated.
            if (records.Count > this.MaxCount)
            {
                throw new Exception("要加载的历史数据太多: 超过数据集上限!");
            }

            foreach (var r in records)
            {
                this._rows.Add(r);
            }

            // Replaces the marker even when records is empty.
            LastTimeDistChangedRecord = lastTimeDistChangedRecord;
            // An empty list leaves CurrentTime and CurrentDepth as they are; the flag stays set.
            var t = records.FirstOrDefault();
            if (t == null) return;
            // Only the first record sets CurrentTime and CurrentDepth; a null DEPTH there keeps
            // the current depth and later rows are not searched.
            this.CurrentTime = t.TIME;
            this.CurrentDepth = t.DEPTH ?? CurrentDepth;
        }

        #endregion

        #region Get Rows for Readings

        /// <summary>
        /// Window prefixes keyed by their end in seconds, valid only while CurrentTime equals
        /// _latestTime.
        /// </summary>
        readonly Dictionary<int, List<ILogRecord>> _cache = new Dictionary<int, List<ILogRecord>>();
        /// <summary>
        /// CurrentTime the cache was filled for; any mismatch clears the cache before use.
        /// </summary>
        DateTime _latestTime = DateTime.Now;

        /// <summary>
        /// Returns the live row list itself, newest first, not a copy; the series enumerate it
        /// lazily on each call.
        /// </summary>
        public IEnumerable<ILogRecord> GetAllRecords() => _rows;

        /// <summary>
        /// Window from the newest record back to the first one at least seconds old; a start of -1
        /// skips nothing.
        /// </summary>
        public List<ILogRecord> GetRecordsByPastTime(int seconds) => GetRecordsByPastTime(-1, seconds);

        /// <summary>
        /// This is the same prefix-and-skip windowing as LogSeries.getData, over whole records.
        /// Here start is not checked against -1; any start below 0 skips nothing.
        /// </summary>
        public List<ILogRecord> GetRecordsByPastTime(int start, int end)
        {
            // Requires start below end.
            start.ShouldLessThan(end);

            if (this._latestTime != this.CurrentTime)
            {
                this._cache.Clear();
                this._latestTime = this.CurrentTime;
            }

            // The prefix ending at the first record at least end seconds old is reused for every
            // start that shares the same end.
            if (!this._cache.TryGetValue(end, out var source))
            {
                source = this._rows
                       .Take(this.GetFirstRecordIndexForPast(end) + 1)
                       .ToList();

                this._cache[end] = source;
            }

            // Skip drops rows up to and including the first one at least start seconds old, and
            // ToList hands callers their own list. Example: rows at ages 0, 2, 4, 6 with end 5
            // take indexes 0..3; start 1 finds index 1, skips 2 rows, and returns ages 4 and 6.
            return source
                .Skip(start < 0 ? 0 : this.GetFirstRecordIndexForPast(start) + 1)
                .ToList();
        }

        /// <summary>
        /// Scans newest to oldest for the first row at least seconds older than CurrentTime. If no
        /// row is that old the oldest index is returned, so a window longer than the data covers
        /// all of it. Example: rows at ages 0, 2, 4 give index 2 for seconds 3 and also for seconds
        /// 10; zero or negative seconds give 0.
        /// </summary>
        public int GetFirstRecordIndexForPast(int seconds)
        {
            for (int i = 0; i < this._rows.Count; i++)
            {
                if ((this.CurrentTime - this._rows[i].TIME).TotalSeconds >= seconds || i == this._rows.Count - 1)
                {
                    return i;
                }
            }

            // Reached only when the list is empty; callers add 1, so Take(0) yields an empty
            // window.
            return -1;
        }


        #endregion

        /// <summary>
        /// Lets LoadHistoryRecords run only once per set.
        /// </summary>
        private bool _historyLoaded;
        private readonly ILogger _logger;
        /// <summary>
        /// All records, newest at index 0.
        /// </summary>
        private readonly List<ILogRecord> _rows = new();

        /// <summary>
        /// Trims only after the list exceeds MaxCount by more than 10, so removals come in batches
        /// and not on every append. It then removes oldest rows from the end while the count is at
        /// least MaxCount: with MaxCount 5000, reaching 5011 rows trims to 4999.
        /// </summary>
        private void cleanInternalSetIfNeeded()
        {
            if (this._rows.Count > this.MaxCount + 10)
            {
                while (this._rows.Count >= this.MaxCount)
                {
                    // Read before removal so the dropped row's time can be logged.
                    var r = this._rows[this._rows.Count - 1];
                    this._rows.RemoveAt(this._rows.Count - 1);
                    _logger?.WriteTrace($"{this.JTH} 数据集移除 1 条记录: {r.TIME}");
                }
            }
        }

    }
}
