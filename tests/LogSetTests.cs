/*
 * Tests how a LogSet holds a well's records and reads them back. All tests but the last start a
 * live service on a fresh RT_ table with one record per second after T0, whose DEPTH is 1000 +
 * s/2, so times and depths are easy to predict. The tests check that windows count ages from the
 * current time, that a series gives one column in the same order, and that windows are recomputed
 * after a refresh. The last test builds a LogSet directly to check how appended records are
 * ordered and trimmed.
 */
using Lorlatro.RealtimeWellLog.Data.Access;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Lorlatro.RealtimeWellLog.Tests.TestDatabase;

namespace Lorlatro.RealtimeWellLog.Tests
{
    public class LogSetTests
    {
        static async Task<LorlatroRealtimeDataService> startWell(string jth, int lastSecond)
        {
            AddWell(jth);
            AddRecords(jth, 0, lastSecond);
            var service = new LorlatroRealtimeDataService(jth);
            await service.Initialize();
            return service;
        }

        /// <summary>
        /// Uses .Seconds, the seconds component rather than TotalSeconds, so it matches offsets
        /// below 60, which every test here keeps to.
        /// </summary>
        static IEnumerable<int> seconds(IEnumerable<ILogRecord> records) => records.Select(r => (r.TIME - T0).Seconds);

        [Fact]
        public async Task RecordWindowsCountAgesFromCurrentTime()
        {
            var set = (await startWell("W8", 9)).LogSet;

            Assert.Equal(Enumerable.Range(0, 10).Reverse(), seconds(set.GetAllRecords()));
            // The current time is second 9, and a window (2, 5] excludes its start and includes
            // its end. Ages 3, 4 and 5 give seconds 6, 5 and 4; second 7, at age 2, is left out.
            Assert.Equal(new[] { 6, 5, 4 }, seconds(set.GetRecordsByPastTime(2, 5)));
            // Index 0 is the newest record, so the record 4 s back, second 5, sits at index 4.
            // Asking for 20 s, past the oldest record, gives the last index, 9.
            Assert.Equal(4, set.GetFirstRecordIndexForPast(4));
            Assert.Equal(9, set.GetFirstRecordIndexForPast(20));
        }

        [Fact]
        public async Task SeriesReadOneColumn()
        {
            AddWell("W9");
            AddRecords("W9", 0, 8);
            // Only the newest record carries GK, so the series gives "泥岩" first and then null.
            AddRecord("W9", 9, gk: "泥岩");
            var service = new LorlatroRealtimeDataService("W9");
            await service.Initialize();
            var set = service.LogSet;

            // The newest record is second 9: 1000 + 9/2 = 1004.5.
            Assert.Equal(1004.5m, set.DataSeries_DEPTH.GetValues().First());
            // Ages 3 to 5 are seconds 6, 5 and 4, whose depths are 1003, 1002.5 and 1002.
            Assert.Equal(new decimal?[] { 1003m, 1002.5m, 1002m }, set.DataSeries_DEPTH.GetValuesInSeconds(2, 5));
            Assert.Equal(new[] { 6, 5, 4 }, set.DataSeries_DEPTH.GetPointsInSeconds(2, 5).Select(p => (p.Time - T0).Seconds));
            Assert.Equal(new[] { "泥岩", null }, set.DataSeries_GK.GetValues().Take(2));
        }

        [Fact]
        public async Task WindowsOfTheLastSecondsHoldTheNewestRecord()
        {
            var set = (await startWell("W11", 9)).LogSet;

            // With one argument the window starts at age 0, so 3 s gives four records, seconds 9
            // down to 6.
            Assert.Equal(new decimal?[] { 1004.5m, 1004m, 1003.5m, 1003m }, set.DataSeries_DEPTH.GetValuesInSeconds(3));
            Assert.Equal(new[] { 9, 8, 7, 6 }, seconds(set.GetRecordsByPastTime(3)));
        }

        [Fact]
        public async Task CachedWindowsAreRenewedAfterANewRecord()
        {
            var service = await startWell("W9B", 5);
            var set = service.LogSet;
            Assert.Equal(new[] { 4, 3, 2 }, seconds(set.GetRecordsByPastTime(0, 3)));
            // Reads the series window before the refresh, so the assertions after it show that
            // neither window is served from before the new record.
            set.DataSeries_DEPTH.GetValuesInSeconds(0, 3);

            // Adds second 6 to records 0–5; after the refresh the window (0, 3] moves from seconds
            // 4–2 to seconds 5–3, with depths 1002.5, 1002 and 1001.5.
            AddRecord("W9B", 6);
            await service.RefreshLogSetAsync();

            Assert.Equal(new[] { 5, 4, 3 }, seconds(set.GetRecordsByPastTime(0, 3)));
            Assert.Equal(new[] { 5, 4, 3 }, set.DataSeries_DEPTH.GetPointsInSeconds(0, 3).Select(p => (p.Time - T0).Seconds));
            Assert.Equal(new decimal?[] { 1002.5m, 1002m, 1001.5m }, set.DataSeries_DEPTH.GetValuesInSeconds(0, 3));
        }

        [Fact]
        public void OlderRecordsAreDroppedAndTheSetIsTrimmedPastMaxCountPlusTen()
        {
            var set = new LogSet("W10", 5);
            LogRecord record(int s) => new LogRecord("W10") { TIME = T0.AddSeconds(s) };

            // Record 5 comes after the newer record 10 in the same call and is dropped.
            set.AppendRecords(new[] { record(10), record(5) });
            Assert.Equal(new[] { 10 }, seconds(set.GetAllRecords()));

            // Seconds 11 to 24 are fourteen more records, making fifteen, the count the test name
            // gives as MaxCount plus ten.
            set.AppendRecords(Enumerable.Range(11, 14).Select(record));
            Assert.Equal(15, set.GetAllRecords().Count());
            // A sixteenth record goes over that count, so the set is cut back to at most MaxCount
            // records with the newest, second 25, still first.
            set.AppendRecord(record(25));
            Assert.InRange(set.GetAllRecords().Count(), 1, set.MaxCount);
            Assert.Equal(25, seconds(set.GetAllRecords()).First());
        }
    }
}
