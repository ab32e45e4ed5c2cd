/*
 * Reads and writes member (Vip) rows in a local SQLite database through the query helpers
 * inherited from SQLiteHelper. Lookups join Vip with VipCls, and the list queries also join the
 * CardFlag entries of DictTable. Each row is then copied into a Vip object field by field, with
 * Password passed through StreamUtil.Decrypt and the balance fields set to 0 rather than read.
 * Long card-number searches go through Sn_Encrypt first, so they compare against the stored form
 * of Sn. Each update method issues one parameterized UPDATE or INSERT keyed on the member Id, and
 * GetAllIntroducers walks the IntroduceCard referral chain in a single self-joined query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanerel.Core;
using JalnoVo;
using System.Data;
using System.Data.SQLite;

namespace MiraRen
{
    /// <summary>
    /// Data access class for the Vip table. It holds no fields of its own and relies on
    /// SQLiteHelper for ExecuteReader_Base, ExecuteNonQuery_Base and GetString.
    /// </summary>
    public class VipDao : SQLiteHelper
    {
        #region 构造
        public VipDao()
        {
            // Runs the base class's connection-string setup at construction, before any method
            // below calls the *_Base helpers.
            CreateConnectionString_Base();
        }
        #endregion

        #region 获取实体
        /// <summary>
        /// 根据会员Id加载实体
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public Vip Load(string VipId)
        {
            // If no row matches, the loop never runs and this default instance is returned as it
            // is, so callers get an empty Vip rather than null.
            Vip vip = new Vip();
            // The inner join on VipClsId means a Vip whose class row is missing returns no row at
            // all. ifnull keeps VipClsName from coming back NULL when the class has no name.
            string sqlstr = "select Vip.*,VipCls.VipClsCardFlag,ifnull(VipCls.Name,'') as VipClsName from Vip,VipCls where Vip.VipClsId = VipCls.Id and Vip.Id=@Id";
            using (IDataReader dr = ExecuteReader_Base(sqlstr, new SQLiteParameter[] { new SQLiteParameter("@Id", VipId) }))
            {
                // Every row overwrites the same object, so if more than one row matched, the
                // values of the last one read would be kept.
                while (dr.Read())
                {
                    vip.Id = GetString(dr["Id"]);
                    vip.VipName = GetString(dr["Name"]);
                    vip.BeginDate = dr["BeginDate"].ToString();
                    vip.BranchId = GetString(dr["BranchId"]);
                    vip.CardFlag = GetString(dr["CardFlag"]);
                    vip.Sex = GetString(dr["Sex"]);
                    vip.EndDate = dr["EndDate"].ToString();
                    vip.Integral = BaseUtil.VarToFloat(dr["Integral"].ToString());
                    vip.Mobile = GetString(dr["Mobile"]);
                    vip.Status = GetString(dr["Status"]);
                    // The Status text is turned into the VipCardStatus enum. Enum.Parse throws on
                    // text it cannot read, such as an empty Status, which aborts the whole load.
                    vip.VipCardStatus = (VelleVel.Vip.VipCardStatus)Enum.Parse(typeof(VelleVel.Vip.VipCardStatus), vip.Status);
                    vip.TotalConsAmt = BaseUtil.VarToFloat(dr["TotalConsAmt"].ToString());
                    vip.TotalIntegral = BaseUtil.VarToFloat(dr["TotalIntegral"].ToString());
                    string VipClsId = GetString(dr["VipClsId"]);
                    vip.VipClsId = VipClsId;
                    vip.VipClsName = GetString(dr["VipClsName"]);                   
                    vip.Sn = GetString(dr["Sn"]);
                    vip.Deposit = GetString(dr["Deposit"].ToString());
                    vip.IntroduceCard = dr["IntroduceCard"].ToString();
                    vip.Birthday = dr["Birthday"].ToString();
                    vip.TradeId = dr["TradeId"].ToString();
                    vip.TradeId2 = dr["TradeId2"].ToString();
                    vip.TradeId3 = dr["TradeId3"].ToString();
                    vip.VipClsCardFlag = dr["VipClsCardFlag"].ToString();
                    // The stored password is decrypted with a fixed key. The same call appears in
                    // all three readers, so they must stay in step.
                    vip.Password = StreamUtil.Decrypt(dr["Password"].ToString(), "12345679");
                    // Balance and EncryptBalance are not read from the row; both are set to 0
                    // here.
                    vip.EncryptBalance = 0;
                    vip.Balance = 0;
                    vip.PaidTotalConsAmt = BaseUtil.VarToFloat(dr["PaidTotalConsAmt"].ToString());
                }
            }
            return vip;
        }

        /// <summary>
        /// 根据Other3作为openId,查询本地卡信息
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public List<Vip> GetLocalCardInfoByOpenId(string openId)
        {
            List<Vip> vips = new List<Vip>();
            // Three-way inner join: a Vip is left out unless it has a matching VipCls row and a
            // DictTable CardFlag entry whose OptionId equals its CardFlag. The CASE maps Status
            // codes '0' to '5' to display names; any other code yields a NULL StatusName. Other3
            // is trimmed in SQL so stored values with stray spaces still match.
            string sqlstr = @"Select Vip.id as Id,
                                                Vip.name as VipName,
                                                Vip.VipClsId as VipClsId,
                                                vip.BranchId as BranchId,
                                                VipCls.Name as VipClsName,
                                                Vip.CardFlag as CardFlag, 
                                                CardTable.OptionName as CardFlagName,
                                                Vip.Status as Status,
                                                case  Vip.Status when '0' then '未制卡' 
                                                when '1' then '未发卡'                                                   
                                                when '2' then '正常'                                                    
                                                when '3' then '无效'                                                     
                                                when '4' then '挂失'                                                      
                                                when '5' then '回收' 
                                                 end  as StatusName,  
                                                Vip.Mobile as Mobile, 
                                                Vip.Addr as Addr, 
                                                Vip.BeginDate as BeginDate, 
                                                Vip.EndDate as EndDate, 
                                                Vip.Sex as Sex, 
                                                Vip.Integral as Integral, 
                                                Vip.TotalConsAmt as TotalConsAmt, 
                                                Vip.TotalIntegral as TotalIntegral, 
                                                Vip.Sn as Sn, 
                                                Vip.Deposit as Deposit, 
                                                Vip.IntroduceCard as IntroduceCard, 
                                                Vip.Birthday as Birthday,
                                                Vip.Password as Password,
                                                Vip.TradeId as TradeId,
                                                Vip.TradeId2 as TradeId2,
                                                Vip.TradeId3 as TradeId3,
                                                VipCls.VipClsCardFlag as VipClsCardFlag,
                                                Vip.PaidTotalConsAmt as PaidTotalConsAmt,
                                                Vip.Memo as Memo,
                                                ifnull(Vip.Other3,'') as Other3
                                          From Vip,
                                               VipCls,
                                               (select * from DictTable where DictType='CardFlag') as CardTable
                                         where Vip.VipClsId = VipCls.Id  
                                           and Vip.CardFlag =CardTable.OptionId and trim(Vip.other3)=@OpenId";
            // The openId is converted with BaseUtil.VarToStr and trimmed, mirroring the trim
            // applied to the column. A row whose Other3 is NULL never matches, because trim of
            // NULL compares as NULL.
            SQLiteParameter[] parms = new SQLiteParameter[] { new SQLiteParameter("@OpenId", BaseUtil.VarToStr(openId, "").Trim()) };
            using (IDataReader dr = ExecuteReader_Base(sqlstr, parms))
            {
                while (dr.Read())
                {
                    // One Vip is created per matching row, and several cards can share the same
                    // Other3, so the list may hold more than one entry.
                    Vip vip = new Vip();
                    vip.Id = GetString(dr["Id"]).Trim();
                    vip.VipName = GetString(dr["VipName"]).Trim();
                    vip.VipClsId = GetString(dr["VipClsId"]).Trim();
                    vip.VipClsName = GetString(dr["VipClsName"]).Trim();
                    vip.BranchId = GetString(dr["BranchId"]);
                    vip.Status = GetString(dr["Status"]);
                    vip.StatusName = GetString(dr["StatusName"]);
                    vip.CardFlag = GetString(dr["CardFlag"]);
                    vip.CardFlagName = GetString(dr["CardFlagName"]);
                    vip.Mobile = GetString(dr["Mobile"]);
                    vip.Addr = GetString(dr["Addr"]);
                    vip.BeginDate = dr["BeginDate"].ToString();
                    vip.EndDate = dr["EndDate"].ToString();
                    vip.Sex = GetString(dr["Sex"]);
                    vip.Integral = BaseUtil.VarToFloat(dr["Integral"].ToString());
                    vip.TotalConsAmt = BaseUtil.VarToFloat(dr["TotalConsAmt"].ToString());
                    vip.TotalIntegral = BaseUtil.VarToFloat(dr["TotalIntegral"].ToString());
                    // Balance, EncryptBalance and PresentBalance are set to 0 rather than read
                    // from the row.
                    vip.Balance =0;
                    vip.EncryptBalance = 0;
                    vip.Sn = GetString(dr["Sn"]);
                    vip.Deposit = GetString(dr["Deposit"].ToString());
                    vip.IntroduceCard = dr["IntroduceCard"].ToString();
                    vip.Birthday = dr["Birthday"].ToString();
                    vip.TradeId = dr["TradeId"].ToString();
                    vip.TradeId2 = dr["TradeId2"].ToString();
                    vip.TradeId3 = dr["TradeId3"].ToString();
                    vip.VipClsCardFlag = dr["VipClsCardFlag"].ToString();
                    vip.Password = StreamUtil.Decrypt(dr["Password"].ToString(), "12345679");
                    vip.PresentBalance = 0;
                    vip.PaidTotalConsAmt = BaseUtil.VarToFloat(dr["PaidTotalConsAmt"].ToString());
                    vip.Other3 = GetString(dr["Other3"]).Trim();
                    vips.Add(vip);
                }
            }
            return vips;
        }

        /// <summary>
        /// 附加参数 Vip_UseOld_SNCard :读取系统配置参数
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public List<Vip> GetVipByIdOrMobile(string strWhere,bool Vip_UseOld_SNCard, bool isIdentity = false, bool isJustByid = false, bool isNotByName = false)
        {
            List<Vip> vips = new List<Vip>();
            //去除分号问号
            strWhere = strWhere.Replace("；", "").Replace("？", "").Replace(";", "").Replace("?","");
            //身份证号码不加密
            if(!isIdentity){
                // Input longer than 20 characters is treated as a card number. Unless the old SN
                // card setting is on, it goes through Sn_Encrypt, which only changes strings of 28
                // or more characters. Example: a 24-character input stays as typed, while a
                // 30-character one is encrypted with its last 8 characters as the key.
                if (strWhere.Length > 20&&!Vip_UseOld_SNCard)
                {
                    strWhere = Sn_Encrypt(strWhere);
                }
            }
            // Same joins and columns as GetLocalCardInfoByOpenId except Other3; the filters are
            // appended below according to the flags.
            string sqlstr = @"Select Vip.id as Id,
                                                Vip.name as VipName,
                                                Vip.VipClsId as VipClsId,
                                                vip.BranchId as BranchId,
                                                VipCls.Name as VipClsName,
                                                Vip.CardFlag as CardFlag, 
                                                CardTable.OptionName as CardFlagName,
                                                Vip.Status as Status,
                                                case  Vip.Status when '0' then '未制卡' 
                                                when '1' then '未发卡'                                                   
                                                when '2' then '正常'                                                    
                                                when '3' then '无效'                                                     
                                                when '4' then '挂失'                                                      
                                                when '5' then '回收' 
                                                 end  as StatusName,  
                                                Vip.Mobile as Mobile, 
                                                Vip.Addr as Addr, 
                                                Vip.BeginDate as BeginDate, 
                                                Vip.EndDate as EndDate, 
                                                Vip.Sex as Sex, 
                                                Vip.Integral as Integral, 
                                                Vip.TotalConsAmt as TotalConsAmt, 
                                                Vip.TotalIntegral as TotalIntegral, 
                                                Vip.Sn as Sn, 
                                                Vip.Deposit as Deposit, 
                                                Vip.IntroduceCard as IntroduceCard, 
                                                Vip.Birthday as Birthday,
                                                Vip.Password as Password,
                                                Vip.TradeId as TradeId,
                                                Vip.TradeId2 as TradeId2,
                                                Vip.TradeId3 as TradeId3,
                                                VipCls.VipClsCardFlag as VipClsCardFlag,
                                                Vip.PaidTotalConsAmt as PaidTotalConsAmt,
                                                Vip.Memo as Memo
                                          From Vip,
                                               VipCls,
                                               (select * from DictTable where DictType='CardFlag') as CardTable
                                         where Vip.VipClsId = VipCls.Id  
                                           and Vip.CardFlag =CardTable.OptionId ";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            if (!isIdentity)
            {
                // An empty or all-space search adds no filter at all, so the query returns every
                // Vip that passes the joins.
                if (!string.IsNullOrEmpty(strWhere.Trim()))
                {
                    parms.Add(new SQLiteParameter("@Where", strWhere.Trim()));
                    // This length test sees the string after any encryption above. With the old SN
                    // card setting on, a long input is compared raw against Sn. Input of 20
                    // characters or fewer goes to the Id, Mobile or Name branches.
                    if (strWhere.Length > 20)
                    {
                        sqlstr += " and Sn = @Where";
                    }
                    else
                    {
                        // isJustByid takes precedence over isNotByName. With neither set, a match
                        // on Name can return several members.
                        if (isJustByid) {
                            sqlstr += " and ( Vip.Id = @Where ) ";
                        }
                        else
                        {
                            if (!isNotByName) //默认查询名称
                            {
                                sqlstr += " and ( Vip.Id = @Where  or Vip.Mobile = @Where or Vip.Name = @Where ) ";
                            }
                            else
                            {
                                sqlstr += " and ( Vip.Id = @Where  or Vip.Mobile = @Where ) ";
                            }
                        }
                    }
                }
            }
            else
            {
                // In identity mode the trimmed input is compared with IdentityCardId even when it
                // is empty, and it is never encrypted.
                parms.Add(new SQLiteParameter("@Where", strWhere.Trim()));
                sqlstr += " and ( Vip.IdentityCardId = @Where ) ";
            }
            using (IDataReader dr = ExecuteReader_Base(sqlstr, parms.ToArray()))
            {
                while (dr.Read())
                {
                    Vip vip = new Vip();
                    vip.Id = GetString(dr["Id"]).Trim();
                    vip.VipName = GetString(dr["VipName"]).Trim();
                    vip.VipClsId = GetString(dr["VipClsId"]).Trim();
                    vip.VipClsName = GetString(dr["VipClsName"]).Trim();
                    vip.BranchId = GetString(dr["BranchId"]);
                    vip.Status = GetString(dr["Status"]);
                    vip.StatusName = GetString(dr["StatusName"]);
                    vip.CardFlag = GetString(dr["CardFlag"]);
                    vip.CardFlagName = GetString(dr["CardFlagName"]);
                    vip.Mobile = GetString(dr["Mobile"]);
                    vip.Addr = GetString(dr["Addr"]);
                    vip.BeginDate = dr["BeginDate"].ToString();
                    vip.EndDate = dr["EndDate"].ToString();
                    vip.Sex = GetString(dr["Sex"]);
                    vip.Integral = BaseUtil.VarToFloat(dr["Integral"].ToString());
                    vip.TotalConsAmt = BaseUtil.VarToFloat(dr["TotalConsAmt"].ToString());
                    vip.TotalIntegral = BaseUtil.VarToFloat(dr["TotalIntegral"].ToString());
                    vip.Balance = 0;
                    vip.EncryptBalance = 0;
                    vip.Sn = GetString(dr["Sn"]);
                    vip.Deposit = GetString(dr["Deposit"].ToString());
                    vip.IntroduceCard = dr["IntroduceCard"].ToString();
                    vip.Birthday = dr["Birthday"].ToString();
                    vip.TradeId = dr["TradeId"].ToString();
                    vip.TradeId2 = dr["TradeId2"].ToString();
                    vip.TradeId3 = dr["TradeId3"].ToString();
                    vip.VipClsCardFlag = dr["VipClsCardFlag"].ToString();
                    vip.Password = StreamUtil.Decrypt(dr["Password"].ToString(), "12345679");
                    vip.PresentBalance = 0;
                    vip.PaidTotalConsAmt = BaseUtil.VarToFloat(dr["PaidTotalConsAmt"].ToString());
                    vips.Add(vip);
                }
            }
            return vips;
        }
        #endregion

        #region 修改会员等级
        /// <summary>
        /// Changes only the class link and does not check that VipClsId exists. A class that fails
        /// the VipCls join makes Load and the list queries skip this member.
        /// </summary>
        public void UpdateVipCls(string VipId, string VipClsId)
        {
            try
            {
                string sqlstr = "update Vip set VipClsId=@VipClsId where Id=@Id";
                List<SQLiteParameter> parms = new List<SQLiteParameter>();
                parms.Add(new SQLiteParameter("@Id", VipId));
                parms.Add(new SQLiteParameter("@VipClsId", VipClsId));
                ExecuteNonQuery_Base(sqlstr, parms.ToArray());
            }
            catch (Exception err)
            {
                // Any exception from the update is passed back to the caller.
                throw err;
            }
        }
        #endregion

        #region 卡号加密
        /// <summary>
        /// 卡号长度不小于28位时，以卡号末8位为密钥加密卡号
        /// </summary>
        public virtual string Sn_Encrypt(string RandomSn)
        {
            // Shorter numbers are returned unchanged. Example: for a 28-character number the key
            // is Substring(20, 8), the last eight characters. The method is virtual, and
            // GetVipByIdOrMobile calls through it, so an override changes how searches match Sn.
            if (RandomSn.Length >= 28)
            {
                RandomSn = StreamUtil.f_encrypt_str(RandomSn, RandomSn.Substring(RandomSn.Length - 8, 8));
            }
            return RandomSn;
        }
        #endregion

        #region 更新同步标志
        /// <summary>
        /// Sets TransFlag to '1' for one member and returns the affected row count, which is 0 if
        /// the Id is unknown.
        /// </summary>
        public int UpdateTransFlag(string vipId)
        {
            string sqlstr = " update Vip set TransFlag='1' where Id=@Id ";
            return ExecuteNonQuery_Base(sqlstr, new SQLiteParameter[] { new SQLiteParameter("@Id", vipId) });
        }
        #endregion

        #region  会员挂失 删除挂失

        /// <summary>
        /// 挂失
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public bool MakeLost(string vipId)
        {
            // '4' is the code the list queries label as lost. The current status is not checked,
            // so a member in any state is set to it.
            string sqlstr = "update Vip set Status='4' where Id=@Id";
            // Returns true only when at least one row changed, so an unknown Id gives false.
            return ExecuteNonQuery_Base(sqlstr, new SQLiteParameter[] { new SQLiteParameter("@Id", vipId) }) > 0 ? true : false;
        }

        /// <summary>
        /// 解除挂失
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public bool Delost(string vipId)
        {
            // '2' is the normal-status code. Like MakeLost, this overwrites whatever status the
            // member has, not only a lost one.
            string sqlstr = "update Vip set Status='2' where Id=@Id";
            return ExecuteNonQuery_Base(sqlstr, new SQLiteParameter[] { new SQLiteParameter("@Id", vipId) }) > 0 ? true : false;
        }
        #endregion
        
        #region 修改会员密码
        /// <summary>
        /// Writes newPW into Password without changing it. The readers in this class pass that
        /// column through StreamUtil.Decrypt, so the value stored here is read back through that
        /// call.
        /// </summary>
        public bool ChangeVipPwd(string vipId,string newPW)
        {
            string sqlstr = "update Vip set Password=@Password where Id=@Id";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@Password", newPW));
            parms.Add(new SQLiteParameter("@Id", vipId));
            return ExecuteNonQuery_Base(sqlstr, parms.ToArray()) > 0 ? true : false;
        }
        #endregion

        #region 获取推荐会员
        /// <summary>
        /// 递归查询推荐人,如果多次查询效率太低,已经采用一次查询链表集合输出
        /// </summary>
        /// <param name="maxReferSeries"></param>
        /// <param name="introducerId"></param>
        /// <returns></returns>
        public List<Vip> GetAllIntroducers(double maxReferSeries, string introducerId)
        {
            string sqlstring = string.Empty;
            string fieldstr = string.Empty;
            string tablestr = string.Empty;

            List<Vip> vips = new List<Vip>();
            string RecommenderId = introducerId.Trim();
            // Builds one self-join per level. Example for maxReferSeries = 3: Select [1].Id AS
            // [1_Id],[1].Status AS [1_Status],...,[3].Status AS [3_Status] From Vip As [1] LEFT
            // JOIN Vip AS [2] ON [1].IntroduceCard=[2].Id LEFT JOIN Vip AS [3] ON
            // [2].IntroduceCard=[3].Id WHERE [1].Id = @Id. The loop compares an int with a double,
            // so a value of 2.5 builds levels 1 and 2.
            for (int i = 1; i <= maxReferSeries; i++)
            {
                fieldstr = fieldstr + "[" + i.ToString() + "].Id AS [" + i.ToString() + "_Id],";
                fieldstr = fieldstr + "[" + i.ToString() + "].Status AS [" + i.ToString() + "_Status],";
                if (i == 1)
                {
                    tablestr = tablestr + "Vip As [" + i.ToString() + "]";
                }
                else
                {
                    // LEFT JOIN keeps the result row when the chain ends early; the missing levels
                    // come back as NULL columns.
                    tablestr = tablestr + " LEFT JOIN Vip AS [" + i.ToString() + "] ON [" + (i - 1).ToString() + "].IntroduceCard=[" + i.ToString() + "].Id";
                }
            }
            // Drops the trailing comma. maxReferSeries must be at least 1, because with no levels
            // fieldstr is empty and Substring with length -1 throws.
            fieldstr = fieldstr.Substring(0, fieldstr.Length - 1);
            sqlstring = "Select " + fieldstr + " From " + tablestr + " WHERE [1].Id = @Id ";

            using (IDataReader dr = ExecuteReader_Base(sqlstring, new SQLiteParameter[] { new SQLiteParameter("@Id", RecommenderId) }))
            {
                while (dr.Read())
                {
                    for (int i = 1; i <= maxReferSeries; i++)
                    {
                        // Level 1 is the starting member itself, so it is included whenever it
                        // exists. Levels whose Id reads as empty are skipped, and once one level
                        // finds nothing, each later join keyed on it finds nothing too.
                        if (GetString(dr[i.ToString() + "_Id"]) != "")
                        {
                            // Only Id and Status are filled. The list runs from the starting
                            // member outward to the most distant introducer found.
                            Vip vip = new Vip();
                            vip.Id = GetString(dr[i.ToString() + "_Id"]);
                            vip.Status = GetString(dr[i.ToString() + "_Status"]);
                            vips.Add(vip);
                        }
                    }
                }
            }
            return vips;
        }
        #endregion

        #region 新增会员
        public bool InsertVip(Vip vip)
        {
            bool success = false;
            // The list names 28 columns, and the values clause matches each one to a named
            // parameter below.
            string insertSql = @"insert into vip('Id','VipClsId','CardFlag','Status','BeginDate','Enddate','BranchId','Name','Mobile',
                'TotalConsAmt','Totalintegral','Integral','Sex','Balance','EncryptBalance',
                'Password','Sn','TradeId','Addr','Deposit','IntroduceCard','Birthday','Memo',
                'TradeId2','TradeId3','CreditAmt','ValidCreditAmt','SendDate')
         values(@VipId,@VipClsId,@CardFlag,@Status,@BeginDate,@Enddate,@BranchId,@Name,@Mobile,
                @TotalConsAmt,@Totalintegral,@Integral,@Sex,@Balance,@EncryptBalance,
                @Password,@Sn,@TradeId,@Addr,@Deposit,@IntroduceCard,@Birthday,@Memo,
                @TradeId2,@TradeId3,@CreditAmt,@ValidCreditAmt,@SendDate)";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            // The Id is trimmed before the insert, matching the Trim the readers apply when they
            // load it; vip.Id must not be null.
            parms.Add(new SQLiteParameter("@VipId", vip.Id.Trim()));
            parms.Add(new SQLiteParameter("@VipClsId", vip.VipClsId));
            parms.Add(new SQLiteParameter("@CardFlag", vip.CardFlag));
            parms.Add(new SQLiteParameter("@Status", vip.Status));
            parms.Add(new SQLiteParameter("@BeginDate", vip.BeginDate));
            parms.Add(new SQLiteParameter("@Enddate", vip.EndDate));
            parms.Add(new SQLiteParameter("@BranchId", vip.BranchId));
            parms.Add(new SQLiteParameter("@Name", vip.VipName));
            parms.Add(new SQLiteParameter("@Mobile", vip.Mobile));
            // The three amount parameters are declared as AnsiString, and their numeric values are
            // assigned to Value.
            parms.Add(new SQLiteParameter("@TotalConsAmt", System.Data.DbType.AnsiString) { Value = vip.TotalConsAmt });
            parms.Add(new SQLiteParameter("@Totalintegral", System.Data.DbType.AnsiString) { Value = vip.TotalIntegral });
            parms.Add(new SQLiteParameter("@Integral", System.Data.DbType.AnsiString) { Value = vip.Integral });
            parms.Add(new SQLiteParameter("@Sex", vip.Sex));
            // Balance gets no Value and EncryptBalance gets an empty string, so a new row does not
            // take vip.Balance or vip.EncryptBalance.
            parms.Add(new SQLiteParameter("@Balance", System.Data.DbType.AnsiString));
            parms.Add(new SQLiteParameter("@EncryptBalance", ""));
            // Password is written as given. The readers decrypt this column, so the value must
            // already be in its stored form.
            parms.Add(new SQLiteParameter("@Password", vip.Password));
            parms.Add(new SQLiteParameter("@Sn", vip.Sn));
            parms.Add(new SQLiteParameter("@TradeId", vip.TradeId));
            parms.Add(new SQLiteParameter("@Addr", vip.Addr));
            parms.Add(new SQLiteParameter("@Deposit", vip.Deposit));
            parms.Add(new SQLiteParameter("@IntroduceCard", vip.IntroduceCard));
            parms.Add(new SQLiteParameter("@Birthday", vip.Birthday));
            parms.Add(new SQLiteParameter("@Memo", vip.Memo));
            parms.Add(new SQLiteParameter("@TradeId2", vip.TradeId2));
            parms.Add(new SQLiteParameter("@TradeId3", vip.TradeId3));
            parms.Add(new SQLiteParameter("@CreditAmt", vip.CreditAmt));
            parms.Add(new SQLiteParameter("@ValidCreditAmt", vip.ValidCreditAmt));
            parms.Add(new SQLiteParameter("@SendDate", vip.SendDate));
            // True when the insert reports one or more rows written.
            success = ExecuteNonQuery_Base(insertSql, parms.ToArray()) > 0;
            return success;
        }
        #endregion

        #region 更新会员状态
        /// <summary>
        /// 更新会员状态
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="status"></param>
        public void UpdateStatus(string vipId,string status)
        {
            // Writes any status text without checking it against the '0' to '5' codes. A code
            // outside them gives a NULL StatusName in the list queries, and Load still hands it to
            // Enum.Parse. Nothing is returned, so an unknown Id passes silently.
            string updateSql = @"update vip set status=@Status where id=@Id";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@Status", status));
            parms.Add(new SQLiteParameter("@Id", vipId));
            ExecuteNonQuery_Base(updateSql, parms.ToArray());
        }
        #endregion
    }
}
