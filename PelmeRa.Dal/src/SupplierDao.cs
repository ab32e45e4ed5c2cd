/*
 * Provides supplier data access: deletion by id, tree listings for pickers, keyword search, name
 * and salesman lookups, and the highest supplier number under a prefix, which is used to generate
 * the next one. The tree methods return rows shaped as Id, Name, ParentId and count, so one
 * consumer can render either listing. Readers are returned unread to the caller.
 */
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using LanteTec.Dal;
namespace PelmeRa.Dal
{
    public class SupplierDao : BaseDao
    {
        public void Delete(string key)
        {
            Context.Execute("delete from Supplier where Id=" + SqlUtil.GetSQLValue(key));
        }

        /// <summary>
        /// Builds a two-level tree. A root row with Id '0' carries a count of all active suppliers
        /// that have a SaleWay dictionary entry. Below it is one child row per active supplier that
        /// also has a region.
        /// </summary>
        public IDataReader ListForTree(string OperId, string GrantSupplierFlag)
        {

            string strSQL = @"select '0' Id,'供应商' Name,'' as ParentId ,(select COUNT(1) from Supplier, DictTable 
                            where Supplier.SellWay = DictTable.OptionId  
                            and DictTable.DictType = 'SaleWay' and Supplier.Status = '1') as count  
                            Union 
                            select Supplier.Id as Id, Supplier.Name as Name,'0' as ParentId,0 count
                            from Supplier, DictTable,SupplierRegion 
                            where Supplier.SellWay = DictTable.OptionId  
                            and Supplier.SupplierRegionId=dbo.SupplierRegion.Id 
                            and DictTable.DictType = 'SaleWay' and Supplier.Status = '1'
                             ";
            // The appended clause joins the where of the last select, so only the child rows are
            // limited to suppliers granted to OperId. The root count stays unfiltered.
            if (GrantSupplierFlag != "1")
            {
                strSQL += string.Format(" and Supplier.Id IN (SELECT SupplierId FROM dbo.OperatorSupplierGrant WHERE OperId = {0}) ",SqlUtil.GetSQLValue(OperId));
            }


            return Context.GetRecordReader(strSQL);
        }

        public IDataReader Search(string key)
        {
            // Matches an exact id, or a name or mnemonic code containing the key. A null key
            // searches with an empty string, and like '%%' then matches every non-null name.
            string hql = "select Id from Supplier where Id=@key or MnemonicCode like '%'+@key+'%' or Name like '%'+@key+'%'";
            return Context.GetRecordReader(hql, new SqlParameter[] { new SqlParameter("@key", key ?? "") });
        }

        public string GetMaxSupplierNo(string no, int autoIdLength)
        {
            // Treats the last autoIdLength characters of an Id as its serial and the rest as its
            // prefix. SQL Server SUBSTRING starting at position 0 returns one character fewer than
            // the requested length. So with autoIdLength 4, Id A010023 (length 7) gives
            // substring(Id,0,4) = A01, which is compared with no.
            string strSEQL = "select max(Id) from Supplier where substring(Id,0,len(rtrim(Id))-" + (autoIdLength-1).ToString() + ")= "
                +SqlUtil.GetSQLValue(no)+" and len(Id)>="+autoIdLength.ToString();
            return BaseUtil.VarToStr(Context.GetScalar(strSEQL));
        }


        public IDataReader GetAllIds()
        {
            string strSQL = "select Id from Supplier";
            return Context.GetRecordReader(strSQL);
        }

        /// <summary>
        /// 获取所有供应商Id，名称
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllSupplierNames()
        {
            string strSQL = "select Id,Name from Supplier";
            return Context.GetRecordReader(strSQL);
        }

        /// <summary>
        /// 供应商对应的业务员
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        public string SupplierSalesMan(string SupplierId)
        {
            // Returns the salesman of the supplier through BaseUtil.VarToStr.
            string sql = " select SalesMan from Supplier where Id ="+SqlUtil.GetSQLValue(SupplierId);
            return BaseUtil.VarToStr(Context.GetScalar(sql));
        }


        /// <summary>
        /// 得到供应商全部列表
        /// </summary>
        /// <param name="sqlFiler"></param>
        /// <returns></returns>
        public IDataReader ListForTreeAsyn(string sqlFiler)
        {
            // sqlFiler is raw SQL text for the where clause. Empty or null becomes 1=1, so every
            // supplier is listed, each named as [Id]Name.
            if (string.IsNullOrEmpty(sqlFiler))
            {
                sqlFiler = " 1=1 ";
            }
            string strSQL = string.Format(@" select
                            Id,
                            '['+rtrim(Id)+']'+Name as Name,                     
                            '' as ParentId,
                            0 as count from Supplier where 1=1 and  {0}",sqlFiler); 

            return Context.GetRecordReader(strSQL);

        }
    }
}
