using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quanerel.Core;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;

namespace MireLio.BLL.Shop
{
    /// <summary>BaseInfoServ: branches and MAC addresses, operators, POS flows and handovers, online orders, SQL sent by the POS.</summary>
    public partial class BaseInfoServ
    {
        /// <summary>
        /// 申请MAC地址授权, as the login page's ApplyAuthLogin does for the web app: a new SysMacAddr row
        /// (ApproveFlag '0') for the administrator to approve. A request for an address that already waits
        /// (MacAddrIsApproving) is refused and nothing is written. The answer is the message for the till.
        /// </summary>
        public static string AddMacAddReq(string macAddr, string operId, string branchId, string branchName)
        {
            if (MacAddrIsApproving(macAddr) == "1")
            {
                return "您申请的安全机器MAC地址正在审核阶段，请联系管理员。";
            }
            Db.ClearParameters();
            Db.AddStrP("OperBranchId", branchId);
            Db.AddStrP("OperId", operId);
            Db.AddStrP("MACAddr", macAddr);
            Db.AddStrP("Memo", string.Format("POS[{0}]{1}提交的授权申请。", branchId, branchName));
            Db.Exec("insert into SysMacAddr(OperBranchId,OperId,OperDate,MACAddr,ApproveFlag,Memo) values(@OperBranchId,@OperId,getdate(),@MACAddr,'0',@Memo)");
            Db.ClearParameters();
            return "您的申请已通知管理员，请耐心等待。";
        }

