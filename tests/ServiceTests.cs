/*
 * Tests the data services against the SQLite test database. They check which wells count as in
 * transfer, that no service starts without the "Lorlatro" connection string, and what Initialize
 * loads. They also check how refreshes append rows and renew the BHA, and which table each service
 * writes warnings to. Each test adds its own uniquely named well, because the database file is
 * shared by all tests and is not cleared between them.
 */
using Lorlatro.RealtimeWellLog.Data.Access;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Lorlatro.RealtimeWellLog.Tests.TestDatabase;

namespace Lorlatro.RealtimeWellLog.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Builds a sample warning from a record. DEPTH.Value needs a depth, which AddRecord always
        /// sets.
        /// </summary>
        static Result warning(ILogRecord r) => new Result
        {
            Title = "溢流", Time = r.TIME, Level = 2, Depth = r.DEPTH.Value, Details = "池体积上涨", GK = r.GK,
            SourceRule = new Rule { Description = "溢流模型" }
        };

        [Fact]
        public async Task WellsInTransferHaveTheFlagAndAView()
        {
            AddWell("W1A");
            AddWell("W1B", inTransfer: 0);
            // W1C has the transfer flag but no view name, and it must still be left out of the
            // list.
            Execute("insert into SYS_WELLBORE (wellbore_name, istransit_mudlog) values ('W1C', 1)");

            var wells = await new WellDataServices().GetCurrentWellsInTransferingAsync();

            // A listed well carries its view name, RT_ plus the well name, as AddWell stores it.
            Assert.Equal("RT_W1A", wells.Single(w => w.wellbore_name == "W1A").ssljsjb);
            Assert.DoesNotContain(wells, w => w.wellbore_name == "W1B" || w.wellbore_name == "W1C");
        }

        [Fact]
        public void ServicesDoNotStartWithoutTheConnectionString()
        {
            // Touching TestDatabase first runs its static constructor, which reads the connection
            // string while the entry still exists.
            AddWell("W1D");
            // Removes the "Lorlatro" entry from the test host's config file on disk and refreshes
            // the section, so the constructors see it as missing.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var entry = config.ConnectionStrings.ConnectionStrings["Lorlatro"];
            config.ConnectionStrings.ConnectionStrings.Remove(entry);
            config.Save();
            ConfigurationManager.RefreshSection("connectionStrings");
            try
            {
                // Both constructors throw at once, so no service can be built without the entry.
                Assert.Throws<ConfigurationErrorsException>(() => new WellDataServices());
                Assert.Throws<ConfigurationErrorsException>(() => new LorlatroRealtimeDataService("W1D"));
            }
            finally
            {
                // Re-adds the entry by name and string, then saves and refreshes, so later tests
                // still find it even when an assertion above fails.
                config.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings(entry.Name, entry.ConnectionString));
                config.Save();
                ConfigurationManager.RefreshSection("connectionStrings");
            }
        }

        [Fact]
        public async Task InitializeLoadsNewestRowsChangePointAndBha()
        {
            AddWell("W2");
            // TIMEDIST_INST is 1 at seconds 0–2 and 2 at seconds 3–5, so the value changes between
            // seconds 2 and 3.
            for (int s = 0; s <= 5; s++) AddRecord("W2", s, timeDist: s < 3 ? 1 : 2);
            AddBha("W2", 1, 2, 1);

            // The second argument limits the rows loaded: 4 gives seconds 5 down to 2.
            var service = new LorlatroRealtimeDataService("W2", 4);
            await service.Initialize();

            Assert.Equal(new[] { 5, 4, 3, 2 }, service.LogSet.GetAllRecords().Select(r => (r.TIME - T0).Seconds));
            Assert.Equal(T0.AddSeconds(5), service.LogSet.CurrentTime);
            // The DEPTH at second 5 is 1000 + 5/2 = 1002.5.
            Assert.Equal(1002.5m, service.LogSet.CurrentDepth);
            // The change record is the last one with the old value, second 2, which is among the
            // loaded rows here.
            Assert.Equal(T0.AddSeconds(2), service.LogSet.LastTimeDistChangedRecord.TIME);
            Assert.Equal(1, service.DrillingInfo.CurrentBhaIndex);
            // Assembly 1 was inserted with ZJXH 2 and then 1; the service holds the rows sorted as
            // 1, 2.
            Assert.Equal(new[] { 1, 2 }, service.DrillingInfo.CurrentBhaDetails.Select(b => b.ZJXH));
        }

        [Fact]
        public async Task ChangePointOutsideLoadedRowsIsQueried()
        {
            AddWell("W2B");
            for (int s = 0; s <= 5; s++) AddRecord("W2B", s, timeDist: s < 3 ? 1 : 2);

            // Loading only seconds 5 and 4 leaves second 2 outside the set, so the change record
            // has to come from the database.
            var service = new LorlatroRealtimeDataService("W2B", 2);
            await service.Initialize();

            Assert.Equal(T0.AddSeconds(2), service.LogSet.LastTimeDistChangedRecord.TIME);
        }

        [Fact]
        public async Task RefreshAppendsNewerRows()
        {
            AddWell("W3");
            AddRecords("W3", 0, 2);
            var service = new LorlatroRealtimeDataService("W3");
            await service.Initialize();

            AddRecords("W3", 3, 4);
            // Seconds 3 and 4 are appended; the call returns second 4, and the set then holds all
            // five rows.
            var newest = await service.RefreshLogSetAsync();

            Assert.Equal(T0.AddSeconds(4), newest.TIME);
            Assert.Equal(T0.AddSeconds(4), service.LogSet.CurrentTime);
            Assert.Equal(5, service.LogSet.GetAllRecords().Count());
        }

        [Fact]
        public async Task EmptyHistoryInitializesAndThenTakesRows()
        {
            AddWell("W3B");
            var service = new LorlatroRealtimeDataService("W3B");
            // Initialize on an empty table does not throw, and the first refresh then takes both
            // rows.
            await service.Initialize();

            AddRecords("W3B", 0, 1);
            Assert.Equal(T0.AddSeconds(1), (await service.RefreshLogSetAsync()).TIME);
            Assert.Equal(2, service.LogSet.GetAllRecords().Count());
        }

        [Fact]
        public async Task BhaRefreshTakesHigherAssemblyInZjxhOrder()
        {
            AddWell("W4");
            AddRecord("W4", 0);
            // Assembly 2 is higher than the held assembly 1, so it replaces it, with ZJXH 3, 1, 2
            // sorted to 1, 2, 3.
            AddBha("W4", 1, 1, 2);
            var service = new LorlatroRealtimeDataService("W4");
            await service.Initialize();

            AddBha("W4", 2, 3, 1, 2);
            await service.RefreshBhaDetailsAsync();

            Assert.Equal(2, service.DrillingInfo.CurrentBhaIndex);
            Assert.Equal(new[] { 1, 2, 3 }, service.DrillingInfo.CurrentBhaDetails.Select(b => b.ZJXH));
        }

        [Fact]
        public async Task BhaRefreshWithoutHigherAssemblyKeepsHeldOne()
        {
            AddWell("W4B");
            AddRecord("W4B", 0);
            AddBha("W4B", 3, 1);
            var service = new LorlatroRealtimeDataService("W4B");
            await service.Initialize();
            var held = service.DrillingInfo.CurrentBhaDetails;

            // Assembly 2 is lower than the held assembly 3, so the refresh keeps the very same
            // list object, not just an equal one.
            AddBha("W4B", 2, 1);
            await service.RefreshBhaDetailsAsync();

            Assert.Same(held, service.DrillingInfo.CurrentBhaDetails);
            Assert.Equal(3, service.DrillingInfo.CurrentBhaIndex);
        }

        [Fact]
        public async Task WarningIsWrittenToWarnRecord()
        {
            AddWell("W5");
            AddRecord("W5", 0, gk: "砂岩");
            var service = new LorlatroRealtimeDataService("W5");
            await service.Initialize();

            Assert.True(service.SubmitRuleMatchingResult(warning(service.LogSet.CurrentData)));
            // The row is found by well, GK and js = 1000, the DEPTH at second 0, and mxmc holds
            // the rule's Description.
            Assert.Equal("溢流模型", Scalar("select mxmc from WARN_RECORD where jth = 'W5' and gk = '砂岩' and js = 1000"));
        }

        [Fact]
        public async Task OnlineTestServiceWritesToWarnRecord1()
        {
            AddWell("W6");
            AddRecords("W6", 0, 1);
            var service = new TestWithOnlineRealtimeDataService("W6");
            await service.Initialize();

            Assert.True(service.SubmitRuleMatchingResult(warning(service.LogSet.CurrentData)));
            // The online test service writes only to WARN_RECORD1. SQLite's count comes back as a
            // long, hence 1L.
            Assert.Equal(1L, Scalar("select count(*) from WARN_RECORD1 where jth = 'W6'"));
            Assert.Equal(0L, Scalar("select count(*) from WARN_RECORD where jth = 'W6'"));
        }

        [Fact]
        public async Task ReplayHandsOutOneRecordPerRefreshUpToEnd()
        {
            AddWell("W7");
            AddRecords("W7", 0, 9);
            // Replays seconds 3 to 6. Initialize leaves the current time at the start, each
            // refresh returns the next record, and a refresh past the end throws.
            var service = new TestWithHistoryRealtimeDataService("W7", T0.AddSeconds(3), T0.AddSeconds(6));
            await service.Initialize();
            Assert.Equal(T0.AddSeconds(3), service.LogSet.CurrentTime);

            for (int s = 4; s <= 6; s++)
            {
                Assert.Equal(T0.AddSeconds(s), (await service.RefreshLogSetAsync()).TIME);
            }
            await Assert.ThrowsAsync<NoMoreNewLogRecordException>(() => service.RefreshLogSetAsync());

            // The replay service also writes to WARN_RECORD1, using the last replayed record.
            Assert.True(service.SubmitRuleMatchingResult(warning(service.LogSet.CurrentData)));
            Assert.Equal(1L, Scalar("select count(*) from WARN_RECORD1 where jth = 'W7'"));
        }
    }
}
