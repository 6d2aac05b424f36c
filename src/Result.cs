using System;

namespace Lorlatro.RealtimeWellLog
{
    /// <summary>
    /// A rule-matching result, stored as one warning row.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// 风险名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 发生时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 风险等级
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 井深 (m)
        /// </summary>
        public decimal Depth { get; set; }

        /// <summary>
        /// 报警详情
        /// </summary>
        public string Details { get; set; }

        /// <summary>
        /// 岩屑
        /// </summary>
        public string GK { get; set; }

        /// <summary>
        /// The rule that matched; its Description is stored as the model name.
        /// </summary>
        public Rule SourceRule { get; set; }
    }
}
