/*
 * Declares five parameter holders, each deriving from StoredProc and tagged through ProcAttribute
 * with a procedure name string. None holds logic: every constructor is empty, so string fields
 * start null and numeric fields start at zero until a caller assigns them.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// SumAmt and SumAmtNoPM are doubles, so sums carry binary rounding. The four Str fields are
    /// plain strings, and this class fixes no separator for them.
    /// </summary>
    [ProcAttribute("Bi_Pr_Get_POS_Item_byMJ")]
    public class GetPOSItembyMJ : StoredProc
    {
        public string ItemId;
        public string BranchId;
        public string VipId;
        public string MJType;
        /// <summary>
        /// 总金额
        /// </summary>
        public double SumAmt;
        /// <summary>
        /// 顺番累计
        /// </summary>
        public double SumAmtNoPM;
        public string ItemClsIdStr;
        public string ItemBrandIdStr;
        public string ItemPromotionId;
        public string ItemStr;

        public GetPOSItembyMJ()
        {
        }
    }

    /// <summary>
    /// ItemClsStr and ItemBandStr pack several codes into one string. For example, categories 01
    /// and 02 would be passed as 01|n|02.
    /// </summary>
    [ProcAttribute("Rm_Pr_Get_ItemByCheckOutByPJ")]
    public class GetItemByCheckOutByPJ : StoredProc
    {
        public string BranchId;
        public string VipId;
        //选择的商品类别，|n|分隔
        public string ItemClsStr;
        //选择的商品品牌，|n|分隔
        public string ItemBandStr;

        public GetItemByCheckOutByPJ()
        {
        }
    }

    /// <summary>
    /// 获得报表参数
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Proc_Params")]
    public class GetProcParameters : StoredProc
    {
        public string ProcName;
        public string ReportId;
        public GetProcParameters()
        {

        }
    }

    /// <summary>
    /// 获得报表输入框过滤器
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Rpt_TextBox_Filters")]
    public class GetRptTextBoxFilters : StoredProc
    {
        /// <summary>
        /// RptId is an int here, while GetProcParameters takes ReportId as a string, so a caller
        /// filling both must convert between the two.
        /// </summary>
        public int RptId;
        public GetRptTextBoxFilters()
        {

        }
    }

    /// <summary>
    /// 获得报表日期过滤器
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Rpt_Date_Filters")]
    public class GetRptDateFilters : StoredProc
    {
        public int RptId;
        public GetRptDateFilters()
        {

        }
    }

}
