/*
 * Maintains a sheet's branch grants, the rows the approval code reads to decide which branches a
 * scheme plan or cancellation covers, with "*" for all branches. Saving replaces a sheet's grants
 * wholesale: it deletes them, then inserts the new ones. The query methods turn DAO readers into
 * DataTables.
 */
using System.Data;
using System.Collections.Generic;
using PelmeRa.Bll;
using PelmeRa.Model.Vip;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Dal.Vip;

namespace PelmeRa.Bll.Vip
{
	public class SheetBranchGrantBiz : EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>
	{
        /// <summary>
        /// Runs under the transaction attribute. The delete comes first, so the sheet ends up with
        /// exactly the listed branches. An empty list leaves the sheet with no grants, and
        /// duplicate ids are inserted as given.
        /// </summary>
        [LanteTec.Bll.TransactionAttribute]
        public virtual void InsertSheetBranchGrant(string SheetId, string SheetType, List<string> BranchId)
        {
            //先批量删除先前对应数据
            this.Get<SheetBranchGrantDao>().delete(SheetId);
            foreach (string huizong in BranchId)
            {
                this.Get<SheetBranchGrantDao>().InsertSheetBranchGrant(SheetId, SheetType, huizong);
            }
        }

        #region 为第三方服务商添加“全部分店”的情况 
        /// <summary>
        /// 为第三方服务商添加“全部分店”的情况 
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="SheetType"></param>
        /// <param name="BranchId"></param>
        public virtual void InsertSheetBranchGrantZero(string SheetId, string SheetType, string BranchId)
        {
            // The same delete-then-insert replacement with a single branch id, but this method
            // carries no transaction attribute.
            this.Get<SheetBranchGrantDao>().delete(SheetId);
            this.Get<SheetBranchGrantDao>().InsertSheetBranchGrant(SheetId, SheetType, BranchId);
        }
        #endregion

        #region 根据sheetId查询分店控制单
        /// <summary>
        /// 根据sheetId查询分店控制单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual DataTable SelectSheetBranchGrant(string id)
        {
            // The approval methods of the plan and cancel sheets read BranchId from each row of
            // this table.
            return DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().SelectSheetBranchGrant(id));
        }

        #endregion

        #region 根据主单编号及分店编号查询分店控制单
        /// <summary>
        /// 根据主单编号及分店编号查询分店控制单
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public virtual DataTable SelectDtBySheetBranchGrantBranchId(string SheetId, string BranchId)
        {
            return DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().SelectDtBySheetBranchGrantBranchId(SheetId, BranchId));
        }

        #endregion

        #region 分店控制查询分店表
        /// <summary>
        /// 分店控制查询分店表
        /// </summary>
        /// <returns></returns>
        public virtual DataTable SelectBranch()
        {
            return DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().SelectBranch());
        }
        #endregion

        #region 批量保存分店控制
        /// <summary>
        /// 批量保存分店控制
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="list"></param>
        public virtual void BatchSave(string sheetId, List<SheetBranchGrant> list)
        {
            this.Get<SheetBranchGrantDao>().BatchSave(sheetId, list);
        }
        #endregion

    }
}
