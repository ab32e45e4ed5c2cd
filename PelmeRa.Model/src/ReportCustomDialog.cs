using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 报表对话框列
    /// </summary>
    [TableAttribute("ReportCustomDialog")]
    [OrderByAttribute("SheetName")]
    [DescAttribute("报表对话框列")]
    public class ReportCustomDialog : LanteTec.Model.Entity
    {

        #region ReportDialogId
        /// <summary>
        /// ReportDialogId
        /// </summary>
        [PKAttribute]
        [DescAttribute("ReportDialogId")]
        public int ReportDialogId { get; set; }
        #endregion

        #region 业务单据标识
        /// <summary>
        /// 业务单据标识
        /// </summary>
        [DescAttribute("业务单据标识")]
        public string SheetType { get; set; }
        #endregion

        #region 业务单据名称
        /// <summary>
        /// 业务单据名称
        /// </summary>
        [TitleAttribute]
        [DescAttribute("业务单据名称")]
        public string SheetName { get; set; }
        #endregion

        #region 反射单据程序类
        /// <summary>
        /// 反射单据程序类
        /// </summary>
        [DescAttribute("反射单据程序类")]
        public string ReflectClass { get; set; }
        #endregion

        #region 备用Int类型字段1
        /// <summary>
        /// 备用Int类型字段1
        /// </summary>
        [DescAttribute("备用Int类型字段1")]
        public int IntExtendOne { get; set; }
        #endregion

        #region 备用Int类型字段2
        /// <summary>
        /// 备用Int类型字段2
        /// </summary>
        [DescAttribute("备用Int类型字段2")]
        public int IntExtendTwo { get; set; }
        #endregion

        #region 备用String类型字段1
        /// <summary>
        /// 备用String类型字段1
        /// </summary>
        [DescAttribute("备用String类型字段1")]
        public string StrExtendOne { get; set; }
        #endregion

        #region 备用String类型字段2
        /// <summary>
        /// 备用String类型字段2
        /// </summary>
        [DescAttribute("备用String类型字段2")]
        public string StrExtendTwo { get; set; }
        #endregion
    }
}
