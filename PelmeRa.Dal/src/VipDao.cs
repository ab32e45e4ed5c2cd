/*
 * Holds the member (Vip) data access used by card issuing, card writing, balances, passwords,
 * birthday reminders, store traffic figures and change logs. Every method builds one or a few SQL
 * statements and runs them through the Context inherited from BaseDao. Queries that return
 * IDataReader hand the open reader to the caller to consume. Most methods bind values as
 * SqlParameter and map a null argument to an empty string, while a few assemble the statement text
 * from helper output or caller fragments. The methods share no state beyond Context, so they can
 * be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Dal
{
    /// <summary>
    ///  会员Dao
    /// </summary>
    public class VipDao : BaseDao
    {


        /// <summary>
        ///  通过传入的参数变量 类型ID 开始号和结束号 找出对应的卡
        /// </summary>
        /// <returns></returns>
        public IDataReader WriteCardQuery(string VipClsId, string BeginCardId, string EndCardId)
        {
            // Lists only members whose Status is '0' in the chosen class, with class and status
            // shown as "[Id]Name" and dates cut to yyyy-mm-dd by style 120. Sn, WriteFlag and
            // CheckFlag are blank placeholder columns for the caller to fill while writing cards.
            string querySql = @" select a.Id,
	                               '' as Sn,
	                               '['+b.Id+']'+ b.Name as VipClsName,
	                               '['+c.Id+']'+ c.Name as VipStatusName,
	                               convert(char(10), a.BeginDate, 120) as BeginDate,
	                               convert(char(10), a.EndDate, 120) as EndDate,
	                               convert(char(10), a.MakeDate, 120) as MakeDate,
	                               '' as WriteFlag,
	                               0 as CheckFlag                        
                              from Vip a,
	                               VipCls b,
	                               (select OptionId as Id,OptionName as Name from DictTable where DictType='Status' ) c
                             where a.VipClsId= b.Id 
                               and a.Status = c.Id
                               and a.Status='0'
                               and a.VipClsId=@VipClsId ";
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@VipClsId", VipClsId ?? ""));
            // A blank bound is left out, so either end of the card range is optional. Ids compare
            // as strings, so "100" sorts before "99" unless ids share a fixed width.
            if (BeginCardId.Trim() != "")
            {
                querySql = querySql + " and a.Id >= @BeginCardId ";
                parameters.Add(new SqlParameter("@BeginCardId", BeginCardId));
            }
            if (EndCardId.Trim() != "")
            {
                querySql = querySql + " and a.Id <= @EndCardId ";
                parameters.Add(new SqlParameter("@EndCardId", EndCardId));
            }
            return Context.GetRecordReader(querySql, parameters.ToArray());
        }

        /// <summary>
        /// 获取储值卡号
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetVipCardInfo(string sql, string branchId = null)
        {
            DataSet returnDs = new DataSet();
            // Dictionary options for VipClsCardFlag are unioned with the classes that count as
            // stored-value cards: flag '0' with SavingFlag '1', or flag '1' or '2'. The caller's
            // fragment lands after the VipCls WHERE clause, so it filters only the second half of
            // the union.
            string sql2 = @"select OptionId as Id, OptionName as name, '' as VipClsCardFlag
                        from   DictTable
                        where  DictType = 'VipClsCardFlag'
                        union all 
                        select Id,  name, VipClsCardFlag
                        from   VipCls                          a
                        where  (
                                    (a.VipClsCardFlag = '0' and a.SavingFlag = '1') or a.VipClsCardFlag = 
                                    '1' or a.VipClsCardFlag = '2'
                                ) " + sql;
            // The reader is turned into a table, and the DataSet returned always holds exactly
            // that one table.
            returnDs.Tables.Add(DbUtil.ConvertTable(Context.GetRecordReader(sql2)));
            return returnDs;
        }

        /// <summary>
        /// 判断Sn是否已存在
        /// </summary>
        /// <param name="SnStr"></param>
        /// <returns></returns>
        public bool QuerySn(string SnStr)
        {
            string sql = " select 1 from Vip where Sn=@Sn";
            SqlParameter sp = new SqlParameter("@Sn", SnStr ?? "");
            // Any row at all means the Sn is taken; an empty result array is the only case that
            // returns false.
            if (Context.GetArray(sql, new SqlParameter[] { sp }).Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据ID 更新Sn
        /// </summary>
        /// <param name="CardId"></param>
        /// <param name="SnStr"></param>
        /// <returns></returns>
        public void UpdateSn(string CardId, string SnStr)
        {
            // Writing the Sn also moves the card to status 1 and stamps MakeDate with the server
            // time; UpdateSnByMag changes only the Sn.
            string sql = " update Vip set Sn=@Sn,status =1,MakeDate=getdate() where Id=@Id";
            Context.Execute(sql, new SqlParameter[] { new SqlParameter("@Sn", SnStr ?? ""), new SqlParameter("@Id", CardId ?? "") });
        }

        /// <summary>
        /// 更新IntroduceCard字段
        /// </summary>
        public void updateIntroduceCard(string newCardID, string oldCardID)
        {
            // Repoints every member introduced by the old card to the new card, with no limit on
            // the number of rows.
            string sql = " update Vip set introduceCard=@NewCardId where introduceCard=@OldCardId";
            Context.Execute(sql, new SqlParameter[] { new SqlParameter("@NewCardId", newCardID ?? ""), new SqlParameter("@OldCardId", oldCardID ?? "") });
        }

        /// <summary>
        /// 更新Sn 但未更新状态
        /// </summary>
        /// <param name="CardId"></param>
        /// <param name="SnStr"></param>
        public void UpdateSnByMag(string CardId, string SnStr)
        {
            string sql = " update Vip set Sn=@Sn where Id=@Id";
            Context.Execute(sql, new SqlParameter[] { new SqlParameter("@Sn", SnStr ?? ""), new SqlParameter("@Id", CardId ?? "") });
        }

        /// <summary>
        /// 根据ID 更新余额
        /// </summary>
        /// <param name="CardId"></param>
        /// <param name="Balance"></param>
        /// <returns></returns>
        public void UpdateBalance(string CardId, string Balance, string EncryptBalance, string presentBalance)
        {
            // The plain, encrypted and present balances are written in one statement so the three
            // columns stay in step. Values arrive as strings and are bound unchanged.
            string sql = " update Vip set Balance=@Balance,EncryptBalance =@EncryptBalance,PresentBalance =@PresentBalance where Id=@Id";
            Context.Execute(sql, new SqlParameter[]
            {
                new SqlParameter("@Balance", Balance ?? ""),
                new SqlParameter("@EncryptBalance", EncryptBalance ?? ""),
                new SqlParameter("@PresentBalance", presentBalance ?? ""),
                new SqlParameter("@Id", CardId ?? "")
            });
        }

        /// <summary>
        /// 更改Vip密码
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="newPW"></param>
        public void UpdatePsw(string vipId, string newPW)
        {
            // The password and id are embedded as text produced by SqlUtil.GetSQLValue instead of
            // being bound as parameters.
            Context.Execute("update Vip set Password =" + SqlUtil.GetSQLValue(newPW) + " where Id =" + SqlUtil.GetSQLValue(vipId));
        }

        /// <summary>
        /// 查询卡密码
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public string selectPsw(string vipId)
        {
            string result = "select  Password from Vip  where Id =" + SqlUtil.GetSQLValue(vipId);
            return BaseUtil.VarToStr(Context.GetScalar(result));
        }

        /// <summary>
        ///  清空
        /// </summary>
        /// <param name="vipId"></param>
        public void ClearPsw(string vipId)
        {
            // Clearing stores an empty string, not NULL, so selectPsw afterwards returns "".
            Context.Execute("update Vip set Password =''  where Id =" + SqlUtil.GetSQLValue(vipId));
        }

        /// <summary>
        /// 激活IC Card
        /// </summary>
        /// <param name="CardID"></param>
        public void UpdateICCard(string CardID)
        {
            // Activation sets status 2 and BeginDate to today's date alone (style 23, yyyy-mm-dd),
            // and stamps MakeDate and SendDate with the full server time.
            string sql = " update Vip set status =2,BeginDate = CONVERT(varchar(10), GETDATE(), 23),MakeDate=getdate(),SendDate=getdate() where Id=@Id";
            Context.Execute(sql, new SqlParameter[] { new SqlParameter("@Id", CardID ?? "") });
        }

        /// <summary>
        /// 取得所有会员
        /// </summary>
        public IDataReader GetAllVipNames()
        {
            string sql = "select Id,Name from Vip";
            return Context.GetRecordReader(sql);
        }

        #region 其它收银的积分和充值金额清零相关

        /// <summary>
        /// 核实积分清除功能数据库连接字段
        /// </summary>
        /// <param name="TotalIntegral"></param>
        /// <param name="Integral"></param>
        public void deleteTotalIntegral(double TotalIntegral, double Integral)
        {
            // There is no WHERE clause, so TotalIntegral and Integral become 0 on every member
            // row.
            string sql = "update Vip set TotalIntegral= 0 , Integral=0";
            Context.Execute(sql);
        }

        /// <summary>
        /// 核实充值金额清除功能数据库连接字段
        /// </summary>
        /// <param name="RechargingAmt"></param>
        /// <param name="Balance"></param>
        public void deleteRechargingAmt(double RechargingAmt, double Balance)
        {
            // There is no WHERE clause, so RechargingAmt and Balance become 0 on every member row.
            string sql = "update Vip set RechargingAmt=0 ,Balance=0";
            Context.Execute(sql);
        }
        #endregion

        /// <summary>
        /// 判断充值卡是否可以退储.
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="rechargeSchemeId"></param>
        /// <returns></returns>
        public bool IsCanUnDeposit(string vipId, string rechargeSchemeId)
        {
            // Only the single most recent Type '0' cash-flow row of this member, by operdate, is
            // considered.
            string sql = "select top 1 SheetId,AcqtualAmt from vipcashflow where Type='0'   and VipId=@VipId  order by operdate desc ";
            DataTable CashFlowList = new DataTable();

            CashFlowList = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@VipId", vipId ?? "") }));

            if (CashFlowList == null || CashFlowList.Rows.Count == 0)
            {
                return false;
            }
            // A refund is allowed only when that latest row is for the given scheme and its amount
            // is positive. For example, a latest row ("R1", 50) allows "R1", but an older "R2" row
            // never allows "R2".
            if (CashFlowList.Rows[0][0].ToString() == rechargeSchemeId
                && double.Parse(CashFlowList.Rows[0][1].ToString()) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 向PAD表插入一笔数据
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="Sequence"></param>
        /// <param name="PayWay"></param>
        /// <param name="CardId"></param>
        /// <param name="CoinId"></param>
        /// <param name="ExchangeRate"></param>
        /// <param name="PayAmt"></param>
        /// <param name="Memo"></param>
        public void InseretPad(string SheetId, string Sequence, string PayWay, string CardId, string CoinId, string ExchangeRate, string PayAmt, string Memo)
        {
            
            // Adds one payment line to VipRechargeEntry. Every value, including rate and amount,
            // is passed as text from SqlUtil.GetSQLValue.
            Context.Execute(@"INSERT INTO [dbo].[VipRechargeEntry]
                                  ([SheetId]
                                   ,[Sequence]
                                   ,[PayWay]
                                   ,[CardId]
                                   ,[CoinId]
                                   ,[ExchangeRate]
                                   ,[PayAmt]
                                   ,[Memo])
                   values("+SqlUtil.GetSQLValue(SheetId)+","+SqlUtil.GetSQLValue(Sequence)+","+SqlUtil.GetSQLValue(PayWay)+","+SqlUtil.GetSQLValue(CardId)+", "+SqlUtil.GetSQLValue(CoinId)+", "+SqlUtil.GetSQLValue(ExchangeRate)+", "+SqlUtil.GetSQLValue(PayAmt)+",  "+SqlUtil.GetSQLValue(Memo)+")");
        }



        /// <summary>
        /// 获取加密后的会员卡余额
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public string GetVipBalance(string vipId)
        {
            // Returns the stored encrypted value as it is; no decryption happens here.
            string result = "select EncryptBalance from Vip where Id =" + SqlUtil.GetSQLValue(vipId);
            return BaseUtil.VarToStr(Context.GetScalar(result));
        }
        /// <summary>
        /// 根据生日 和离开生日时间 查看有多少会员 (帐户有效且没有过期)
        /// </summary>
        /// <param name="BengDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public int IsVipCount(string BengDate, string endDate)
        {
            // Birthday is reduced to "MM-DD" (the last five characters of style 120) and compared
            // as a string, so the bounds must use the same form, such as "03-01" to "03-15". A
            // range across New Year, such as "12-25" to "01-05", matches nothing. Only members
            // with status 2 are counted.
            string sql = " select  count(*) from Vip  where  Vip.Status= 2   and  right(convert(char(10), Vip.Birthday,120),5) >= " + SqlUtil.GetSQLValue(BengDate) + "  and right(convert(char(10), Vip.Birthday,120),5) <=" + SqlUtil.GetSQLValue(endDate);
            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }
        /// <summary>
        /// 由传入的ID 进行Del其相关的表格
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int deleteVipbyId(string id)
        {
            int result = 0;
            try
            {

                // A null or empty argument skips the database and returns 0.
                if (!string.IsNullOrEmpty(id))
                {
                    string[] ids = id.Split(';');
                    // Starting from "1=2" lets every id be appended with OR. If every segment is
                    // empty, the statement deletes nothing and returns 0.
                    string sql = "DELETE Vip WHERE 1=2 ";
                    List<SqlParameter> parameters = new List<SqlParameter>();
                    foreach (string tempid in ids)
                    {
                        if (!string.IsNullOrEmpty(tempid))
                        {
                            // The name comes from the count of parameters already added, so
                            // skipped empty segments leave no gaps: "A;;B" binds @Id0=A and
                            // @Id1=B.
                            string paramName = "@Id" + parameters.Count;
                            sql += " OR Id=" + paramName + " ";
                            parameters.Add(new SqlParameter(paramName, tempid));
                        }
                    }
                    // The result is the number of Vip rows deleted, as returned by Execute.
                    result = Context.Execute(sql, parameters.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public IDataReader GetVipConsumeItemById(string RechargeId,string VipId)
        {
            // Joins the scheme's items to the items this member holds and adds each item's name
            // and EndDate as yyyy-mm-dd.
            string sql = @"select VipConsumeItem.ItemId,Item.Name as ItemName,RemainCounter,convert(char(10), EndDate, 120) as EndDate from RechargeSchemeEntry,VipConsumeItem,Item where SheetId=@RechargeId and VipConsumeItem.VipId=@VipId and RechargeSchemeEntry.ItemId=VipConsumeItem.ItemId and VipConsumeItem.ItemId =Item.Id ";
            // Keeps items that have uses left or no total limit (TotalCounter null), and whose
            // EndDate is today or later. A null EndDate is treated as now, so it always passes.
            sql += " and (isnull(VipConsumeItem.RemainCounter,0)>0 or VipConsumeItem.TotalCounter is null) and isnull(endDate, getdate())>= convert(varchar(10), getdate(), 23) ";
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@RechargeId", RechargeId ?? ""), new SqlParameter("@VipId", VipId ?? "") });
        }

        /// <summary>
        /// 得到会员生日信息
        /// </summary>
        /// <param name="Operator"></param>
        /// <returns></returns>
        public IDataReader GetVipBirthday(string Operator)
        {
            // Covers only members in branches granted to the operator with status '2'. The
            // reminder window in days comes from SysSetting 'Vip_Birthday_Remind'.
            string sql = @" select Vip.Id as VipId,Vip.Name as VipName,convert(CHAR(10),Birthday,120) as Birthday from Vip,Branch  ";
            sql += @" where Vip.BranchId=Branch.Id and Vip.BranchId in (SELECT BranchId FROM dbo.OperatorBranchGrant where OperId=@Operator) and Vip.Status= '2' ";
            // Style 10 starts with mm-dd, so CHAR(5) gives "MM-DD". The first two groups match a
            // solar or lunar birthday between today and today plus the window.
            sql += @" and ((convert(CHAR(5),Birthday,10)<=convert(CHAR(5),GETDATE()+(select convert(int,value) from SysSetting where Id='Vip_Birthday_Remind'),10) ";
            sql += @" and convert(CHAR(5),Birthday,10)>=convert(CHAR(5),GETDATE(),10)) ";
            sql += @" or (convert(CHAR(5),LunarBirthday,10)<=convert(CHAR(5),GETDATE()+(select convert(int,value) from SysSetting where Id='Vip_Birthday_Remind'),10) ";
            sql += @" and convert(CHAR(5),LunarBirthday,10)>=convert(CHAR(5),GETDATE(),10)) ";
            // This group handles a window that wraps past year end. With today 12-28 and a window
            // of 7, the end "01-04" is smaller than "12-28", so any birthday on or after 12-28 or
            // on or before 01-04 matches.
            sql += @" or (convert(CHAR(5),GETDATE()+(select convert(int,value) from SysSetting where Id='Vip_Birthday_Remind'),10)<convert(CHAR(5),GETDATE(),10) ";
            sql += @" and (convert(CHAR(5),Birthday,10)<=convert(CHAR(5),GETDATE()+(select convert(int,value) from SysSetting where Id='Vip_Birthday_Remind'),10) ";
            sql += @" or convert(CHAR(5),Birthday,10)>=convert(CHAR(5),GETDATE(),10) ";
            sql += @" or convert(CHAR(5),LunarBirthday,10)<=convert(CHAR(5),GETDATE()+(select convert(int,value) from SysSetting where Id='Vip_Birthday_Remind'),10) ";
            sql += @" or convert(CHAR(5),LunarBirthday,10)>=convert(CHAR(5),GETDATE(),10)))) ";

            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Operator", Operator ?? "") });
        }

        /// <summary>
        /// 获取会员的类型id
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public string GetVipClsId(string VipId)
        {
            string sql = "select VipClsId from Vip where Id=@VipId";
            return BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter("@VipId", VipId ?? "")));
        }
        /// <summary>
        /// 获取所有分店的名称和ID
        /// </summary>
        /// <param name="VipClsId"></param>
        /// <returns></returns>
        public IDataReader GetAllBranch(string VipClsId)
        {
            // Returns every branch without any filter.
            string sql = "select Branch.Name BranchName,Branch.Id BranchId from Branch";
            return Context.GetRecordReader(sql);
        }
        /// <summary>
        /// 返回某个会员类型是否是集团通用，即适用范围
        /// </summary>
        /// <param name="VipClsId"></param>
        /// <returns></returns>
        public bool VipClsIdIsAll(string VipClsId)
        {
            // Returns true only for an existing class whose SuperBranchGrantFlag is 0; an unknown
            // id gives false.
            string sql = "select count(*) from VipCls where Id=@VipClsId and SuperBranchGrantFlag = 0";
            if (BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter("@VipClsId", VipClsId ?? ""))) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 取得适用范围
        /// </summary>
        /// <returns></returns>
        public IDataReader InitUseScope(string VipClsId)
        {
            // Lists the branches granted to the class through VipClsBranchGrant.
            string sql = "select Branch.Name BranchName,Branch.Id BranchId  from Branch ,VipCls,VipClsBranchGrant where VipCls.Id=VipClsBranchGrant.VipClsId and  VipClsBranchGrant.BranchId=Branch.Id and VipCls.Id=@VipClsId";
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@VipClsId", VipClsId ?? "") });
        }

        /// <summary>
        /// 判断是否第一次充值
        /// </summary>
        public bool isFirstDeposit(string vipid)
        {
            // Looks for the member id as a substring anywhere in Memo; any hit means an earlier
            // deposit exists and the method returns false.
            string sql = "select count(VipId) from dbo.VipCashFlow where charindex(@VipId,Memo) >0";
            if (BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter("@VipId", vipid ?? ""))) > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 判断手机是否存在
        /// </summary>
        /// <param name="mobile"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsExistMobile(string mobile, string id)
        {
            // Excludes the member's own row, so saving an unchanged mobile is not a clash. An id
            // that matches no row checks the mobile against every member.
            string sql = "select  count(Id) from dbo.Vip where Mobile=@Mobile and Id!=@Id";
            if (BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Mobile", mobile ?? ""), new SqlParameter("@Id", id ?? "") })) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 获取会员卡类型作为积分卡
        /// </summary>
        /// <returns></returns>
        public IDataReader GetVipCardFlag()
        {
            // Leaves out options '2' and '3'; GetVipCardFlagDictionary leaves out only '3'.
            string sql = "  select OptionId as Id, OptionName as  Name from  dicttable where dicttype='CardFlag' and OptionId not in ('2','3')  ";

            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 获取会员卡类型作为积分卡
        /// </summary>
        /// <returns></returns>
        public IDataReader GetVipCardFlagDictionary()
        {
            string sql = "  select OptionId as Id, OptionName as  Name from  dicttable where dicttype='CardFlag' and OptionId not in ('3')  ";

            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 检测ID是否重复
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool CheckId(string id)
        {
            // Counts matches in both Vip and VipOld, so an id is reported as used even when it
            // exists only in the old table.
            string sql = @" SELECT  SUM(a.count)
                            FROM    ( SELECT    COUNT(*) count
                                      FROM      dbo.Vip WHERE Id=@Id
                                      UNION ALL
                                      SELECT    COUNT(*) count
                                      FROM      dbo.VipOld WHERE Id=@Id
                                    ) a";

            SqlParameter sp = new SqlParameter("@Id", id);
            if (BaseUtil.VarToInt(Context.GetScalar(sql, sp)) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取客流统计
        /// </summary>
        /// <param name="selectDate"></param>
        /// <param name="branchNo"></param>
        /// <returns></returns>
        public PassengerAnalysisEntry GetPassgerFlowInfo(string selectDate, string branchNo)
        {
            // With no matching case the range is today from 00:00:00 to 23:59:59. The codes "2",
            // "3" and "4" widen it to the current week, month or year through BaseUtil.
            string BeginSendDate = DateTime.Now.ToString("yyyy-MM-dd 00:00:00");
            string endSendData = DateTime.Now.ToString("yyyy-MM-dd 23:59:59");
            switch (selectDate)
            {
                case "2":
                    BeginSendDate = BaseUtil.GetTimeStartByType("Week", DateTime.Now).ToString("yyyy-MM-dd 00:00:00");
                    endSendData = BaseUtil.GetTimeEndByType("Week", DateTime.Now).ToString("yyyy-MM-dd 23:59:59");
                    break;
                case "3":
                    BeginSendDate = BaseUtil.GetTimeStartByType("Month", DateTime.Now).ToString("yyyy-MM-dd 00:00:00");
                    endSendData = BaseUtil.GetTimeEndByType("Month", DateTime.Now).ToString("yyyy-MM-dd 23:59:59");
                    break;
                case "4":
                    BeginSendDate = BaseUtil.GetTimeStartByType("Year", DateTime.Now).ToString("yyyy-MM-dd 00:00:00");
                    endSendData = BaseUtil.GetTimeEndByType("Year", DateTime.Now).ToString("yyyy-MM-dd 23:59:59");
                    break;
            }
            PassengerAnalysisEntry rl = new PassengerAnalysisEntry();
            // The range bounds are generated here from the clock and formatted into the text;
            // BETWEEN includes both ends.
            string sql = string.Format(@"select COUNT(1) as comQty
            from PhotoGraphEntity a
            where a.BranchId=@BranchId and a.PhotographDate between '{0}' and '{1}'", BeginSendDate, endSendData);
            rl.ComQty = BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter("@BranchId", branchNo ?? ""))).ToString();
            // The left join combined with a non-empty b.Id keeps only photos whose FaceId matches
            // a member. A face linked to two members is counted twice.
            sql = string.Format(@"select COUNT(*) as vipComQty
            from PhotoGraphEntity a
            left join Vip b on a.FaceId=b.FaceId
            where a.BranchId=@BranchId and a.PhotographDate between '{0}' and '{1}'
            and ISNULL(b.Id,'')<>''", BeginSendDate, endSendData);
            rl.VipComQty = BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter("@BranchId", branchNo ?? ""))).ToString();
            // An aggregate without GROUP BY returns one row even when there are no sales, so the
            // else branch runs only when no table comes back.
            sql = string.Format(@"select SUM(Amount) as sumAmt,COUNT(*) as count from Retail where OperDate between '{0}' and '{1}' and BranchId=@BranchId", BeginSendDate, endSendData);
            DataTable dt = DbUtil.ConvertTable(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@BranchId", branchNo ?? "") }));
            if (dt != null && dt.Rows.Count > 0)
            {
                rl.SumSaleAamt = BaseUtil.VarToFloat(dt.Rows[0]["sumAmt"]).ToString("0.00");
                rl.SumOrderCount = BaseUtil.VarToInt(dt.Rows[0]["count"]).ToString();
            }
            else
            {
                rl.SumSaleAamt = "0.00";
                rl.SumOrderCount = "0";
            }
            // Average ticket is total sales divided by order count, for example 1500.00 / 30 =
            // "50.00". With no orders it is "0.00".
            rl.CustomerUnitPrice = rl.SumOrderCount == "0" ? "0.00" : (BaseUtil.VarToFloat(rl.SumSaleAamt) / BaseUtil.VarToFloat(rl.SumOrderCount)).ToString("0.00");//客单价
            // Conversion is orders per visitor: 30 orders from 120 photographed visitors gives
            // 0.25, shown as "25.00" percent. With no visitors it is "0.00".
            double turnoverRate = BaseUtil.Dequal(BaseUtil.VarToFloat(rl.ComQty), 0, 4) ? 0 : BaseUtil.VarToFloat(rl.SumOrderCount) / BaseUtil.VarToFloat(rl.ComQty);//转化数
            rl.TurnoverRate = rl.ComQty == "0" ? "0.00" : (turnoverRate * 100).ToString("0.00");//转化率
            return rl;
        }
        /// <summary>
        /// 插入会员流水
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="VipClsId"></param>
        /// <param name="Status"></param>
        /// <param name="operId"></param>
        /// <param name="BranchId"></param>
        public void InseretVipChangeFlow(string vipId, string VipClsId, string Status, string operId, string BranchId)
        {
            // Each row is logged with the fixed Type '4' and an empty Memo. OperDate is the
            // application clock formatted as a string, not the database time.
            string sql = @"INSERT INTO [dbo].[VipChangeFlow] ([VipId],[VipClsId],[Status],[Type],[OperId],[OperDate],[BranchId],[Memo])
                   values(@VipId,@VipClsId,@Status,'4',@OperId,@OperDate,@BranchId,'')";
            Context.Execute(sql, new SqlParameter[]
            {
                new SqlParameter("@VipId", vipId ?? ""),
                new SqlParameter("@VipClsId", VipClsId ?? ""),
                new SqlParameter("@Status", Status ?? ""),
                new SqlParameter("@OperId", operId ?? ""),
                new SqlParameter("@OperDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SqlParameter("@BranchId", BranchId ?? "")
            });

        }
        /// <summary>
        /// 插入会员业务员更改记录
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="OldSaleManId"></param>
        /// <param name="NewSaleManId"></param>
        /// <param name="operId"></param>
        public void insertVipSaleManFlow(string vipId, string OldSaleManId, string NewSaleManId, string operId)
        {
            // Records the old and new salesman for a member, with OperDate taken from the
            // application clock.
            string sql = @"INSERT INTO [dbo].[VipSaleManFlow] ([VipId],[OldSaleManId],[NewSaleManId],[OperId],[OperDate])
                   values(@VipId,@OldSaleManId,@NewSaleManId,@OperId,@OperDate)";
            Context.Execute(sql, new SqlParameter[]
            {
                new SqlParameter("@VipId", vipId ?? ""),
                new SqlParameter("@OldSaleManId", OldSaleManId ?? ""),
                new SqlParameter("@NewSaleManId", NewSaleManId ?? ""),
                new SqlParameter("@OperId", operId ?? ""),
                new SqlParameter("@OperDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
            });

        }
        
        public IDataReader GetMatchedVipKeys(string VipId)
        {
            // Returns every Vip column plus the class's SavingFlag. The left join still returns a
            // member whose class row is missing, with SavingFlag null.
            string sql = @"select t.*,d.SavingFlag from Vip t left join VipCls d on t.VipClsId=d.Id where t.Id = @VipId ";
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@VipId", VipId ?? "") });
        }

        public bool UpdatePropertyByIds(string keys, string propertyName, object propertyValue)
        {
            string sql = "";
            if (propertyName == "IntroduceCard")
            {
                // keys is placed directly after "in", so it must be a parenthesised list such as
                // "('A','B')". For IntroduceCard, the member whose Id equals the new value is
                // skipped, so no member becomes its own introducer.
                sql = string.Format("update Vip set {0}=@propertyValue where Id in {1} and Id <> @propertyValue", propertyName, keys);
            }
            else
            {
                sql = string.Format("update Vip set {0}=@propertyValue where Id in {1}", propertyName, keys);
            }
            if (propertyName == "CreditAmt")
            {
                // Changing CreditAmt also recomputes ValidCreditAmt for each row through
                // dbo.Bi_Fn_Get_VipValidCreditAmt with the new amount.
                sql = string.Format("update Vip set CreditAmt=@propertyValue,ValidCreditAmt=dbo.Bi_Fn_Get_VipValidCreditAmt(Vip.Id,@propertyValue) where Id in {1}", propertyName, keys);
            }
            SqlParameter sp = new SqlParameter("@propertyValue", propertyValue);
            // Returns true when at least one row was updated.
            return Context.Execute(sql, sp) > 0;
        }
    }
}
