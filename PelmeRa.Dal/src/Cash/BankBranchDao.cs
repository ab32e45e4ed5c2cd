/*
 * Maintains the BankBranch link table that ties banks to stores. Links are inserted one bank-store
 * pair at a time and removed for a whole bank at once. They are read back in three ways: per bank
 * with store details, per store with bank names, or all together. Every statement sends its ids as
 * SqlParameters, and a null id is sent as an empty string rather than as a database null.
 */
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;


namespace PelmeRa.Dal.Cash
{
    /// <summary>
    /// 银行信息Dao
    /// </summary>
    public class BankBranchDao:BaseDao
    {
        #region 银行信息管理--插入银行门店数据

        /// <summary>
        /// 银行信息管理--插入银行门店数据
        /// </summary>
        public void BankBranchInsert(string BankId, string BranchId)
        {
             //sql语句
            string sql = @"insert into BankBranch (BankId,BranchId) values (@BankId,@BranchId) ";

             //插入
            Context.Execute(sql, new SqlParameter[]
            {
                new SqlParameter("@BankId", BankId ?? ""),
                new SqlParameter("@BranchId", BranchId ?? "")
            });
        }

        #endregion

        #region 银行信息管理--删除银行门店对应表

        /// <summary>
        /// 银行信息管理--删除银行 BankId ：银行Id
        /// </summary>
        public void Delete(string BankId)
        {
            // Removes every store link of the given bank in one statement. No member here removes
            // a single bank-store pair.
            this.Context.Execute("delete from BankBranch where BankId=@BankId ", new SqlParameter[] { new SqlParameter("@BankId", BankId ?? "") });
        }

        #endregion

        #region 银行信息管理--获取银行门店关系数据

        /// <summary>
        /// 银行信息管理--获取银行门店关系数据 BankId：银行Id
        /// </summary>
        public IDataReader GetBankBranch(string BankId)
        {
            // The left joins keep a link row even when its Branch row or its Property entry is
            // missing; BranchName, Addr and PropertyName then come back null. The DictTable
            // subquery narrows the dictionary to the Property type, so OptionId is matched only
            // within that type.
            string sql = @"select a.FlowId,
                a.BranchId as BranchId,
                b.Name as BranchName,
                d.Name as PropertyName,
                b.Addr as Addr
                from BankBranch a
                left outer join 
                Branch b on b.Id = a.BranchId  
                left outer join 
                (select OptionId as Id, OptionName as Name from DictTable where DictType = 'Property')
                 d on d.Id=b.Property 
                 where  a.BankId=@BankId ";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@BankId", BankId ?? "") });
        }

        /// <summary>
        /// 银行信息管理--零售侧pos机获取门店银行信息
        /// </summary>
        public IDataReader GetBankBranchByBranchId(string BranchId)
        {
            // The inner join drops links whose bank has no Bank row. rtrim strips trailing spaces,
            // so a stored 'B01  ' is returned as 'B01'.
            string sql = @"select a.FlowId,
                rtrim(a.BankId) as BankId,
                rtrim(b.Name) as BankName
                 from BankBranch a
                join Bank b on b.Id = a.BankId  
                 where  a.BranchId=@BranchId ";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@BranchId", BranchId ?? "") });
        }


        /// <summary>
        /// 银行信息管理--获取门店数据
        /// </summary>
        public IDataReader GetBankBranch()
        {
            // Returns the same columns as GetBankBranchByBranchId but with no store filter, so a
            // bank linked to three stores appears three times.
            string sql = @"select a.FlowId,
                rtrim(a.BankId) as BankId,
                rtrim(b.Name) as BankName
                 from BankBranch a
                join Bank b on b.Id = a.BankId  ";
            return this.Context.GetRecordReader(sql);
        }

        #endregion

    }
}
