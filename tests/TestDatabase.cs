/*
 * Creates and fills the SQLite database the tests run against. Its static constructor runs before
 * first use, deletes the file that the "Lorlatro" connection string names and runs the schema
 * script, so every run starts empty. Tests then add wells, records and BHA rows through Execute,
 * which shares one run helper with Scalar. Each call opens its own connection and binds values as
 * :NAME.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Xunit;

// The tests share one database file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorlatro.RealtimeWellLog.Tests
{
    /// <summary>
    /// The stand-in database of the "Lorlatro" connection string, built from src/Data/schema.sql
    /// once per run. Each test adds its own well, whose real-time table is named RT_{well}.
    /// </summary>
    static class TestDatabase
    {
        /// <summary>
        /// All record times are offsets from this fixed moment, and the tests compare against
        /// T0.AddSeconds.
        /// </summary>
        public static readonly DateTime T0 = new DateTime(2026, 1, 1, 8, 0, 0);

        static readonly string _connectionString = ConfigurationManager.ConnectionStrings["Lorlatro"].ConnectionString;

        static TestDatabase()
        {
            // File.Delete does nothing when the file is absent, so the first run also works.
            File.Delete(new SqliteConnectionStringBuilder(_connectionString).DataSource);
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "schema.sql")));
        }

        public static void AddWell(string jth, int inTransfer = 1)
        {
            // One column per ILogRecord property, so the table has every column a record may read:
            // TIME as DATE, GK as text and the rest as NUMBER.
            var columns = typeof(ILogRecord).GetProperties()
                .Select(p => $"{p.Name} {(p.Name == "TIME" ? "DATE" : p.Name == "GK" ? "VARCHAR2(200)" : "NUMBER")}");
            Execute($"create table RT_{jth} ({string.Join(", ", columns)})");
            // With inTransfer 0, the well is listed in SYS_WELLBORE but not in transfer.
            Execute("insert into SYS_WELLBORE (wellbore_name, ssljsjb, istransit_mudlog) values (:JTH, :VIEW, :T)",
                ("JTH", jth), ("VIEW", "RT_" + jth), ("T", inTransfer));
        }

        /// <summary>
        /// One record `second` seconds after T0, its DEPTH 1000 + second / 2.
        /// </summary>
        public static void AddRecord(string jth, int second, decimal? timeDist = 1, string gk = null)
            => Execute($"insert into RT_{jth} (TIME, DEPTH, TIMEDIST_INST, GK) values (:TIME, :DEPTH, :TD, :GK)",
                ("TIME", T0.AddSeconds(second)), ("DEPTH", 1000 + second / 2m), ("TD", timeDist), ("GK", gk));

        /// <summary>
        /// Both ends are included: 0 to 9 adds ten records.
        /// </summary>
        public static void AddRecords(string jth, int from, int to)
        {
            for (int s = from; s <= to; s++) AddRecord(jth, s);
        }

        public static void AddBha(string jth, int zjzhbh, params int[] zjxh)
        {
            // Each ZJXH becomes its own row of assembly zjzhbh, inserted in the given order, so
            // the tests can check that the service sorts them.
            foreach (var x in zjxh)
            {
                Execute("insert into PROC_BHA_DETAILS (jth, zjzhbh, zjxh) values (:JTH, :Z, :X)", ("JTH", jth), ("Z", zjzhbh), ("X", x));
            }
        }

        public static object Scalar(string sql, params (string Name, object Value)[] parameters) => run(sql, parameters, c => c.ExecuteScalar());

        public static void Execute(string sql, params (string Name, object Value)[] parameters) => run(sql, parameters, c => c.ExecuteNonQuery());

        /// <summary>
        /// Binds each value as :name, sending null as DBNull, and disposes the command and the
        /// connection once execute returns.
        /// </summary>
        static object run(string sql, (string Name, object Value)[] parameters, Func<SqliteCommand, object> execute)
        {
            using var connection = new SqliteConnection(_connectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(":" + name, value ?? DBNull.Value);
            }
            return execute(command);
        }
    }
}
