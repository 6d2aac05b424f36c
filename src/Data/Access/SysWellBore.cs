using System;

namespace Lorlatro.RealtimeWellLog.Data.Access
{
    /// <summary>
    /// Configuration record for one wellbore, linking it to the design-well IDs used by the other
    /// modules.
    /// </summary>
    public class SysWellBore
    {
        /// <summary>
        /// 井筒ID
        /// </summary>
        public string wellbore_id { get; set; }

        /// <summary>
        /// 井筒名称
        /// </summary>
        public string wellbore_name { get; set; }

        /// <summary>
        /// 是否有效，默认1有效 
        /// </summary>
        public string isactive { get; set; }

        /// <summary>
        /// 实时录井数据视图名称
        /// </summary>
        public string ssljsjb { get; set; }

        /// <summary>
        /// 邻井设计井较少数
        /// </summary>
        public string ssljmsjb { get; set; }

        /// <summary>
        /// 钻参测调设计井
        /// </summary>
        public string sscjsjb { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string company_id { get; set; }

        /// <summary>
        /// 源ID 
        /// </summary>
        public string source_id { get; set; }

        /// <summary>
        /// 源类型（数据字典_测风类型）  
        /// </summary>
        public string source_type { get; set; }

        /// <summary>
        /// 是否发布：1 已经发布，0 未发布，-1 撤销发布
        /// </summary>
        public int flag_status { get; set; }

        /// <summary>
        /// 是否删除(0,正常,1删除) 
        /// </summary>
        public string del_flag { get; set; }

        /// <summary>
        /// 创建人ID
        /// </summary>
        public string create_account_id { get; set; }

        /// <summary>
        /// 创建人名称
        /// </summary>
        public string create_account_name { get; set; }

        /// <summary>
        /// 创建时间 
        /// </summary>
        public DateTime create_date { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public string update_account_id { get; set; }

        /// <summary>
        /// 修改人名称
        /// </summary>
        public string update_account_name { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime update_date { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string def_remarks { get; set; }

        /// <summary>
        /// 模型库ID
        /// </summary>
        public string main_id { get; set; }

        /// <summary>
        /// 预警报库ID
        /// </summary>
        public string warn_id { get; set; }

        /// <summary>
        /// 当钻设计井ID
        /// </summary>
        public string ssecdsjb { get; set; }

        /// <summary>
        /// MSE设计井ID
        /// </summary>
        public string ssmsesjb { get; set; }

        /// <summary>
        /// 地质导向设计井
        /// </summary>
        public string ssgeopsjb { get; set; }

        /// <summary>
        /// 摩阻扭矩设计井ID
        /// </summary>
        public string ssfftorquesjb { get; set; }

        /// <summary>
        /// 井身设计井ID
        /// </summary>
        public string wcsssjb { get; set; }

        /// <summary>
        /// 地质录井设计井ID
        /// </summary>
        public string test_id { get; set; }

        /// <summary>
        /// 当钻计算参数ID
        /// </summary>
        public string calculate_id { get; set; }

        /// <summary>
        /// 油层设计井
        /// </summary>
        public string ssylsjb { get; set; }

        /// <summary>
        /// 是否启用外传录井的数据;1启动,0未启动
        /// </summary>
        public int istransit_mudlog { get; set; }

    }
}
