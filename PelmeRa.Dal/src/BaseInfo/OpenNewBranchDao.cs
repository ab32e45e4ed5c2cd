/*
 * Sets up a new branch from a primary one. It can check whether the target already has branch
 * prices or appears in branch-specific promotion sheets, replace its item branch prices with a
 * copy of the primary branch's rows, and remove it from those promotion sheets. Promotion.BranchId
 * holds a comma-wrapped list such as ",A,B,", and every promotion query here matches it against
 * ",X,".
 */
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 新开门店: 复制主门店的价格与促销
    /// </summary>
    public class OpenNewBranchDao : BaseDao
    {
        /// <summary>
        /// Null values are sent as an empty string, so every parameter has a value.
        /// </summary>
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <summary>
        /// 1: 目标门店已在某张门店促销单的门店列表(",X,")中; 0: 没有
        /// </summary>
        public int IsCopyPriceToTargetBranch(string targetBranchId)
        {
            // Only sheets with BranchFlag '1' carry a branch list. Wrapping the id in commas keeps
            // "01" from matching inside ",101,".
            string sql = "select count(1) from Promotion where BranchFlag='1' and BranchId like '%,'+@BranchId+',%'";
            return BaseUtil.VarToInt(this.Context.GetScalar(sql, CreateParameter("@BranchId", BaseUtil.VarToStr(targetBranchId).Trim()))) > 0 ? 1 : 0;
        }

        /// <summary>
        /// 目标门店的商品门店价改为主门店的一份副本
        /// </summary>
        public void CopyItemBranchFromPrimaryBranch(string primaryBranch, string targetBranchId)
        {
            // The delete and the insert run as one batch, so the target ends up with exactly the
            // primary branch's rows. If the primary branch has none, the target is left with none.
            string sql = @"delete from ItemBranch where BranchId=@TargetBranchId;
                insert into ItemBranch(BranchId,ItemId,PurchasePrice,SalesPrice,RetailPrice,MinRetailPrice,VipPrice,DeliveryPrice,ItemStatus,VipPrice2,VipPrice3,VipPrice4,VipPrice5)
                select @TargetBranchId,ItemId,PurchasePrice,SalesPrice,RetailPrice,MinRetailPrice,VipPrice,DeliveryPrice,ItemStatus,VipPrice2,VipPrice3,VipPrice4,VipPrice5
                  from ItemBranch where BranchId=@PrimaryBranchId";
            this.Context.Execute(sql, CreateParameter("@PrimaryBranchId", primaryBranch), CreateParameter("@TargetBranchId", targetBranchId));
        }

        /// <summary>
        /// 把目标门店移出所有门店促销单; 只剩它一家的促销单连明细一起删除
        /// </summary>
        public void DeleteAll(string targetBranchId)
        {
            // The order matters. Lines of sheets whose list holds only the target are deleted
            // while their header rows still exist for the subquery, and those headers are deleted
            // next. Only then is the id cut from the remaining lists, so ",A,B," with target A
            // becomes ",B,". Running the update first would turn a single-branch sheet into ","
            // instead of deleting it.
            string sql = @"delete from PromotionEntry where SheetId in (select Id from Promotion where BranchFlag='1' and BranchId=','+@BranchId+',');
                delete from Promotion where BranchFlag='1' and BranchId=','+@BranchId+',';
                update Promotion set BranchId=replace(BranchId,','+@BranchId+',',',') where BranchFlag='1' and BranchId like '%,'+@BranchId+',%'";
            this.Context.Execute(sql, CreateParameter("@BranchId", BaseUtil.VarToStr(targetBranchId).Trim()));
        }

        /// <summary>
        /// 1: 门店已有商品门店价; 0: 没有
        /// </summary>
        public int IsExistBranchPrice(string BranchId)
        {
            return BaseUtil.VarToInt(this.Context.GetScalar("select count(1) from ItemBranch where BranchId=@BranchId", CreateParameter("@BranchId", BranchId))) > 0 ? 1 : 0;
        }
    }
}
