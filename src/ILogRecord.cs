/*
 * Declares the columns a real-time record exposes: TIME, which cannot be null, one string GK, and
 * nullable decimals for the rest, so any reading may be missing. TestDatabase builds each RT_
 * table from these property names by reflection, so each name here is a column name there.
 */
using System;

namespace Lorlatro.RealtimeWellLog
{
    /// <summary>
    /// 井日志记录: one row of a well's real-time view, read by LogSet and its series.
    /// </summary>
    public interface ILogRecord
    {
        DateTime TIME { get; }
        /// <summary>
        /// Can be null; Program falls back to LogSet.CurrentDepth when it is.
        /// </summary>
        decimal? DEPTH { get; }
        decimal? TVB { get; }
        decimal? LAGDEPTH { get; }
        decimal? BITDEP { get; }
        decimal? BLOCKPOS { get; }
        /// <summary>
        /// In the tests, LastTimeDistChangedRecord is the last record still holding the old value.
        /// With 1 at seconds 0–2 and 2 at seconds 3–5, it is the record at second 2.
        /// </summary>
        decimal? TIMEDIST_INST { get; }
        decimal? RPM { get; }
        decimal? WOB { get; }
        decimal? HKLOAD { get; }
        decimal? SPP { get; }
        decimal? CUP { get; }
        decimal? TORQUE { get; }
        decimal? SPM1 { get; }
        decimal? SPM2 { get; }
        decimal? SPM3 { get; }
        decimal? PIT1 { get; }
        decimal? PIT2 { get; }
        decimal? PIT3 { get; }
        decimal? PIT4 { get; }
        decimal? PIT5 { get; }
        decimal? PIT6 { get; }
        decimal? TPIT { get; }
        decimal? MTI { get; }
        decimal? MTO { get; }
        decimal? MCI { get; }
        decimal? MCO { get; }
        decimal? MWI { get; }
        decimal? MWO { get; }
        decimal? MFI { get; }
        decimal? FLOWOUT { get; }
        decimal? GAS { get; }
        decimal? C1 { get; }
        decimal? C2 { get; }
        decimal? C3 { get; }
        decimal? IC4 { get; }
        decimal? NC4 { get; }
        decimal? IC5 { get; }
        decimal? NC5 { get; }
        decimal? CO2 { get; }
        decimal? H2 { get; }
        decimal? H2S1 { get; }
        decimal? H2S2 { get; }
        decimal? H2S3 { get; }
        decimal? H2S4 { get; }
        decimal? GAINLOSSTOT { get; }
        decimal? DCEXP { get; }
        decimal? DEXP { get; }
        /// <summary>
        /// The only string column; TestDatabase makes it VARCHAR2(200), and Result copies it into
        /// the warning.
        /// </summary>
        string GK { get; }
        decimal? ZBC { get; }
    }
}
