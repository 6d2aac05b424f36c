namespace Lorlatro.RealtimeWellLog
{
    /// <summary>
    /// A warning rule, as a Result names it.
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// 模型名称
        /// </summary>
        public string Description { get; set; }
    }
}
