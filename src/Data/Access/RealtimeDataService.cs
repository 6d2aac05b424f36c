/*
 * Defines the polling flow that concrete services fill in with database queries. A service is
 * built for one well id and owns a LogSet sized by maxCount and a DrillingInfo. Initialize loads
 * history and the current bottom-hole assembly; after that, callers repeatedly call
 * RefreshLogSetAsync and RefreshBhaDetailsAsync to pull newer data. NoMoreNewLogRecordException
 * lets a data source signal that no further records will come.
 */
using ijw.Next;
using ijw.Next.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Lorlatro.RealtimeWellLog.Data.Access
{
    /// <summary>
    /// Thrown by the history-replay service once its time window is used up.
    /// </summary>
    [Serializable]
    public class NoMoreNewLogRecordException : Exception
    {
        public NoMoreNewLogRecordException()
        {
        }

        public NoMoreNewLogRecordException(string message) : base(message)
        {
        }

        public NoMoreNewLogRecordException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that goes with the [Serializable] attribute.
        /// </summary>
        protected NoMoreNewLogRecordException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    public abstract class RealtimeDataService
    {
        protected readonly ILogger _logger;

        private readonly string _wellID;
        protected abstract Task<List<LogRecord>> queryHistoryLogRecordsAsync();
        protected abstract Task<LogRecord> queryRecordTimeDistChanged(LogRecord currRecord);
        protected abstract Task<DateTime?> queryLatestLogTimeAsync();
        protected abstract Task<List<LogRecord>> queryNewLogRecordsAsync();
        protected abstract Task<List<BhaDetails>> queryNewBhaDetailsAsync();
        public abstract bool SubmitRuleMatchingResult(Result result);

        public DrillingInfo DrillingInfo { get; } = new DrillingInfo();

        public RealtimeDataService(string jth, int maxCount = 500, ILogger logger = null)
        {
            jth.ShouldBeNotNullArgument(nameof(jth));
            LogSet = new LogSet(jth, maxCount, logger);
            _wellID = jth;
            _logger = logger;
        }

        public LogSet LogSet { get; }

        public async Task Initialize()
        {
            logDebug($"{LogSet.JTH} 开始装载历史数据 {LogSet.MaxCount} 行...");

            var records = await queryHistoryLogRecordsAsync();
            // Runs after the history query because it searches those records first.
            var lastTimeDistChangedRecord = await getLastTimeDistChangedRecordAsync();
            _logger?.WriteTrace($"{LogSet.JTH} 获取到上次钻时更改数据记录: [{lastTimeDistChangedRecord}].");
            LogSet.LoadHistoryRecords(records, lastTimeDistChangedRecord);

            logDebug($"{LogSet.JTH} 完成装载 {records.Count} 行! 当前数据集时间:{LogSet.CurrentTime}");

            await RefreshBhaDetailsAsync();

            logDebug($"{LogSet.JTH} 完成当前钻具组合信息装载 {DrillingInfo.CurrentBhaIndex} 行!");

            // Treats records[0] as the current record, which holds when the history query returns
            // newest first. It returns the newest cached record with a different TIMEDIST_INST and
            // queries the database only when all cached rows share that value. For example, values
            // 5,5,3,3 return the first row with 3, and an empty history returns null.
            async Task<ILogRecord> getLastTimeDistChangedRecordAsync()
            {
                var currRecord = records.FirstOrDefault();
                if (currRecord == null) return null;

                var q = records.Where(r => r.TIMEDIST_INST != currRecord.TIMEDIST_INST);
                LogRecord re = q.FirstOrDefault();
                if (re == null) re = await queryRecordTimeDistChanged(currRecord);

                return re;
            }
        }

        public async Task RefreshBhaDetailsAsync()
        {
            _logger?.WriteTrace($"{_wellID} 尝试装载新钻具组合数据...");

            // A null result means the BHA number has not increased, so the existing details are
            // kept.
            var records = await queryNewBhaDetailsAsync();
            if (records == null)
            {
                _logger?.WriteTrace($"{_wellID} 钻具组合没有变化.");
                return;
            }

            DrillingInfo.CurrentBhaDetails = records;
            _logger?.WriteInfo($"{_wellID} 使用了新钻具组合 {DrillingInfo.CurrentBhaIndex}");
        }

        public async Task<ILogRecord> RefreshLogSetAsync()
        {
            _logger?.WriteTrace($"{LogSet.JTH} 尝试装载新实时录井数据...");

            // In the live service this call blocks until newer rows exist. An empty list returns
            // null without touching LogSet.
            var records = await queryNewLogRecordsAsync();
            if (records.Count == 0)
            {
                return null;
            }

            LogSet.AppendRecords(records);

            _logger?.WriteDebug($"{LogSet.JTH} 装载新数据 {records.Count} 行! 当前数据集时间:{LogSet.CurrentTime}");

            return LogSet.CurrentData;
        }


        protected void logDebug(string info)
        {
            _logger?.WriteDebug(info);
            DebugHelper.WriteLine(info, "logDebug");
        }

        protected void logError(string title, Exception ex)
        {
            _logger?.WriteError(title);
            _logger?.WriteError(ex);
        }
    }
}
