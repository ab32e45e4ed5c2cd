using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Quanerel.Core;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;

namespace MireLio.BLL.Shop
{
    /// <summary>BaseInfoServ: sheet, delivery, receiving, enquiry, batch and settlement look-ups and checks.</summary>
    public partial class BaseInfoServ
    {
        /// <summary>
        /// 线上订单的未处理退款申请数: the online refund orders (kmmicro_t_order_master, as
        /// DeliveryNoteDao.updateO2OStatus names it) that point back at this order and are still open
        /// (status 0); the callers refuse the delivery while there are any.
        /// </summary>
        public static int checkOnDelivery(string VoucherId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetNo", (VoucherId ?? "").Trim());
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from kmmicro_t_order_master where Old_Sheet_No=@SheetNo and isnull(status,'0')='0'"));
            Db.ClearParameters();
            return count;
        }

        /// <summary>
        /// 已完成的线上单数: type "0" the delivery notes already delivered (DeliveryNote.Status 3, the
        /// state DeliveryNoteDao.UpdateFlag will not leave), by their id or, isNew (前置仓), by the
        /// order's O2oOrderno on its retail sheet, where a picked-up order (RetailIndent.State 1)
        /// counts as well; type "1" the pick-up order itself once picked up (State 1, as
        /// UpdateIndentState sets it).
        /// </summary>
        public static int checkOnDeliveryOrderStatus(string Id, string type, bool isNew)
        {
            string sql;
            if (type == "1")
            {
                sql = "select count(1) from RetailIndent where Id=@Id and State='1'";
            }
            else if (isNew)
            {
                sql = @"select (select count(1) from DeliveryNote a inner join Retail r on r.Id=a.VoucherId where r.O2oOrderno=@Id and a.Status='3')
                    +(select count(1) from RetailIndent a inner join Retail r on r.Id=a.VoucherId where r.O2oOrderno=@Id and a.State='1')";
            }
            else
            {
                sql = "select count(1) from DeliveryNote where Id=@Id and Status='3'";
            }
            Db.ClearParameters();
            Db.AddStrP("Id", Id);
            int count = BaseUtil.VarToInt(Db.GetScalar(sql));
            Db.ClearParameters();
            return count;
        }

