using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Quanerel.Core;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;

namespace MireLio.BLL.Shop
{
    /// <summary>BaseInfoServ: VIP, cards, points, gift tickets, vouchers, deposits.</summary>
    public partial class BaseInfoServ
    {
        /// <summary>
        /// 换卡(备份数据): the old card's balance, points and Num1 come from the POS (read from the main
        /// server): Vip_Pr_ChangeVipCard with that balance (the plain amount, as VipMBiz.MakeChange passes
        /// it), then the new card takes the points and Num1, in one transaction; 1 when done.
        /// </summary>
        public static int ChangeVipCardByBak(string NewVipId, string OldVipId, string Integral, string DispenseBranch, string OperId, string BalanceAmt, string Num1)
        {
            VipInTrans(() =>
            {
                Db.ClearParameters();
                Db.AddStrP("NewVipId", NewVipId);
                Db.AddStrP("OldVipId", OldVipId);
                Db.AddStrP("OperId", OperId);
                Db.AddStrP("BranchId", DispenseBranch);
                Db.AddFloatP("EncryptBalance", BaseUtil.VarToFloat(BalanceAmt));
                Db.ExecByOracle("Vip_Pr_ChangeVipCard");
                Db.ClearParameters();
                Db.AddFloatP("Integral", BaseUtil.VarToFloat(Integral));
                Db.AddFloatP("Num1", BaseUtil.VarToFloat(Num1));
                Db.AddStrP("Id", NewVipId);
                Db.Exec("update Vip set Integral=@Integral,Num1=@Num1 where Id=@Id");
            });
            return 1;
        }

        /// <summary>
        /// 老会员转入: the old-system member (VipOld, as Import_Pr_VipOld fills it) found by card number,
        /// mobile or original card number moves into Vip as a normal card (Status 2) with the columns the
        /// two tables share, in one transaction. The card number, or "" when no old member matches.
        /// </summary>
        public static string CutoverVipInfo(string key)
        {
            Db.ClearParameters();
            Db.AddStrP("Key", key);
            string id = BaseUtil.VarToStr(Db.GetScalar("select top 1 Id from VipOld where Id=@Key or Mobile=@Key or OriginalId=@Key order by Id"));
            if (id == "")
            {
                Db.ClearParameters();
                return "";
            }
            VipInTrans(() =>
            {
                Db.ClearParameters();
                Db.AddStrP("Id", id);
                Db.Exec("if not exists(select 1 from Vip where Id=@Id) insert into Vip(" + VipOldColumns + ",Status) select " + VipOldColumns + ",'2' from VipOld where Id=@Id");
                Db.Exec("delete from VipOld where Id=@Id");
            });
            return id;
        }

