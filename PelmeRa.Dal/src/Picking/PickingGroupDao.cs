/*
 * Checks picking-group membership. It finds operators or items already assigned to a picking group
 * other than the given one, tests whether an operator's group contains an item, and checks for
 * pending split-pick rows. It also keeps one tracing row per picking number.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Picking
{
    /// <summary>
    /// 拣货小组Dao
    /// </summary>
    public class PickingGroupDao : BaseDao
    {
        /// <summary>
        /// 查询拣货小组人员里的是否存在已经在拣货列表
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        public IDataReader existsPickingOper(string pickingno, string operId)
        {
            // operId is a list joined by "','". For example, "A01','A02" splits into A01 and A02,
            // and each id becomes its own parameter @OperId0, @OperId1 in the IN list. A null
            // gives one empty id.
            string[] operIds = (operId ?? "").Split(new string[] { "','" }, StringSplitOptions.None);
            SqlParameter[] prams = new SqlParameter[operIds.Length + 1];
            prams[0] = new SqlParameter("@PickingNo", pickingno ?? "");
            string inList = "";
            for (int i = 0; i < operIds.Length; i++)
            {
                inList += (i > 0 ? "," : "") + "@OperId" + i;
                prams[i + 1] = new SqlParameter("@OperId" + i, operIds[i]);
            }
            // Returns operator rows in groups other than pickingno; OperatoeId is the column name
            // as stored in the table.
            string sqlString = @"select Picking_no,OperatoeId from PickingOperator where Picking_no<>@PickingNo and OperatoeId in (" + inList + ")";
            return Context.GetRecordReader(sqlString, prams);
        }
        /// <summary>
        /// 查询拣货小组货号里的是否存在已经在拣货列表
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public IDataReader existsPickingItem(string pickingno, string itemIds)
        {
            // itemIds is inserted as a complete boolean condition inside the parentheses, so the
            // caller must supply the whole predicate.
            string sqlString = @"select * from PickingItem where Picking_no<>@PickingNo and (" + itemIds + ")";
            SqlParameter[] prams = { new SqlParameter("@PickingNo", pickingno ?? "") };
            return Context.GetRecordReader(sqlString, prams);
        }

        /// <summary>
        /// 查询拣货小组人员是否存在拣货明细里
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public bool IfExistsByOperIdAndItemId(string operId, string itemId)
        {
            // Because ItemId is tested in WHERE, operator rows with no matching item are filtered
            // out, and the count is above zero only when the operator's group holds that item.
            string sqlstr = @"select count(0) from PickingOperator a 
                            left join PickingItem b on a.Picking_no=b.Picking_no
                            where a.OperatoeId=@OperId and ItemId=@ItemId ";
            SqlParameter[] prams = {
                                    new SqlParameter("@OperId", operId ?? ""),
                                    new SqlParameter("@ItemId", itemId ?? "")
                                   };
            return Convert.ToInt32(Context.GetScalar(sqlstr, prams)) > 0;
        }

        /// <summary>
        /// 判断是否存在拆零出货的数据
        /// </summary>
        /// <returns></returns>
        public bool HasPickItem()
        {
            // Counts PickBranchItem rows with Pick_Status '1' whose Flag is null or empty.
            string sqlstr = @"select count(0) from PickBranchItem WHERE Pick_Status='1' and ISNULL(Flag,'')=''";
            return Convert.ToInt32(Context.GetScalar(sqlstr)) > 0;
        }

        public void UpdatePickingTracing(string key, string func)
        {
            // Delete-then-insert in one batch keeps a single row per picking number, holding the
            // latest Func and the server's current time.
            string sqlstr = @"delete from PickingTracing where PickingNo=@Key;insert into PickingTracing(PickingNo,Func,OperDate) values(@Key,@Func,getdate());";
            SqlParameter[] prams = {
                                    new SqlParameter("@Key", key ?? ""),
                                    new SqlParameter("@Func", func ?? "")
                                   };
            Context.Execute(sqlstr, prams);
        }
    }
}
