/*
 * Holds a shared helper that sets a document's final approval stage. It reads the document's
 * branch and class value, asks MultipleApproveTemplateBiz for the highest stage that matches, and
 * writes that stage back through MiscDao.
 */
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;
using System;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 共型业务厍
    /// </summary>
    public class BizShare
    {
   
        #region  设置审核结点
        /// <summary>
        /// 设置单据的最终审核节点。
        /// </summary>
        public static void SetMaxStage(BizObject biz, string sheetId)
        {
            string sheetType = sheetId.Substring(0, 2).ToUpper();
            int amt = 0;
            string branchId = "";
            string classId = "";
            string classValue = "";
            // The ref locals start empty or zero and are filled by the DAO from the sheet Id
            // before the template lookup uses them.
            biz.Get<MiscDao>().GetBranchAndStage(sheetId, ref branchId, ref amt, ref classId, ref classValue);
            int stageId = MultipleApproveTemplateBiz.Proxy.GetMaxStageIdOfSheetByAmt(sheetId, branchId, classValue);
            // A negative result leaves the sheet's stage untouched; for example, 3 is written back
            // but -1 is not.
            if (stageId >= 0)
            {
                biz.Get<MiscDao>().SetSheetStageId(sheetId, stageId);
            }
        }
        #endregion
    }
}
