/*
 * Sales-ticket sheet handling: screening a batch of tickets before approval, checking stock and
 * customer credit, filling page and entity defaults, totalling and numbering on save, and
 * approving one ticket. BatchApproveForSalesTicket approves nothing itself. It rejects
 * already-approved tickets, optionally checks credit for the whole batch, then runs
 * OnApproveValidateSalesTicket for each id and returns Status 1 only when every check passed. The
 * overridden hooks are called by the base sheet controller. OnValidate and OnApprove share
 * valiCreditLine, and the organization setting "Sales_Customer_CreditLine_Manage" switches credit
 * checking on or off in every method that reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using System.Data;
using System.Web.Script.Serialization;
using log4net;
using PelmeRa.Web.Models;
using LanteTec.Model;
using System.Text;
using GalvaVio.Web;
using NPOI.HSSF.Model;

namespace PelmeRa.Web.Controllers.Sales
{
  public partial class SalesTicketController:PelmeRa.Web.Controllers.Page.SheetPageController<SalesTicket>
  {
		#region "-------扩展方法"
		
		/// <summary>分批批量审核销售单</summary>
		[AcceptVerbs("Post")]
		public object BatchApproveForSalesTicket(object obj)
		{
            // Status starts at 1, so the batch passes unless a check below sets it to 0 and
            // returns.
            ObjResult objresult = new ObjResult { Status = 1, Msg = "" };
            // The posted body carries the selected sheet ids as one comma-separated string.
            string selectKeys = ((dynamic)obj).selectKeys;
			string errorMsg = String.Empty;
            string[] arr = selectKeys.Split(',');
            // Builds a quoted list with inner single quotes doubled, e.g. "A1,B'2" becomes
            // "'A1','B''2'".
            string selectKeysAll = "'" + string.Join("','", arr.Select(k => k.Replace("'", "''"))) + "'";
            DataTable dt = EntityBiz<SalesTicketBiz, SalesTicket>.Proxy.GetSalesTicketApproveInfo(selectKeysAll);
            // A null or empty result is reported as missing or deleted sheets.
            if (dt != null && dt.Rows.Count != 0)
            {
                StringBuilder sbcode = new StringBuilder();
                foreach (DataRow dr in dt.Rows)
                {
                    // Every already-approved id is collected before failing, so the message names
                    // all of them at once.
                    if (dr["ApproveFlag"].ToString() == WebConst.FLAG_ONE)
                    {
                        sbcode.Append(dr["Id"].ToString() + ",");
                    }
                }
                if (sbcode.Length > 0)
                {
                    // The trailing comma is removed first, so ids X1 and X2 appear as "X1,X2".
                    errorMsg = "单据【" + sbcode.Remove(sbcode.Length - 1, 1).ToString() + "】是已审核状态,不能重复审核!";
                    objresult.Status = 0;
                    objresult.Msg = errorMsg;
                    return objresult;
                }
                // The credit check runs only when this organization's setting equals FLAG_ONE.
                SysSetting setCredit = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_CreditLine_Manage", Sess.User.OrganNo);
                if (setCredit.Value == WebConst.FLAG_ONE)
                {
                    // Returns an empty string when every customer in the batch still fits its
                    // credit line.
                    errorMsg = VerifyCreditSalesTicket(dt);
                    if (errorMsg.Length>0)
                    {
                        objresult.Status = 0;
                        objresult.Msg = errorMsg;
                        return objresult;
                    }
                }
                string msg = "";
                //批量审核前验证
                foreach (var sheetId in arr)
                {
                    // Every posted id is checked and the messages are concatenated, so one
                    // response reports all failing sheets.
                    string sheetMsg = OnApproveValidateSalesTicket(sheetId);
                    if (sheetMsg.Trim() != "")
                    {
                        msg += sheetMsg;
                    }
                }
                if (msg != "")
                {
                    objresult.Status = 0;
                    objresult.Msg = msg;
                    return objresult;
                }
                return objresult;
            }
            else
            {
                objresult.Status = 0;
                objresult.Msg = "单据信息不存在或已被删除.";
                return objresult;
            }
		} 
		#endregion
        #region "-------验证方法
        /// <summary>审核前验证数据[三方]</summary>
        public string OnApproveValidateSalesTicket(string SheetId)
        {
            // Returns an empty string on success; the first failure found returns its message
            // immediately.
            string msg = "";
            SalesTicket salesTicket = EntityBiz<SalesTicketBiz,SalesTicket>.Proxy.Load(SheetId);
            if (salesTicket != null)
            {
                List<SalesTicketEntry> Entrylist = salesTicket.Details;
                // A line fails only when both quantities are zero or negative; sales 0 with
                // present 2 passes.
                if (Entrylist.AsEnumerable().Any(r => BaseUtil.VarToFloat(r.SalesQty) <= 0 && BaseUtil.VarToFloat(r.PresentQty) <= 0))
                {
                    msg = "单据" +SheetId + "的明细中【销售数量】或【赠送数量】必须大于0。";
                    return msg;
                }
                string BranchId = salesTicket.BranchId;
                // Grouping by ItemId checks each distinct item once, even when it appears on
                // several lines.
                foreach (var itemGroup in Entrylist.AsEnumerable().ToLookup(r => r.ItemId))
                {
                    Item stockItem = EntityBiz<ItemBiz, Item>.Proxy.Load(itemGroup.Key);
                    // Only stock-tracked items whose negative-stock setting for their class and
                    // this branch is "2" are checked here.
                    if (stockItem.StockFlag && DataBiz<MiscBiz>.Proxy.GetStockNegative(stockItem.ItemClsId, BranchId) == "2")
                    {
                        // The quantity list holds every line of the sheet, not just this item's
                        // lines, and is sent as JSON under the root "IList".
                        List<ItemIdAndQty> itemlist = new List<ItemIdAndQty>();
                        foreach (SalesTicketEntry entry in Entrylist)
                        {
                            ItemIdAndQty itq = new ItemIdAndQty();
                            itq.ItemId = BaseUtil.VarToStr(entry.ItemId);
                            itq.ActualQty = BaseUtil.VarToFloat(entry.ActualQty);
                            itemlist.Add(itq);
                        }
                        string pJson = StrUtil.EncodeParamsAddRoot(itemlist, "IList");
                        int qty = 0;
                        string logmsg = "";
                        // A true result means stock is short; logmsg then carries the text that is
                        // prefixed with the sheet id.
                        bool noStock = DataBiz<MiscBiz>.Proxy.GetNoStockFlag(BranchId, stockItem.Id, pJson, ref qty, ref logmsg);
                        if (noStock)
                        {
                            msg = "单据" + SheetId + "中" + logmsg;
                            return msg;
                        }
                    }
                }
            }
            else
            {
                msg = "单据" + SheetId + "不存在。";
                return msg;
            }
            return msg;
        }

        public string VerifyCreditSalesTicket(DataTable dt)
        {
            StringBuilder sbCustomer = new StringBuilder();
            string id = "";
            double amt = 0;
            string name = "";
            foreach (DataRow row in dt.Rows)
            {
                // Rows with a blank customer id are skipped.
                id = row["CustomerId"].ToString().Trim();
                if (!string.IsNullOrEmpty(id))
                {
                    Customer customer = EntityBiz<CustomerBiz, Customer>.Proxy.Load(id);//客户信息
                    double creditline =customer.CreditLine;//信用额度
                    double unpaidamt = 0;//可用余额
                    DataTable detail = EntityBiz<CustSheetStatusBiz, CustSheetStatus>.Proxy.ListByCustomerId(customer.Id, Sess.User.ID, "");
                    unpaidamt = DbUtil.SumTable(detail, "{0}", "SheetAmt") - DbUtil.SumTable(detail, "{0}", "PaidAmt");
                    amt = BaseUtil.VarToFloat(row["Amount"]);
                    if ((creditline - unpaidamt) < amt)
                    {
                        name = customer.Name;
                        sbCustomer.Append(name + ",");
                    }
                }
            }
            // The trailing comma is dropped and the names are wrapped, e.g. "客户【A,B】…".
            if (sbCustomer.Length > 0)
            {
                sbCustomer.Remove(sbCustomer.Length - 1, 1);
                sbCustomer.Insert(0, "客户【");
                sbCustomer.Append("】信用额度不足,不能审核.请重新勾选单据操作.");
            }
            return sbCustomer.ToString();
        } 
        #endregion
        #region "-------数据装载方法"
        /// <summary>
        /// Returns one anonymous object of settings and pay-way tables for the page; calc and
        /// calcByAmt read the same setting, one as a bool and one as the raw string.
        /// </summary>
        protected override object OnLoadPage(SalesTicket entity)
		{
			string strCheckOrder = DataBiz<MiscBiz>.Proxy.GetSystemValue("Sales_SalesTicket_CheckOrder","0");
			bool calc = DataBiz<MiscBiz>.Proxy.GetSystemValue("Sales_CalcPriceByAmt","0") == "1"? true:false;
			string upf = SysSettingBiz.Proxy.Load("Purchase_AllowUpdateUnitFactor").Value; //允许修改多单位转换率
			string modPrice = SysSettingBiz.Proxy.Load("Sales_Forbid_Modify_ItemPrice").Value;//序时账允许修改单价和金额
			string calcByAmt = DataBiz<MiscBiz>.Proxy.GetSystemValue("Sales_CalcPriceByAmt","0");//数量*单价-折扣后是否等于折后金额
			
			DataTable dt = EntityBiz<SalesTicketBiz, SalesTicket>.Proxy.GetPayWay(" a.Flag in('1','2')");
			// In SQL, AND binds before OR, so a row qualifies either by flag and both name
			// exclusions, or by an id starting with X plus a matching name.
			DataTable dtX = EntityBiz<SalesTicketBiz, SalesTicket>.Proxy.GetPayWay(@"  a.Flag in('1','2') and a.Name <> '享钱支付'  and a.Name <> '团购券' or  
               (a.id like 'X%' and (a.Name like '享钱-微信支付%' 
                               or a.Name like '享钱-支付宝支付%'))");
			    //只查询微信支付宝支付支付方式

			// The customer's mobile and address, separated by two spaces.
			string custMobileAndAddr = "";
			// The result is sent under the key custNameAndAddr and stays empty when no customer is
			// set.
			if (!String.IsNullOrEmpty(entity.CustomerId)) {
				Customer cust = EntityBiz<CustomerBiz, Customer>.Proxy.Load(entity.CustomerId);
				custMobileAndAddr = cust.Mobile + "  " + cust.Addr;
			}
			DataTable dtSettleType = EntityBiz<DictTableBiz,DictTable>.Proxy.GetDict("SettleFlag","1=1");//批量修改 付款类型
			return new { custNameAndAddr = custMobileAndAddr, strCheckOrder = strCheckOrder, calc = calc, upf = upf, modPrice = modPrice, calcByAmt = calcByAmt,dt = dt,dtX = dtX ,Flag=Sess.User.MultiVersion_Type ,dtSettleType=dtSettleType};
		}
		
		protected override void OnNewEntity(SalesTicket entity) {
			entity.OperDate = DateTime.Now;
			entity.OperBranchId = Sess.User.OrganNo;
			entity.OperId = Sess.User.ID;
			entity.OperName = Sess.User.Name;
			// Branch id and branch name are both taken from the same DefaultBranch string.
			if (!string.IsNullOrEmpty(Sess.User.DefaultBranch)) {
				entity.BranchId = StrUtil.DelBracket(Sess.User.DefaultBranch);
				entity.BranchName = StrUtil.DecodeName(Sess.User.DefaultBranch);
			} else {
			  // Otherwise the operator's branch is used only if it is an in/out-stock branch and
			  // the user has super, subordinate or an explicit grant for it; else BranchId stays
			  // unset, which OnValidate rejects.
			  Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
			  if (branch.InOutStockFlag)
			  {
				bool hasBranchGrant = (Sess.User.SuperGrantFlag == "1") || Sess.User.SubordinateGrantFlag == "1" || ((Sess.User.GrantBranch != null) && Sess.User.GrantBranch.Contains(Sess.User.OperBranchId));
				if (hasBranchGrant)
				{
					entity.BranchId = branch.Id;
					entity.BranchName = branch.Name;
				}
			  }
			}
			entity.PayWay=EntityBiz<SalesTicketBiz,SalesTicket>.Proxy.getPayWay();
			var autoPayDate = DataBiz<MiscBiz>.Proxy.GetSystemValue("Sales_SalesTicket_PayDateFlag", "0");
			// PayDate is prefilled only when the setting equals FLAG_ONE.
			if (autoPayDate == WebConst.FLAG_ONE)
			{
				entity.PayDate = System.DateTime.Now;
			}
		}
		
		protected override void OnLoadEntity(SalesTicket entity) {
			// For an unapproved sheet, TotalAccount takes UnpaidAccount as loaded, before the
			// refresh below; for an approved one it adds Amount, e.g. 1200.5 + 300.25 gives
			// 1500.75.
			if (EntityBiz<CustomerBiz, Customer>.Proxy.IsExistId(entity.CustomerId)) {
				Customer cust = EntityBiz<CustomerBiz, Customer>.Proxy.Load(entity.CustomerId);
				entity.CreditLine = cust.CreditLine.ToString("0.00");
				entity.TotalAccount = (!entity.ApproveFlag) ? entity.UnpaidAccount : System.Math.Round(entity.UnpaidAccount + entity.Amount, 2);//TotalAccount计算后赋值
			}
			// Only unapproved sheets get their unpaid balance recomputed from the customer.
			if (!entity.ApproveFlag) {// 已经审核的单据不用再查表
				entity.UnpaidAccount = EntityBiz<CustomerBiz, Customer>.Proxy.GetCustomerUnpaidAccount(entity.CustomerId);//总计未付欠款按customerid 加载
			}
		}
		
		/// <summary>
		/// Status stays 0 on every early return and becomes 1 only at the end. Stock-shortage and
		/// credit messages are appended without returning, so they reach the caller as Msg on a
		/// Status 1 result.
		/// </summary>
		protected override ObjResult OnValidate(SalesTicket entity) {
			ObjResult res = new ObjResult { Status = 0, Msg = "" };
			if (!WebUI.LenValidate(entity.Memo, 100)) {
				res.Msg = "备注长度不能超过100位字符（50个汉字）。";
				return res;
			}
			if (entity.CustomerId == null) {
				res.Msg = "请选择客户！";
				return res;
			}
			if (entity.BranchId == null) {
				res.Msg = "请选择仓库！";
				return res;
			}
			if (entity.PayWay == null) {
				res.Msg = "请选择付款方式！";
				return res;
			}

			// A line counts when either quantity differs from 0 at four decimal places, e.g. sales
			// 0.00001 with present 0 counts as zero.
			if (entity.Details==null || !entity.Details.Any(t => !t.SalesQty.Dequal(0, 4) || !t.PresentQty.Dequal(0, 4))) {
				res.Msg = "单据明细不能为空！【销售数量、赠送数量同时为0时系统认定此条明细为无效数据】";
				return res;
			}
			//DRP-9190
			entity.Details=entity.Details.Where(t => !t.SalesQty.Dequal(0, 4) || !t.PresentQty.Dequal(0, 4)).ToList();   
			
			// A missing order number is reported by throwing rather than through res.
			if (DataBiz<MiscBiz>.Proxy.GetSystemValue("Sales_SalesTicket_CheckOrder","0") == "1" && string.IsNullOrEmpty(entity.VoucherId)){
				throw new CustomErrorException("订单编号不能为空！", false);
			}

			foreach (var ticketEntry in entity.Details) {
				Item invItem = EntityBiz<ItemBiz, Item>.Proxy.Load(ticketEntry.ItemId);
				if (invItem.StockFlag) {
					string ItemId2 = BaseUtil.VarToStr(invItem.Id);
					string StockNegative = DataBiz<MiscBiz>.Proxy.GetStockNegative(invItem.ItemClsId,entity.BranchId,"");
                    // Here settings FLAG_ONE and FLAG_TWO both trigger the stock check, while
                    // OnApproveValidateSalesTicket checks only "2".
                    if (StockNegative == WebConst.FLAG_ONE || StockNegative == WebConst.FLAG_TWO)
					{
					    List<ItemIdAndQty> itemlist = new List<ItemIdAndQty>();
					    foreach (SalesTicketEntry entry in entity.Details)
					    {
							ItemIdAndQty itq = new ItemIdAndQty();
							itq.ItemId = BaseUtil.VarToStr(entry.ItemId);
							itq.ActualQty = BaseUtil.VarToFloat(entry.ActualQty);
							itemlist.Add(itq);
					    }
					    string pJson = StrUtil.EncodeParamsAddRoot(itemlist, "IList");
					    int qty = 0;
					    string logmsg = "";
					    bool noStock = DataBiz<MiscBiz>.Proxy.GetNoStockFlag(entity.BranchId,ItemId2,pJson,ref qty,ref logmsg);
					    if (noStock) 
					    { 
					        res.Msg+=logmsg;
					    }
					}
				}
				// Batch-managed lines must name a batch; the literal "自动分配" and non-positive
				// quantities skip the batch stock check.
				if (ticketEntry.BatchMGTFlag == WebConst.FLAG_ONE)
				{
					if(string.IsNullOrEmpty(ticketEntry.BatchId))
					{
						res.Msg = string.Format("商品[{0}]{1}是批次不能为空。", ticketEntry.ItemId, ticketEntry.ItemName);
						return res;			
					}
					var msg = ticketEntry.ActualQty > 0 && ticketEntry.BatchId != "自动分配" &&EntityBiz<BatchStocktakingBiz, BatchStocktaking>.Proxy.CheckBatchStock(ticketEntry.BatchId, entity.BranchId, ticketEntry.ItemId, ticketEntry.ActualQty);
					// CheckBatchStock returning true means the batch lacks stock for ActualQty.
					if (msg)
					{
						res.Msg = "商品[" + ticketEntry.ItemId + "]" + ticketEntry.ItemName + ",此批次" + ticketEntry.BatchId + "商品库存量不足。";
						return res;	
					}
				}
			}
		
			//开户操作员调低单价范围
			//业主操作员不用
			if (Sess.User.SalesPriceLowerRateFlag) {
				foreach (var ticketEntry in entity.Details) {
					var memo="";//存储过程返回的消息
					// The procedure returns the standard price; any non-empty memo aborts
					// validation with that text.
					var PriceCal = EntityBiz<ItemBiz,PelmeRa.Model.Item>.Proxy.ItemByProc("SI",Sess.User.ID,Sess.User.OperBranchId,entity.BranchId.Trim(),null,null,entity.CustomerId.Trim(),ticketEntry.ItemId,"0",0,out memo);
					if (!string.IsNullOrEmpty(memo) && memo != "")
					{
						res.Msg = memo;
						return res;
					}
					var stdSalesPrice=PriceCal.SalesPrice ; //标准单价
					var salesPriceLowerRate=Sess.User.SalesPriceLowerRate;//操作员可调低单价范围
					if (ticketEntry.ActualPrice < stdSalesPrice) {//改变了销售单价且小于原单价
						if (salesPriceLowerRate.Dequal(0,4)) {//一点都不能调低
							res.Msg="您没有调低单价的权限，原单价是"+stdSalesPrice.ToString()+"，录入单价是"+ticketEntry.ActualPrice.ToString() +"。";
							return res;
						}
						// The floor is std × (1 − rate/100); with std 100 and rate 10, 89 is
						// rejected and 95 passes.
						if (ticketEntry.ActualPrice < (1-salesPriceLowerRate/100)*stdSalesPrice) {//超出权限范围
							res.Msg="您已经低于调价权限范围，原单价是"+stdSalesPrice.ToString()+"，录入单价是"+ticketEntry.ActualPrice.ToString()+"。";
							return res;
						}
					}
				}
				
			}
			StringBuilder sb=new StringBuilder();
			// Lines with a non-empty batch are grouped by item and batch; any group with more than
			// one line lists its item id.
			var listGroup = entity.Details.AsEnumerable().Where(a => (a.BatchId ?? "" ) != "").GroupBy(c=>new {c.ItemId,c.BatchId});
			var lstCheckReturn=from CheckRepeat in listGroup select new {ItemId=CheckRepeat.Key.ItemId,BatchId=CheckRepeat.Key.BatchId,rowCount=CheckRepeat.Count()};
			if(lstCheckReturn.Count()>0){//有重复
				foreach (var noRepeat in lstCheckReturn.Where(a=>a.rowCount>1).ToList()) {
					sb.Append("商品编码"+noRepeat.ItemId+",");
				}
				if(sb.ToString()!=""){
					sb.Append("这些商品的批次号不能重复!");
					res.Msg=sb.ToString();
					return res;
				}
			}
			
			
			//验证信用额度
			var iAmt= entity.Details.Sum(i => i.SubAmt);
			var setCredit = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_CreditLine_Manage", Sess.User.OrganNo);
			if(setCredit.Value =="1")
			{
				var custId = entity.CustomerId;
				Customer cust = EntityBiz<CustomerBiz, Customer>.Proxy.Load(custId); 
				// valiCreditLine rereads the same setting and returns true when it is off.
				bool valiRes= valiCreditLine(iAmt, custId);
				if (!valiRes) {
					res.Msg +="客户可用信用额度不足!";
				}
			}
			res.Status = 1;
			return res;
		}
		
		/// <summary>
		/// Returns true when credit checking is off, false for an empty customer id, and otherwise
		/// false when credit line − (SheetAmt − PaidAmt) is below Amount, with the same arithmetic
		/// as VerifyCreditSalesTicket.
		/// </summary>
		private bool valiCreditLine(double Amount, string CustomerId) {

			var setCredit = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_CreditLine_Manage", Sess.User.OrganNo);
			if(setCredit.Value =="1"){
				if(string.IsNullOrEmpty(CustomerId)){
					return false;
				}
				Customer cust = EntityBiz<CustomerBiz, Customer>.Proxy.Load(CustomerId);
				double creditline =cust.CreditLine;//信用额度
				double unpaidamt=0;//可用余额
				DataTable detail = EntityBiz<CustSheetStatusBiz, CustSheetStatus>.Proxy.ListByCustomerId(cust.Id, Sess.User.ID,"");
				double outamt = 0;//表示总未收欠款
				double paidamt = 0;//表示已收欠款
				foreach (DataRow r in detail.Rows) {
					outamt += BaseUtil.VarToFloat(r["SheetAmt"]);
					paidamt += BaseUtil.VarToFloat(r["PaidAmt"]);
				}
				unpaidamt = outamt-paidamt;
				if((creditline-unpaidamt)<Amount)//信用额度小于发生金额
				{
					return false;
				}
			}
			return true;
		}
		
		protected override void OnSaveEntity(SalesTicket entity) {
			// Totals are recomputed from the lines, e.g. SubAmt 500 + 300 with IndustryAmt 20
			// gives Amount 820.
			entity.IndustryAmt = entity.Details.Sum(i => i.IndustryAmt);
			entity.Amount = entity.Details.Sum(i => i.SubAmt) + entity.IndustryAmt;
			entity.IsPosCreate = "0";
			
			entity.Memo = entity.Memo == null ? "" : entity.Memo;
			if (entity.IsNewEntity) {
				entity.OperDate = DateTime.Now;
				entity.OperBranchId = Sess.User.OrganNo;
				entity.OperId = Sess.User.ID;
				entity.OperName = Sess.User.Name;
				// New sheets get a number from GetSheetNo for type SI and the chosen branch, so
				// BranchId must already be set.
				entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo(SheetTypeEnum.SI.ToString(), entity.BranchId);
				entity.Type = SheetTypeEnum.SI.ToString();
				entity.RedState = WebConst.FLAG_ZERO;
			}
			// The prepaid amount is fetched as a string and converted back to a number.
			entity.PreDepositAmt = BaseUtil.VarToFloat(GetPreDepositAmt(entity.CustomerId));
		}
		
		///<summary>获取客户预付款金额</summary>
		private string GetPreDepositAmt(string CustomerId)
		{
			
			// "0.00" is returned when there are no rows or the first row's value is not positive;
			// only the first row is read.
			string PreDepositAmt = "0.00";
			//取客户预付款
			DataTable dt = EntityBiz<CustSheetStatusBiz, CustSheetStatus>.Proxy.GetCustomerPreDepositAmt(CustomerId);

			if ((dt != null) && (dt.Rows.Count > 0) && BaseUtil.VarToFloat(dt.Rows[0]["PreDepositAmt"]) > 0) {
				PreDepositAmt = BaseUtil.VarToStr(dt.Rows[0]["PreDepositAmt"]);
			}

			return PreDepositAmt;
		}
		
		#region "---审核---"
		/// <summary>处理打印次数</summary>
		protected override ObjResult OnAddPrintCount(string Id)
		{
			// Always reports success after incrementing the count.
			ObjResult res = new ObjResult();
			res.Status = 1;
		    EntityBiz<SalesTicketBiz, SalesTicket>.Proxy.AddPrintCount(Id);
			return res;
		}
		
		/// <summary>
		/// Reloads the sheet by id and repeats the stock and credit checks before approving.
		/// </summary>
		protected override ObjResult OnApprove(string id) {
			ObjResult res = new ObjResult { Status = 0, Msg = "" };
			SalesTicket entity = PelmeRa.Bll.EntityBiz<SalesTicketBiz, SalesTicket>.Proxy.Load(id);//查询单据信息          
			var BranchId = entity.BranchId;
			foreach (var itemGroup in entity.Details.AsEnumerable().ToLookup(r => r.ItemId))
			{
				// Unlike the validation paths, the item class is passed empty and the item id is
				// given, and only FLAG_TWO triggers the check.
				var StockNegative = DataBiz<MiscBiz>.Proxy.GetStockNegative("", BranchId,itemGroup.Key);
				if (StockNegative == WebConst.FLAG_TWO)
				{
					List<ItemIdAndQty> itemlist = new List<ItemIdAndQty>();
					foreach (SalesTicketEntry entry in entity.Details)
					{
						ItemIdAndQty itq = new ItemIdAndQty();
						itq.ItemId = BaseUtil.VarToStr(entry.ItemId);
						itq.ActualQty = BaseUtil.VarToFloat(entry.ActualQty);
						itemlist.Add(itq);
					}
					string pJson = StrUtil.EncodeParamsAddRoot(itemlist, "IList");
                    int qty = 0;
                    string logmsg = "";
					bool noStock = DataBiz<MiscBiz>.Proxy.GetNoStockFlag(BranchId, itemGroup.Key, pJson, ref  qty, ref logmsg);
					if (noStock) { 
						res.Msg = logmsg;
						return res;
					}	
				}
			}
			
			// Credit is checked on the SubAmt total, e.g. 700 against 5000 available passes.
			var sum= entity.Details.Sum(i => i.SubAmt);		
			//验证客户信用额度
			if (!valiCreditLine(sum, entity.CustomerId)) {
				res.Msg = "客户可用信用额度不足，审核失败！";
				return res;
			}

			// Approval runs only after both the stock and the credit checks pass; earlier returns
			// leave Status 0 with the reason in Msg.
			PelmeRa.Bll.EntityBiz<SalesTicketBiz, SalesTicket>.Proxy.Approve(id, Sess.User.ID);
			res.Status = 1;
			return res;
		} 
		
		#endregion
		#endregion
	}
}