        /// <summary>
        /// 线上退订单是否仍可收货(删除): true while no retail sheet has been made for the order (Retail.O2oOrderno).
        /// </summary>
        public static bool CheckOnReceiving(string o2oId)
        {
            Db.ClearParameters();
            Db.AddStrP("O2oOrderno", o2oId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from Retail where O2oOrderno=@O2oOrderno"));
            Db.ClearParameters();
            return count == 0;
        }

        /// <summary>
        /// 删除POS关闭后留下的单据: the sheet of table sheetType and its lines (sheetType+"Entry"),
        /// while it is not approved, in one transaction (the table name checked as DeliverySheetDao
        /// checks its own); true when the sheet was deleted.
        /// </summary>
        public static bool DeletePosSheetInfo(string sheetType, string SheetId)
        {
            if (!System.Text.RegularExpressions.Regex.IsMatch(sheetType ?? "", "^[A-Za-z]+$"))
            {
                throw new ArgumentException("单据类型有误: " + sheetType, "sheetType");
            }
            int rows;
            try
            {
                Db.BeginTrans();
                Db.ClearParameters();
                Db.AddStrP("SheetId", SheetId);
                Db.Exec("delete from " + sheetType + "Entry where SheetId=@SheetId and exists(select 1 from " + sheetType + " where Id=@SheetId and isnull(ApproveFlag,'0')='0')");
                rows = Db.Exec("delete from " + sheetType + " where Id=@SheetId and isnull(ApproveFlag,'0')='0'");
                Db.CommitTrans();
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// 取消收藏: the operator's saved item (OperatorSaveItem); the rows removed.
        /// </summary>
        public static int DelSaveItemList(string operId, string ItemId)
        {
            Db.ClearParameters();
            Db.AddStrP("OperId", operId);
            Db.AddStrP("ItemId", ItemId);
            int rows = Db.Exec("delete from OperatorSaveItem where OperId=@OperId and ItemId=@ItemId");
            Db.ClearParameters();
            return rows;
        }

        /// <summary>
        /// 配送单是否已确认收货: an approved DeliveryReceiving takes it as its VoucherId.
        /// </summary>
        public static bool ExistsApproveReceiving(string deliveryId)
        {
            Db.ClearParameters();
            Db.AddStrP("VoucherId", deliveryId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from DeliveryReceiving where VoucherId=@VoucherId and ApproveFlag='1'"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 本门店当天是否已经交班(对账): a row of the day in PayAndCheckAccountFlow of the branch already
        /// checked (CheckAccountFlag 1, the flag ShopSheetServ.HasAccount reads per cashier); OperId
        /// is the one asking.
        /// </summary>
        public static bool GetAccountFlag(string BranchId, string OperId, string Datetime)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("PayOperDate", BaseUtil.VarToDate(Datetime).ToString("yyyy-MM-dd"));
            int count = BaseUtil.VarToInt(Db.GetScalar(@"select count(1) from PayAndCheckAccountFlow
                where BranchId=@BranchId and convert(varchar(10),PayOperDate,120)=@PayOperDate and CheckAccountFlag='1'"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 加盟商未付金额: Σ(SheetAmt-PaidAmt) of its open sheets (AlliedShopSheetStatus, PayStatus 0/1,
        /// no 红冲) in the operator's branches, as EnquiryRequestController sums
        /// AlliedShopSheetStatusDao.ListByAlliedShopId; with System_Business_Instead on, the shops
        /// under it (Branch.Relation) count too.
        /// </summary>
        public static double GetAlliedShopSheetNeedPayAmt(string banchId, string operId)
        {
            bool instead = BaseUtil.VarToInt(SysSettingValue("System_Business_Instead")) != 0;
            Db.ClearParameters();
            Db.AddStrP("AlliedShopId", banchId);
            Db.AddStrP("OperId", operId);
            string shop = instead
                ? "(a.AlliedShopId=@AlliedShopId or a.AlliedShopId in (select Id from Branch where charindex('\\'+@AlliedShopId+'\\',Relation)>0))"
                : "a.AlliedShopId=@AlliedShopId";
            double amt = BaseUtil.VarToFloat(Db.GetScalar(@"select sum(isnull(a.SheetAmt,0)-isnull(a.PaidAmt,0)) from AlliedShopSheetStatus a
                inner join Sys_Fn_Select_OperatorBranch(@OperId) ob on ob.BranchId=a.BranchId
                where " + shop + " and a.PayStatus in ('0','1') and isnull(a.Memo,'') not like '%红冲%'"));
            Db.ClearParameters();
            return amt;
        }

        /// <summary>
        /// 智能要货 for the branch from its delivery centre (Branch.DeliveryBranchId) through
        /// Dm_Pr_Build_AutoReplement, as EnquiryRequestBiz.Create_AutoReplement runs it for the web
        /// app; the lines of the requests it made (SheetId: ids joined by ';'), none when it made none.
        /// </summary>
        public static DataTable GetAutoReplementList(string BranchId, string Mode, string BeginDate, string EndDate)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            string dcBranchId = BaseUtil.VarToStr(Db.GetScalar("select DeliveryBranchId from Branch where Id=@BranchId"));
            Db.ClearParameters();
            Db.AddStrP("Mode", Mode);
            Db.AddDateP("Begin_Date", BaseUtil.VarToDate(BeginDate));
            Db.AddDateP("End_Date", BaseUtil.VarToDate(EndDate));
            Db.AddStrP("BranchIds", BranchId);
            Db.AddStrP("OperId", "");
            Db.AddStrP("DCBranchId", dcBranchId);
            Db.AddStrPOut("SheetId");
            Db.ExecByOracle("Dm_Pr_Build_AutoReplement");
            string[] ids = BaseUtil.VarToStr(Db.GetOutPValue("SheetId")).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            Db.ClearParameters();
            if (ids.Length == 0)
            {
                return new DataTable();
            }
            for (int i = 0; i < ids.Length; i++)
            {
                Db.AddStrP("S" + i, ids[i].Trim());
            }
            DataTable dt = Db.GetTable(@"select a.SheetId,a.Sequence,a.ItemId,a.Barcode,b.Name as ItemName,a.UnitId,c.Name as UnitName,b.Size,a.UnitFactor,
                a.EnquiryQty,a.ActualQty,a.ActualPrice,a.SubAmt,a.Memo from EnquiryRequestEntry a left join Item b on b.Id=a.ItemId left join Unit c on c.Id=a.UnitId
                where a.SheetId in (" + string.Join(",", ids.Select((id, i) => "@S" + i)) + ") order by a.SheetId,a.Sequence");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 盘点批次 of the branch made between the two days (of Type sheetType when given) and still
        /// open (not approved, not destroyed, as StocktakingBatchDao.GetStocktakingBatchInfo takes
        /// them); operId is the one asking.
        /// </summary>
        public static DataTable GetBatchListByParam(string operId, string beginDate, string endDate, string branchId, string sheetType)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", branchId);
            Db.AddDateP("BeginDate", BaseUtil.VarToDate(beginDate).Date);
            Db.AddDateP("EndDate", BaseUtil.VarToDate(endDate).Date.AddDays(1));
            Db.AddStrP("Type", sheetType ?? "");
            DataTable dt = Db.GetTable(@"select a.Id,a.Type,a.BranchId,c.Name as BranchName,a.RangeFlag,a.ItemClsId,a.OperId,d.Name as OperName,a.OperDate,a.Memo
                from StocktakingBatch a left join Branch c on c.Id=a.BranchId left join Operator d on d.Id=a.OperId
                where a.BranchId=@BranchId and a.OperDate>=@BeginDate and a.OperDate<@EndDate and (@Type='' or a.Type=@Type)
                and a.ApproveFlag='0' and isnull(a.DestroyFlag,'0')='0' order by a.OperDate desc");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 盘点批次的商品 (StocktakingBatchEntry), one ItemId each (text, as the callers read it).
        /// </summary>
        public static DataTable GetBatchListItemId(string sheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", sheetId);
            DataTable dt = Db.GetTable("select distinct rtrim(ItemId) as ItemId from StocktakingBatchEntry where SheetId=@SheetId and ItemId is not null");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 物料单(BOM)的原料与成品, with the branch's stock, as BOMDao.GetEntryinfoBySheetId.
        /// </summary>
        public static DataTable GetBOM(string Id, string BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", Id);
            Db.AddStrP("BranchId", BranchId);
            DataTable dt = Db.GetTable(@"select rtrim(a.ItemId) as ItemId,b.Name as ItemName,a.Sequence,cast(b.RetailPrice as real) as RetailPrice,
                cast(a.BOMQty as real) as ProcessingQty,a.Flag,a.MasterFlag,b.ValuationFlag,isnull(c.StockQty,0) as StockQty,isnull(b.ValuationFlag,'0') as ItemValuationFlag
                from BOMEntry a left join Item b on a.ItemId=b.Id left join Stock c on a.ItemId=c.ItemId and c.BranchId=@BranchId
                where a.SheetId=@SheetId order by a.Sequence");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 物料单(BOM)明细 in BOMEntry's columns (PelmeRa.Model's joins).
        /// </summary>
        public static DataTable GetBOMEntry(string Id)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", Id);
            DataTable dt = Db.GetTable(@"select a.FlowId,a.SheetId,a.Sequence,a.ItemId,b.Name as ItemName,a.BOMQty,b.RetailPrice,a.Flag,a.MasterFlag,
                b.ValuationFlag as ItemValuationFlag from BOMEntry a left join Item b on b.Id=a.ItemId where a.SheetId=@SheetId order by a.Sequence");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 进货单列表 for the phone: the approved deliveries (Delivery) to the operator's branch not yet
        /// received (no DeliveryReceiving takes them as VoucherId), those whose id starts with Id.
        /// </summary>
        public static DataTable GetDelivery(string operId, string Id)
        {
            Db.ClearParameters();
            Db.AddStrP("OperId", operId);
            Db.AddStrP("Id", (Id ?? "") + "%");
            DataTable dt = Db.GetTable(@"select a.Id,a.Type,a.DCBranchId,d.Name as DCBranchName,a.BranchId,c.Name as BranchName,a.Amount,a.OperDate,a.ApproveDate,a.Memo
                from Delivery a left join Branch c on c.Id=a.BranchId left join Branch d on d.Id=a.DCBranchId
                where a.BranchId=(select BranchId from Operator where Id=@OperId) and a.Id like @Id and a.ApproveFlag='1'
                and not exists(select 1 from DeliveryReceiving r where r.VoucherId=a.Id) order by a.OperDate desc");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 配送金额 of the lines: each quantity at its delivery price (GetItemDeliveryPrice).
        /// </summary>
        public static double GetDeliveryAmtByList(string BranchId, string DestBranchId, List<SheetDetail> sheetDetailList, string SheetType)
        {
            double amt = 0;
            foreach (SheetDetail detail in sheetDetailList ?? new List<SheetDetail>())
            {
                amt += detail.ItemQty * GetItemDeliveryPrice(SheetType, BranchId, DestBranchId, detail.ItemId, detail.Barcode);
            }
            return amt;
        }

        /// <summary>
        /// 进货单明细 (DeliveryEntry) of a delivery to the operator's branch.
        /// </summary>
        public static DataTable GetDeliveryEntry(string operId, string Id)
        {
            Db.ClearParameters();
            Db.AddStrP("OperId", operId);
            Db.AddStrP("SheetId", Id);
            DataTable dt = Db.GetTable(@"select a.SheetId,a.Sequence,a.ItemId,a.Barcode,b.Name as ItemName,a.UnitId,c.Name as UnitName,b.Size,a.UnitFactor,
                a.DeliveryQty,a.ActualQty,a.ActualPrice,a.SubAmt,a.Memo from DeliveryEntry a inner join Delivery d on d.Id=a.SheetId
                left join Item b on b.Id=a.ItemId left join Unit c on c.Id=a.UnitId
                where a.SheetId=@SheetId and d.BranchId=(select BranchId from Operator where Id=@OperId) order by a.Sequence");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 收货数量设置 (SysSetting Delivery_DeliveryReceiving_QtyFlag of the web's 配送设置) handed to the phone at login.
        /// </summary>
        public static string GetDeliverySetting()
        {
            return SysSettingValue("Delivery_DeliveryReceiving_QtyFlag");
        }

        /// <summary>
        /// 是否已有此要货单: an EnquiryRequest of the given Id and BranchId (a key left out matches any).
        /// </summary>
        public static bool GetEnquiryRequestRecord(Dictionary<string, string> searchParam)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", ParamOf(searchParam, "Id"));
            Db.AddStrP("BranchId", ParamOf(searchParam, "BranchId"));
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from EnquiryRequest where (@Id='' or Id=@Id) and (@BranchId='' or BranchId=@BranchId)"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 要货模板 whose id starts with, and whose name holds, what was typed.
        /// </summary>
        public static DataTable GetEnquiryTemplate(string TemplateId, string TemplateName)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", (TemplateId ?? "") + "%");
            Db.AddStrP("Name", "%" + (TemplateName ?? "") + "%");
            DataTable dt = Db.GetTable("select Id,Name,OperId,OperDate,OperBranchId,Memo from EnquiryTemplate where Id like @Id and Name like @Name order by Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 调价单上的生鲜商品 to send to the scales (BarCode holds the sheet number): the weighed and
        /// counted items (ValuationFlag 1, 2) of PriceAdjustEntry, in the columns SendScaleStream reads,
        /// priced for the branch as SendScaleServ prices them.
        /// </summary>
        public static DataTable GetFreshItemInfoBySheet(string BarCode, string BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", BarCode);
            Db.AddStrP("BranchId", BranchId);
            DataTable dt = Db.GetTable(@"select b.Barcode as ItemScaleCode,b.Id as ItemId,b.Barcode,b.Name,isnull(b.SubName,'') as SubName,isnull(b.ShelfLife,0) as ShelfLife,
                isnull(u.Name,'') as UnitName,isnull(ib.RetailPrice,b.RetailPrice) as Retailprice,isnull(ib.RetailPrice,b.RetailPrice) as PromotionPrice,
                b.ValuationFlag,b.ItemClsId,isnull(c.Name,'') as ItemclsName,isnull(b.SupplierId,'') as SupplierId,isnull(s.Name,'') as SupplierName
                from Item b left join Unit u on u.Id=b.UnitId left join ItemCls c on c.Id=b.ItemClsId left join Supplier s on s.Id=b.SupplierId
                left join ItemBranch ib on ib.ItemId=b.Id and ib.BranchId=@BranchId
                where b.Id in (select ItemId from PriceAdjustEntry where SheetId=@SheetId) and b.ValuationFlag in ('1','2') order by b.Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 日结: the count (ll) of the branch's retail sheets made after the last day-close time up to
        /// ls_now, as text (0 when none).
        /// </summary>
        public static Stream GetllBalanceDate(string ls_now, string ls_LastBalanceDatetime, string BranchNo)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchNo);
            Db.AddDateP("LastBalance", BaseUtil.VarToDate(ls_LastBalanceDatetime));
            Db.AddDateP("Now", BaseUtil.VarToDate(ls_now));
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from Retail where BranchId=@BranchId and OperDate>@LastBalance and OperDate<=@Now"));
            Db.ClearParameters();
            return new MemoryStream(Encoding.UTF8.GetBytes(count.ToString()));
        }

        /// <summary>
        /// 全场限购有无新数据: a promotion (the header of the OverAlllimit rows) approved after
        /// LastDateTime with a line carrying an overall limit (PromotionEntry.OverAlllimitQty).
        /// </summary>
        public static bool GetOverAlllimitFlag(string LastDateTime)
        {
            Db.ClearParameters();
            Db.AddDateP("LastDateTime", BaseUtil.VarToDate(LastDateTime));
            int count = BaseUtil.VarToInt(Db.GetScalar(@"select count(1) from Promotion a where a.ApproveFlag='1' and a.ApproveDate>@LastDateTime
                and exists(select 1 from PromotionEntry e where e.SheetId=a.Id and isnull(e.OverAlllimitQty,0)>0)"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 门店库存 (ShopSheetServ.GetItemStock), DeliveryQty the stock of its delivery centre (Branch.DeliveryBranchId), 0 without one.
        /// </summary>
        public static double GetPosBranchAndDeliveryStock(String ItemId, String BranchId, ref double DeliveryQty)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            string dcBranchId = BaseUtil.VarToStr(Db.GetScalar("select DeliveryBranchId from Branch where Id=@BranchId")).Trim();
            Db.ClearParameters();
            DeliveryQty = dcBranchId == "" ? 0 : ShopSheetServ.GetItemStock(ItemId, dcBranchId);
            return ShopSheetServ.GetItemStock(ItemId, BranchId);
        }

        /// <summary>
        /// 采购订单的收货状态 (PurchaseOrder.ReceiveStatus, the codes of ReceiveStatus_Pm), "" for an unknown order.
        /// </summary>
        public static string GetPurchaseOrderStatus(string Id)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", Id);
            string status = BaseUtil.VarToStr(Db.GetScalar("select ReceiveStatus from PurchaseOrder where Id=@Id"));
            Db.ClearParameters();
            return status;
        }

        /// <summary>
        /// 相关推荐商品: the recommended items (ItemCommend) of the item's class, ten a page.
        /// </summary>
        public static DataTable GetRequestItemList(string ItemId, string Page, string operId)
        {
            int page = Math.Max(BaseUtil.VarToInt(Page), 1);
            Db.ClearParameters();
            Db.AddStrP("ItemId", ItemId);
            Db.AddIntP("First", (page - 1) * 10 + 1);
            Db.AddIntP("Last", page * 10);
            DataTable dt = Db.GetTable(@"select * from (select row_number() over(order by b.Id) as RowNo,b.Id as ItemId,b.Barcode,b.Name as ItemName,b.Size,b.RetailPrice,b.VipPrice
                from ItemCommend a inner join Item b on b.Id=a.ItemId
                where b.Id<>@ItemId and b.ItemClsId=(select ItemClsId from Item where Id=@ItemId)) t where RowNo between @First and @Last order by RowNo");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 同一前缀的当天小票 (Retail ids starting with leftsheetNo made that day), the latest number first.
        /// </summary>
        public static DataSet GetRetailSheetNo(string leftsheetNo, DateTime operDate)
        {
            Db.ClearParameters();
            Db.AddStrP("Prefix", (leftsheetNo ?? "") + "%");
            Db.AddDateP("OperDate", operDate.Date);
            DataSet ds = Db.GetDateSetByText(@"select Id,SellWay,Amount,VipId,BranchId,OperId,OperDate from Retail
                where Id like @Prefix and OperDate>=@OperDate and OperDate<dateadd(day,1,@OperDate) order by Id desc");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 收藏的商品 of the operator (OperatorSaveItem), the latest first.
        /// </summary>
        public static DataTable GetSaveItemList(string operId)
        {
            Db.ClearParameters();
            Db.AddStrP("OperId", operId);
            DataTable dt = Db.GetTable(@"select b.Id as ItemId,b.Barcode,b.Name as ItemName,b.Size,c.Name as UnitName,b.RetailPrice,b.VipPrice
                from OperatorSaveItem a inner join Item b on b.Id=a.ItemId left join Unit c on c.Id=b.UnitId where a.OperId=@OperId order by a.OperDate desc");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 加盟商预收款未核销金额: Σ(PayAmt-PaidAmt) of the approved AlliedShopAdvReceipt lines of the shop at the delivery centre.
        /// </summary>
        public static double GetSumAliedShopAdvReceiptAmt(string BranchId, string DCBranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("AlliedShopId", BranchId);
            Db.AddStrP("DCBranchId", DCBranchId);
            double amt = BaseUtil.VarToFloat(Db.GetScalar(@"select sum(isnull(e.PayAmt,0)-isnull(e.PaidAmt,0)) from AlliedShopAdvReceiptEntry e
                inner join AlliedShopAdvReceipt a on a.Id=e.SheetId where a.AlliedShopId=@AlliedShopId and a.BranchId=@DCBranchId and a.ApproveFlag='1'"));
            Db.ClearParameters();
            return amt;
        }

        /// <summary>
        /// 单据类型是否启用多级审核: the open template (MultipleApproveTemplate) of sheetType for the
        /// branch (or its parent for a POS storage), as MultipleApproveTemplateDao picks it (one naming
        /// the branch before one for all); errorMsg then names its first stage and whether
        /// approveOper may pass it (MultipleApproveFlowOper, by operator or role).
        /// </summary>
        public static bool HasMuApproveOneLever(string branchId, string sheetType, string approveOper, ref string errorMsg)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetType", sheetType);
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("OperId", approveOper);
            DataTable dt = Db.GetTable(@"select top 1 f.SeqName,(select count(1) from MultipleApproveFlowOper o where o.FlowId=f.ID and
                ((o.Flag=0 and o.OperId=@OperId) or (o.Flag=1 and o.OperId in (select RoleId from RoleOperRelation where OperId=@OperId)))) as OperCount
                from MultipleApproveTemplate t inner join MultipleApproveFlow f on f.TemplateId=t.ID
                where t.SheetType=@SheetType and t.StatusFlag='1' and (t.ScopeFlag='0' or exists(select 1 from MultipleApproveBranch b where b.TemplateId=t.ID
                    and b.BranchId=(select case when Property='9' then ParentId else Id end from Branch where Id=@BranchId)))
                order by t.ScopeFlag desc,f.SeqNum");
            Db.ClearParameters();
            if (dt.Rows.Count == 0)
            {
                return false;
            }
            string stage = BaseUtil.VarToStr(dt.Rows[0]["SeqName"]).Trim();
            errorMsg = BaseUtil.VarToInt(dt.Rows[0]["OperCount"]) > 0
                ? "单据已启用多级审核，一级审核[" + stage + "]。"
                : "单据已启用多级审核，操作员[" + approveOper + "]不能进行一级审核[" + stage + "]。";
            return true;
        }

        /// <summary>
        /// 会员是否有未结清的挂账: the card's open credit sheets (VipCreditStatus, PayStatus 0/1) in the
        /// operator's branches or its open opening balance (BeginAccountSettings, AccountFlag 2), the
        /// rows of VipCreditStatusDao.ListByVipId.
        /// </summary>
        public static bool IsCredit(string vipId, string operId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            Db.AddStrP("OperId", operId);
            int count = BaseUtil.VarToInt(Db.GetScalar(@"select (select count(1) from VipCreditStatus a
                    inner join Sys_Fn_Select_OperatorBranch(@OperId) ob on ob.BranchId=a.BranchId where a.VipId=@VipId and a.PayStatus in ('0','1'))
                +(select count(1) from BeginAccountSettings where Id=@VipId and AccountFlag='2' and Status in ('0','1'))"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 盘点批次是否仍可用: it is there, not approved and not destroyed (StocktakingBatchDao's open batches).
        /// </summary>
        public static bool IsEffectiveBatch(string batchId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", batchId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from StocktakingBatch where Id=@Id and ApproveFlag='0' and isnull(DestroyFlag,'0')='0'"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 按单号与金额查会员: the card on the sale or return sheetId of that amount ("" when it has
        /// none), "-1" when there is no such sheet.
        /// </summary>
        public static string IsExistRetailId(string sheetId, double Amount, string VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", sheetId);
            Db.AddFloatP("Amount", Math.Abs(Amount));
            DataTable dt = Db.GetTable("select isnull(VipId,'') as VipId from Retail where Id=@Id and abs(abs(Amount)-@Amount)<0.005");
            Db.ClearParameters();
            return dt.Rows.Count == 0 ? "-1" : BaseUtil.VarToStr(dt.Rows[0]["VipId"]).Trim();
        }

        /// <summary>
        /// 收藏商品 (OperatorSaveItem): 1 when added, 0 when it was saved already.
        /// </summary>
        public static int SetSaveItemList(string operId, string ItemId)
        {
            Db.ClearParameters();
            Db.AddStrP("OperId", operId);
            Db.AddStrP("ItemId", ItemId);
            int rows = Db.Exec("insert into OperatorSaveItem(OperId,ItemId,OperDate) select @OperId,@ItemId,getdate() where not exists(select 1 from OperatorSaveItem where OperId=@OperId and ItemId=@ItemId)");
            Db.ClearParameters();
            return rows;
        }

        /// <summary>
        /// 完成线上送货 in one transaction, as DeliveryNoteBiz.DeliveryNoteDone for the web app: per
        /// delivery note the in-transit stock released (Dm_Pr_Update_SalesTransitOutQty "SendCancel"),
        /// the note set delivered (Status 3) unless it is already, then Dm_Pr_Balance_DeliveryNodeDone;
        /// the payments recorded (ShopSheetServ.InsertPayInfo) when there are any. "1" when done,
        /// else the error's message (all rolled back); outPrintRetailId is the sale to print.
        /// </summary>
        public static string updateOnDeliveryStatus(RetailEntity Retail, ref string outPrintRetailId, bool isSendMsg, string SendMsg, bool isNew)
        {
            try
            {
                Db.BeginTrans();
                foreach (DeliveryNoteEntity note in Retail.DeliveryNoteList ?? new List<DeliveryNoteEntity>())
                {
                    Db.ClearParameters();
                    Db.AddStrP("type", "SendCancel");
                    Db.AddStrP("SheetId", note.Id);
                    Db.AddStrP("BranchId", Retail.BranchId);
                    Db.ExecByOracle("Dm_Pr_Update_SalesTransitOutQty");
                    Db.ClearParameters();
                    Db.AddStrP("Id", note.Id);
                    Db.AddStrP("OperId", Retail.OperId);
                    Db.AddFloatP("SheetAmt", note.SheetAmt);
                    Db.AddStrP("Payee", string.IsNullOrEmpty(note.Payee) ? note.DeliveryOper : note.Payee);
                    if (Db.Exec("update DeliveryNote set Status='3',OperId2=@OperId,OperDate2=getdate(),SheetAmt=@SheetAmt,Payee=@Payee where Id=@Id and Status<>'3'") <= 0)
                    {
                        throw new InvalidOperationException("送货单[" + note.Id + "]已经送货完成，不能更新状态。");
                    }
                    Db.ClearParameters();
                    Db.AddStrP("SheetId", note.Id);
                    Db.AddStrP("RTSheetId", note.VoucherId);
                    Db.AddFloatP("SheetAmt", note.SheetAmt);
                    Db.AddStrP("OperId", Retail.OperId);
                    Db.AddStrP("OperBranchId", Retail.OperBranchId);
                    Db.AddStrP("ApproveOper", Retail.OperId);
                    Db.ExecByOracle("Dm_Pr_Balance_DeliveryNodeDone");
                    outPrintRetailId = note.VoucherId;
                }
                if (Retail.RetailPayDetails != null)
                {
                    ShopSheetServ.InsertPayInfo(Retail, SendMsg);
                }
                Db.CommitTrans();
            }
            catch (Exception ex)
            {
                Db.RollBackTrans();
                return ex.Message;
            }
            Db.ClearParameters();
            return "1";
        }

        /// <summary>
        /// 要货数量受配送中心库存控制 (SysSetting EnquiryNotAllowed_When_QtyNotEnough_OnCenter "1"): a
        /// stock-managed item's quantity over all the lines may not pass the delivery centre's stock, as
        /// EnquiryRequestController.OnValidate checks it; ErroMsg names the first item over it.
        /// </summary>
        public static bool ValiteItemMaxEnquiryQty(EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, out string ErroMsg)
        {
            ErroMsg = "";
            if (SysSettingValue("EnquiryNotAllowed_When_QtyNotEnough_OnCenter") != "1")
            {
                return true;
            }
            foreach (var item in sheetDetailList.GroupBy(d => (d.ItemId ?? "").Trim()))
            {
                Db.ClearParameters();
                Db.AddStrP("ItemId", item.Key);
                Db.AddStrP("DCBranchId", enquiryRequest.DCBranchId);
                DataRow row = Db.GetRow("select b.Name,isnull(s.StockQty,0) as StockQty from Item b left join Stock s on s.ItemId=b.Id and s.BranchId=@DCBranchId where b.Id=@ItemId and b.StockFlag='1'");
                Db.ClearParameters();
                double maxQty = row == null ? 0 : BaseUtil.VarToFloat(row["StockQty"], 3);
                if (row != null && BaseUtil.VarToFloat(item.Sum(d => d.ItemQty), 3) > maxQty)
                {
                    ErroMsg = "商品[" + item.Key + "]" + BaseUtil.VarToStr(row["Name"]) + "要货数量不能大于配送中心可订货数量" + maxQty + "。";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 是否有未完成的要货单: an approved, effective EnquiryRequest of the branch not yet received (ReceiveStatus other than 3, 已收货).
        /// </summary>
        public static bool WcfIsExistsNoUseSheet(string BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from EnquiryRequest where BranchId=@BranchId and ApproveFlag='1' and EffectFlag='1' and isnull(ReceiveStatus,'0')<>'3'"));
            Db.ClearParameters();
            return count > 0;
        }
    }
}
