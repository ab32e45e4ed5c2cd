/*
 * Supports opening a new branch. It finds the promotions that currently apply to a primary branch
 * and hands branch copying, deletion and price-existence checks to OpenNewBranchDao. The class's
 * entity type is PromotionM, and GetValues lists through PromotionMBiz.Proxy.
 */
using System;
using System.Collections.Generic;

using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// OpenNewBranch业务逻辑组件。
    /// </summary>
    public class OpenNewBranchBiz : EntityBiz<OpenNewBranchBiz, PromotionM>
    {
        public virtual List<PromotionM> GetValues(string primaryBranch)
        {
            EntityParams p = new EntityParams();
            // Keeps promotions whose three flags are '1' and whose date range covers today,
            // compared as yyyy-mm-dd text through style 120. BranchId must hold the branch between
            // commas, so ",01,02," matches "01" but not "1".
            p.SqlFilter = string.Format(@" a.BranchFlag='1' and a.ApproveFlag='1' and a.EffectFlag='1' 
                        and (a.BeginDate<=convert(char(10), getdate(), 120) and a.EndDate>=convert(char(10), getdate(), 120))
                        and a.BranchId like '%,{0},%'", (primaryBranch ?? string.Empty).Replace("'", "''"));
            return PromotionMBiz.Proxy.ListByParams(p);
        }

        public virtual int IsCopyPriceToTargetBranch(string targetBranchId)
        {
            return Get<OpenNewBranchDao>().IsCopyPriceToTargetBranch(targetBranchId);
        }

        public virtual void CopyItemBranchFromPrimaryBranch(string primaryBranch, string targetBranchId)
        {
            Get<OpenNewBranchDao>().CopyItemBranchFromPrimaryBranch(primaryBranch, targetBranchId);
        }

        public virtual void DeleteAll(string targetBranchId)
        {
            Get<OpenNewBranchDao>().DeleteAll(targetBranchId);
        }

        public virtual int IsExistBranchPrice(string BranchId)
        {
            return Get<OpenNewBranchDao>().IsExistBranchPrice(BranchId);
        }
    }
}
