namespace Lorlatro.RealtimeWellLog.Data.Access
{
    /// <summary>
    /// One row of PROC_BHA_DETAILS: one part of a drill-string assembly.
    /// </summary>
    public class BhaDetails
    {
        /// <summary>
        /// 井号
        /// </summary>
        public string JTH { get; set; }

        /// <summary>
        /// 钻具组合编号
        /// </summary>
        public int ZJZHBH { get; set; }

        /// <summary>
        /// 钻具序号
        /// </summary>
        public int ZJXH { get; set; }
    }
}
