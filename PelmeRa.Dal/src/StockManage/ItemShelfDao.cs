/*
 * Queries the ItemShelf table for shelf pickers. IsUsed finds references from stocktaking,
 * receiving and delivery rows. The tree variants return Id, Name, ParentId and count rows, either
 * flat or grouped under branches. IsExistShelfId checks whether a shelf Id already exists in a
 * branch.
 */
namespace PelmeRa.Dal.StockManage
{
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using System.Data;
    using System.Data.SqlClient;
    using System.Runtime.CompilerServices;

    public partial class ItemShelfDao : BaseDao
    {
         // Methods
        public IDataReader IsUsed(string itemShelfId, string branchId)
        {
            // Unions the three sources that hold the shelf. The branch is taken from
            // Stocktaking.BranchId, the receiving note's BranchId, and the delivery's DCBranchId.
            // Any returned row means the shelf is referenced in that branch.
            string sql = string.Format(@"SELECT Id,ItemShelfId FROM Stocktaking WHERE ItemShelfId = {0} AND BranchId = {1}
                            UNION ALL
                            SELECT re.SheetId,re.ItemShelfId FROM dbo.ReceivingNoteEntry re LEFT JOIN ReceivingNote r ON r.Id = re.SheetId WHERE re.ItemShelfId = {0} AND r.BranchId={1}
                            UNION ALL
                            SELECT de.SheetId,de.ItemShelfId FROM dbo.DeliveryEntry de LEFT JOIN Delivery d ON d.Id = de.SheetId WHERE ItemShelfId = {0} AND d.DCBranchId ={1} ", SqlUtil.GetSQLValue(itemShelfId), SqlUtil.GetSQLValue(branchId));
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        public IDataReader ListForTree()
        {
            // A flat list with the shelf Id as both key and name. DISTINCT merges equal Ids from
            // different branches.
            string sql = "select distinct Id,Id as Name,'' as ParentId,0 as count from ItemShelf";
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        public IDataReader ListForTreess()
        {
            // Name is the part of Id before the first '|', or the whole Id when there is none. For
            // example, "A01|3" becomes "A01".
            string sql = "select Id,case CHARINDEX('|',Id) when 0 then Id else substring(Id,1,CHARINDEX('|',Id)-1) end as Name,'' as ParentId,0 as count from ItemShelf";
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        public IDataReader ListForTree2()
        {
            // Two-level tree. Branch nodes have Id equal to ParentId, so they become roots with
            // ParentId '' and carry their shelf count. Shelf nodes use UniquenessStr as key,
            // BranchId as parent and count NULL.
            string sql = "select Id,Name,(case when b.Id=b.ParentId then '' else b.ParentId end) as ParentId,\r\n(case when b.ParentId=b.Id then t.countA else NULL end) as count from (\r\n(\r\nselect UniquenessStr as Id,Name,BranchId as ParentId from ItemShelf  \r\n               union \r\nselect distinct BranchId as Id,b.Name as Name,BranchId as ParentId from ItemShelf\r\nleft join Branch b on ItemShelf.BranchId = b.Id\r\n) as b\r\nleft join \r\n(select isnull(ParentId,'') as ParentId,count(ParentId) as countA \r\nfrom (select Id,Name,BranchId as ParentId from ItemShelf ) as a\r\ngroup by ParentId) as t \r\non b.ParentId = t.ParentId)";
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        public IDataReader ListForTree3()
        {
            // Same tree as ListForTree2, but each shelf node shows its Id as the name.
            string sql = "select Id,Name,(case when b.Id=b.ParentId then '' else b.ParentId end) as ParentId,\r\n(case when b.ParentId=b.Id then t.countA else NULL end) as count from (\r\n(\r\nselect UniquenessStr as Id,Id as Name,BranchId as ParentId from ItemShelf  \r\n               union \r\nselect distinct BranchId as Id,b.Name as Name,BranchId as ParentId from ItemShelf\r\nleft join Branch b on ItemShelf.BranchId = b.Id\r\n) as b\r\nleft join \r\n(select isnull(ParentId,'') as ParentId,count(ParentId) as countA \r\nfrom (select Id,Name,BranchId as ParentId from ItemShelf ) as a\r\ngroup by ParentId) as t \r\non b.ParentId = t.ParentId)";
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        public IDataReader ListForTree4()
        {
            // Same tree, but each shelf node is keyed by its Id and named by the part before the
            // first '|'.
            string sql = "select Id,Name,(case when b.Id=b.ParentId then '' else b.ParentId end) as ParentId,\r\n(case when b.ParentId=b.Id then t.countA else NULL end) as count from (\r\n(\r\nselect Id as Id,case CHARINDEX('|',Id) when 0 then Id else substring(Id,1,CHARINDEX('|',Id)-1) end as Name,BranchId as ParentId from ItemShelf  \r\n               union \r\nselect distinct BranchId as Id,b.Name as Name,BranchId as ParentId from ItemShelf\r\nleft join Branch b on ItemShelf.BranchId = b.Id\r\n) as b\r\nleft join \r\n(select isnull(ParentId,'') as ParentId,count(ParentId) as countA \r\nfrom (select Id,Name,BranchId as ParentId from ItemShelf ) as a\r\ngroup by ParentId) as t \r\non b.ParentId = t.ParentId)";
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        public IDataReader ListForTreeByWhere(string where)
        {
            // The ListForTree3 tree with the caller's fragment appended. The fragment must begin
            // with "and" and refer to the derived tables b and t.
            string sql = "select Id,Name,(case when b.Id=b.ParentId then '' else b.ParentId end) as ParentId,\r\n(case when b.ParentId=b.Id then t.countA else NULL end) as count from (\r\n(\r\nselect UniquenessStr as Id,Id as Name,BranchId as ParentId from ItemShelf  \r\n               union \r\nselect distinct BranchId as Id,b.Name as Name,BranchId as ParentId from ItemShelf\r\nleft join Branch b on ItemShelf.BranchId = b.Id\r\n) as b\r\nleft join \r\n(select isnull(ParentId,'') as ParentId,count(ParentId) as countA \r\nfrom (select Id,Name,BranchId as ParentId from ItemShelf ) as a\r\ngroup by ParentId) as t \r\non b.ParentId = t.ParentId) where 1=1 " + where;
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        public IDataReader ListForTrees()
        {
            // Pairs each shelf's UniquenessStr key with its Id as the display name, with no parent
            // column.
            string sql = "select UniquenessStr as Id,Id as Name from ItemShelf";
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        public bool IsExistShelfId(string BranchId, string Id)
        {
            string sql;
            sql = "select count(*) from ItemShelf a where a.BranchId=@BranchId and a.Id=@Id";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@BranchId", (object)BranchId ?? string.Empty),
                new SqlParameter("@Id", (object)Id ?? string.Empty)
            };
            // Null arguments are compared as empty strings, and any count above zero means the
            // shelf Id exists.
            if (BaseUtil.VarToInt(base.Context.GetScalar(sql, parameters)) == 0)
            {
                return false;
            }
            return true;
        }
    }
}
