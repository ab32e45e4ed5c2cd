/*
 * Stores the main print settings for one page class: the title and its font size, the content font
 * size, barcode visibility, paper type and size, the branch it applies to and a print code.
 * Details carries the PrintFieldSetting rows that belong to it.
 */
using System.Collections.Generic;
using System.Data.Common;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 单据打印主设置
    /// </summary>
    [TableAttribute("PrintMainSetting"), DescAttribute("单据打印主设置")]
    public class PrintMainSetting : Entity
    {
        #region 字段

        [PK, DescAttribute("ID")]
        public int Id { get; set; }

        [DescAttribute("页面类名称")]
        public string PageClassName { get; set; }


        [DescAttribute("标题")]
        public string Title { get; set; }

        /// <summary>
        /// 标题字体大小
        /// </summary>
        [DescAttribute("标题字体大小")]
        public int TitleFontSize { get; set; }

        /// <summary>
        /// 是否打印条码
        /// </summary>
        [DescAttribute("是否打印条码")]
        public string BarCodeVisiblity { get; set; }


        [DescAttribute("默认字体大小")]
        public int ContentFontSize { get; set; }

        [DescAttribute("打印纸张")]
        public string DefaultPageSizeType { get; set; }

        [DescAttribute("打印纸张宽度")]
        public int DefaultPageWidth { get; set; }

        [DescAttribute("打印纸张高度")]
        public int DefaultPageHeight { get; set; }

        [DescAttribute("适用机构")]
        public string AppliedBranchId { get; set; }

        [DescAttribute("打印编码")]
        public string PrintCode { get; set; }

        /// <summary>
        /// 字段设置信息
        /// </summary>
        [DescAttribute("字段设置信息"), OneToMany("RptId")]
        public List<PrintFieldSetting> Details
        {
            // Reads the child rows through GetChildren under the key "Details"; OneToMany("RptId")
            // links them by PrintFieldSetting.RptId to this Id.
            get { return base.GetChildren<PrintFieldSetting>("Details"); }
            // Hands the assigned list to SetChildren under the same "Details" key that the getter
            // reads.
            set { base.SetChildren("Details", value); }
        }
        #endregion
    }
}
