/*
 * Exposes queries that return PBranch lists. Each method passes its arguments unchanged to the
 * matching PBranchDao method, obtained through base.Get. Session.ListFrom then maps the DAO's
 * result into PBranch objects. No filtering or paging logic runs here. That work stays in the DAO.
 */
using System.Collections.Generic;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class PBranchBiz : DataBiz<PBranchBiz>
    {
        public virtual List<PBranch> ListByParams(IPagerInfo info, string fieldName, string fieldValue, string OperId, string SqlFilter)
        {
            // The pager info, field name/value pair, OperId and SqlFilter are passed to the DAO as
            // given.
            return (this.Session.ListFrom<PBranch>(base.Get<PBranchDao>().listByParamsD(info, fieldName, fieldValue, OperId, SqlFilter)));
        }

        public virtual List<PBranch> ListByParamsVip(IPagerInfo info, string fieldName, string fieldValue, string OperId, string SqlFilter)
        {
            return (this.Session.ListFrom<PBranch>(base.Get<PBranchDao>().listByParamsVipD(info, fieldName, fieldValue, OperId, SqlFilter)));
        }
        /// <summary>
        /// Same as ListByParams, except that BranchId goes to the DAO as an extra argument.
        /// </summary>
        public virtual List<PBranch> ListByParamsExceptSelf(IPagerInfo info, string fieldName, string fieldValue, string OperId, string SqlFilter, string BranchId)
        {
            return (this.Session.ListFrom<PBranch>(base.Get<PBranchDao>().listByParamsDExceptSelf(info, fieldName, fieldValue, OperId, SqlFilter, BranchId)));
        }

        /// <summary>
        ///  按人员读取单位
        /// </summary>
        public virtual List<PBranch> listGetBranch(string OperId)
        {
            return (this.Session.ListFrom<PBranch>(base.Get<PBranchDao>().listGetBranch(OperId)));
        }

    }
}
