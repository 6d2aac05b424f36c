using ijw.Next;
using ijw.Next.DataAccess;
using System;

namespace Lorlatro.RealtimeWellLog
{
    
    public sealed class LogRecord : ILogRecord
    {
        /// <summary>
        /// A null well ID is rejected here; the records of one well all carry the same JTH.
        /// </summary>
        public LogRecord(string jth)
        {
            jth.ShouldBeNotNullArgument(nameof(jth));
            JTH = jth;
        }

        /// <summary>
        /// JTH is set from the constructor and is excluded from the attribute-driven filling of the
        /// other columns.
        /// </summary>
        [IgnoreFilling]
        public string JTH { get; set; }        

        /// <summary>
        /// 数据点时间
        /// </summary>
        public DateTime TIME { get; set; }

        /// <summary>
        /// 井深 (m)
        /// </summary>
        public decimal? DEPTH { get; set; }

        /// <summary>
        /// 钻井液池容积 (m3)
        /// </summary>
        public decimal? TVB { get; set; }

        /// <summary>
        /// Every reading column is nullable so a missing channel stays distinct from a zero
        /// reading.
        /// </summary>
        public decimal? LAGDEPTH { get; set; }

        /// <summary>
        /// 钻头深度 (m)
        /// </summary>
        public decimal? BITDEP { get; set; }

        /// <summary>
        /// 大钩高度(m)
        /// </summary>
        public decimal? BLOCKPOS { get; set; }

        /// <summary>
        /// 实时钻时 (min/m)
        /// </summary>
        public decimal? TIMEDIST_INST { get; set; }

        /// <summary>
        /// 转盘转速 (r/min)
        /// </summary>
        public decimal? RPM { get; set; }

        /// <summary>
        /// 钻压 (kN)
        /// </summary>
        public decimal? WOB { get; set; }

        /// <summary>
        /// 大钩载荷 (kN)
        /// </summary>
        public decimal? HKLOAD { get; set; }

        /// <summary>
        /// 立管压力 (MPa)
        /// </summary>
        public decimal? SPP { get; set; }

        /// <summary>
        /// 罐压 (Pa)
        /// </summary>
        public decimal? CUP { get; set; }

        /// <summary>
        /// 扭矩 (kN.m)
        /// </summary>
        public decimal? TORQUE { get; set; }

        /// <summary>
        /// 1#泵冲 (spm)
        /// </summary>
        public decimal? SPM1 { get; set; }

        /// <summary>
        /// 2#泵冲 (spm)
        /// </summary>
        public decimal? SPM2 { get; set; }

        /// <summary>
        /// 3#泵冲 (spm)
        /// </summary>
        public decimal? SPM3 { get; set; }

        /// <summary>
        /// 1号槽液位 (m)
        /// </summary>
        public decimal? PIT1 { get; set; }

        /// <summary>
        /// 2号槽液位 (m)
        /// </summary>
        public decimal? PIT2 { get; set; }

        /// <summary>
        /// 3号槽液位 (m)
        /// </summary>
        public decimal? PIT3 { get; set; }

        /// <summary>
        /// 4号槽液位 (m)
        /// </summary>
        public decimal? PIT4 { get; set; }

        /// <summary>
        /// 5号槽液位 (m)
        /// </summary>
        public decimal? PIT5 { get; set; }

        /// <summary>
        /// 6号槽液位 (m)
        /// </summary>
        public decimal? PIT6 { get; set; }

        /// <summary>
        /// 当前池液位 (m)
        /// </summary>
        public decimal? TPIT { get; set; }

        /// <summary>
        /// 1#入口流量 (%)
        /// </summary>
        public decimal? MTI { get; set; }

        /// <summary>
        /// 出口流量 (%)
        /// </summary>
        public decimal? MTO { get; set; }

        /// <summary>
        /// 左侧入口密度 (g/cm3)
        /// </summary>
        public decimal? MCI { get; set; }

        /// <summary>
        /// 左侧出口密度 (g/cm3)
        /// </summary>
        public decimal? MCO { get; set; }

        /// <summary>
        /// 右侧入口密度  (g/cm3)
        /// </summary>
        public decimal? MWI { get; set; }

        /// <summary>
        /// 右侧出口密度 (g/cm3)
        /// </summary>
        public decimal? MWO { get; set; }

        /// <summary>
        /// Fun  (g/cm3)
        /// </summary>
        public decimal? MFI { get; set; }

        /// <summary>
        /// 总出口流量 (%)
        /// </summary>
        public decimal? FLOWOUT { get; set; }

        /// <summary>
        /// BGW (%)
        /// </summary>
        public decimal? GAS { get; set; }

        /// <summary>
        /// C1 气体 (ppm)
        /// </summary>
        public decimal? C1 { get; set; }

        /// <summary>
        /// C2 气体 (ppm)
        /// </summary>
        public decimal? C2 { get; set; }

        /// <summary>
        /// C3 气体 (ppm)
        /// </summary>
        public decimal? C3 { get; set; }

        /// <summary>
        /// iC4 气体 (ppm)
        /// </summary>
        public decimal? IC4 { get; set; }

        /// <summary>
        /// nC4 气体 (ppm)
        /// </summary>
        public decimal? NC4 { get; set; }

        /// <summary>
        /// iC5 气体 (ppm)
        /// </summary>
        public decimal? IC5 { get; set; }

        /// <summary>
        ///  nC5 气体 (ppm)
        /// </summary>
        public decimal? NC5 { get; set; }

        /// <summary>
        /// CO2 气体 (ppm)
        /// </summary>
        public decimal? CO2 { get; set; }

        public decimal? H2 { get; set; }

        public decimal? H2S1 { get; set; }

        public decimal? H2S2 { get; set; }

        public decimal? H2S3 { get; set; }

        public decimal? H2S4 { get; set; }

        public decimal? GAINLOSSTOT { get; set; }

        /// <summary>
        /// 岩屑密度 (g/cm3)
        /// </summary>
        public decimal? DCEXP { get; set; }

        public decimal? DEXP { get; set; }

        /// <summary>
        /// 岩屑
        /// </summary>
        public string GK { get; set; }

        /// <summary>
        /// ZBC is exposed through LogSet like the other decimal channels; GK is the only text
        /// channel.
        /// </summary>
        public decimal? ZBC { get; set; }

        /// <summary>
        /// 获取 ILogRecord 实例的显示名称
        /// </summary>
        public override string ToString() => $"{TIME} BitPos:{BITDEP} Depth:{DEPTH} GK:{GK}";
        /// <summary>
        /// 转换为详细的调试用文字.
        /// </summary>
        public string ToDetailsString() => $"{TIME} BitPos:{BITDEP} Depth:{DEPTH} GK:{GK} ";
    }
}
