/*
 * Runs the live Oracle polling unchanged but writes rule-matching warnings to WARN_RECORD1 instead
 * of WARN_RECORD.
 */
using ijw.Next.Log;

namespace Lorlatro.RealtimeWellLog.Data.Access
{
    public class TestWithOnlineRealtimeDataService : LorlatroRealtimeDataService
    {
        public TestWithOnlineRealtimeDataService(string jth, int maxCount = 500, ILogger logger = null)
             : base(jth, maxCount, logger)
        {
            _warnResult_tableName = "WARN_RECORD1";
        }
    }
}
