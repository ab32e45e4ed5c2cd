using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 报表设置
    /// </summary>
    [DescAttribute("报表设置信息"), TableAttribute("SysReportSetup")]
    public class SysReportSetup : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [DescAttribute("流水号")]
        public double Id { get; set; }

        /// <summary>
        /// 报表编号
        /// </summary>
        [DescAttribute("报表编码")]
        public string SysReportId { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        [DescAttribute("列名")] 
        public string ColumnCode { get; set; }

        /// <summary>
        /// 列描述
        /// </summary>
        [DescAttribute("列描述")]  
        public string ColumnDesc { get; set; }

        /// <summary>
        /// 列标题
        /// </summary>
        [DescAttribute("列标题")]  
        public string ColumnHeader { get; set; }

        /// <summary>
        /// 排列顺序
        /// </summary>
        [DescAttribute("排列顺序")]  
        public int SortNo { get; set; }

        /// <summary>
        /// 显示标识
        /// </summary>
        [DescAttribute("显示标识")]  
        [CharBool]
        public bool DisplayFlag { get; set; }

        /// <summary>
        /// 打印标识
        /// </summary>
        [DescAttribute("打印标识")]  
        [CharBool]
        public bool PrintFlag { get; set; }

        /// <summary>
        /// 分组标识
        /// </summary>
        [DescAttribute("分组标识")]  
        [CharBool]
        public bool GroupcolumnFlag { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        [DescAttribute("数据类型")]  
        public string DbType { get; set; }

        /// <summary>
        /// 缺省值
        /// </summary>
        [DescAttribute("缺省值")]  
        public string DefaultValue { get; set; }

        /// <summary>
        /// 统计公式
        /// </summary>
        [DescAttribute("统计公式")]  
        public string AggregateFunc { get; set; }

        /// <summary>
        /// 页脚统计描述文本
        /// </summary>
        [DescAttribute("页脚说明")]  
        public string FooterText { get; set; }

        /// <summary>
        /// 格式字符串
        /// </summary>
        [DescAttribute("格式字符串")]  
        public string FormatString { get; set; }

        /// <summary>
        /// 全局灵活配置之X轴
        /// </summary>
        [DescAttribute("X 位置")]  
        public string X { get; set; }

        /// <summary>
        /// 全局灵活配置之Y轴
        /// </summary>
        [DescAttribute("Y 位置")]  
        public string Y { get; set; }

        /// <summary>
        /// 全局灵活配置之宽度
        /// </summary>
        [DescAttribute("宽度")]  
        public string Width { get; set; }

        /// <summary>
        /// 全局灵活配置之高度
        /// </summary>
        [DescAttribute("高度")]  
        public string Height { get; set; }

        /// <summary>
        /// 全局灵活配置之颜色
        /// </summary>
        [DescAttribute("颜色")]  
        public string Color { get; set; }

        /// <summary>
        /// 全局灵活配置之字体
        /// </summary>
        [DescAttribute("字体")]  
        public string Font { get; set; }

        /// <summary>
        /// 全局灵活配置之字体大小
        /// </summary>
        [DescAttribute("字体大小")]  
        public string Fontsize { get; set; }

        /// <summary>
        /// 全局灵活配置之字体对齐
        /// </summary>
        [DescAttribute("对齐方式")]  
        public string Alignment { get; set; }

        /// <summary>
        /// 全局灵活配置之字体对齐名称
        /// </summary>
        [DescAttribute("对齐方式"),
        Derive(@"(case Alignment
                        when '0' then '左对齐'
                        when '1' then '右对齐' 
                        when '2' then '居中对齐' 
                end)")]
        public string AlignmentName { get; set; }

        /// <summary>
        /// 列标题caption2
        /// </summary>
        public string ColumnHeaderCap2 { get; set; }

        /// <summary>
        /// 是否是计算列
        /// </summary>
        [DescAttribute("是否是计算列")]
        public bool IsCalc { get; set; }

        /// <summary>
        /// 计算公式(为了兼容)
        /// </summary>
        [DescAttribute("计算公式")]
        public string CalcExpr { get; set; }

        /// <summary>
        /// 计算公式(为了兼容)
        /// </summary>
        public string CalcExprs { get; set; }


        /// <summary>
        /// 计算公式2
        /// </summary>
        [DescAttribute("计算公式2")]
        [CalcAttribute]
        public string[] CalcExprArr { get; set; }

        /// <summary>
        /// Sql计算公式
        /// </summary>
        [DescAttribute("Sql计算公式")]
        public string SqlExpr { get; set; } 
          

        /// <summary>
        /// This is a plain settable property. Unlike the version in SysReportColSetting, it does
        /// not compute anything from a flag. It holds only what a caller assigns, and it stays null
        /// until something sets it. Whoever fills it must supply the whole fragment, including any
        /// spacing, because nothing here derives it from DisplayFlag. It is marked Calc in the same
        /// way as the other computed helpers in these entities, so it stays outside the mapped
        /// setup columns. Do not expect it to be filled by a load.
        /// </summary>
        [Calc]
        public string IsVisibleChkStr { get; set; }

        

        
        /// <summary>
        /// 主键列
        /// </summary>
        [DescAttribute("映射主键")]
        public int PrimaryKeyId { get; set; }

        /// <summary>
        /// 映射列
        /// </summary>
        [DescAttribute("映射列")]
        public string MapKey { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        [DescAttribute("映射主键")]
        public string PrimaryKey { get; set; }

        /// <summary>
        /// 父级主键
        /// </summary>
        [DescAttribute("映射父级主键")]
        public string ParentPrimaryKey { get; set; }

        /// <summary>
        /// 查询条件
        /// </summary>
        [DescAttribute("查询条件")]
        public string CondiInfo { get; set; }

        #region accessor用到的字段
        /// <summary>
        /// 是否冻结
        /// </summary>
        [DescAttribute("是否冻结")]
        [OnlyInfo, Calc]
        public bool IsFrozen { get; set; }
        #endregion
    }
}
