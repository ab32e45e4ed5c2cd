using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 界面过滤条件实体
    /// </summary>
    [Table("ReportFilterCondition")]
    [Desc("界面过滤条件")]
    public class ReportFilterCondition: Entity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        [Desc("Id")]
        public int Id { get; set; }

        /// <summary>
        /// 对应rp_id
        /// </summary>
        [Desc("报表Id")]
        public int ReportId { get; set; }

        /// <summary>
        /// 对应d_name
        /// </summary>
        [Desc("参数名称")]
        public string ParamName { get; set; }

        /// <summary>
        /// 对应d_type
        /// </summary>
        [Desc("参数数据类型")]
        public string ParamTypeName { get; set; }

        /// <summary>
        /// 对应d_nullable
        /// </summary>
        [Desc("允许为空")]
        public string IsNullable { get; set; }

        /// <summary>
        /// 对应d_isout
        /// </summary>
        [Desc("是否为输出参数")]
        public string IsOutputParam { get; set; }

        /// <summary>
        /// 对应d_iface
        /// </summary>
        [Desc("控件类型")]
        public string ControlType { get; set; }

        /// <summary>
        /// 对应d_plen
        /// </summary>
        [Desc("控件宽度")]
        public int ControlWidth { get; set; }

        /// <summary>
        /// 对应d_pnum
        /// </summary>
        [Desc("顺序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// 是否使用起、止控件
        /// </summary>
        [Desc("是否使用起、止控件")]
        public string InPair { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [Desc("标题")]
        public string Title { get; set; }

        /// <summary>
        /// 参数默认值
        /// </summary>
        [Desc("参数默认值")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// 参数测试默认值
        /// </summary>
        [Desc("参数测试默认值")]
        public string DefaultTestValue { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        [Calc]
        [Desc("类型名称")]
        public string TypeName
        {
            // TypeName has no storage of its own; it reads and writes ParamTypeName, so setting
            // either one changes both.
            get { return this.ParamTypeName; }
            set { this.ParamTypeName = value; }
        }

        /// <summary>
        /// 是否输出参数
        /// </summary>
        [Calc]
        [Desc("是否输出参数")]
        public bool IsOutput
        {
            // Only the exact string "1" reads as true; "0", null, an empty string or any other
            // value reads as false.
            get { return this.IsOutputParam == "1"; }
            // Writing through this property always stores "1" or "0", so a value such as "Y" that
            // came from the table is replaced on the first set.
            set { this.IsOutputParam = value ? "1" : "0"; }
        }

        /// <summary>
        /// 参数顺序号
        /// </summary>
        [Calc]
        [Desc("参数顺序号")]
        public int ParamSequence
        {
            // ParamSequence is another name for Sequence, and a write through either changes the
            // same stored value.
            get { return this.Sequence; }
            set { this.Sequence = value; }
        }

        /// <summary>
        /// 是否允许为空
        /// </summary>
        [Calc]
        [Desc("是否允许为空")]
        public bool ParamIsNullable
        {
            // As with IsOutput, only "1" counts as nullable, and a null IsNullable reads as false.
            get { return this.IsNullable == "1"; }
            // Setting this property always overwrites IsNullable with "1" or "0".
            set { this.IsNullable = value ? "1" : "0"; }
        }

        /// <summary>
        /// 弹出对话框
        /// </summary>
        [Calc]
        [Desc("弹出对话框")]
        public int PopupDialogId { get; set; }

        /// <summary>
        /// 列表数据源
        /// </summary>
        [Calc]
        [Desc("列表数据源")]
        public int DataSourceId { get; set; }

        /// <summary>
        /// 参数默认值
        /// </summary>
        [Calc]
        [Desc("参数默认值(自定义)")]
        public string ParamDefaultValue { get; set; }

        /// <summary>
        /// 参数测试默认值
        /// </summary>
        [Calc]
        [Desc("参数测试默认值(自定义)")]
        public string ParamDefaultTestValue { get; set; }

        /// <summary>
        /// 列表数据源
        /// </summary>
        [Calc]
        [Desc("数据源")]
        public string DataSource { get; set; }
    }
}
