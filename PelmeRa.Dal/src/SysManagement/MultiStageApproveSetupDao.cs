/*
 * Maintains approval stages per branch and sheet type in MultiStageApproveSetup. It can copy one
 * stage row to another branch, renumber one branch's stages, and test whether any stage exists for
 * a branch and sheet type. The copy is skipped when the target branch already has any stage for
 * that sheet type. UpdateStageId rewrites StageId as 1, 2, 3 and so on, keeping the current
 * StageId order.
 */
using System;
using System.Linq;
using LanteTec.Dal;
using System.Data.SqlClient;
using System.Data;
using ZalvoRa.Core;

namespace PelmeRa.Dal.SysManagement
{
    /// <summary>
    /// 多级审批工作流设置Dao
    /// </summary>
    public class MultiStageApproveSetupDao : BaseDao
    {
        /// <summary>
        /// 插入相关的阶段工作流信息到新的门店
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="targetBranchId"></param>
        public void InsertMultiStageApprove(double flowId, string targetBranchId)
        {
            // The source row is copied into variables with the target branch swapped in. The
            // insert runs only when the target branch has no stage at all for that sheet type, so
            // copying a second stage of the same sheet type to the same branch adds nothing.
            string sql = @"
                            DECLARE @BranchId CHAR(20)
                            DECLARE @SheetType CHAR(2)
                            DECLARE @StageId CHAR(2)
                            DECLARE @StageName VARCHAR(30)
                            DECLARE @Type CHAR(1)
                            DECLARE @Code VARCHAR(200)

                            SELECT  @BranchId = @TargetBranchId ,
                                    @SheetType = SheetType ,
                                    @StageId = StageId ,
                                    @StageName = StageName ,
                                    @Type = Type ,
                                    @Code = Code
                            FROM    dbo.MultiStageApproveSetup
                            WHERE   FlowId = {0}

                            IF ( NOT EXISTS ( SELECT    *
                                              FROM      dbo.MultiStageApproveSetup
                                              WHERE     BranchId = @BranchId
                                                        AND SheetType = @SheetType
                                                        )
                               ) 
                                INSERT  dbo.MultiStageApproveSetup
                                        ( BranchId ,
                                          SheetType ,
                                          StageId ,
                                          StageName ,
                                          Type ,
                                          Code
                                        )
                                VALUES  ( @BranchId , -- BranchId - char(20)
                                          @SheetType , -- SheetType - char(2)
                                          @StageId , -- StageId - char(2)
                                          @StageName , -- StageName - varchar(30)
                                          @Type , -- Type - char(1)
                                          @Code  -- Code - varchar(200)
                                        )";
            // flowId is written into the SQL text by string.Format, while the target branch id
            // goes in as the @TargetBranchId parameter.
            sql = string.Format(sql, flowId);
            SqlParameter[] parms = { new SqlParameter("@TargetBranchId", targetBranchId ?? string.Empty) };
            Context.Execute(sql, parms);
        }

        /// <summary>
        /// 重新设置阶段ID(1.2.3.)
        /// </summary>
        /// <param name="branchId"></param>
        public void UpdateStageId(string branchId, string sheetType)
        {
            // Rows are read in StageId order, so their relative order is kept when the numbers are
            // rewritten.
            string sql = @"select * from MultiStageApproveSetup where BranchId=" 
            + SqlUtil.GetSQLValue(branchId) + " and SheetType=" + SqlUtil.GetSQLValue(sheetType) + " order by StageId";

            // The whole result is loaded into a DataTable before any update runs, so the updates
            // never act on a reader that is still open.
            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));
            // Counter for the new StageId. Example: existing StageIds 1, 3 and 4 become 1, 2 and
            // 3.
            int curent = 1;
            foreach (DataRow drs in dt.Rows)
            {
                // Each row is addressed by its own flowid and updated through GetScalar, with one
                // statement per stage.
                sql = "update MultiStageApproveSetup set StageId = " + curent.ToString() + " where flowid = " + BaseUtil.VarToFloat(drs["flowid"]).ToString();
                Context.GetScalar(sql);
                curent++;

            }

        }

        #region 验证有无审批流程
        /// <summary>
        /// 根据门店和单据类型判断是否存在相应的多级审批工作流
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public virtual bool HasMultipleSetupBySheetTypeAndBranchId(string sheetType, string branchId)
        {
            // COUNT(1) always yields one row, so the scalar is a number, and one or more matching
            // stages give true.
            string sql = "select COUNT(1) RowsCount from  MultiStageApproveSetup   where BranchId=@BranchId and SheetType=@SheetType";

            SqlParameter[] parms = { new SqlParameter("@BranchId", SqlDbType.NVarChar)         
                                ,new SqlParameter("@SheetType", SqlDbType.NVarChar)
                                     
                           };
            // The parameters are created with only the NVarChar type and receive their values
            // here, afterwards.
            parms[0].Value = branchId;
            parms[1].Value = sheetType;

            return BaseUtil.VarToInt(Context.GetScalar(sql, parms)) > 0;
        }

       
        #endregion
         

    }
}
