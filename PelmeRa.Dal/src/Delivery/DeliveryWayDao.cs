/*
 * Reads and writes the branches a delivery way visits, stored in DeliveryWayEntry as (way Id,
 * Sequence, BranchId). A way's list can be replaced by calling DeleteEntries and then InsertEntry
 * once per branch. It also checks whether a branch is on another way and counts the loading sheets
 * that point at a way.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Delivery
{
    /// <summary>
    /// 配送路线及其途经机构
    /// </summary>
    public partial class DeliveryWayDao : BaseDao
    {
        /// <summary>
        /// 路线途经的机构, 按顺序
        /// </summary>
        public IDataReader ListEntries(string wayId)
        {
            // The left join keeps entries whose branch no longer exists, with a null BranchName.
            string sql = @"select a.Sequence, a.BranchId, c.Name BranchName from DeliveryWayEntry a
                        left join Branch c on c.Id = a.BranchId where a.Id = @Id order by a.Sequence";
            return Context.GetRecordReader(sql, new SqlParameter("@Id", wayId ?? ""));
        }

        public int DeleteEntries(string wayId)
        {
            return Context.Execute("delete from DeliveryWayEntry where Id = @Id", new SqlParameter("@Id", wayId ?? ""));
        }

        public int InsertEntry(string wayId, int sequence, string branchId)
        {
            return Context.Execute("insert into DeliveryWayEntry(Id, Sequence, BranchId) values(@Id, @Sequence, @BranchId)",
                new SqlParameter("@Id", wayId ?? ""), new SqlParameter("@Sequence", sequence), new SqlParameter("@BranchId", branchId ?? ""));
        }

        /// <summary>
        /// 机构是否已在别的路线上
        /// </summary>
        public bool IsBranchOnOtherWay(string wayId, string branchId)
        {
            // The way's own entries are excluded, so saving a way again does not report its own
            // branches as taken.
            return BaseUtil.VarToInt(Context.GetScalar("select count(1) from DeliveryWayEntry where BranchId = @BranchId and Id <> @Id",
                new SqlParameter("@BranchId", branchId ?? ""), new SqlParameter("@Id", wayId ?? ""))) > 0;
        }

        /// <summary>
        /// 引用此路线的装车单数
        /// </summary>
        public int CountLoadingSheets(string wayId)
        {
            return BaseUtil.VarToInt(Context.GetScalar("select count(1) from LoadingSingle where DeliveryWayId = @Id",
                new SqlParameter("@Id", wayId ?? "")));
        }
    }
}
