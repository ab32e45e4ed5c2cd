/*
 * Records and reads non-business income and expense flows through the sale-database connection.
 * InsertNonBusiness writes each new flow with TransFlag '0', and UpdateTransFlag later sets one
 * flow to '1'. Item names come from the dictionary table, qualified with the wxbase schema name,
 * so these queries depend on the sale connection reaching that database under that name. Every
 * value is passed as an SQLite parameter.
 */
using System.Data;
using System.Data.SQLite;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// 非营业收支 (NonBusinessFlow in the sale database, made by upgrade V10.2019.01.04.01); the
    /// items come from the base DictTable (DictType NonBusinessItem).
    /// </summary>
    public class NonBusinessDao : SQLiteHelper
    {
        public NonBusinessDao()
        {
            // Every query in this class goes through the _Sale helpers, which match this
            // connection setup.
            CreateConnectionString_Sale();
        }

        /// <summary>
        /// Marks a flow as uploaded.
        /// </summary>
        public void UpdateTransFlag(string FlowId)
        {
            // An unknown FlowId updates no rows and raises no error, because the affected count is
            // discarded.
            ExecuteNonQuery_Sale("update NonBusinessFlow set TransFlag='1' where FlowId=@FlowId", new SQLiteParameter("@FlowId", FlowId));
        }

        /// <summary>
        /// The dictionary entries of one type (OptionId, OptionName).
        /// </summary>
        public DataTable GetListByType(string type)
        {
            return ExecuteDataTable_Sale("select OptionId,OptionName from wxbase.DictTable where DictType=@DictType",
                new SQLiteParameter[] { new SQLiteParameter("@DictType", type) });
        }

        public bool InsertNonBusiness(NonBusinessFlow model)
        {
            string sql = @"insert into NonBusinessFlow(BusinessItemId,Amount,PayWay,CoinId,IOFlag,Memo,BranchId,OperId,OperDate,DutyTime,TransFlag)
                           values(@BusinessItemId,@Amount,@PayWay,@CoinId,@IOFlag,@Memo,@BranchId,@OperId,@OperDate,@DutyTime,'0')";
            // Returns true when the insert reports more than zero affected rows.
            return ExecuteNonQuery_Sale(sql,
                new SQLiteParameter("@BusinessItemId", model.BusinessItemId),
                new SQLiteParameter("@Amount", model.Amount),
                new SQLiteParameter("@PayWay", model.PayWay),
                new SQLiteParameter("@CoinId", model.CoinId),
                new SQLiteParameter("@IOFlag", model.IOFlag),
                new SQLiteParameter("@Memo", model.Memo),
                new SQLiteParameter("@BranchId", model.BranchId),
                new SQLiteParameter("@OperId", model.OperId),
                new SQLiteParameter("@OperDate", model.OperDate),
                new SQLiteParameter("@DutyTime", model.DutyTime)) > 0;
        }

        /// <summary>
        /// The flows of one duty day of a branch with their item names; an empty OperId takes every
        /// operator.
        /// </summary>
        public DataTable GetNonBusinessPrintTable(string BranchId, string OperId, string Date)
        {
            // The left join keeps flows that have no dictionary row, and ifnull then shows the raw
            // id. For example, item "X1" with no NonBusinessItem entry prints as "X1".
            string sql = @"select a.FlowId,a.BusinessItemId,ifnull(b.OptionName,a.BusinessItemId) as BusinessItemName,
                                  a.Amount,a.IOFlag,a.PayWay,a.CoinId,a.Memo,a.OperId,a.OperDate
                             from NonBusinessFlow a
                        left join wxbase.DictTable b on b.DictType='NonBusinessItem' and b.OptionId=a.BusinessItemId
                            where a.BranchId=@BranchId and a.DutyTime=@DutyTime";
            if (!string.IsNullOrEmpty(OperId))
            {
                // @OperId is passed below in both cases, so adding or removing this clause needs
                // no change to the parameter list.
                sql += " and a.OperId=@OperId";
            }
            sql += " order by a.FlowId";
            return ExecuteDataTable_Sale(sql, new SQLiteParameter[] {
                new SQLiteParameter("@BranchId", BranchId), new SQLiteParameter("@DutyTime", Date), new SQLiteParameter("@OperId", OperId) });
        }
    }
}
