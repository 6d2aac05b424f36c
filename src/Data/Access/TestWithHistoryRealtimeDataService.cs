/*
 * Replays stored log data as if it were arriving live, for testing against a past time window.
 * History is the newest maxCount rows at or before startTime. Each RefreshLogSetAsync then
 * receives exactly one record, taken from a cache that is refilled 200 rows at a time from the
 * span after LogSet.CurrentTime up to endTime. When that span is used up,
 * NoMoreNewLogRecordException ends the replay; warnings go to WARN_RECORD1.
 */
using ijw.Next.Log;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Lorlatro.RealtimeWellLog.Data.Access
{
    public class TestWithHistoryRealtimeDataService : LorlatroRealtimeDataService
    {
        /// <summary>
        /// Held in ascending TIME order, as fetchNextRecordsAsync returns it;
        /// queryNewLogRecordsAsync relies on that order to hand out the next record.
        /// </summary>
        List<LogRecord> _cache = new List<LogRecord>();
        readonly DateTime _startTime;
        readonly DateTime _endTime;

        public TestWithHistoryRealtimeDataService(string wellID, DateTime startTime, DateTime endTime, int maxCount = 100, ILogger logger = null)
            : base(wellID, maxCount, logger)
        {
            _startTime = startTime;
            _endTime = endTime;
            _warnResult_tableName = "WARN_RECORD1";
        }

        protected override async Task<List<LogRecord>> queryHistoryLogRecordsAsync()
        {
            string cmdtxt = $"select {_wellLogFieldNames} from (select {_wellLogFieldNames} from {_rtLogging_tableName} where time <= :StartTime order by time desc) where rownum <= :Num";

            OracleParameter para1 = new OracleParameter("StartTime", OracleDbType.Date, _startTime, ParameterDirection.Input);
            OracleParameter para2 = new OracleParameter("Num", OracleDbType.Int16, LogSet.MaxCount, ParameterDirection.Input);

            return await fetchLogRecordsAsync(cmdtxt, para1, para2);
        }

        protected override async Task<List<LogRecord>> queryNewLogRecordsAsync()
        {
            // 返回单条数据

            var newData = _cache.Where(r => r.TIME > LogSet.CurrentTime).Take(1).ToList();
            // Refills only when no cached record is newer than CurrentTime, and the refill starts
            // strictly after CurrentTime, so its first row is the next one. For example, with
            // CurrentTime 10:00 and the cache ending at 10:00, up to 200 later rows are fetched
            // and the earliest is returned.
            while (newData == null || newData.Count == 0)
            {
                _cache = await fetchNextRecordsAsync();
                if (_cache.Count == 0) throw new NoMoreNewLogRecordException();
                newData = _cache.Take(1).ToList();
            }
            return newData;
        }
        private async Task<List<LogRecord>> fetchNextRecordsAsync()
        {
            string cmdtxt = $"select {_wellLogFieldNames} from (select {_wellLogFieldNames} from {_rtLogging_tableName} where time > :CurrTime and time <= :EndTime order by time) where rownum <= :Num";
            OracleParameter para = new OracleParameter("CurrTime", OracleDbType.Date, LogSet.CurrentTime, ParameterDirection.Input);
            OracleParameter para1 = new OracleParameter("EndTime", OracleDbType.Date, _endTime, ParameterDirection.Input);
            OracleParameter para2 = new OracleParameter("Num", OracleDbType.Int16, 200, ParameterDirection.Input);

            var re = await fetchLogRecordsAsync(cmdtxt, para, para1, para2);
            if (re.Count != 0)
            {
                logDebug($"read {re.Count} records from database from {re.First().TIME} to {re.Last().TIME}");
            }
            return re;
        }
    }
}
