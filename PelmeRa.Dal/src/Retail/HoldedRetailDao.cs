/*
 * Supports held retail sales. One query finds the highest hold number an operator has used in a
 * store. Another loads the held lines for a store and hold number, with the item name and
 * assistant name joined in.
 */
using System;
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;

namespace PelmeRa.Dal.Retail
{
    /// <summary>
    /// 订单处理Dao
    /// </summary>
    public class HoldedRetailDao:BaseDao
    {
        #region 根据门店ID,操作员Id获取最大序列号

        /// <summary>
        /// 根据门店，操作员，获取最大序列号
        /// </summary>
        public int GetMaxFlowIdByHoldedRetail(string branchId, string operId)
        {
            int MaxHoldNo;
            object resulView;

            // HoldNo is converted to decimal(4,0) so the maximum is taken numerically rather than
            // as text: '9' and '10' give 10, not '9'. A HoldNo that does not convert, or one
            // longer than four digits such as '10000', makes the query raise an error.
            resulView = Context.GetScalar("select max(Convert(decimal(4,0),HoldNo)) from HoldedRetail where BranchId=@BranchId and OperId=@OperId", new SqlParameter[]
            {
                new SqlParameter("@BranchId", branchId ?? ""),
                new SqlParameter("@OperId", operId ?? "")
            });

            // When max finds no rows, the scalar's string form is empty and the method returns 0.
            if (resulView.ToString() == "")
            {
                MaxHoldNo = 0;
            }
            else
            {
                MaxHoldNo = Convert.ToInt32(resulView);
            }
            return MaxHoldNo;


        }

        #endregion

        #region 根据门店Id和挂单编号，获取单据Id

        /// <summary>
        /// 根据门店Id和挂单编号，获取单据Id
        /// </summary>
        public IDataReader GeSheetIdByHoldId(string BranchId, string holdId)
        {
            // HoldNo is compared with the holdId text. The left join to HoldedRetail, combined
            // with the where on its BranchId, keeps only lines whose header row exists for that
            // store.
            string sql = @" select HoldedRetailEntry.*,Item.name as ItemName,Operator.Name as AssistantName from HoldedRetailEntry left join HoldedRetail on HoldedRetail.Id=HoldedRetailEntry.SheetId left join Item on HoldedRetailEntry.ItemId=Item.Id  left join Operator on Operator.Id=HoldedRetailEntry.AssistantId  where HoldedRetail.BranchId=@BranchId and HoldNo=@HoldNo";

            return Context.GetRecordReader(sql, new SqlParameter[]
            {
                new SqlParameter("@BranchId", BranchId ?? ""),
                new SqlParameter("@HoldNo", holdId ?? "")
            });
        }

        #endregion

    }
}
