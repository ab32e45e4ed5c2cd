/*
 * Approves item-eliminate sheets, and checks items against a sheet through ItemEliminateDao,
 * returning the reader as a DataTable.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;


using PelmeRa.Model.BaseInfo;
using System.Data;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// ItemEliminate业务逻辑组件。
    /// </summary>
    public class ItemEliminateBiz : EntityBiz<ItemEliminateBiz, ItemEliminate>
    {

        #region 审批处理
        /// <summary>
        /// 审批处理
        /// </summary>
        /// <param name="sheetNo">sheetNo编号</param>
        /// <param name="isApprove">是否审批</param>
        /// <param name="userNo">userNo编号</param>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // The approval record is written first and the sheet's maximum stage is set next. Only
            // then does the ApproveItemEliminate procedure run with ItemStatus "2", all under the
            // Transaction attribute.
            Session.Approve<ItemEliminate>(sheetNo, userNo);

            BizShare.SetMaxStage(this, sheetNo);

            ApproveItemEliminate myProc = new ApproveItemEliminate();

            myProc.SheetId = sheetNo;
            myProc.ItemStatus = "2";

            Session.ExecProc(myProc);
        }
        #endregion

        public virtual DataTable CheckItem(string Id, string SheetId)
        {
            return DbUtil.ConvertTable(Get<ItemEliminateDao>().CheckItem(Id, SheetId));
        }
    }
}