        /// <summary>
        /// 凭证号是否重复: another sheet of the table (named by the caller) carries this VoucherId.
        /// </summary>
        public static bool ExistsVoucherId(string table, string voucherId, string SheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("VoucherId", voucherId);
            Db.AddStrP("SheetId", SheetId ?? "");
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from " + VipQuoteName(table) + " where VoucherId=@VoucherId and Id<>@SheetId"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 礼券信息 by its number: type "0" a paper certificate (GiftCertificate), any other a ticket
        /// (GiftTicket) with its class's face value and type.
        /// </summary>
        public static DataSet GetGiftCertificateEntity(string GiftCardNo, string GiftTicketType)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", GiftCardNo);
            DataSet ds = Db.GetDateSetByText(GiftTicketType == "0" ? "select * from GiftCertificate where Id=@Id"
                : "select a.*,b.Name as GiftTicketClsName,b.GiftTicketType,b.ParValue from GiftTicket a left join GiftTicketCls b on b.Id=a.GiftTicketClsId where a.Id=@Id");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 会员可抵用的礼券: the member's tickets not yet used (GiftTicketActivityEntry Status 1) and valid
        /// today, of enabled classes usable at the branch (BranchFlag 1 limits them to BranchIds, ';'
        /// separated); TicketId is the ticket's number, the rest its class.
        /// </summary>
        public static List<GiftTicketClsEntity> GetGiftTicket(string VipId, string BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("BranchId", BranchId);
            DataTable dt = Db.GetTable(@"select c.Id,c.Name,c.GiftTicketType,c.ParValue,c.PresentItem,c.PresentBarcode,convert(char(10),e.GiftEndDate,120) as GiftEndDate,
                    c.Memo,e.GiftTicketId as TicketId,c.IsDiscountWithOther
                from GiftTicketActivityEntry e inner join GiftTicketCls c on c.Id=e.GiftTicketClsId
                where e.VipId=@VipId and e.Status='1' and isnull(c.IsEnable,'1')='1'
                and convert(char(10),getdate(),120) between convert(char(10),e.GiftBeginDate,120) and convert(char(10),e.GiftEndDate,120)
                and (isnull(c.BranchFlag,'0')<>'1' or charindex(';'+@BranchId+';',';'+isnull(c.BranchIds,''))>0)
                order by e.GiftEndDate,e.GiftTicketId");
            Db.ClearParameters();
            return dt.Rows.Cast<DataRow>().Select(VipEntityOf<GiftTicketClsEntity>).ToList();
        }

        /// <summary>
        /// 手机端登录串: the one UpdateLoginStr gave the operator at his last login (Operator.LoginStr);
        /// the service compares it with what the phone sends.
        /// </summary>
        public static string GetPwdStr(string operId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", operId);
            string loginStr = BaseUtil.VarToStr(Db.GetScalar("select LoginStr from Operator where Id=@Id"));
            Db.ClearParameters();
            return loginStr;
        }

        /// <summary>
        /// 订金单转零售: the reserved lines of the deposit (by its number or UniquenessStr, as UploadDeposit
        /// keeps them) with the item's (or package's) name, and the deposit's member and amount, for the
        /// POS to ring up.
        /// </summary>
        public static DataTable GetRetailByDeposit(string SheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", SheetId);
            DataTable dt = Db.GetTable(@"select e.Sequence,e.ItemId,e.Barcode,isnull(nullif(rtrim(u.BarcodeName),''),i.Name) as ItemName,e.ActualQty,e.ActualPrice,e.SubAmt,e.UnitFactor,
                    d.Id as DepositId,d.VipId,d.Amount as DepositAmt
                from Deposit d inner join DepositEntry e on e.DepositUniquenessStr=d.UniquenessStr left join Item i on i.Id=e.ItemId
                left join ItemBarcodeUnit u on u.ItemId=e.ItemId and u.Barcode=e.Barcode
                where d.Id=@SheetId or d.UniquenessStr=@SheetId order by e.Sequence");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 按输入查会员, as VipDao.GetVipByIdOrMobile on the POS, in VipMEntity's columns: the card
        /// reader's separators dropped; by identity card when isIdentity; a key over 20 characters is the
        /// card's serial (Sn; one of 28 or more encrypted as VipMBiz.Sn_Encrypt does, unless SysSetting
        /// Vip_UseOld_SNCard is 1); a card read (Retail_Vip_ReaderCardFlag 1) matches the card number only;
        /// else card number, mobile or (unless isNotByName) name. A mobile given (arg) looks up by mobile.
        /// </summary>
        public static DataTable GetVipByInputStr(string key, bool isIdentity, bool isNotByName, string Retail_Vip_ReaderCardFlag, string arg)
        {
            if (!string.IsNullOrEmpty(arg))
            {
                return GetVipRows("a.Mobile=@Key", arg);
            }
            string k = (key ?? "").Replace("；", "").Replace("？", "").Replace(";", "").Replace("?", "").Trim();
            if (isIdentity)
            {
                return GetVipRows("a.IdentityCardId=@Key", k);
            }
            if (k.Length > 20)
            {
                if (k.Length >= 28 && SysSettingValue("Vip_UseOld_SNCard") != "1")
                {
                    k = StreamUtil.f_encrypt_str(k, k.Substring(k.Length - 8, 8));
                }
                return GetVipRows("a.Sn=@Key", k);
            }
            return GetVipRows(Retail_Vip_ReaderCardFlag == "1" ? "a.Id=@Key" : isNotByName ? "(a.Id=@Key or a.Mobile=@Key)" : "(a.Id=@Key or a.Mobile=@Key or a.Name=@Key)", k);
        }

        /// <summary>
        /// 会员当天零售此商品的数量: sold (A) less returned (B) on the member's sheets of today.
        /// </summary>
        public static int GetVipConsumeItemDaySum(string VipId, string ItemId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("ItemId", ItemId);
            int qty = BaseUtil.VarToInt(Db.GetScalar(@"select sum(case r.SellWay when 'B' then -e.ActualQty else e.ActualQty end) from Retail r inner join RetailEntry e on e.SheetId=r.Id
                where r.VipId=@VipId and e.ItemId=@ItemId and r.SellWay in ('A','B') and datediff(day,r.OperDate,getdate())=0"));
            Db.ClearParameters();
            return qty;
        }

        /// <summary>
        /// 计次消费次数 of a retail sheet (for 计次商品退货): per member and item the counts the sheet used
        /// (VipCashFlow.UseCounter, less those already given back); errorStr says so when none is left.
        /// </summary>
        public static DataTable GetVipCostUserCount(string sheetNo, ref string errorStr)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", sheetNo);
            DataTable dt = Db.GetTable(@"select f.VipId,f.ItemId,i.Name as ItemName,sum(f.UseCounter) as UseCounter
                from VipCashFlow f left join Item i on i.Id=f.ItemId where f.SheetId=@SheetId and isnull(f.ItemId,'')<>''
                group by f.VipId,f.ItemId,i.Name having sum(f.UseCounter)>0");
            Db.ClearParameters();
            if (dt.Rows.Count == 0)
            {
                errorStr = "单据[" + sheetNo + "]没有可退的计次消费";
            }
            return dt;
        }

        /// <summary>
        /// 会员换购商品已购数量, against the member limits of PromotionEntry (VipDayLimitQty,
        /// VipMonthLimitQty, VipStageQty): the quantity of the item and barcode on the member's sheets (A
        /// less B) today, this month and within the promotion's dates; a gift line (isGift) counts only
        /// lines under the promotion. PromotionId is the promotion sheet, '-' and the line. LimitedTimes:
        /// the member's sales sheets with a line under it, as GetVipPromotionLimitedUsedTimes counts them.
        /// </summary>
        public static void GetVipDayMonthRetailNum(bool isGift, string ItemId, string Barcode, string VipId, string PromotionId, out double VipDayLimitNum, out double VipMonthLimitNum, out double VipBetweenLimitNum, out int LimitedTimes)
        {
            const string qty = "(case r.SellWay when 'B' then -e.ActualQty else e.ActualQty end)";
            Db.ClearParameters();
            Db.AddStrP("ItemId", ItemId);
            Db.AddStrP("Barcode", Barcode);
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("SheetId", (PromotionId ?? "").Split('-')[0]);
            DataRow row = Db.GetRow("select t.*,(select count(distinct a.Id) from Retail a inner join RetailEntry b on b.SheetId=a.Id where a.VipId=@VipId and a.SellWay='A' and b.PromotionSheet=@SheetId) as LimitedTimes from ("
                + "select sum(case when datediff(day,r.OperDate,getdate())=0 then " + qty + " else 0 end) as DayQty,"
                + "sum(case when datediff(month,r.OperDate,getdate())=0 then " + qty + " else 0 end) as MonthQty,"
                + "sum(case when r.OperDate>=p.BeginDate and r.OperDate<dateadd(day,1,p.EndDate) then " + qty + " else 0 end) as BetweenQty"
                + " from Retail r inner join RetailEntry e on e.SheetId=r.Id left join Promotion p on p.Id=@SheetId"
                + " where r.VipId=@VipId and e.ItemId=@ItemId and e.Barcode=@Barcode and r.SellWay in ('A','B')" + (isGift ? " and e.PromotionSheet=@SheetId" : "") + ") t");
            Db.ClearParameters();
            VipDayLimitNum = row == null ? 0 : BaseUtil.VarToFloat(row["DayQty"]);
            VipMonthLimitNum = row == null ? 0 : BaseUtil.VarToFloat(row["MonthQty"]);
            VipBetweenLimitNum = row == null ? 0 : BaseUtil.VarToFloat(row["BetweenQty"]);
            LimitedTimes = row == null ? 0 : BaseUtil.VarToInt(row["LimitedTimes"]);
        }

        /// <summary>
        /// 订金流水 of the branch between two days (Deposit, as UploadDeposit keeps it) with the member's
        /// name, those of one deposit, card or mobile when str is given; newest first.
        /// </summary>
        public static DataTable GetVipDepositFlow(string BranchId, string str, string dtStart, string dtEnd)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("Key", (str ?? "").Trim());
            Db.AddDateP("BeginDate", BaseUtil.VarToDate(dtStart).Date);
            Db.AddDateP("EndDate", BaseUtil.VarToDate(dtEnd).Date.AddDays(1));
            DataTable dt = Db.GetTable(@"select d.*,v.Name as VipName,v.Mobile from Deposit d left join Vip v on v.Id=d.VipId
                where d.BranchId=@BranchId and d.OperDate>=@BeginDate and d.OperDate<@EndDate and (@Key='' or d.Id=@Key or d.VipId=@Key or v.Mobile=@Key)
                order by d.OperDate desc");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 会员资料 asked of the backup server: the POS asks it when the main server does not answer, and
        /// this service's database is then that server's, so the same rows as GetVipInfoById.
        /// </summary>
        public static DataTable GetVipInfoByIdInBak(string VipId)
        {
            return GetVipRows("a.Id=@Key", VipId);
        }

        /// <summary>
        /// 会员资料共享同步: the Vip rows of the cards named in where (',' or ';' separated).
        /// </summary>
        public static DataSet GetVipList(string where)
        {
            List<string> ids = SplitIds(where);
            Db.ClearParameters();
            string inList = "''";
            for (int i = 0; i < ids.Count; i++)
            {
                Db.AddStrP("Id" + i, ids[i]);
                inList += ",@Id" + i;
            }
            DataSet ds = Db.GetDateSetByText("select * from Vip where Id in (" + inList + ")");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 老会员 (VipOld, not yet moved over by CutoverVipInfo) by card number, mobile or original card number.
        /// </summary>
        public static DataTable GetVipOldByInputStr(string key)
        {
            Db.ClearParameters();
            Db.AddStrP("Key", (key ?? "").Trim());
            DataTable dt = Db.GetTable("select * from VipOld where Id=@Key or Mobile=@Key or OriginalId=@Key");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 会员可兑换积分的列表: the integral exchange plans in force for the member's class and the branch
        /// (GiftExChangePlanManage, item plans, as ShopSheetServ.GetVipOnGiftNumberHasExchange reads them),
        /// as the three tables the service joins by SheetId: (0) a plan each, its lowest points as
        /// ThresholdAmt and IsConvertible when the member's points reach them; (1) the items to buy,
        /// none for a plan; (2) the gifts with their plan quantity.
        /// </summary>
        public static DataSet GetVipPoint(string VipId, string BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("BranchId", BranchId);
            DataSet ds = Db.GetDateSetByText(@"select m.SheetId as Id,max(isnull(p.Memo,'积分兑换')) as Name,'0' as PresentFlag,convert(char(10),max(m.EndDate),120) as EndDate,
                0 as SubAmt,0 as Qty,min(m.Integral) as ThresholdAmt,0 as ThresholdQty,cast(case when max(v.Integral)>=min(m.Integral) then 1 else 0 end as bit) as IsConvertible,
                '1' as PresentChooseNum,'0' as GiftItemFlag" + VipPointPlans + @" group by m.SheetId;
                select m.SheetId,m.ItemId,m.Barcode,i.Name as ItemName" + VipPointPlans + @" and 1=0;
                select m.SheetId,m.ItemId,i.ItemClsId,m.Barcode,i.Name as ItemName,cast(m.ItemQty as varchar(20)) as Qty" + VipPointPlans + " order by m.SheetId,m.ItemId");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 积分兑换提示: how many gifts of the plans in force (as GetVipPoint) the member's points reach; "" when none.
        /// </summary>
        public static string GetVipPointTip(string VipId, string BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("BranchId", BranchId);
            DataRow row = Db.GetRow("select max(v.Integral) as Integral,sum(case when m.Integral<=v.Integral then 1 else 0 end) as Reachable" + VipPointPlans);
            Db.ClearParameters();
            int reachable = row == null ? 0 : BaseUtil.VarToInt(row["Reachable"]);
            return reachable == 0 ? "" : string.Format("会员当前积分{0}，可兑换礼品{1}种", BaseUtil.VarToFloat(row["Integral"]), reachable);
        }

        /// <summary>
        /// 会员未提货的订单 (RetailIndent State 0) of the member found by card number or mobile; VipId is his card, "" when none.
        /// </summary>
        public static DataTable GetVipRetailIndentByStr(string str, out string VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("Key", (str ?? "").Trim());
            VipId = BaseUtil.VarToStr(Db.GetScalar("select top 1 Id from Vip where Id=@Key or Mobile=@Key order by Id"));
            Db.AddStrP("VipId", VipId);
            DataTable dt = Db.GetTable(@"select Id,BranchId,VoucherId,VipId,State,OrderAmt,ReceivalAmt,OperId,OperDate,Memo from RetailIndent
                where VipId=@VipId and @VipId<>'' and isnull(State,'0')='0' order by OperDate desc");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 会员在此充值方案下已充值的次数: his recharge sheets (VipRecharge) of the scheme with an amount.
        /// </summary>
        public static int GetVipTimesOnRechargeScheme(string VipId, string ItemId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("RechargeSchemeId", ItemId);
            int times = BaseUtil.VarToInt(Db.GetScalar("select count(1) from VipRecharge where VipId=@VipId and RechargeSchemeId=@RechargeSchemeId and Amount>0"));
            Db.ClearParameters();
            return times;
        }

        /// <summary>
        /// 单据存档查询: the sheets of one type (SheetType, its table from SysSheetTemplate) with their
        /// voucher numbers, by BranchId, SheetId and VoucherId (by prefix) and BeginDate..EndDate.
        /// </summary>
        public static DataTable GetVoucherListByParam(Dictionary<string, string> searchParam)
        {
            return VipVoucherSheets(searchParam, "Id as SheetId,VoucherId,BranchId,OperId,OperDate,ApproveFlag,Memo", "");
        }

        /// <summary>
        /// 可作凭证的单据: the approved sheets of one type (SheetType) whole, by the same conditions as
        /// GetVoucherListByParam, for a POS sheet to take as its voucher.
        /// </summary>
        public static DataTable GetVoucherTable(Dictionary<string, string> selectParam)
        {
            return VipVoucherSheets(selectParam, "*", " and ApproveFlag='1'");
        }

        /// <summary>
        /// 会员使用礼券: each ticket, unused and not expired, becomes used (Status 2) by this member, in one
        /// transaction; "" when all were, else which were not (and none is used). The retail sheet keeps
        /// the tickets in its pay lines.
        /// </summary>
        public static string GiftUseById(List<string> GiftList, string VipId, string retailSheetId)
        {
            string msg = "";
            try
            {
                Db.BeginTrans();
                foreach (string id in GiftList ?? new List<string>())
                {
                    Db.ClearParameters();
                    Db.AddStrP("VipId", VipId);
                    Db.AddStrP("GiftTicketId", id);
                    if (Db.Exec(@"update GiftTicketActivityEntry set Status='2',VipId=@VipId where GiftTicketId=@GiftTicketId and Status='1'
                        and convert(char(10),getdate(),120)<=convert(char(10),GiftEndDate,120)") <= 0)
                    {
                        msg += "礼券[" + id + "]不存在、已使用或已过期；";
                    }
                }
                if (msg == "")
                {
                    Db.CommitTrans();
                }
                else
                {
                    Db.RollBackTrans();
                }
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
            return msg;
        }

        /// <summary>
        /// 单据是否已被引用: a sheet of this type names voucherId as its VoucherId; msg names it.
        /// </summary>
        public static bool IsPosVoucherHasQuote(string sheetType, string voucherId, ref string msg)
        {
            string table = VipSheetTable(sheetType);
            Db.AddStrP("VoucherId", voucherId);
            string id = BaseUtil.VarToStr(Db.GetScalar("select top 1 Id from " + table + " where VoucherId=@VoucherId order by Id"));
            Db.ClearParameters();
            if (id == "")
            {
                return false;
            }
            msg = "单据[" + voucherId + "]已被单据[" + id + "]引用";
            return true;
        }

        /// <summary>
        /// 合卡: in one transaction, each child card (',' or ';' separated; only normal cards, Status 2)
        /// in turn gives up its balance, gift balance and points, becomes invalid (Status 3) and has its
        /// balance moving out in VipCashFlow; then the main card takes them on top of MainVipBalance (its
        /// balance as the POS read it, an IC card keeping its own) and records them coming in. The
        /// number of cards merged.
        /// </summary>
        public static int MergeVipCard(string MainVipId, string MainVipBalance, string ChildVipIds, string BranchId, string OperId, string DutyTime)
        {
            List<string> children = SplitIds(ChildVipIds);
            children.Remove(MainVipId);
            double moved = 0, present = 0, integral = 0;
            VipInTrans(() =>
            {
                foreach (string child in children)
                {
                    Db.ClearParameters();
                    Db.AddStrP("Id", child);
                    DataRow row = Db.GetRow("select Status,EncryptBalance,PresentBalance,Integral from Vip where Id=@Id");
                    if (row == null || BaseUtil.VarToStr(row["Status"]) != "2")
                    {
                        throw new InvalidOperationException("会员卡[" + child + "]不是正常状态，不能合并");
                    }
                    double balance = BaseUtil.VarToFloat(StreamUtil.Decrypt(BaseUtil.VarToStr(row["EncryptBalance"]), "12345679"));
                    Db.AddStrP("EncryptBalance", StreamUtil.Encrypt("0", "12345679"));
                    Db.Exec("update Vip set Balance=0,EncryptBalance=@EncryptBalance,PresentBalance=0,Integral=0,Status='3' where Id=@Id");
                    VipMergeFlow(child, -balance, 0, "合卡转出至" + MainVipId, BranchId, OperId, DutyTime);
                    moved += balance;
                    present += BaseUtil.VarToFloat(row["PresentBalance"]);
                    integral += BaseUtil.VarToFloat(row["Integral"]);
                }
                double mainBalance = BaseUtil.VarToFloat(BaseUtil.VarToFloat(MainVipBalance) + moved, 2);
                Db.ClearParameters();
                Db.AddStrP("Id", MainVipId);
                Db.AddFloatP("Balance", mainBalance);
                Db.AddStrP("EncryptBalance", StreamUtil.Encrypt(mainBalance.ToString(), "12345679"));
                Db.AddFloatP("Present", present);
                Db.AddFloatP("Integral", integral);
                Db.Exec("update Vip set Balance=@Balance,EncryptBalance=@EncryptBalance,PresentBalance=isnull(PresentBalance,0)+@Present,Integral=isnull(Integral,0)+@Integral where Id=@Id");
                VipMergeFlow(MainVipId, moved, mainBalance, "合卡转入自" + string.Join(",", children), BranchId, OperId, DutyTime);
            });
            return children.Count;
        }

        /// <summary>
        /// 无实体卡开卡: opened as OpenVipCard does; the member as the database then has him (the entity given when it has none).
        /// </summary>
        public static VipMEntity OpenNoneMatterCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds)
        {
            OpenVipCard(Vip, PaidFlag, operId, out ReturnAmt, out FinalAmt, out ReturnIntegral, out FinalIntegral, out GiftTicketIds, out VipReturnAmt, out VipFinalAmt, out VipReturnIntegral, out VipFinalIntegral, out VipGiftTicketIds);
            DataTable dt = GetVipRows("a.Id=@Key", Vip.Id);
            return dt.Rows.Count > 0 ? VipEntityOf<VipMEntity>(dt.Rows[0]) : Vip;
        }

        /// <summary>
        /// 开卡 through Vip_Pr_OpenCard with the fields VipMBiz.DispenseVip gives it (dates as yyyy-MM-dd,
        /// an unset one as 1900-01-01 as DispenseVipByIC sends it); a paid card (PaidFlag 1) then gets its
        /// class's package (VipOpenCardByPaidFlag), the only amounts, points and tickets the opening gives:
        /// both sets of outs carry them. True when done.
        /// </summary>
        public static bool OpenVipCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", Vip.Id);
            Db.AddStrP("VipClsId", Vip.VipClsId);
            Db.AddStrP("CardFlag", Vip.CardFlag);
            Db.AddFloatP("Deposit", Vip.Deposit);
            Db.AddStrP("IntroduceCard", Vip.IntroduceCard);
            Db.AddStrP("Password", Vip.Password);
            Db.AddStrP("OperDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            Db.AddStrP("BeginDate", DateTime.Now.ToString("yyyy-MM-dd"));
            Db.AddStrP("EndDate", VipDay(Vip.EndDate));
            Db.AddStrP("Name", Vip.Name);
            Db.AddStrP("BranchId", Vip.BranchId);
            Db.AddStrP("Sex", Vip.Sex);
            Db.AddStrP("IdentityCardId", Vip.IdentityCardId);
            Db.AddStrP("Mobile", Vip.Mobile);
            Db.AddStrP("Birthday", VipDay(Vip.Birthday));
            Db.AddStrP("OperId", operId);
            Db.AddStrP("paydetail", null);
            Db.ExecByOracle("Vip_Pr_OpenCard");
            Db.ClearParameters();
            double amt = 0, finalAmt = 0, integral = 0, finalIntegral = 0;
            string tickets = "";
            if (PaidFlag == "1")
            {
                VipOpenCardByPaidFlag(Vip, operId, DateTime.Now.ToString("yyyy-MM-dd"), ref amt, ref finalAmt, ref integral, ref finalIntegral, ref tickets);
            }
            ReturnAmt = VipReturnAmt = amt;
            FinalAmt = VipFinalAmt = finalAmt;
            ReturnIntegral = VipReturnIntegral = integral;
            FinalIntegral = VipFinalIntegral = finalIntegral;
            GiftTicketIds = VipGiftTicketIds = tickets;
            return true;
        }

        /// <summary>
        /// 退卡返还计次商品, in one transaction: each item's remaining count (RemainCounter of the entry)
        /// comes off the member's VipConsumeItem, and its worth (count × ActualPrice, 2 decimals) is
        /// recorded going out in a card-return flow (VipCashFlow Type 3, no payment, so the shift report's
        /// deposit refunds stay as they are). True when done.
        /// </summary>
        public static bool ReturnVipConsumeItem(string VipId, string OperId, string OperBranchId, List<VipConsumeItemEntity> returnList)
        {
            VipInTrans(() =>
            {
                foreach (VipConsumeItemEntity item in returnList ?? new List<VipConsumeItemEntity>())
                {
                    double count = BaseUtil.VarToFloat(item.RemainCounter);
                    Db.ClearParameters();
                    Db.AddStrP("VipId", VipId);
                    Db.AddStrP("ItemId", item.ItemId);
                    Db.AddFloatP("Count", count);
                    Db.Exec("update VipConsumeItem set RemainCounter=RemainCounter-@Count where VipId=@VipId and ItemId=@ItemId");
                    Db.AddFloatP("AcqtualAmt", -BaseUtil.VarToFloat(count * item.ActualPrice, 2));
                    Db.AddStrP("OperId", OperId);
                    Db.AddStrP("BranchId", OperBranchId);
                    Db.Exec(@"insert into VipCashFlow(VipId,AcqtualAmt,PayAmt,Type,OperId,OperDate,BranchId,Memo,ItemId,UseCounter,RemainCounter,DutyTime)
                        values(@VipId,@AcqtualAmt,0,'3',@OperId,getdate(),@BranchId,'退卡返还计次商品',@ItemId,@Count,0,convert(char(10),getdate(),120))");
                }
            });
            return true;
        }

        /// <summary>
        /// 提交赠票单, in one transaction: the tickets the POS gave (each of GiftIdList, once: one already
        /// there stays as it is) as ShopSheetServ's recharge upload writes them, sent from branch flag;
        /// then the discount tickets the sale's lines took (GiftDiscountNo) become used (Status 2).
        /// </summary>
        public static bool saveGiftTicketActivityEntry(List<PromotionGiftEntity> pGiftEntityList, List<RetailEntryEntity> retailEntityList, string flag)
        {
            VipInTrans(() =>
            {
                foreach (PromotionGiftEntity gift in pGiftEntityList ?? new List<PromotionGiftEntity>())
                {
                    foreach (string id in gift.GiftIdList ?? new List<string>())
                    {
                        Db.ClearParameters();
                        Db.AddStrP("SheetId", gift.SheetId);
                        Db.AddStrP("GiftTicketId", id);
                        Db.AddStrP("GiftTicketClsId", gift.GiftTicketClsId);
                        Db.AddStrP("SendDate", gift.SendDate);
                        Db.AddStrP("GiftBeginDate", gift.GiftBeginDate);
                        Db.AddStrP("GiftEndDate", gift.GiftEndDate);
                        Db.AddStrP("VipId", gift.VipId);
                        Db.AddStrP("VipRechargeId", gift.VipRechargeId);
                        Db.AddStrP("SendBranchId", flag);
                        Db.Exec(@"if not exists(select 1 from GiftTicketActivityEntry where GiftTicketId=@GiftTicketId)
                            insert into GiftTicketActivityEntry(SheetId,GiftTicketId,GiftTicketClsId,Status,SendDate,GiftBeginDate,GiftEndDate,VipId,SendWXFlag,SendTicketToWXFlag,VipRechargeId,SendBranchId)
                            values(@SheetId,@GiftTicketId,@GiftTicketClsId,'1',@SendDate,@GiftBeginDate,@GiftEndDate,@VipId,'1','0',@VipRechargeId,@SendBranchId)");
                    }
                }
                foreach (RetailEntryEntity line in retailEntityList ?? new List<RetailEntryEntity>())
                {
                    if (!string.IsNullOrEmpty(line.GiftDiscountNo))
                    {
                        Db.ClearParameters();
                        Db.AddStrP("GiftTicketId", line.GiftDiscountNo);
                        Db.Exec("update GiftTicketActivityEntry set Status='2' where GiftTicketId=@GiftTicketId");
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// IC卡余额同步: the card's balance and its encrypted copy, as the POS (which read the IC card) sends them.
        /// </summary>
        public static void UpdateVipBalanceByIC(string vipId, double Balance, string Ebalance)
        {
            Db.ClearParameters();
            Db.AddFloatP("Balance", Balance);
            Db.AddStrP("EncryptBalance", Ebalance);
            Db.AddStrP("Id", vipId);
            Db.Exec("update Vip set Balance=@Balance,EncryptBalance=@EncryptBalance where Id=@Id");
            Db.ClearParameters();
        }

        /// <summary>
        /// 订金上传: the deposit (Deposit) and its reserved lines (DepositEntry, by DepositUniquenessStr)
        /// in one transaction; one already uploaded (its UniquenessStr there) is not written twice. True.
        /// </summary>
        public static bool UploadDeposit(DepositEntity depositObj)
        {
            VipInTrans(() =>
            {
                Db.ClearParameters();
                Db.AddStrP("Id", depositObj.Id);
                Db.AddStrP("UniquenessStr", depositObj.UniquenessStr);
                Db.AddStrP("Type", depositObj.Type);
                Db.AddStrP("BranchId", depositObj.BranchId);
                Db.AddStrP("VipId", depositObj.VipId);
                Db.AddFloatP("Amount", depositObj.Amount);
                Db.AddStrP("OperId", depositObj.OperId);
                Db.AddStrP("OperDate", depositObj.Operdate);
                Db.AddStrP("VoucherId", depositObj.VoucherId);
                if (Db.Exec(@"if not exists(select 1 from Deposit where UniquenessStr=@UniquenessStr)
                    insert into Deposit(Id,UniquenessStr,Type,BranchId,VipId,Amount,OperId,OperDate,VoucherId) values(@Id,@UniquenessStr,@Type,@BranchId,@VipId,@Amount,@OperId,@OperDate,@VoucherId)") > 0)
                {
                    foreach (DepositDialEntity entry in depositObj.DepositEntryList ?? new List<DepositDialEntity>())
                    {
                        Db.ClearParameters();
                        Db.AddStrP("DepositUniquenessStr", depositObj.UniquenessStr);
                        Db.AddIntP("Sequence", entry.Sequence);
                        Db.AddStrP("ItemId", entry.ItemId);
                        Db.AddStrP("Barcode", entry.Barcode);
                        Db.AddFloatP("ActualQty", entry.ActualQty);
                        Db.AddFloatP("ActualPrice", entry.ActualPrice);
                        Db.AddFloatP("SubAmt", entry.SubAmt);
                        Db.AddFloatP("UnitFactor", entry.UnitFactor);
                        Db.Exec(@"insert into DepositEntry(DepositUniquenessStr,Sequence,ItemId,Barcode,ActualQty,ActualPrice,SubAmt,UnitFactor)
                            values(@DepositUniquenessStr,@Sequence,@ItemId,@Barcode,@ActualQty,@ActualPrice,@SubAmt,@UnitFactor)");
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// 升级为付费会员: in one transaction the member takes the paid class, the change is kept in
        /// VipChangeFlow (as VipDao.InseretVipChangeFlow writes it) and the class's fee (VipCls.VipFee) in
        /// a dues flow (VipCashFlow Type 10, summed as PaidVipSum in the shift report); then the class's
        /// package (VipOpenCardByPaidFlag) gives the outs. True when done.
        /// </summary>
        public static bool UploadPaidVip(VipMEntity vip, string operId, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds)
        {
            VipInTrans(() =>
            {
                Db.ClearParameters();
                Db.AddStrP("Id", vip.Id);
                Db.AddStrP("VipClsId", vip.VipClsId);
                Db.AddStrP("OperId", operId);
                Db.AddStrP("BranchId", vip.BranchId);
                Db.Exec("update Vip set VipClsId=@VipClsId where Id=@Id");
                Db.Exec(@"insert into VipChangeFlow(VipId,VipClsId,Status,Type,OperId,OperDate,BranchId,Memo)
                    select Id,VipClsId,Status,'4',@OperId,getdate(),@BranchId,'' from Vip where Id=@Id");
                Db.Exec(@"insert into VipCashFlow(VipId,AcqtualAmt,PayAmt,Type,OperId,OperDate,BranchId,Memo,DutyTime)
                    select @Id,0,isnull(VipFee,0),'10',@OperId,getdate(),@BranchId,'付费会员会费',convert(char(10),getdate(),120) from VipCls where Id=@VipClsId");
            });
            VipReturnAmt = VipFinalAmt = VipReturnIntegral = VipFinalIntegral = 0;
            VipGiftTicketIds = "";
            VipOpenCardByPaidFlag(vip, operId, DateTime.Now.ToString("yyyy-MM-dd"), ref VipReturnAmt, ref VipFinalAmt, ref VipReturnIntegral, ref VipFinalIntegral, ref VipGiftTicketIds);
            return true;
        }

        /// <summary>
        /// 充值方案是否可用: it is in force today (RechargeSchemeManage, EffectFlag 1, BeginDate..EndDate).
        /// </summary>
        public static bool ValidateRechargeScheme(string RechargeSchemeId)
        {
            Db.ClearParameters();
            Db.AddStrP("SchemeId", RechargeSchemeId);
            int count = BaseUtil.VarToInt(Db.GetScalar(@"select count(1) from RechargeSchemeManage where SchemeId=@SchemeId and EffectFlag='1'
                and convert(char(10),getdate(),120) between convert(char(10),BeginDate,120) and convert(char(10),EndDate,120)"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 可否反充, as VipDao.IsCanUnDeposit on the POS: the member's latest top-up (VipCashFlow Type 0)
        /// was made under this scheme (its recharge sheet's RechargeSchemeId) and for an amount. Any
        /// branch may take it back, as on the POS.
        /// </summary>
        public static bool ValidateUnDepositItem(string SchemeId, string BranchId, string VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            DataRow row = Db.GetRow(@"select top 1 r.RechargeSchemeId,f.AcqtualAmt from VipCashFlow f left join VipRecharge r on r.Id=f.SheetId
                where f.Type='0' and f.VipId=@VipId order by f.OperDate desc");
            Db.ClearParameters();
            return row != null && BaseUtil.VarToStr(row["RechargeSchemeId"]) == BaseUtil.VarToStr(SchemeId) && BaseUtil.VarToFloat(row["AcqtualAmt"]) > 0;
        }

        /// <summary>
        /// 会员限购经营权限: 1 when the member's class may buy the item (it grants no item classes, or one
        /// that is the item's class or above it, VipClsItemClsGrant), else 0; 1 for an unknown card.
        /// </summary>
        public static int ValidateVipRetailByItem(string VipId, string ItemId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("ItemId", ItemId);
            int allowed = BaseUtil.VarToInt(Db.GetScalar(@"select case when not exists(select 1 from VipClsItemClsGrant g where g.VipClsId=v.VipClsId)
                    or exists(select 1 from VipClsItemClsGrant g inner join Item i on i.Id=@ItemId where g.VipClsId=v.VipClsId and charindex(rtrim(g.ItemClsId),rtrim(i.ItemClsId))=1)
                then 1 else 0 end from Vip v where v.Id=@VipId"), 1);
            Db.ClearParameters();
            return allowed;
        }

        /// <summary>
        /// 付费会员开卡礼包, for a paid class only (VipCls.PaidFlag 1), in one transaction: the card is
        /// normal (Status 2) from today, until today plus the class's Validity months when it has one (as
        /// VipMBiz.DispenseVip dates a paid card); with the package on (OpenCardGiftFlag) it gets the
        /// amount (PresentAmtFlag: balance and gift balance, a present flow Type 0), the points
        /// (PresentIntegralFlag) and the tickets (PresentGiftFlag: PaidVipSendGift of SendType 0).
        /// The outs tell what was given and what the card then holds; one not given keeps the caller's
        /// value, as in ShopSheetServ.VipCostReturnCash.
        /// </summary>
        public static void VipOpenCardByPaidFlag(VipMEntity vipMEntity, string OperId, string today, ref double vipReturnAmt, ref double vipFinalAmt, ref double VipReturnIntegral, ref double vipFinalIntegral, ref string vipGiftTicketIds)
        {
            Db.ClearParameters();
            Db.AddStrP("VipClsId", vipMEntity.VipClsId);
            DataRow cls = Db.GetRow("select PaidFlag,Validity,OpenCardGiftFlag,PresentAmtFlag,PresentAmt,PresentIntegralFlag,PresentIntegral,PresentGiftFlag from VipCls where Id=@VipClsId");
            Db.ClearParameters();
            if (cls == null || BaseUtil.VarToStr(cls["PaidFlag"]) != "1")
            {
                return;
            }
            bool package = BaseUtil.VarToStr(cls["OpenCardGiftFlag"]) == "1";
            double amt = package && BaseUtil.VarToStr(cls["PresentAmtFlag"]) == "1" ? BaseUtil.VarToFloat(cls["PresentAmt"]) : 0;
            double integral = package && BaseUtil.VarToStr(cls["PresentIntegralFlag"]) == "1" ? BaseUtil.VarToFloat(cls["PresentIntegral"]) : 0;
            DateTime day = BaseUtil.VarToDate(today).Date;
            int validity = BaseUtil.VarToInt(cls["Validity"]);
            try
            {
                Db.BeginTrans();
                string balanceText = amt == 0 ? "" : GetVipBalance(vipMEntity.Id);
                Db.ClearParameters();
                Db.AddStrP("Id", vipMEntity.Id);
                Db.AddStrP("VipClsId", vipMEntity.VipClsId);
                Db.AddDateP("BeginDate", day);
                Db.AddDateP("EndDate", day.AddMonths(validity));
                Db.Exec("update Vip set VipClsId=@VipClsId,Status='2',BeginDate=@BeginDate" + (validity > 0 ? ",EndDate=@EndDate" : "") + " where Id=@Id");
                if (amt != 0)
                {
                    double balance = BaseUtil.VarToFloat(BaseUtil.VarToFloat(StreamUtil.Decrypt(balanceText, "12345679")) + amt, 2);
                    Db.AddFloatP("Amt", amt);
                    Db.AddFloatP("Balance", balance);
                    Db.AddStrP("EncryptBalance", StreamUtil.Encrypt(balance.ToString(), "12345679"));
                    Db.AddStrP("OperId", OperId);
                    Db.AddStrP("BranchId", vipMEntity.BranchId);
                    Db.Exec("update Vip set Balance=@Balance,EncryptBalance=@EncryptBalance,PresentBalance=isnull(PresentBalance,0)+@Amt,RechargingAmt=isnull(RechargingAmt,0)+@Amt where Id=@Id");
                    Db.Exec(@"insert into VipCashFlow(VipId,AcqtualAmt,PayAmt,BalanceAmt,PresentAmt,Type,OperId,OperDate,BranchId,Memo,DutyTime)
                        values(@Id,@Amt,0,@Balance,@Amt,'0',@OperId,getdate(),@BranchId,'付费会员开卡礼包',@BeginDate)");
                    vipReturnAmt = amt;
                    vipFinalAmt = balance;
                }
                if (integral != 0)
                {
                    Db.AddFloatP("Integral", integral);
                    Db.Exec("update Vip set Integral=isnull(Integral,0)+@Integral,TotalIntegral=isnull(TotalIntegral,0)+@Integral where Id=@Id");
                    VipReturnIntegral = integral;
                    vipFinalIntegral = BaseUtil.VarToFloat(Db.GetScalar("select Integral from Vip where Id=@Id"));
                }
                if (package && BaseUtil.VarToStr(cls["PresentGiftFlag"]) == "1")
                {
                    vipGiftTicketIds = VipPackageTickets(vipMEntity, day);
                }
                Db.CommitTrans();
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
        }

        /// <summary>
        /// 积分兑换礼品: the gifts (gift, else the plan's GiftItems) each priced by its plan in force for
        /// the member (GetVipPoint's plans, that plan only when one is given): plan points × quantity ÷
        /// plan quantity; their sum becomes an approved exchange sheet through ShopSheetServ.IntegralExchange
        /// (Vip_Pr_Approve_IntegralExChange takes the points off). A gift no plan offers stops it. The
        /// retail sheet (RTSheetId) carries the gifts itself.
        /// </summary>
        public static bool VipPointExchange(string VipId, string BranchId, string OperId, VipPointPromotionEntity PromotionObj, string RTSheetId, List<GiftItem> gift)
        {
            List<GiftItem> gifts = gift != null && gift.Count > 0 ? gift : PromotionObj == null ? null : PromotionObj.GiftItems;
            if (gifts == null || gifts.Count == 0)
            {
                return false;
            }
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("SheetId", PromotionObj == null ? "" : PromotionObj.Id);
            DataTable plans = Db.GetTable("select m.ItemId,m.Barcode,m.Integral,m.ItemQty,m.LimitQty" + VipPointPlans + " and (@SheetId='' or m.SheetId=@SheetId)");
            Db.ClearParameters();
            List<IntegralExchangeEntryEntity> lines = new List<IntegralExchangeEntryEntity>();
            double total = 0;
            foreach (GiftItem g in gifts)
            {
                DataRow plan = plans.Rows.Cast<DataRow>().FirstOrDefault(r => BaseUtil.VarToStr(r["ItemId"]) == BaseUtil.VarToStr(g.ItemId) && BaseUtil.VarToStr(r["Barcode"]) == BaseUtil.VarToStr(g.Barcode));
                if (plan == null)
                {
                    throw new InvalidOperationException("礼品[" + g.ItemId + "]不在会员可兑换的积分计划中");
                }
                IntegralExchangeEntryEntity line = new IntegralExchangeEntryEntity
                {
                    ItemId = g.ItemId,
                    Barcode = g.Barcode,
                    ItemQty = BaseUtil.VarToFloat(g.Qty),
                    ItemOnPlanQty = BaseUtil.VarToFloat(plan["ItemQty"]),
                    ItemTotalIntegral = BaseUtil.VarToFloat(plan["Integral"]),
                    LimitQty = BaseUtil.VarToFloat(plan["LimitQty"])
                };
                total += BaseUtil.VarToFloat(line.ItemTotalIntegral * line.ItemQty / line.ItemOnPlanQty, 2);
                lines.Add(line);
            }
            List<string> tickets;
            return ShopSheetServ.IntegralExchange(BranchId, VipId, total, OperId, lines, out tickets);
        }

        /// <summary>
        /// 会员项目信息 (VipProInfo, as saveVipProEntityInfo keeps it): column name → value of the member's row, empty when none.
        /// </summary>
        public static Dictionary<string,string> VipProInfoById(string VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            DataRow row = Db.GetRow("select * from VipProInfo where VipId=@VipId");
            Db.ClearParameters();
            Dictionary<string, string> info = new Dictionary<string, string>();
            if (row != null)
            {
                foreach (DataColumn column in row.Table.Columns)
                {
                    info[column.ColumnName] = BaseUtil.VarToStr(row[column]);
                }
            }
            return info;
        }

        /// <summary>
        /// 会员结算 as the web app's VipSettle page saves and approves one: the XML names VipId, PayWay,
        /// OperId, BranchId and Memo, and a VipSettleEntry each for the credit sheets paid (VoucherId,
        /// RPFlag, CreditAmt, PaidAmt, PayAmt, SmallAmt, PayDate, Memo), as child elements or attributes.
        /// A line paying nothing against a credit is dropped (false when none is left); SettleAmt is the
        /// sum of PayAmt + SmallAmt. A GZ sheet, its lines and the approval (Ac_Pr_Approve_VipSettle) in
        /// one transaction; true when done.
        /// </summary>
        public static bool VipSettleExec(XElement VipSettleXml)
        {
            List<XElement> entries = VipSettleXml.Descendants("VipSettleEntry")
                .Where(e => !(BaseUtil.Dequal(BaseUtil.VarToFloat(VipXml(e, "PayAmt")), 0) && !BaseUtil.Dequal(BaseUtil.VarToFloat(VipXml(e, "CreditAmt")), 0))).ToList();
            if (entries.Count == 0)
            {
                return false;
            }
            string branchId = VipXml(VipSettleXml, "BranchId");
            string operId = VipXml(VipSettleXml, "OperId");
            string sheetNo;
            GetSheetNo("GZ", branchId, out sheetNo);
            VipInTrans(() =>
            {
                Db.ClearParameters();
                Db.AddStrP("Id", sheetNo);
                Db.AddStrP("VipId", VipXml(VipSettleXml, "VipId"));
                Db.AddFloatP("SettleAmt", BaseUtil.VarToFloat(entries.Sum(e => BaseUtil.VarToFloat(VipXml(e, "PayAmt")) + BaseUtil.VarToFloat(VipXml(e, "SmallAmt"))), 2));
                Db.AddStrP("PayWay", VipXml(VipSettleXml, "PayWay"));
                Db.AddStrP("OperId", operId);
                Db.AddStrP("OperBranchId", branchId);
                Db.AddStrP("Memo", VipXml(VipSettleXml, "Memo"));
                Db.Exec(@"insert into VipSettle(Id,SheetType,VipId,SettleAmt,PayWay,OperId,OperBranchId,OperDate,ApproveOper,ApproveDate,ApproveFlag,Memo,RedState)
                    values(@Id,'GZ',@VipId,@SettleAmt,@PayWay,@OperId,@OperBranchId,getdate(),@OperId,getdate(),'1',@Memo,'0')");
                for (int i = 0; i < entries.Count; i++)
                {
                    Db.ClearParameters();
                    Db.AddStrP("SheetId", sheetNo);
                    Db.AddIntP("Sequence", i + 1);
                    foreach (string name in new[] { "RPFlag", "VoucherId", "PayDate", "Memo" })
                    {
                        Db.AddStrP(name, VipXml(entries[i], name));
                    }
                    foreach (string name in new[] { "CreditAmt", "PaidAmt", "PayAmt", "SmallAmt" })
                    {
                        Db.AddFloatP(name, BaseUtil.VarToFloat(VipXml(entries[i], name)));
                    }
                    Db.Exec(@"insert into VipSettleEntry(SheetId,Sequence,RPFlag,VoucherId,CreditAmt,PaidAmt,PayAmt,SmallAmt,PayDate,Memo)
                        values(@SheetId,@Sequence,@RPFlag,@VoucherId,@CreditAmt,@PaidAmt,@PayAmt,@SmallAmt,@PayDate,@Memo)");
                }
                Db.ClearParameters();
                Db.AddStrP("SheetId", sheetNo);
                Db.ExecByOracle("Ac_Pr_Approve_VipSettle");
            });
            return true;
        }

        /// <summary>The columns an old-system member (VipOld) shares with Vip.</summary>
        private const string VipOldColumns = "Id,VipClsId,CardFlag,Name,IntroduceCard,Grade,Birthday,Mobile,Tel,Sex,Height,Weight,Addr,IdentityCardId,OriginalId,"
            + "BeginDate,EndDate,MakeDate,RegistDate,BranchId,SendDate,Zip,Email,QQ,VipRegionId,WorkUnit,VipOnlinePayFlag,Deposit,Balance,Integral,"
            + "AcceptMessageFlag,SalesMan,Memo,Password,EncryptBalance";

        /// <summary>
        /// The integral exchange plan lines (item plans) in force for @VipId's class at @BranchId ('*'
        /// any branch), with the member (v), the item (i) and the plan (p).
        /// </summary>
        private const string VipPointPlans = @" from GiftExChangePlanManage m inner join Vip v on v.Id=@VipId left join Item i on i.Id=m.ItemId
            left join GiftExChangePlan p on p.Id=m.SheetId
            where m.EffectFlag='1' and m.PlanFlag='0' and convert(varchar(10),getdate(),120) between m.BeginDate and m.EndDate
            and (isnull(m.VipClsId,'')='' or charindex(isnull(v.VipClsId,'')+',',m.VipClsId)>0) and (m.BranchId='*' or m.BranchId=@BranchId)";

        /// <summary>work in one transaction: committed when it ends, rolled back (the error passed on) when it throws.</summary>
        private static void VipInTrans(Action work)
        {
            try
            {
                Db.BeginTrans();
                work();
                Db.CommitTrans();
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
        }

        /// <summary>A table name as a SQL identifier.</summary>
        private static string VipQuoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>The master table of a sheet type (SysSheetTemplate.MasterTableName), quoted.</summary>
        private static string VipSheetTable(string sheetType)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetType", sheetType);
            string table = BaseUtil.VarToStr(Db.GetScalar("select MasterTableName from SysSheetTemplate where SheetType=@SheetType"));
            Db.ClearParameters();
            if (table == "")
            {
                throw new ArgumentException("单据类型有误: " + sheetType, "sheetType");
            }
            return VipQuoteName(table);
        }

        /// <summary>The sheets of SheetType by the POS's BranchId, SheetId, VoucherId, BeginDate and EndDate, newest first.</summary>
        private static DataTable VipVoucherSheets(Dictionary<string, string> param, string columns, string where)
        {
            string sql = "select " + columns + " from " + VipSheetTable(ParamOf(param, "SheetType")) + " where 1=1" + where;
            if (ParamOf(param, "BranchId") != "") { Db.AddStrP("BranchId", ParamOf(param, "BranchId")); sql += " and BranchId=@BranchId"; }
            if (ParamOf(param, "SheetId") != "") { Db.AddStrP("SheetId", ParamOf(param, "SheetId") + "%"); sql += " and Id like @SheetId"; }
            if (ParamOf(param, "VoucherId") != "") { Db.AddStrP("VoucherId", ParamOf(param, "VoucherId") + "%"); sql += " and VoucherId like @VoucherId"; }
            if (ParamOf(param, "BeginDate") != "") { Db.AddDateP("BeginDate", BaseUtil.VarToDate(ParamOf(param, "BeginDate")).Date); sql += " and OperDate>=@BeginDate"; }
            if (ParamOf(param, "EndDate") != "") { Db.AddDateP("EndDate", BaseUtil.VarToDate(ParamOf(param, "EndDate")).Date.AddDays(1)); sql += " and OperDate<@EndDate"; }
            DataTable dt = Db.GetTable(sql + " order by OperDate desc");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>A row as an entity: each column that names a property of it, converted to its type.</summary>
        private static T VipEntityOf<T>(DataRow row) where T : new()
        {
            T entity = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = typeof(T).GetProperty(column.ColumnName);
                object value = row[column];
                if (property == null || !property.CanWrite || value == DBNull.Value)
                {
                    continue;
                }
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(entity, type == typeof(string) ? (value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : BaseUtil.VarToStr(value))
                    : Convert.ChangeType(value, type), null);
            }
            return entity;
        }

        /// <summary>A date as Vip_Pr_OpenCard takes it: yyyy-MM-dd, an unset one 1900-01-01.</summary>
        private static string VipDay(string date)
        {
            DateTime day = BaseUtil.VarToDate(date);
            return day == DateTime.MinValue ? "1900-01-01" : day.ToString("yyyy-MM-dd");
        }

        /// <summary>A member's text value in the settlement XML: a child element's, else an attribute's.</summary>
        private static string VipXml(XElement e, string name)
        {
            XElement child = e.Element(name);
            XAttribute attribute = e.Attribute(name);
            return child != null ? child.Value : attribute == null ? null : attribute.Value;
        }

        /// <summary>A card merge's balance flow (no payment, so no shift report counts it).</summary>
        private static void VipMergeFlow(string vipId, double amt, double balanceAfter, string memo, string branchId, string operId, string dutyTime)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            Db.AddFloatP("AcqtualAmt", amt);
            Db.AddFloatP("BalanceAmt", balanceAfter);
            Db.AddStrP("OperId", operId);
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("Memo", memo);
            Db.AddStrP("DutyTime", BaseUtil.VarToDate(dutyTime).ToString("yyyy-MM-dd"));
            Db.Exec(@"insert into VipCashFlow(VipId,AcqtualAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,DutyTime)
                values(@VipId,@AcqtualAmt,0,@BalanceAmt,'1',@OperId,getdate(),@BranchId,@Memo,@DutyTime)");
        }

        /// <summary>
        /// The tickets of a paid class's package (PaidVipSendGift, SendType 0), GiftNumber of each, for the
        /// member from day: a fixed period (GiftValidPeriodFlag 1) or from GiftBeginValidDays on for
        /// GiftValidDays. Numbered P + yyMMdd + a 9-digit sequence of the day (16 characters, apart from the
        /// POS's 16/17 starting with 0 and the paper ones); their numbers joined by ','.
        /// </summary>
        private static string VipPackageTickets(VipMEntity vip, DateTime day)
        {
            string prefix = "P" + day.ToString("yyMMdd");
            Db.ClearParameters();
            Db.AddStrP("VipClsId", vip.VipClsId);
            Db.AddStrP("Prefix", prefix + "%");
            DataTable gifts = Db.GetTable("select GiftTicketClsId,GiftNumber,GiftValidPeriodFlag,GiftBeginDate,GiftEndDate,GiftBeginValidDays,GiftValidDays from PaidVipSendGift where VipClsId=@VipClsId and SendType='0'");
            string max = BaseUtil.VarToStr(Db.GetScalar("select max(GiftTicketId) from GiftTicketActivityEntry where GiftTicketId like @Prefix and len(GiftTicketId)=16"));
            long seq = max == "" ? 0 : long.Parse(max.Substring(prefix.Length));
            List<string> ids = new List<string>();
            foreach (DataRow g in gifts.Rows)
            {
                bool fixedPeriod = BaseUtil.VarToStr(g["GiftValidPeriodFlag"]) == "1";
                DateTime begin = fixedPeriod ? BaseUtil.VarToDate(g["GiftBeginDate"]) : day.AddDays(BaseUtil.VarToInt(g["GiftBeginValidDays"]));
                DateTime end = fixedPeriod ? BaseUtil.VarToDate(g["GiftEndDate"]) : begin.AddDays(BaseUtil.VarToFloat(g["GiftValidDays"]));
                for (int i = 0; i < BaseUtil.VarToInt(g["GiftNumber"]); i++)
                {
                    string id = prefix + (++seq).ToString("D9");
                    Db.ClearParameters();
                    Db.AddStrP("SheetId", vip.VipClsId);
                    Db.AddStrP("GiftTicketId", id);
                    Db.AddStrP("GiftTicketClsId", BaseUtil.VarToStr(g["GiftTicketClsId"]));
                    Db.AddDateP("SendDate", day);
                    Db.AddDateP("GiftBeginDate", begin);
                    Db.AddDateP("GiftEndDate", end);
                    Db.AddStrP("VipId", vip.Id);
                    Db.AddStrP("SendBranchId", vip.BranchId);
                    Db.Exec(@"insert into GiftTicketActivityEntry(SheetId,GiftTicketId,GiftTicketClsId,Status,SendDate,GiftBeginDate,GiftEndDate,VipId,SendWXFlag,SendTicketToWXFlag,SendBranchId)
                        values(@SheetId,@GiftTicketId,@GiftTicketClsId,'1',@SendDate,@GiftBeginDate,@GiftEndDate,@VipId,'1','0',@SendBranchId)");
                    ids.Add(id);
                }
            }
            return string.Join(",", ids);
        }
    }
}
