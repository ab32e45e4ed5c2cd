/*
 * Maintains the ordered steps of approval templates in MultipleApproveFlow, where SeqNum is a
 * step's position and ThreasholdAmt its amount threshold. The renumbering methods keep SeqNum
 * contiguous: UpdateSeqAddOne opens a gap before an insert, DeleteSeq closes the gap after a
 * removal, and UpdateTemplateId rewrites every position from an order the caller supplies. The two
 * threshold lookups return the bounds a step's threshold must sit between, taken from the later
 * and earlier steps of the same template. Every statement runs through the inherited Context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
    public class MultipleApproveFlowDao : BaseDao
    {
        /// <summary>
        /// The delete, the renumbering and the template move are sent as one batch through a single
        /// Execute call. Example: the list ["12","9"] gives id 12 SeqNum 1 and id 9 SeqNum 2, after
        /// all other steps of the old template are deleted.
        /// </summary>
        public void UpdateTemplateId(int oldTemplateId, int newTemplateId, List<string> sortedFlowKeysList)
        {
            //删除没有的步骤，再根据步骤的顺序号精确更新 步骤数据，最后更新模板Id(在前两步中需要用到模板Id作为查询条件，因此只能最后更新模板Id)
            string sql = "";

            //保证有步骤时，才进行删除。
            if (sortedFlowKeysList.Count > 0)
            {
                // With an empty list the delete is skipped, because it would produce not in(),
                // which SQL Server rejects. In that case every step of the old template survives.
                string unionedKeys = "";
                sortedFlowKeysList.ForEach(t => { unionedKeys += SqlUtil.GetSQLValue(t) + ","; });
                sql += string.Format("delete from MultipleApproveFlow where TemplateId={0} and id not in({1});"
                           , oldTemplateId, unionedKeys.TrimEnd(new char[] { ',' }));
            }

            // Renumbering matches on id alone, so positions follow the list order and start at 1.
            for (int i = 0; i < sortedFlowKeysList.Count; i++)
            {
                sql += string.Format("update MultipleApproveFlow set SeqNum={0} where id={1}; "
                                    , i + 1, SqlUtil.GetSQLValue(sortedFlowKeysList[i])
                    );
            }
            
            sql += string.Format("update MultipleApproveFlow set TemplateId={0} where TemplateId={1};",newTemplateId,oldTemplateId);
            Context.Execute(sql);

        }

        /// <summary>
        /// Moves every step from one template to another and leaves their order and membership
        /// unchanged.
        /// </summary>
        public void UpdateTempId(int OldTemplateId, int TemplateId)
        {
            Context.Execute(string.Format("update MultipleApproveFlow set TemplateId={0} where TemplateId={1};"
                                    ,TemplateId
                                    ,OldTemplateId));
        }

        /// <summary>
        /// Opens a free slot at insertSeq. Example: steps 1,2,3 with insertSeq 2 become 1,3,4, so a
        /// new step can take 2.
        /// </summary>
        public void UpdateSeqAddOne(int insertSeq, int TemplateId)
        {
            Context.Execute(string.Format(
                "update  MultipleApproveFlow  set SeqNum=SeqNum+1 where  SeqNum>={0} and   TemplateId={1} "
                , insertSeq, TemplateId
                ));
        }


        /// <summary>
        /// 由于删除了某步骤，则必须把后面的步骤自动调整顺序
        /// 
        /// </summary>
        /// <param name="deleteSeq"></param>
        /// <param name="TemplateId"></param>
        public int DeleteSeq(int deleteSeq, int TemplateId)
        {
            // The delete runs before the shift in the same batch. If the shift ran first, the next
            // step would move onto deleteSeq and be deleted as well. Example: deleting step 2 of
            // steps 1..4 leaves 1,2,3.
            string sql = "";

            sql += string.Format("delete from MultipleApproveFlow where TemplateId={0} and SeqNum={1}; "
                                , TemplateId, deleteSeq);

            sql += string.Format("update  MultipleApproveFlow  set SeqNum=SeqNum-1 where  SeqNum>{0} and   TemplateId={1}  "
                                , deleteSeq, TemplateId);

            return Context.Execute(sql);
           
        }

        /// <summary>
        /// Gives the upper bound for a step's threshold: the smallest threshold among steps at or
        /// after SeqNum, excluding the step itself by FlowId. isnull turns "no match" into -1.
        /// Example: thresholds 100 at step 1 and 500 at step 3, editing step 2, returns 500.
        /// </summary>
        public int GetMaxThreasholdAmt(int SeqNum, int TemplateId, int FlowId)
        {
            string sql = string.Format(@"
                select isnull(min(ThreasholdAmt),-1) ThreasholdAmt
                  from MultipleApproveFlow
                 where SeqNum>={0} and TemplateId={1} and ID!={2}
                       ", SeqNum, TemplateId, FlowId);

            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));
            if (dt.Rows.Count == 0)
            {
                return -1;
            }
            else
            {
                return BaseUtil.VarToInt(dt.Rows[0]["ThreasholdAmt"],-1);
            }
        }

        /// <summary>
        /// Mirrors the upper-bound lookup. It takes the largest threshold among earlier steps, so
        /// the same example returns 100, and it returns -1 when no earlier step has a threshold.
        /// </summary>
        public int GetMinThreasholdAmt(int SeqNum, int TemplateId, int FlowId)
        {
            string sql = string.Format(@"
                select isnull(max(ThreasholdAmt),-1) ThreasholdAmt
                  from MultipleApproveFlow
                 where SeqNum<{0} and TemplateId={1} and ID!={2}
                       ", SeqNum, TemplateId, FlowId);

            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));
            if (dt.Rows.Count == 0)
            {
                return -1;
            }
            else
            {
                return BaseUtil.VarToInt(dt.Rows[0]["ThreasholdAmt"], -1);
            }
        }
    }
}
