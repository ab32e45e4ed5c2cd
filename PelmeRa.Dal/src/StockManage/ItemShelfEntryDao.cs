/*
 * Checks whether an item is already placed on a given shelf at a branch by another document,
 * joining entries to their ItemShelf header on UniquenessStr to reach the branch.
 */
using System;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data.SqlClient;
namespace PelmeRa.Dal.StockManage
{
    public partial class ItemShelfEntryDao : BaseDao
    {
        public bool IsExistShelfIdItemId(String shelfId, String itemId, string uniquenessStr,string branchId)
        {
            string sql = @"select count(1) from ItemShelfEntry se inner join 
                 ItemShelf s on se.UniquenessStr = s.UniquenessStr where s.BranchId = @BranchId and se.ItemShelfId = @ItemShelfId and se.ItemId = @ItemId and se.UniquenessStr <> @UniquenessStr";
            // Arguments are bound as given, without the empty-string coalescing used elsewhere;
            // the UniquenessStr condition leaves out the caller's own document.
            SqlParameter[] sqlParameters ={new SqlParameter("@ItemShelfId",shelfId),new SqlParameter("@ItemId",itemId),
                                            new SqlParameter("@UniquenessStr",uniquenessStr),new SqlParameter("@BranchId",branchId)};

            return BaseUtil.VarToInt(this.Context.GetScalar(sql, sqlParameters)) > 0;
        }
    }
}
