/*
 * Finds the grant row that links one operator to one branch by building a SQL filter on BranchId
 * and OperId and passing it to Session.SearchByParams.
 */
using System;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll.SysManagement
{
    public class OperatorBranchGrantBiz : EntityBiz<OperatorBranchGrantBiz, OperatorBranchGrant>
    {
        #region 根据门店和操作员ID 取店员表数据
        public virtual OperatorBranchGrant SearchByBranchId(string BranchId, string OperId)
        {
            BranchId = BaseUtil.VarToStr(BranchId); 

            EntityParams QueryParams = new EntityParams();
            // Both values have their single quotes doubled by QuoteSql before being placed inside
            // quotes. Only BranchId goes through VarToStr, and a null OperId concatenates as an
            // empty string, giving OperId=''.
            QueryParams.SqlFilter = "BranchId='" + QuoteSql(BranchId) + "'" +
                                    " and OperId='" + QuoteSql(OperId) + "'";

            return Session.SearchByParams<OperatorBranchGrant>(QueryParams);
        }
        #endregion

        private static string QuoteSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
