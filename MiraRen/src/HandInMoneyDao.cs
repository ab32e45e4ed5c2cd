/*
 * Records cashier hand-ins in the sale database and computes what each payment way took in. payWay
 * lists the payment ways flagged for hand-in and attaches one operator's signed totals per way,
 * optionally only since a cut-off time. GetLastDate returns the time of that operator's latest
 * stored hand-in. AddPayAndCheckAccountFlow writes the counted amounts to PayAndCheckAccountFlow
 * in one transaction, and that is the table GetLastDate reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// 缴款
    /// </summary>
    public class HandInMoneyDao : SQLiteHelper
    {
        /// <summary>
        /// Calls CreateConnectionString_Sale before any _Sale helper is used by this instance.
        /// </summary>
        public HandInMoneyDao()
        {
            CreateConnectionString_Sale();
        }

        /// <summary>
        /// 添加实收工具表和销售工具表
        /// </summary>
        /// <param name="payFlowList">缴款流水</param>
        /// <param name="BranchId">门店ID</param>
        /// <param name="OperId">用户ID</param>
        /// <param name="Date">系统时间</param>
        /// <param name="transFlag">是否成功上传</param>
        /// <param name="DutyTime">班次</param>
        /// <param name="Retail_PayAccount_Flag">前台清账标识（添加流水：1）</param>
        /// <param name="message">提示信息</param>
        /// <returns></returns>
        public bool AddPayAndCheckAccountFlow(List<PayAndCheckAccountFlow> payFlowList,
                                              string BranchId, 
                                              string OperId, 
                                              string Date,
                                              string transFlag,
                                              string DutyTime,
                                              string Retail_PayAccount_Flag,
                                              out string message)
        {
            // message stays empty unless an exception occurs. result turns true only after the
            // first row is inserted, so an empty payFlowList still commits any deletion but
            // returns false.
            message = "";
            bool result =false;
            //INSERT实收工具
            string strSql1 = @" Insert into PayAndCheckAccountFlow(BranchId,PayOperId,PayOperDate,PayWay,CoinId,PayAmt,CardCount,FactAmt,CheckAccountFlag,Transflag,DutyTime) 
                                  values(@BranchId,@OperId ,@Date,@PayWay,@CoinId,@HandInAmt,@CardNumber,0,0,@Transflag,@DutyTime)";

            // The delete and the inserts share this transaction, so a failing insert also restores
            // the deleted rows.
            SQLiteTransaction trans = GetTransaction_Sale();
            try
            {
                List<SQLiteParameter> paramList = new List<SQLiteParameter>();

                //续写缴款  
                if (Retail_PayAccount_Flag != "1")
                {
                    //删除工具表
                    string strSql0 = @" delete from PayAndCheckAccountFlow 
                                                    where BranchId=@DelBranchId 
                                                      and PayOperId=@DelOperId 
                                                      and datetime(PayOperDate)  between  @DelBeginDate  and @DelEndDate 
                                                      and DutyTime=@DelDutyTime";
                    // When Retail_PayAccount_Flag is not "1", earlier rows for the same branch,
                    // operator, duty time and day are deleted first, so the new list replaces
                    // them. Date must have at least ten characters: its first ten form the day,
                    // spanned from 00:00:00 to 23:59:59.
                    string day = Date.Substring(0, 10);
                    List<SQLiteParameter> delParamList = new List<SQLiteParameter>();
                    // The delete filters on the method's BranchId and OperId, while the inserts
                    // below use each flow's own BranchId and OperId.
                    delParamList.Add(new SQLiteParameter("@DelBranchId", BranchId));
                    delParamList.Add(new SQLiteParameter("@DelOperId", OperId));
                    delParamList.Add(new SQLiteParameter("@DelBeginDate", day + " 00:00:00"));
                    delParamList.Add(new SQLiteParameter("@DelEndDate", day + " 23:59:59"));
                    delParamList.Add(new SQLiteParameter("@DelDutyTime", DutyTime));
                    ExecuteNonQuery_Sale(strSql0, trans, delParamList.ToArray());
                }

                foreach (PayAndCheckAccountFlow oPayFlow in payFlowList)
                {
                    // PayOperDate comes from each flow's Datetime. The method's Date argument only
                    // chooses the day to delete.
                    paramList.Add(new SQLiteParameter("@BranchId", oPayFlow.BranchId));
                    paramList.Add(new SQLiteParameter("@OperId"  , oPayFlow.OperId));
                    paramList.Add(new SQLiteParameter("@Date"    , oPayFlow.Datetime));
                    paramList.Add(new SQLiteParameter("@PayWay"  , oPayFlow.PayWay));
                    paramList.Add(new SQLiteParameter("@CoinId"  , oPayFlow.CoinId));
                    paramList.Add(new SQLiteParameter("@HandInAmt", oPayFlow.HandInAmt));
                    paramList.Add(new SQLiteParameter("@CardNumber", oPayFlow.CardNumber));
                    paramList.Add(new SQLiteParameter("@Transflag" , transFlag));
                    paramList.Add(new SQLiteParameter("@DutyTime" , DutyTime));

                    // Each insert sets FactAmt and CheckAccountFlag to 0, and takes Transflag and
                    // DutyTime from the method arguments rather than from the flow object.
                    ExecuteNonQuery_Sale(strSql1, trans, paramList.ToArray());

                    result = true;
                }

            }
            catch(Exception e)
            {
                // After the rollback, the exception text is handed back through message and the
                // method returns false instead of rethrowing.
                message = e.Message;
                result = false;
                RollbackTransaction_Sale();
                return false;
            }

            // Commit is reached only when every statement succeeded.
            CommitTransaction_Sale();
            return result;
        }


        /// <summary>
        /// 取得系统支付方式
        /// </summary>
        /// <returns></returns>
        public DataTable payWay(string BranchId, string OperId, string Date, string LastDate)
        {
            #region 取得付款方式
            // Builds one row per payment way. In the where clause and binds tighter than or, so
            // ids starting with X or T that have at least two characters are taken regardless of
            // PosFlag and the name checks. The two single-row subqueries have no join condition
            // and act as lookups. X ways take HandInFlag from the payment with one fixed name, T
            // ways from another, and a missing lookup yields '0'. The outer filter keeps only
            // HandInFlag '1'.
            string strSql = string.Format(@"select * from (select  '' AS BranchId,
                                                    '' AS BranchName,
                                                   (case IfNULL(b.Id,'-1') when '-1' then A.Id ELSE 'A' end) as PayWayId,
			                                       IfNULL(b.Name,a.Name) as PayWay,
                                                   IfNULL(b.Id,'RMB') as CoinId,
                                                   '' AS PayAmt,
                                                   '' AS CardCount,
                                                  ( 
                                                    case  when substr(a.id,1,1) = 'X' then ifnull(evtatix.HandInFlag,'0')
                                                          when substr(a.id,1,1) = 'T' then ifnull(tgq.HandInFlag,'0')
                                                    else ifnull(a.HandInFlag,'0') END
                                                  ) as HandInFlag,'' AS OldPayAmt
	                                          from wxbase.Payment a
                                         left join wxbase.Currency b on a.Id='G' and b.Id!='RMB' 
                                         left join (SELECT * FROM wxbase.Payment c WHERE c.name='享钱支付'  limit 1) evtatix 
                                         left join (SELECT * FROM wxbase.Payment d WHERE d.name='团购券' limit 1) tgq 
                                             where a.PosFlag='1'  
                                              AND  a.name != '享钱支付'  and a.name != '团购券' and a.Id <> 'T' and a.Id<> 'G'
                                              or  a.Id like 'X_%'
                                              or a.Id like 'T_%'
                                          order by (case a.id when 'G' then 1 else a.orderNum end)  asc ) t where t.HandInFlag='1' ");
            // PayAmt, CardCount and OldPayAmt start as empty text. Rows where the currency join
            // matched carry PayWayId 'A' with that currency's name and id. All other rows carry
            // the payment id with CoinId 'RMB'.
            DataTable dt = ExecuteDataTable_Sale(strSql, null);
            #endregion

            #region 取得缴款方式--使用时间判断(按付款方式分组后返回)
            // Sums what the operator took in per payment way across retail sales, VIP settlements,
            // VIP recharges and VIP card sales, leaving out way G. Lines with SellWay 'D' count
            // negatively, so a cash sale of 100 and a 'D' line of 30 give 70. The outer query adds
            // the four parts per way and returns the total, rounded to two decimals, as text.
            strSql = @"SELECT payway, cast(round(SUM(PayAmt),2) as text) as PayAmt  from (
	                                    SELECT PayWay,
	                                    SUM(case B.SellWay when 'D' then PayAmt*-1 else PayAmt end) PayAmt
	                                    FROM Retail A
	                                    inner join RetailPay B on A.Id = B.SheetId
	                                    WHERE BranchId=@BranchId AND
	                                    OperId=@OperId AND
	                                    (A.DutyTime =@Date or  '' =@Date)
	                                    AND (A.OperDate >=@LastDate or  '' =@LastDate)
	                                    and payway not in ('G') 
	                                    GROUP BY PayWay
	 
                                        UNION ALL
                                        SELECT B.PayWay,
	                                    SUM(case B.SellWay when 'D' then PayAmt*-1 else PayAmt end) PayAmt
	                                    FROM VipSettle A
	                                    inner join VipSettlePay B on A.UniquenessStr = B.UniquenessStr
	                                    WHERE BranchId=@BranchId AND
	                                    OperId=@OperId AND
	                                    (A.DutyTime =@Date or  '' =@Date)
	                                    AND (A.OperDate >=@LastDate or  '' =@LastDate)
	                                    and B.payway not in ('G') 
	                                    GROUP BY B.PayWay 

	                                    UNION ALL
	                                    --会员充值
	                                    SELECT payway,
	                                    SUM(case B.SellWay when 'D' then b.PayAmt*-1 else b.PayAmt end) PayAmt
	                                    from    VipRecharge A
	                                    inner join VipRechargeEntry b on A.id=b.SheetId
	                                    WHERE operbranchid=@BranchId AND
	                                    OperId=@OperId AND
	                                    (A.DutyTime =@Date or  '' =@Date)
	                                    AND (A.OperDate >=@LastDate or  '' =@LastDate)
	                                    and payway not in ('G') 
	                                    GROUP BY PayWay
	      
	                                    UNION ALL
	                                    --会员开卡
	                                    SELECT PayWay,
	                                    SUM(case B.SellWay when 'D' then b.PayAmt*-1 else b.PayAmt end) PayAmt
	                                    FROM VipCashFlow A
	                                    inner join VipCardPay B on A.flowId = B.SheetId
	                                    WHERE BranchId=@BranchId AND
	                                    a.OperId=@OperId AND
	                                    (A.DutyTime =@Date or  '' =@Date)
	                                    AND (A.OperDate >=@LastDate or  '' =@LastDate)
	                                    and payway not in ('G') 
	                                    GROUP BY PayWay  
                                    )a group by  PayWay
                                    ";
            // Null arguments become empty strings. An empty @Date or @LastDate makes its '' =
            // @param test true, which turns off the duty-time or cut-off filter, while BranchId
            // and OperId are always compared.
            SQLiteParameter[] sellParams = new SQLiteParameter[]{
                                                            new SQLiteParameter("@BranchId", BranchId ?? ""),
                                                            new SQLiteParameter("@OperId", OperId ?? ""),
                                                            new SQLiteParameter("@Date", Date ?? ""),
                                                            new SQLiteParameter("@LastDate", LastDate ?? "")
                                                       };
            DataTable dtSell = ExecuteDataTable_Sale(strSql, sellParams);
            #endregion

            #region 取得付款数据
            foreach (DataRow row in dt.Rows)
            {
                 // Totals are matched to a row by its PayWayId. The group by gives at most one
                 // total per way, so First() is that total, and ways with no sales keep empty
                 // amounts.
                 List<DataRow> sellList = dtSell.AsEnumerable().Where(a => a["PayWay"].ToString() == row["PayWayId"].ToString()).ToList();
                 if (sellList.Count() > 0)
                 {
                     // Matched rows with PayWayId 'A' receive only OldPayAmt and keep PayAmt
                     // empty. All other matched rows get the total in both columns.
                     if (row["PayWayId"].ToString() == "A")
                     {
                         row["OldPayAmt"] = sellList.First()["PayAmt"].ToString();
                     }
                     else
                     {
                         row["OldPayAmt"] = sellList.First()["PayAmt"].ToString();
                         row["PayAmt"] = sellList.First()["PayAmt"].ToString();
                     }
                 }
            }
            #endregion
            // Returns the payment table with the totals merged in.
            return dt;
        }

        /// <summary>
        /// 获取缴款时间
        /// </summary>
        /// <returns></returns>
        public string GetLastDate(string BranchId,string OperId)
        {
            string lastDate = "";
            // Picks the newest payOperDate for this branch and operator; limit 1 keeps that single
            // row.
            string strSql = " select payOperDate from PayAndCheckAccountFlow where branchid=@BranchId and payoperid=@OperId order by payOperDate desc limit 1";
            SQLiteParameter[] paramArray = new SQLiteParameter[]{
                                                            new SQLiteParameter("@BranchId", BranchId ?? ""),
                                                            new SQLiteParameter("@OperId", OperId ?? "")
                                                       };
            DataTable dt = ExecuteDataTable_Sale(strSql, paramArray);
            if (dt != null && dt.Rows.Count > 0)
            {
                lastDate = dt.Rows[0][0].ToString();
            }
            // An empty string means no earlier hand-in, which matches payWay's rule that an empty
            // LastDate turns off the cut-off.
            return lastDate;
        }
    }
}
