/*
 * Reads realtime well-log rows and bottom-hole-assembly details for one well identified by jth,
 * and writes warning records, all through one Oracle helper. The constructor reads the "Lorlatro"
 * connection string, then looks up in SYS_WELLBORE which source holds the well's realtime logging
 * rows. Every log query selects the fixed column list from that source. The base class drives the
 * calls: a history load at start, then repeated polling for rows newer than LogSet.CurrentTime and
 * for a higher BHA number. Derived classes may replace the warning table name in their
 * constructors.
 */
using ijw.Next.DataAccess.Oracle.Core;
using ijw.Next.Log;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Lorlatro.RealtimeWellLog.Data.Access
{
    public class LorlatroRealtimeDataService : RealtimeDataService
    {
        protected readonly OracleDatabaseHelper _db;
        protected readonly string _jth;
        protected readonly string _CONNECTION_STRING;
        protected readonly string _rtLogging_tableName;

        /// <summary>
        /// Used by every log query, in inner and outer selects alike, so every LogRecord result
        /// carries the same column set; a column added here must exist in every realtime source
        /// table or the SQL fails.
        /// </summary>
        protected readonly string _wellLogFieldNames = "TIME,DEPTH,TVB,LAGDEPTH,BITDEP,BLOCKPOS,TIMEDIST_INST,RPM,WOB,HKLOAD,SPP,CUP,TORQUE,SPM1,SPM2,SPM3,PIT1,PIT2,PIT3,PIT4,PIT5,PIT6,TPIT,MTI,MTO,MCI,MCO,MWI,MWO,MFI,FLOWOUT,GAS,C1,C2,C3,IC4,NC4,IC5,NC5,CO2,H2,H2S1,H2S2,H2S3,H2S4,GAINLOSSTOT,DCEXP,DEXP,GK,ZBC";

        protected readonly string _procBhaDetails_tableName = "PROC_BHA_DETAILS";

        protected readonly string _sysWellbore_tableName = "SYS_WELLBORE";

        /// <summary>
        /// Not readonly so that the test subclasses can point warnings at WARN_RECORD1 from their
        /// constructors.
        /// </summary>
        protected string _warnResult_tableName = "WARN_RECORD";

        public LorlatroRealtimeDataService(string jth, int maxCount = 500, ILogger logger = null) : base(jth, maxCount, logger)
        {
            // A missing "Lorlatro" connection string entry makes the indexer return null, and
            // .ConnectionString then throws; no built-in database account stands in for it.
            try
            {
                _CONNECTION_STRING = ConfigurationManager.ConnectionStrings["Lorlatro"].ConnectionString;
            }
            catch
            {
                throw new ConfigurationErrorsException("配置文件缺少数据库连接字符串 Lorlatro!");
            }

            _db = new OracleDatabaseHelper(_CONNECTION_STRING, logger);

            _logger?.WriteTrace($"{jth} 使用数据库连接: {hidePassword(_CONNECTION_STRING)}");

            // _jth must be set before queryRtLoggingTableName runs, because jthAsPara reads it to
            // bind the :JTH parameter.
            _jth = jth;

            // Resolved once here and then spliced into later SQL text rather than bound, since
            // Oracle cannot bind table or view names as parameters.
            _rtLogging_tableName = queryRtLoggingTableName();
            _logger?.WriteTrace($"{jth} 使用录井实时数据视图: {_rtLogging_tableName}");
        }

        /// <summary>
        /// Inserts one warning row and returns true only when exactly one row was affected. Each
        /// call binds a fresh GUID as ID, so submitting the same Result twice stores two rows.
        /// </summary>
        public override bool SubmitRuleMatchingResult(Result result)
        {
            var command = $"insert into {_warnResult_tableName} (id, jth, fxmc, fssj, fxdj, js, bjxq, mxmc, gk) values " +
"(:ID, :JTH, :FXMC, :FSSJ, :FXDJ, :JS, :BJXQ, :MXMC, :GK)";

            OracleParameter[] parameters = new OracleParameter[]
            {
                new OracleParameter("ID", OracleDbType.Varchar2, Guid.NewGuid().ToString(), ParameterDirection.Input),
                jthAsPara(),
                new OracleParameter("FXMC", OracleDbType.Varchar2, result.Title, ParameterDirection.Input),
                new OracleParameter("FSSJ", OracleDbType.Date, result.Time, ParameterDirection.Input),
                new OracleParameter("FXDJ", OracleDbType.Decimal, result.Level, ParameterDirection.Input),
                new OracleParameter("JS", OracleDbType.Decimal, result.Depth, ParameterDirection.Input),
                new OracleParameter("BJXQ", OracleDbType.Varchar2, result.Details, ParameterDirection.Input),
                new OracleParameter("MXMC", OracleDbType.Varchar2, result.SourceRule.Description, ParameterDirection.Input),
                new OracleParameter("GK", OracleDbType.Varchar2, result.GK, ParameterDirection.Input)
            };

            return _db.ExecuteNonQuery(command, parameters) == 1;
        }

        protected override async Task<List<LogRecord>> queryHistoryLogRecordsAsync()
        {
            // The inner query sorts newest first, and the outer ROWNUM filter applies after that
            // sort, so this returns the newest MaxCount rows in descending time order. For
            // example, MaxCount 500 on a 10,000-row source yields rows 10,000 down to 9,501.
            string cmdtxt = $"select {_wellLogFieldNames} from (select {_wellLogFieldNames} from {_rtLogging_tableName} order by time desc) where rownum <= :Num";
            OracleParameter para = new OracleParameter("Num", OracleDbType.Int16, LogSet.MaxCount, ParameterDirection.Input);

            var re = await fetchLogRecordsAsync(cmdtxt, para);
            {
                _logger?.WriteTrace($"{_jth} 查询历史数据: {cmdtxt}");
                _logger?.WriteTrace($"   dump:");
                // Traces at most the first ten records, which are the newest.
                for (int i = 0; i < 10 && i < re.Count; i++)
                {
                    _logger?.WriteTrace($"   {re[i]}");
                }
            }
            return re;
        }

        /// <summary>
        /// Searches the whole source, not only rows older than currRecord, for the newest row whose
        /// TIMEDIST_INST differs from currRecord's. The base Initialize calls this only when every
        /// cached history row shares that value.
        /// </summary>
        protected override async Task<LogRecord> queryRecordTimeDistChanged(LogRecord currRecord)
        {
            // 钻时未更改点可能已经被保存至csv文件或者数据表中, 但在当前的LogSet缓存范围之外
            // 需要专门查询

            string cmdtxt = $"select {_wellLogFieldNames}"
                          + $" from (select {_wellLogFieldNames} from {_rtLogging_tableName} where TIMEDIST_INST != :CURRVALUE order by time desc)"
                          + $" where rownum <= 1";
            OracleParameter para = new OracleParameter("CURRVALUE", OracleDbType.Decimal, currRecord.TIMEDIST_INST, ParameterDirection.Input);

            var result = await fetchLogRecordsAsync(cmdtxt, para);
            return result.FirstOrDefault(); // 没有就返回null
        }

        protected override async Task<DateTime?> queryLatestLogTimeAsync()
        {
            return await _db.QueryScalarAsync<DateTime>($"select max(time) from {_rtLogging_tableName}");
        }

        protected override async Task<List<LogRecord>> queryNewLogRecordsAsync()
        {
            // MinValue only gives the loop condition a defined start. The loop blocks the calling
            // thread, querying and then sleeping 2 s each round, until the source holds a TIME
            // later than LogSet.CurrentTime. A failed query is logged and retried, and even a
            // successful round sleeps once before the check.
            DateTime? latestTime = DateTime.MinValue;
            do
            {
                try
                {
                    latestTime = await queryLatestLogTimeAsync();
                }
                catch (Exception ex)
                {
                    logError($"{LogSet.JTH} 查询最新时间出错!", ex);
                }

                Thread.Sleep(2000);
            }
            while (latestTime == null || latestTime <= LogSet.CurrentTime);

            // Fetches every row after the current data-set time in ascending order, with no row
            // limit.
            string cmdtxt = $"select {_wellLogFieldNames} from {_rtLogging_tableName} where Time > :TIME order by Time";
            OracleParameter p = new OracleParameter("TIME", OracleDbType.Date, LogSet.CurrentTime, ParameterDirection.Input);
            {
                _logger?.WriteTrace($"{_jth} 当前数据集时间:{LogSet.CurrentTime:yyyy-MM-dd HH:mm:ss}, 查询新数据: {cmdtxt}");

            }
            var re = await fetchLogRecordsAsync(cmdtxt, p);
            {
                if (re.Count == 0)
                {
                    _logger?.WriteTrace($" {_jth} 没有查询到新数据!");
                }
                else
                {
                    _logger?.WriteTrace($" {_jth} dump:");
                    foreach (var item in re)
                    {
                        _logger?.WriteTrace($"   {item}");
                    }

                }
            }
            return re;
        }

        protected override async Task<List<BhaDetails>> queryNewBhaDetailsAsync()
        {
            // Highest BHA number recorded for this well.
            var decimalIndex = await _db.QueryScalarAsync<decimal>($"select Max(t.zjzhbh) from {_procBhaDetails_tableName} t where t.jth = :JTH", jthAsPara());
            int currIndexInDb = Convert.ToInt32(decimalIndex);

            // A null CurrentBhaIndex counts as -1, so BHA 0 is loaded on first use. With
            // CurrentBhaIndex 3 and a database maximum of 4, the rows of BHA 4 are fetched ordered
            // by ZJXH; a maximum of 3 returns null, which RefreshBhaDetailsAsync treats as no
            // change.
            if (currIndexInDb > (DrillingInfo.CurrentBhaIndex ?? -1))   // 新的配合组合
            {
                string cmdtxt = $"select * from {_procBhaDetails_tableName} t where t.ZJZHBH = :Num and t.jth = :JTH order by ZJXH";
                return await fetchBhaDetailsAsync(cmdtxt, new OracleParameter("Num", OracleDbType.Int32, currIndexInDb, ParameterDirection.Input), jthAsPara());
            }
            return null;
        }

        /// <summary>
        /// Reads the SSLJSJB column of this well's SYS_WELLBORE row, which names the realtime
        /// logging source used by every log query.
        /// </summary>
        protected string queryRtLoggingTableName()
        {
            var command = $"select ssljsjb from {_sysWellbore_tableName} t where t.wellbore_name = :JTH";
            return _db.QueryScalar(command, jthAsPara());
        }

        protected async Task<List<LogRecord>> fetchLogRecordsAsync(string cmdtxt, params OracleParameter[] para)
        {
            // The factory gives every mapped LogRecord this service's jth.
            return await _db.QueryEntitiesAsync(cmdtxt, () => new LogRecord(_jth), para);
        }

        protected async Task<List<BhaDetails>> fetchBhaDetailsAsync(string cmdtxt, params OracleParameter[] para)
        {
            return await _db.QueryEntitiesAsync<BhaDetails>(cmdtxt, para);
        }

        /// <summary>
        /// Binds the well id as NVARCHAR2 under the given name, which defaults to :JTH.
        /// </summary>
        private OracleParameter jthAsPara(string paraName = "JTH")
        {
            return new OracleParameter(paraName, OracleDbType.NVarchar2, _jth, ParameterDirection.Input);
        }

        private static string hidePassword(string connectionString)
        {
            // Masks each Password value up to the next semicolon, ignoring case, so "User
            // Id=a;Password=x;Data Source=b" becomes "User Id=a;Password=***;Data Source=b". Null
            // passes through as null.
            return connectionString == null ? null : Regex.Replace(connectionString, @"Password\s*=[^;]*", "Password=***", RegexOptions.IgnoreCase);
        }
    }



}
