/*
 * Prints the wells currently in transfer and, when a well name is given and found among them,
 * follows that well. One argument builds the live service; three build a replay between two
 * invariant-culture times. After Initialize it prints the set's current time, depth, change record
 * and BHA index. It then loops: it refreshes records and BHA details and prints each newest record
 * with the last 60 s of DEPTH. The loop ends only by an exception: NoMoreNewLogRecordException
 * leads to submitting a sample warning built from the current record, and any other exception
 * prints its message and returns 1.
 */
using Lorlatro.RealtimeWellLog;
using Lorlatro.RealtimeWellLog.Data.Access;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace WellLogExample
{
    /// <summary>
    /// Does a caller's part: lists the wells in transfer, then follows one well live
    /// (`WellLogExample well`) or replays a past window (`WellLogExample well start end`).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns the process exit code: 0 after listing alone or after the warning is submitted,
        /// 1 when the well is not in transfer or anything throws.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            try
            {
                var wells = await new WellDataServices().GetCurrentWellsInTransferingAsync();
                Console.WriteLine($"Wells in transfer: {string.Join(", ", wells.Select(w => w.wellbore_name))}");
                // With no arguments, listing the wells is the whole job.
                if (args.Length == 0) return 0;

                var jth = args[0];
                // The match is an exact, case-sensitive comparison with wellbore_name, so "w7"
                // does not find "W7".
                if (!wells.Any(w => w.wellbore_name == jth))
                {
                    Console.WriteLine($"{jth} is not a well in transfer.");
                    return 1;
                }

                // Fewer than three arguments picks the live service, so a start time given without
                // an end is ignored. A date string that DateTime.Parse cannot read throws
                // FormatException, which the outer catch prints before returning 1.
                var service = args.Length < 3
                    ? new LorlatroRealtimeDataService(jth)
                    : new TestWithHistoryRealtimeDataService(jth, DateTime.Parse(args[1], CultureInfo.InvariantCulture), DateTime.Parse(args[2], CultureInfo.InvariantCulture));
                // Initialize has to come before any LogSet or DrillingInfo read. In the tests it
                // loads the newest rows, the time-distance change record and the held BHA.
                await service.Initialize();
                Console.WriteLine($"CurrentTime: {service.LogSet.CurrentTime:yyyy-MM-dd HH:mm:ss}, CurrentDepth: {service.LogSet.CurrentDepth}");
                Console.WriteLine($"LastTimeDistChangedRecord: {service.LogSet.LastTimeDistChangedRecord}");
                Console.WriteLine($"CurrentBhaIndex: {service.DrillingInfo.CurrentBhaIndex}");

                try
                {
                    while (true)
                    {
                        // In the tests, the live service appends the newer rows and returns the
                        // newest one. The replay service hands out one record per call and throws
                        // NoMoreNewLogRecordException once past its end time.
                        var newest = await service.RefreshLogSetAsync();
                        await service.RefreshBhaDetailsAsync();
                        Console.WriteLine($"New record: {newest}");
                        // The window counts back from the set's current time and includes the
                        // newest record, newest first. The tests show a 3 s window giving four
                        // values at one record per second.
                        Console.WriteLine($"  DEPTH, last 60 s: {string.Join(" ", service.LogSet.DataSeries_DEPTH.GetValuesInSeconds(60))}");
                    }
                }
                catch (NoMoreNewLogRecordException)
                {
                    var record = service.LogSet.CurrentData;
                    // Result.Depth is not nullable, so a record without DEPTH falls back to
                    // LogSet.CurrentDepth.
                    var result = new Result
                    {
                        Title = "Example warning",
                        Time = record.TIME,
                        Level = 1,
                        Depth = record.DEPTH ?? service.LogSet.CurrentDepth,
                        Details = "Written by WellLogExample",
                        GK = record.GK,
                        SourceRule = new Rule { Description = "Example rule" }
                    };
                    // Prints the bool the service returns, which the tests show is true once the
                    // row is written.
                    Console.WriteLine($"Warning written to WARN_RECORD1: {service.SubmitRuleMatchingResult(result)}");
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Only the message is printed. This covers a missing "Lorlatro" connection string
                // (the tests show the constructors throwing), database errors and unreadable dates
                // alike.
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