        /// <summary>
        /// 导入数据: each statement of sqlStr (its first element) runs as given, once for each value set of
        /// inParamesValue, with the parameters named by inParamesName and typed by dataTypes (int, float or
        /// double or decimal or number, date or datetime, else text), and the output parameters of
        /// backParames typed by backDataTypes; all in one transaction. The answer is JSON: the output
        /// values of each run ({name: value}), in order.
        /// </summary>
        public static System.IO.Stream doOFSql(FinanceEntity entity)
        {
            List<Dictionary<string, object>> back = new List<Dictionary<string, object>>();
            try
            {
                Db.BeginTrans();
                for (int i = 0; i < entity.sqlStr.Count; i++)
                {
                    foreach (string[] values in ItemOf(entity.inParamesValue, i) ?? new List<string[]> { new string[0] })
                    {
                        Db.ClearParameters();
                        string[] names = ItemOf(entity.inParamesName, i) ?? new string[0];
                        for (int j = 0; j < names.Length; j++)
                        {
                            AddTypedP(names[j], TypeOf(ItemOf(entity.dataTypes, i), j), j < values.Length ? values[j] : null);
                        }
                        string[] outs = ItemOf(entity.backParames, i) ?? new string[0];
                        for (int j = 0; j < outs.Length; j++)
                        {
                            AddTypedPOut(outs[j], TypeOf(ItemOf(entity.backDataTypes, i), j));
                        }
                        Db.Exec(entity.sqlStr[i][0]);
                        back.Add(outs.ToDictionary(o => o, o => Db.GetOutPValue(o)));
                    }
                }
                Db.CommitTrans();
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
            return JsonStream(back);
        }

        /// <summary>
        /// 有权限的操作员 (授权员) of the branch, in OperatorEntity's columns: those whose data reaches it (its
        /// own, SuperGrantFlag, or an OperatorBranchGrant row) and one of whose roles grants the right of
        /// the type (0 保存, 1 审核 (批审), 2 取消 (取消批审), 3 作废) on some function: the grant string's
        /// place of that right in the function's captions is '1', as SysFuncBiz.GetFuncGrant reads it.
        /// operId is the operator asking, not a filter.
        /// </summary>
        public static DataTable GetAuthOperatorByType(string type, string branchId, string operId)
        {
            string[] rights = { "保存", "审核", "取消", "作废" };
            int kind = BaseUtil.VarToInt(type);
            if (kind < 0 || kind >= rights.Length)
            {
                throw new ArgumentException("授权类型有误: " + type, "type");
            }
            Db.ClearParameters();
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("Right", rights[kind]);
            DataTable dt = Db.GetTable(@"select op.Id as OperatorId,op.Name,op.Status,op.BranchId,op.Password,op.SuperGrantFlag,op.SubordinateGrantFlag,op.ParticularGrantFlag,
                op.CashierGrant,op.DiscountRate,op.RequireValidateMacAddr,op.RoleId,op.DiscountAmt,op.SheetDiscountAmtRate,op.DiscountAmtFlag,op.CashierFlag,op.SalesmanFlag,
                op.Mobile as mobile,op.EvtatixReturnPwd,op.WeixinId,op.WeixinPhoto,rfg.FuncGrant,sf.FuncCaption
                from Operator op inner join RoleOperRelation ror on op.Id=ror.OperId inner join RoleFuncGrant rfg on ror.RoleId=rfg.RoleId
                inner join SysFunc sf on rfg.FuncId=sf.Id
                where charindex(@Right,sf.FuncCaption)>0 and (op.BranchId=@BranchId or op.SuperGrantFlag='1'
                    or exists(select 1 from OperatorBranchGrant g where g.OperId=op.Id and g.BranchId=@BranchId))
                order by op.Id");
            Db.ClearParameters();
            DataTable granted = dt.Clone();
            foreach (DataRow row in dt.Rows)
            {
                string grant = BaseUtil.VarToStr(row["FuncGrant"]);
                int index = Array.IndexOf(BaseUtil.VarToStr(row["FuncCaption"]).Split(','), rights[kind]);
                bool listed = granted.Rows.Cast<DataRow>().Any(r => Equals(r["OperatorId"], row["OperatorId"]));
                if (index >= 0 && index < grant.Length && grant[index] == '1' && !listed)
                {
                    granted.ImportRow(row);
                }
            }
            granted.Columns.Remove("FuncGrant");
            granted.Columns.Remove("FuncCaption");
            return granted;
        }

        /// <summary>
        /// 部署的门店 bound to this machine address (Branch.MacAdr, as updateBranchMac sets it): Id, Name.
        /// </summary>
        public static DataTable getbranchCustomInfo(string macAddr)
        {
            Db.ClearParameters();
            Db.AddStrP("MacAdr", macAddr);
            DataTable dt = Db.GetTable("select Id,Name from Branch where rtrim(MacAdr)=@MacAdr");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 有效半径内的门店 (AroundBranchSetting) of the till's branch posStorageId (a POS storage,
        /// Property 9, takes its parent's, as ShopSheetServ's stock search does), in BranchEntity's
        /// columns; BranchId narrows by id prefix, BranchName by a part of the name.
        /// </summary>
        public static DataSet GetBranchEntityByAround(string posStorageId, string BranchId, string BranchName)
        {
            Db.ClearParameters();
            Db.AddStrP("PosBranchId", posStorageId);
            Db.AddStrP("BranchId", (BranchId ?? "") + "%");
            Db.AddStrP("BranchName", "%" + (BranchName ?? "") + "%");
            DataSet ds = Db.GetDateSetByText(@"select a.* from Branch a where a.Id like @BranchId and a.Name like @BranchName and a.Id in (select s.AroundBranchId
                from Branch p inner join AroundBranchSetting s on (case p.Property when '9' then p.ParentId else p.Id end)=s.BranchId where p.Id=@PosBranchId)
                order by a.Id");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 实收统计: per cashier and payment (PayWay, CoinId) what the branch (with its POS storages)
        /// took on the duty days BeginDate..EndDate (2000-01-01..now when empty, as GetCashierDaysum),
        /// change ('D') taken off, and on how many sheets; OperId narrows it to one cashier.
        /// </summary>
        public static DataTable GetCashStatistics(string OperId, string BeginDate, string EndDate, string BranchId)
        {
            AddDutyRange(OperId, BeginDate, EndDate, BranchId);
            DataTable dt = Db.GetTable(@"select r.OperId,o.Name as OperName,rtrim(p.PayWay) as PayWay,pm.Name as PayName,rtrim(p.CoinId) as CoinId,
                sum(case when p.SellWay='D' then -p.PayAmt else p.PayAmt end) as PayAmt,count(distinct r.Id) as SheetCount
                from Retail r inner join RetailPay p on r.Id=p.SheetId left join Operator o on o.Id=r.OperId left join Payment pm on pm.Id=p.PayWay
                where r.DutyTime between @BeginDate and @EndDate and (@OperId='' or r.OperId=@OperId) and r." + ShiftBranchIn + @"
                group by r.OperId,o.Name,rtrim(p.PayWay),pm.Name,rtrim(p.CoinId) order by r.OperId,rtrim(p.PayWay)");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 配送单需要配送的门店 of the distribution centre BranchId: the branches in use it delivers to
        /// (Branch.DeliveryBranchId, or DCBranchEntry under its DCBranchRelation), by the POS's search
        /// (searchBranchId: id prefix, searchBranchName: part of the name). The sheet type and the operator
        /// do not narrow it.
        /// </summary>
        public static DataTable GetDCBranchListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam)
        {
            Db.ClearParameters();
            Db.AddStrP("DCBranchId", BranchId);
            Db.AddStrP("SearchBranchId", ParamOf(searchParam, "searchBranchId") + "%");
            Db.AddStrP("SearchBranchName", "%" + ParamOf(searchParam, "searchBranchName") + "%");
            DataTable dt = Db.GetTable(@"select Id,Name,Property,DeliveryBranchId from Branch where UseFlag='1' and Id<>@DCBranchId
                and Id like @SearchBranchId and Name like @SearchBranchName
                and (DeliveryBranchId=@DCBranchId or Id in (select e.BranchId from DCBranchRelation r inner join DCBranchEntry e on e.DCBranchId=r.DCBranchId where r.DCBranchId=@DCBranchId))
                order by Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 线上订单的当前状态 (OnLineOrder.Status: 0 未接收, 1 已接收, 2 撤单), "" when there is no such order.
        /// </summary>
        public static string GetErrorOnlineStatus(string sheet_no)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", sheet_no);
            string status = BaseUtil.VarToStr(Db.GetScalar("select Status from OnLineOrder where Id=@Id")).Trim();
            Db.ClearParameters();
            return status;
        }

        /// <summary>
        /// 一键生鲜: the query the POS sends (the service decodes it), run as given; all its result sets.
        /// </summary>
        public static DataSet GetFirstTranToXml(string sqlStr)
        {
            Db.ClearParameters();
            return Db.GetDateSetByText(sqlStr);
        }

        /// <summary>
        /// 总部 (the branch of Property '0', as BranchDao.GetHeadBranch): Id, Name.
        /// </summary>
        public static DataTable getheadCustomInfo()
        {
            Db.ClearParameters();
            return Db.GetTable("select Id,Name from Branch where Property='0'");
        }

        /// <summary>
        /// 财务接口数据 through the web app's voucher procedures, as JSON: for a sheet number its voucher
        /// data (Ac_Pr_Get_VoucherData), else the sheets of the period startDate..endDate
        /// (Ac_Pr_Get_VoucherSheetNo); branchNo is the store list, mode the procedure's option
        /// (OneDateFlag, FinanceTime). memo is not used.
        /// </summary>
        public static System.IO.Stream getinterfacedata(string branchNo, string endDate, string memo, string mode, string sheetno, string sheetType, string startDate)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetType", sheetType);
            Db.AddStrP("StoreList", branchNo);
            string proc = "Ac_Pr_Get_VoucherSheetNo";
            if (!string.IsNullOrEmpty(sheetno))
            {
                proc = "Ac_Pr_Get_VoucherData";
                Db.AddStrP("SheetNoList", sheetno);
                Db.AddStrP("OneDateFlag", mode);
            }
            else
            {
                Db.AddStrP("voucherFromDate", startDate);
                Db.AddStrP("VoucherDate", endDate);
                Db.AddStrP("FinanceTime", mode);
            }
            DataSet ds = Db.GetDateSet(proc);
            Db.ClearParameters();
            return JsonStream(ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable());
        }

        /// <summary>
        /// 移动端权限: the operator's POS rights (Operator.CashierGrant, as the web app's batch operator
        /// page writes them); an operator without them gets "-1" and the reason in Error.
        /// </summary>
        public static string GetIsHasGrant(string Id, ref string Error)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", Id);
            string grant = BaseUtil.VarToStr(Db.GetScalar("select CashierGrant from Operator where Id=@Id")).Trim();
            Db.ClearParameters();
            if (grant == "")
            {
                Error = "该用户没有前台权限，不能登录。";
                return "-1";
            }
            return grant;
        }

        /// <summary>
        /// 最新品的日期: the last 30 days on which items were created (Item.OperDate), newest first, with the count of each.
        /// </summary>
        public static DataTable GetLatelyDate(string operId)
        {
            Db.ClearParameters();
            return Db.GetTable(@"select top 30 convert(char(10),OperDate,120) as OperDate,count(1) as ItemCount from Item
                where OperDate is not null group by convert(char(10),OperDate,120) order by convert(char(10),OperDate,120) desc");
        }

        /// <summary>
        /// 线上订单数: the orders and the return orders that the download procedures (ShopSheetServ.
        /// GetOnLineOrder, GetRefundOnLineOrder) give the branch, created on OperDate (yyyy-MM-dd) and
        /// in the state each count asks for: 0 on the way in counts those not yet received, 1 those
        /// received (OnLineOrder.Status).
        /// </summary>
        public static void GetOnLineCount(string BranchId, string OperDate, ref int orderCount, ref int returnOrderCount)
        {
            Db.ClearParameters();
            orderCount = CountOnLine(ShopSheetServ.GetOnLineOrder(BranchId), OperDate, orderCount);
            Db.ClearParameters();
            returnOrderCount = CountOnLine(ShopSheetServ.GetRefundOnLineOrder(BranchId), OperDate, returnOrderCount);
            Db.ClearParameters();
        }

        /// <summary>
        /// POS机配置流水号: the till's registration (POS of the branch and POS号, as SavePos writes it) as a
        /// setting: Id the POS号, Name the machine, Value its FlowId ("" when the till is not registered).
        /// </summary>
        public static SysSettingEntity GetPosFlow(string branchId, string posId)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("POSId", posId);
            DataRow row = Db.GetRow("select FlowId,MachineName from POS where BranchId=@BranchId and POSId=@POSId");
            Db.ClearParameters();
            return new SysSettingEntity
            {
                Id = posId,
                Name = row == null ? "" : BaseUtil.VarToStr(row["MachineName"]),
                Value = row == null ? "" : BaseUtil.VarToStr(row["FlowId"]),
                ModifiableFlag = "0",
                Description = "POS机流水号"
            };
        }

        /// <summary>
        /// 收银交接表(按班次): the handover sums of GetPosHandoverDay for the cashier's duty DutyTime.
        /// </summary>
        public static DataSet GetPosHandoverClass(string OperId, string DutyTime, string BranchId)
        {
            AddDutyRange(OperId, DutyTime, DutyTime, BranchId);
            return HandoverSums();
        }

        /// <summary>
        /// 收银交接表(按营业日): per duty day and payment (PayWay, CoinId) of the branch with its POS storages,
        /// over all cashiers unless OperId names one, duty days BeginDate..EndDate (2000-01-01..now when
        /// empty): what the tills took (SalePayAmt, change 'D' taken off), what was handed in at the
        /// handovers (PayAndCheckAccountFlow: PayAmt, FactAmt) and the difference (DiffAmt = PayAmt -
        /// SalePayAmt). A payment handed in but not taken, or taken but not handed in, still has its row.
        /// </summary>
        public static DataSet GetPosHandoverDay(string OperId, string BeginDate, string EndDate, string BranchId)
        {
            AddDutyRange(OperId, BeginDate, EndDate, BranchId);
            return HandoverSums();
        }

        /// <summary>
        /// 最新的零售单: its sale time (yyyy-MM-dd HH:mm:ss), operator and branch, joined by ','; "" when there is none.
        /// </summary>
        public static string GetPosTransInfo()
        {
            Db.ClearParameters();
            DataRow row = Db.GetRow("select top 1 OperDate,OperId,BranchId from Retail order by OperDate desc");
            if (row == null)
            {
                return "";
            }
            return string.Join(",", BaseUtil.VarToDate(row["OperDate"]).ToString("yyyy-MM-dd HH:mm:ss"), BaseUtil.VarToStr(row["OperId"]).Trim(), BaseUtil.VarToStr(row["BranchId"]).Trim());
        }

        /// <summary>
        /// 是否可以红冲: the sheet, in the master table its type names (SysSheetTemplate, as
        /// MiscDao.GetSheetTableNameBySheetId finds it), must be there and be neither reversed (RedState
        /// '1') nor a reversal itself ('2'); msg says why not.
        /// </summary>
        public static bool GetRedStateFlag(string sheetId, ref string msg)
        {
            string id = BaseUtil.VarToStr(sheetId).Trim();
            Db.ClearParameters();
            Db.AddStrP("SheetType", id.Length < 2 ? id : id.Substring(0, 2).ToUpper());
            string table = BaseUtil.VarToStr(Db.GetScalar("select MasterTableName from SysSheetTemplate where SheetType=@SheetType")).Trim();
            if (table == "")
            {
                Db.ClearParameters();
                msg = "单据类型不存在，不能红冲。";
                return false;
            }
            Db.AddStrP("Id", id);
            DataRow row = Db.GetRow("select isnull(RedState,'0') as RedState from [" + table.Replace("]", "") + "] where Id=@Id");
            Db.ClearParameters();
            string state = row == null ? null : BaseUtil.VarToStr(row["RedState"]).Trim();
            msg = state == null ? "单据不存在，不能红冲。" : state == "1" ? "该单据已红冲，不能再次红冲。" : state == "2" ? "红冲单不能红冲。" : "";
            return msg == "";
        }

        /// <summary>
        /// The query the POS sends under the key Sql (the POS API decodes it), run as given.
        /// </summary>
        public static DataTable GetTableBySql(Dictionary<string, string> searchParam)
        {
            Db.ClearParameters();
            return Db.GetTable(ParamOf(searchParam, "Sql"));
        }

        /// <summary>
        /// 小票的微信支付明细 for its return: the sheet's scan-pay rows of WeChat (ZFBRetailEntry.PayType '2', as the POS's RetailBLL writes them).
        /// </summary>
        public static DataSet GetWXReturnPayInfo(string sheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", sheetId);
            DataSet ds = Db.GetDateSetByText("select * from ZFBRetailEntry where SheetId=@SheetId and PayType='2'");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 门店绑定的MAC地址 (Branch.MacAdr, BranchEntity.MacAdr): true when the branch exists.
        /// </summary>
        public static bool isUpdateBranchMac(string macAddr, string BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("MacAdr", macAddr);
            Db.AddStrP("Id", BranchId);
            int rows = Db.Exec("update Branch set MacAdr=@MacAdr where Id=@Id");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// MAC地址是否在审核中: "1" when a request waiting for approval (SysMacAddr.ApproveFlag '0') matches
        /// the till's addresses, else "0". A request matches when each of its ';'-separated addresses is
        /// among the till's, as the POS's SysMacAddrBLL matches the approved ones.
        /// </summary>
        public static string MacAddrIsApproving(string localMacAddrList)
        {
            Db.ClearParameters();
            DataTable dt = Db.GetTable("select MacAddr from SysMacAddr where ApproveFlag='0'");
            string local = localMacAddrList ?? "";
            foreach (DataRow row in dt.Rows)
            {
                string[] macs = BaseUtil.VarToStr(row["MacAddr"]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (macs.Length > 0 && macs.All(m => local.Contains(m.Trim())))
                {
                    return "1";
                }
            }
            return "0";
        }

        /// <summary>
        /// 零售订单(o2o): the orders (RetailIndent) of the retail sheet of the online order O2OId
        /// (Retail.O2oOrderno, as ShopSheetServ.RetailIndentO2OInfo finds them) in the branches BranchIds
        /// (';'-separated).
        /// </summary>
        public static DataTable SelectRetailIndent(string O2OId, string BranchIds)
        {
            Db.ClearParameters();
            Db.AddStrP("O2OId", O2OId);
            Db.AddStrP("BranchIds", BranchIds ?? "");
            DataTable dt = Db.GetTable(@"select a.Id,a.Type,a.BranchId,b.Name as BranchName,a.VoucherId,a.VipId,a.State,a.OrderAmt,a.ReceivalAmt,a.PickUpDate,a.OperId,a.OperDate,a.Memo
                from RetailIndent a left join Branch b on b.Id=a.BranchId
                where a.VoucherId in (select Id from Retail where O2oOrderno=@O2OId) and charindex(';'+rtrim(a.BranchId)+';',';'+@BranchIds+';')>0
                order by a.OperDate");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 零售订单明细 with the item's name, barcode and unit (the lines of RetailIndentO2OInfo) and what was picked up.
        /// </summary>
        public static DataTable SelectRetailIndentEntry(string SheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", SheetId);
            DataTable dt = Db.GetTable(@"select a.SheetId,a.ItemId,b.Name as ItemName,b.Barcode,c.Name as UnitName,a.ActualQty,a.OriginalPrice,a.ActualPrice,a.SubAmt,
                a.AssistantId,a.FinishQty,a.lastFinishQty
                from RetailIndentEntry a inner join Item b on a.ItemId=b.Id left join Unit c on b.UnitId=c.Id where a.SheetId=@SheetId");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 发送验证码 to the member's mobile through the SMS queue the web app sends by
        /// (Sms_Pr_SendMessage_Group, as MsgToTempBiz.isSendMessageGroup, receiver type 1 会员): 1 when
        /// handed over. 0 when nothing is sent: a mail (MessageType 1; the tree sends no mail), SMS not
        /// open (Sms_AllowSend_Flag 0 unregistered, 2 no balance, as the message page refuses), or a
        /// member without mobile.
        /// </summary>
        public static int SendAuthCode(string OperId, string VipId, string VerCode, string BranchName, string MessageType, string OperateTypeName)
        {
            string allow = SysSettingValue("Sms_AllowSend_Flag");
            if (MessageType != "0" || allow == "0" || allow == "2")
            {
                return 0;
            }
            Db.ClearParameters();
            Db.AddStrP("Id", VipId);
            string mobile = BaseUtil.VarToStr(Db.GetScalar("select Mobile from Vip where Id=@Id")).Trim();
            Db.ClearParameters();
            if (mobile == "")
            {
                return 0;
            }
            Db.AddStrP("UserType", "1");
            Db.AddStrP("UserId", VipId);
            Db.AddStrP("Describe", string.Format("您在{0}{1}的验证码为{2}。", BranchName, OperateTypeName, VerCode));
            Db.AddStrP("OperId", OperId);
            Db.AddStrP("UserMobile", mobile);
            Db.ExecByOracle("Sms_Pr_SendMessage_Group");
            Db.ClearParameters();
            return 1;
        }

        /// <summary>
        /// 移动端登录串: "operator;time" encrypted with the key the mobile service decrypts it with, kept as
        /// the operator's current login (Operator.LoginStr, which GetPwdStr gives back) so that an older
        /// one no longer passes; the new string goes back to the phone.
        /// </summary>
        public static string UpdateLoginStr(string OperId)
        {
            string loginStr = StreamUtil.Encrypt(OperId + ";" + DateTime.Now.ToString("yyyyMMddHHmmssfff"), "YOUR_KEY");
            Db.ClearParameters();
            Db.AddStrP("LoginStr", loginStr);
            Db.AddStrP("Id", OperId);
            Db.Exec("update Operator set LoginStr=@LoginStr where Id=@Id");
            Db.ClearParameters();
            return loginStr;
        }

        /// <summary>
        /// 更新线上订单状态 (Flag 1 已接收, 2 撤单) of the branch's orders: see SetOnLineStatus. With isNew (the
        /// push interface) Ids are the orders' own numbers and retailId becomes the retail sheet made from
        /// the first (Retail.O2oOrderno); else Ids are the retail sheets, whose orders are those naming them
        /// (VoucherId), and retailId the first of them. Memo, when given, replaces the order's; the till
        /// (PosId) is not kept.
        /// </summary>
        public static bool updateOnLineStatus(string Ids, string Flag, string BranchMo, bool isNew, ref string retailId, string Memo, string PosId)
        {
            List<string> ids = SplitIds(Ids);
            if (ids.Count == 0)
            {
                return false;
            }
            Db.ClearParameters();
            Db.AddStrP("Memo", Memo ?? "");
            bool moved = SetOnLineStatus(ids, Flag, BranchMo, isNew ? "Id" : "VoucherId", ",Memo=case when @Memo='' then Memo else @Memo end");
            Db.ClearParameters();
            if (isNew)
            {
                Db.AddStrP("O2oOrderno", ids[0]);
                retailId = BaseUtil.VarToStr(Db.GetScalar("select top 1 Id from Retail where O2oOrderno=@O2oOrderno order by OperDate desc")).Trim();
            }
            else
            {
                retailId = ids[0];
            }
            Db.ClearParameters();
            return moved;
        }

        /// <summary>
        /// 线上订单结算标志 (OnLineOrder.PayFlag '1') of the orders Ids (',' or ';' separated): true when any was marked.
        /// </summary>
        public static bool updatePayment(string Ids)
        {
            List<string> ids = SplitIds(Ids);
            Db.ClearParameters();
            int rows = ids.Count == 0 ? 0 : Db.Exec("update OnLineOrder set PayFlag='1' where Id in (" + InParams("Id", ids) + ")");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// 更新线上退货订单状态 (Flag 1 已接收, 2 撤单) of the branch's return orders Ids, by their own numbers: see SetOnLineStatus.
        /// </summary>
        public static bool updateRefundOnLineStatus(string Ids, string Flag, string BranchMo)
        {
            List<string> ids = SplitIds(Ids);
            Db.ClearParameters();
            bool moved = ids.Count > 0 && SetOnLineStatus(ids, Flag, BranchMo, "Id", "");
            Db.ClearParameters();
            return moved;
        }

        /// <summary>
        /// 线上订单的状态 moves (Status=flag) for the orders of the branch whose key column is one of ids;
        /// a withdrawn order (Status '2') stays withdrawn. True when every id moved.
        /// </summary>
        private static bool SetOnLineStatus(List<string> ids, string flag, string branchId, string keyColumn, string set)
        {
            Db.AddStrP("Flag", flag);
            Db.AddStrP("BranchId", branchId);
            int rows = Db.Exec("update OnLineOrder set Status=@Flag" + set + " where BranchId=@BranchId and isnull(Status,'0')<>'2' and "
                + keyColumn + " in (" + InParams("Id", ids) + ")");
            return rows >= ids.Count;
        }

        /// <summary>The orders of a download (its first table) created on operDate whose Status is the one asked for.</summary>
        private static int CountOnLine(DataSet ds, string operDate, int status)
        {
            if (ds == null || ds.Tables.Count == 0)
            {
                return 0;
            }
            return ds.Tables[0].Rows.Cast<DataRow>().Count(r => BaseUtil.VarToInt(r["Status"]) == status
                && BaseUtil.VarToDate(r["CreateDate"]).ToString("yyyy-MM-dd") == operDate);
        }

        /// <summary>
        /// The parameters of the duty-day reports (@BeginDate, @EndDate: 2000-01-01..now when empty, as
        /// GetCashierDaysum takes them; @BranchId; @OperId, "" for every cashier).
        /// </summary>
        private static void AddDutyRange(string operId, string beginDate, string endDate, string branchId)
        {
            Db.ClearParameters();
            Db.AddStrP("BeginDate", string.IsNullOrEmpty(beginDate) ? "2000-01-01" : beginDate);
            Db.AddStrP("EndDate", string.IsNullOrEmpty(endDate) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm") : endDate);
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("OperId", operId ?? "");
        }

        /// <summary>
        /// The handover table of GetPosHandoverDay over the parameters set: the tills' takings and the
        /// hand-ins, each summed per duty day and payment, joined on those.
        /// </summary>
        private static DataSet HandoverSums()
        {
            DataSet sums = Db.GetDateSetByText(@"select convert(char(10),r.DutyTime,120) as DutyTime,rtrim(p.PayWay) as PayWay,rtrim(p.CoinId) as CoinId,pm.Name as PayName,
                sum(case when p.SellWay='D' then -p.PayAmt else p.PayAmt end) as Amt,0 as FactAmt
                from Retail r inner join RetailPay p on r.Id=p.SheetId left join Payment pm on pm.Id=p.PayWay
                where r.DutyTime between @BeginDate and @EndDate and (@OperId='' or r.OperId=@OperId) and r." + ShiftBranchIn + @"
                group by convert(char(10),r.DutyTime,120),rtrim(p.PayWay),rtrim(p.CoinId),pm.Name;
                select convert(char(10),a.DutyTime,120) as DutyTime,rtrim(a.PayWay) as PayWay,rtrim(a.CoinId) as CoinId,pm.Name as PayName,sum(a.PayAmt) as Amt,sum(a.FactAmt) as FactAmt
                from PayAndCheckAccountFlow a left join Payment pm on pm.Id=a.PayWay
                where a.DutyTime between @BeginDate and @EndDate and (@OperId='' or a.PayOperId=@OperId) and a." + ShiftBranchIn + @"
                group by convert(char(10),a.DutyTime,120),rtrim(a.PayWay),rtrim(a.CoinId),pm.Name");
            Db.ClearParameters();
            DataTable handover = new DataTable("Handover");
            foreach (string column in new[] { "DutyTime", "PayWay", "CoinId", "PayName" })
            {
                handover.Columns.Add(column);
            }
            foreach (string column in new[] { "SalePayAmt", "PayAmt", "FactAmt", "DiffAmt" })
            {
                handover.Columns.Add(column, typeof(double));
            }
            for (int t = 0; t < 2; t++)
            {
                foreach (DataRow row in sums.Tables[t].Rows)
                {
                    object[] key = { BaseUtil.VarToStr(row["DutyTime"]).Trim(), BaseUtil.VarToStr(row["PayWay"]), BaseUtil.VarToStr(row["CoinId"]) };
                    DataRow line = handover.Rows.Cast<DataRow>().FirstOrDefault(h => Equals(h["DutyTime"], key[0]) && Equals(h["PayWay"], key[1]) && Equals(h["CoinId"], key[2]));
                    if (line == null)
                    {
                        line = handover.Rows.Add(key[0], key[1], key[2], BaseUtil.VarToStr(row["PayName"]), 0.0, 0.0, 0.0, 0.0);
                    }
                    line[t == 0 ? "SalePayAmt" : "PayAmt"] = BaseUtil.VarToFloat(row["Amt"]);
                    line["FactAmt"] = (double)line["FactAmt"] + BaseUtil.VarToFloat(row["FactAmt"]);
                    line["DiffAmt"] = (double)line["PayAmt"] - (double)line["SalePayAmt"];
                }
            }
            handover.DefaultView.Sort = "DutyTime,PayWay,CoinId";
            DataSet ds = new DataSet();
            ds.Tables.Add(handover.DefaultView.ToTable("Handover"));
            return ds;
        }

        /// <summary>The list's element i, null past its end or for no list.</summary>
        private static T ItemOf<T>(List<T> list, int i) where T : class
        {
            return list != null && i < list.Count ? list[i] : null;
        }

        /// <summary>The type named at place j, "" when none.</summary>
        private static string TypeOf(string[] types, int j)
        {
            return types != null && j < types.Length ? (types[j] ?? "").Trim().ToLower() : "";
        }

        /// <summary>An input parameter of doOFSql, typed by its name in dataTypes.</summary>
        private static void AddTypedP(string name, string type, string value)
        {
            if (type == "int")
            {
                Db.AddIntP(name, BaseUtil.VarToInt(value));
            }
            else if (type == "float" || type == "double" || type == "decimal" || type == "number")
            {
                Db.AddFloatP(name, BaseUtil.VarToFloat(value));
            }
            else if (type == "date" || type == "datetime")
            {
                Db.AddDateP(name, BaseUtil.VarToDate(value));
            }
            else
            {
                Db.AddStrP(name, value);
            }
        }

        /// <summary>An output parameter of doOFSql, typed by its name in backDataTypes (int, date or datetime, else text).</summary>
        private static void AddTypedPOut(string name, string type)
        {
            if (type == "int")
            {
                Db.AddIntPOut(name);
            }
            else if (type == "date" || type == "datetime")
            {
                Db.AddDatePOut(name);
            }
            else
            {
                Db.AddStrPOut(name);
            }
        }
    }
}
