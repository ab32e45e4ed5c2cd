/*
 * Deletes a plan's branch rows, and counts how many distinct delivery centres serve a
 * semicolon-separated set of branches.
 */
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
namespace PelmeRa.Dal.Purchase
{
    public class PurchasePalnBranchDao : BaseDao
    {
        public void DeleteBranch(string sheetId)
        {
            string sql = "delete PurchasePalnBranch where SheetId=@SheetId  ";
            Context.Execute(sql, new SqlParameter("@SheetId", sheetId ?? ""));
        }

        /// <summary>
        /// 获得配送中心的个数
        /// </summary>
        public int GetDeliveryBranch(string branch)
        {
            // The ids are turned into a quoted IN list: "B1;B2;" becomes 'B1','B2','', since the
            // closing quote adds a final empty literal. Empty pieces are skipped and embedded
            // quotes are doubled.
            string[] branchId = branch.Split(';');//先分割出要检查的分店
            string bIds = "'";
            foreach (string b in branchId)
            {
                if (!string.IsNullOrEmpty(b))
                {
                    bIds = bIds + b.Replace("'", "''") + "','";//以逗号隔开，并以单引号括起来
                }
            }
            bIds = bIds + "'";
            //这个逻辑处理的时候，把没有指定配送中心的当作是自定义的
            // (如果是配送中心指定配送中心本身,则配送中心自定义)
            string sql = "select  count(distinct  DeliveryBranchId) as couns from   (" +
                " select case  when isnull(DeliveryBranchId,'')='' then Id else DeliveryBranchId end as DeliveryBranchId from Branch where  id in({0})) a";
            // A branch with a blank DeliveryBranchId counts as its own centre. So two such
            // branches give 2, while two branches that both point at D1 give 1.
            return BaseUtil.VarToInt(Context.GetScalar(string.Format(sql, bIds)));
        }

    }
}
