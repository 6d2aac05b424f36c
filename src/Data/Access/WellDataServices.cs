/*
 * Lists the wells whose data is currently being transferred, reading SYS_WELLBORE through its own
 * Oracle helper built from the same "Lorlatro" connection string.
 */
using ijw.Next.DataAccess.Oracle.Core;
using ijw.Next.Log;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Lorlatro.RealtimeWellLog.Data.Access
{
    public class WellDataServices
    {
        protected readonly ILogger _logger;

        private readonly OracleDatabaseHelper _db;
        private readonly string _connection_string;
        public WellDataServices(ILogger logger = null)
        {
            _logger = logger;
            // A missing "Lorlatro" entry throws on .ConnectionString; no built-in database account
            // stands in for it.
            try
            {
                _connection_string = ConfigurationManager.ConnectionStrings["Lorlatro"].ConnectionString;
            }
            catch
            {
                throw new ConfigurationErrorsException("配置文件缺少数据库连接字符串 Lorlatro!");
            }

            _db = new OracleDatabaseHelper(_connection_string, logger);

            _logger?.WriteTrace($"使用数据库连接: {hidePassword(_connection_string)}");

        }

        public async Task<List<SysWellBore>> GetCurrentWellsInTransferingAsync()
        {
            // Keeps only wells flagged ISTRANSIT_MUDLOG = 1 that also name a realtime source in
            // SSLJSJB, the column LorlatroRealtimeDataService reads to find a well's log rows;
            // wells without such a source are left out.
            return await _db.QueryEntitiesAsync<SysWellBore>($"select * from SYS_WELLBORE t where t.ISTRANSIT_MUDLOG = 1 and SSLJSJB is not NULL");
        }

        private static string hidePassword(string connectionString)
        {
            // Uses the same masking as LorlatroRealtimeDataService, replacing each Password value
            // with ***.
            return connectionString == null ? null : Regex.Replace(connectionString, @"Password\s*=[^;]*", "Password=***", RegexOptions.IgnoreCase);
        }
    }
}
