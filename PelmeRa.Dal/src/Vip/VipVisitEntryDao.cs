/*
 * Rewrites a visit's key point results. InsertEntry deletes every entry with the FlowId, then
 * inserts one row per key point parsed from a ';'-separated list, all in one batch. DeleteEntry
 * only deletes.
 */
#region Using

using System;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion

namespace PelmeRa.Dal.Vip
{
    /// <summary>
    /// VipVisitEntry 的摘要说明。
    /// </summary>
    public class VipVisitEntryDao : BaseDao
    {
        #region 扩展接口
        public void InsertEntry(string Key, string Points)
        {
            StringBuilder sb = new StringBuilder();
            List<SqlParameter> parms = new List<SqlParameter>();

            //删除
            sb.Append(" delete from VipVisitEntry" 
                    + " where FlowId = @Key; ");
            parms.Add(new SqlParameter("@Key", Key ?? string.Empty));
            // Points is a list of 'id,result;' items, each ending with ';'. The loop stops before
            // the last split element, which is the empty text after the final ';', so an item
            // without a trailing ';' is not inserted. Example: '01,yes;02,no;' splits into
            // '01,yes', '02,no' and '', and inserts (01,yes) and (02,no).
            string[] Keypoint = Points.Split(';');
            if (Keypoint.Length != 0)
            {
                for (int i = 0; i < Keypoint.Length - 1; i++)
                {
                    // Empty items, as from ';;', are skipped. The parameter suffix still comes
                    // from the item position, so the parameter names stay unique.
                    if (Keypoint[i] != "")
                    {
                        //插入。
                        sb.Append(" insert into VipVisitEntry(FlowId,KeyPointId,KeyPointResult) "
                            +"                                    values(" + BaseUtil.VarToInt(Key) + ",@KeyPointId" + i + ",@KeyPointResult" + i + "); ");
                        // The text before the first comma is the key point id and the rest is the
                        // result, so a result may itself contain commas.
                        parms.Add(new SqlParameter("@KeyPointId" + i, Keypoint[i].Substring(0, Keypoint[i].IndexOf(","))));
                        parms.Add(new SqlParameter("@KeyPointResult" + i, Keypoint[i].Substring(Keypoint[i].IndexOf(",") + 1)));
                    }
                }
            }

            Context.Execute(sb.ToString(), parms.ToArray());
        }

        public void DeleteEntry(string Key)
        {
            string sql = " delete from VipVisitEntry"
                       + " where FlowId = @Key ";
            SqlParameter[] parms = { new SqlParameter("@Key", Key ?? string.Empty) };
            Context.Execute(sql, parms);
        }

        #endregion
    }
}
