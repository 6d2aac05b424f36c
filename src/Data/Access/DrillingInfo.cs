using System.Collections.Generic;
using System.Linq;

namespace Lorlatro.RealtimeWellLog.Data.Access
{
    /// <summary>
    /// The drilling state a data service holds: the current drill-string assembly.
    /// </summary>
    public class DrillingInfo
    {
        /// <summary>
        /// The rows of the held assembly, in ZJXH order; null while none is held.
        /// </summary>
        public List<BhaDetails> CurrentBhaDetails { get; set; }

        /// <summary>
        /// ZJZHBH of the held assembly; null while none is held.
        /// </summary>
        public int? CurrentBhaIndex => CurrentBhaDetails?.FirstOrDefault()?.ZJZHBH;
    }
}
