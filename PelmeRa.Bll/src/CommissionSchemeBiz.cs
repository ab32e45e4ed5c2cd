/*
 * Loads commission scheme records, either as a filtered page or one scheme by Id, by mapping
 * CommissionSchemeDao queries through the session. It also issues new document numbers through a
 * PGetSheetNo procedure object.
 */
using System.Collections.Generic;
using System;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Dal.Retail;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 渠道提成相关业务  
    /// </summary>
    public class CommissionSchemeBiz : EntityBiz<CommissionSchemeBiz, CommissionSchemeM>
    {
        /// <summary>
        /// 获取方案信息
        /// </summary>
        public virtual List<CommissionSchemeM> GetCommissionSchemeInfo(IPagerInfo PagerInfo, string SqlFilter)
        {
            try
            {
                // The paging info and the SQL filter go to the DAO unchanged, and any exception
                // from the query or the mapping reaches the caller.
                return this.Session.ListFromFree<CommissionSchemeM>(this.Get<CommissionSchemeDao>().GetCommissionSchemeInfo(PagerInfo, SqlFilter));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取当前单据号
        /// </summary>
        public virtual string GetSheetNo(string sheetType,string OperBranchId)
        {
            PGetSheetNo prod = new PGetSheetNo();
            prod.SheetType = sheetType;
            prod.OperBranchId = OperBranchId;
            Session.ExecProc(prod);
            // SheetNo is read from the procedure object only after ExecProc has run it, using the
            // sheet type and operating branch set above.
            return prod.SheetNo;
        }


        /// <summary>
        /// 获取方案信息
        /// </summary>
        public virtual List<CommissionSchemeM> GetSchemeInfoById(string SchemeId)
        {
            return this.Session.ListFromFree<CommissionSchemeM>(this.Get<CommissionSchemeDao>().GetSchemeInfoByIdDao(SchemeId));
        }
    }
}
