using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Quanerel.Core;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;

namespace MireLio.BLL.Shop
{
    /// <summary>
    /// 门店基础资料与单据数据 (the shop's data methods behind ShopWCFService and the other services of
    /// MireLio.Realize, and the web app's POS API). The class is not in the tree; its members are those the callers use, in
    /// the forms they call them, each doing its work from its callers and from the same data
    /// elsewhere in the tree (the web app's DAOs and procedures, the POS's own DAOs, the tables of
    /// PelmeRa.Model, ShopSheetServ's download procedures). The members are split by area: VIP
    /// (BaseInfoServ.Vip.cs), sheet look-ups (.Sheet.cs), sheet saves (.SheetSave.cs), items
    /// (.Item.cs), branches, operators, POS flows and online orders (.Pos.cs).
    /// </summary>
    public partial class BaseInfoServ : BaseServ
    {
        /// <summary>
        /// 修改操作员密码 (as OperatorDAO.ChangeOperPwd on the POS): true when the operator exists.
        /// </summary>
        public static bool ChangeOperPwd(string OperId, string newPW)
        {
            Db.ClearParameters();
            Db.AddStrP("Password", newPW);
            Db.AddStrP("OperId", OperId);
            int rows = Db.Exec("update Operator set Password=@Password where Id=@OperId");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// 换卡 through Vip_Pr_ChangeVipCard with the old card's balance, as VipMBiz does it for the web
        /// app (1 when done). The procedure takes no fee or duty day.
        /// </summary>
        public static int ChangeVipCard(string NewVipId, string OldVipId, string DispenseBranch, string OperId, string Poundage, string DutyTime)
        {
            double balance = BaseUtil.VarToFloat(StreamUtil.Decrypt(GetVipBalance(OldVipId), "12345679"));
            Db.ClearParameters();
            Db.AddStrP("NewVipId", NewVipId);
            Db.AddStrP("OldVipId", OldVipId);
            Db.AddStrP("OperId", OperId);
            Db.AddStrP("BranchId", DispenseBranch);
            Db.AddFloatP("EncryptBalance", balance);
            Db.ExecByOracle("Vip_Pr_ChangeVipCard");
            Db.ClearParameters();
            return 1;
        }

        /// <summary>
        /// 修改会员密码 (as VipDao.UpdatePsw): true when the card exists.
        /// </summary>
        public static bool ChangeVipPwd(string vipId, string newPW)
        {
            Db.ClearParameters();
            Db.AddStrP("Password", newPW);
            Db.AddStrP("Id", vipId);
            int rows = Db.Exec("update Vip set Password=@Password where Id=@Id");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// 门店商品是否走直采 (ZC) delivery, as DeliveryItemZCDao.CheckBranchItemIdByZC (keys BranchId, ItemId).
        /// </summary>
        public static bool CheckBranchItemIdByZC(Dictionary<string, string> searchParam)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", ParamOf(searchParam, "BranchId"));
            Db.AddStrP("ItemId", ParamOf(searchParam, "ItemId"));
            int count = BaseUtil.VarToInt(Db.GetScalar(@"select count(1) from DeliveryItemBranch a left join DeliveryItem b on a.SupplierId=b.SupplierId
                where a.Dtype='ZC' and b.Dtype='ZC' and ItemId=@ItemId and BranchId=@BranchId"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 连接测试: one round trip to the database
        /// </summary>
        public static void ConnectionTest()
        {
            Db.GetScalar("select 1");
        }

        /// <summary>
        /// 删除会员照片.
        /// </summary>
        public static bool DeleteVipPhotoInfo(string VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            int rows = Db.Exec("delete from VipPhoto where VipId=@VipId");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// 解除挂失 through Vip_Pr_DeleteLostStatus, as VipMBiz.MakeResume does.
        /// </summary>
        public static bool DeLost(string vipId, string OperId, string BranchId, string Reason)
        {
            return ExecVipStatusProc("Vip_Pr_DeleteLostStatus", vipId, OperId, BranchId, Reason);
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        public static void Exec(string sql)
        {
            Db.Exec(sql);
        }

        /// <summary>
        /// 会员是否有充值分期申请 (RechargeStagingLimitFlow).
        /// </summary>
        public static bool ExistsRechargeStagingLimitFlow(string vipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from RechargeStagingLimitFlow where VipId=@VipId"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 信息交换跟踪: the kinds (POSTrancing.TranType, one row each, as FleckServer.SendMsgToAll and
        /// SysSettingDao.SavePosTrans write them) changed after LastDateTime, joined by ','. MaxDateTime is
        /// the latest change, or LastDateTime when nothing changed.
        /// </summary>
        public static string GetAllPOSTrancing(string LastDateTime, out string MaxDateTime)
        {
            Db.ClearParameters();
            Db.AddDateP("LastDateTime", BaseUtil.VarToDate(LastDateTime));
            DataTable dt = Db.GetTable("select TranType,OperDate from POSTrancing where OperDate>@LastDateTime order by OperDate");
            Db.ClearParameters();
            List<string> kinds = new List<string>();
            MaxDateTime = LastDateTime;
            foreach (DataRow row in dt.Rows)
            {
                kinds.Add(BaseUtil.VarToStr(row["TranType"]).Trim());
                MaxDateTime = BaseUtil.VarToDate(row["OperDate"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
            return string.Join(",", kinds);
        }

        /// <summary>
        /// 增量下载营业员
        /// </summary>
        public static DataSet GetAssistant(int flowId, out int maxFlowId, string branchId) { return GetFlowData("WCF_Pr_Get_Assistant", flowId, out maxFlowId, branchId); }

        /// <summary>
        /// 基础资料查找, as CommonDao.GetBaseInfoByIdOrName on the POS: type is a TableType (Cls, Brand,
        /// Supplier, Unit, VipCls, by name or number); state 0 matches id or name, 1 the id, else the name,
        /// each by prefix; where is the caller's extra condition.
        /// </summary>
        public static DataSet GetBaseInfoByIdOrName(string type, string filter, string state, string where)
        {
            string sql;
            switch (type)
            {
                case "0": case "Cls": sql = "select Id as ClsId,Name as ClsName from ItemCls where 1=1"; break;
                case "1": case "Brand": sql = "select Id as BrandId,Name as BrandName from ItemBrand where 1=1"; break;
                case "2": case "Supplier": sql = "select Id as SupplierId,Name as SupplierName from Supplier where 1=1"; break;
                case "3": case "Unit": sql = "select Id as UnitId,Name as UnitName from Unit where 1=1"; break;
                case "4": case "VipCls": sql = "select Id as VipClsId,Name as VipClsName from VipCls where 1=1"; break;
                default: throw new ArgumentException("基础资料类型有误: " + type, "type");
            }
            Db.ClearParameters();
            if (!string.IsNullOrEmpty(filter))
            {
                Db.AddStrP("Filter", filter + "%");
                sql += state == "0" ? " and (Id like @Filter or Name like @Filter)" : state == "1" ? " and Id like @Filter" : " and Name like @Filter";
            }
            if (!string.IsNullOrEmpty(where))
            {
                sql += " and 1=1 " + where;
            }
            DataSet ds = Db.GetDateSetByText(sql + " order by Id");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 增量下载分店
        /// </summary>
        public static DataSet GetBranch(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_Branch", flowId, out maxFlowId); }

        /// <summary>
        /// 商品在门店的货架名称 (ItemShelfEntry of a shelf of the branch, linked by UniquenessStr), "" when none.
        /// </summary>
        public static String GetBranchItemShelfName(String ItemId, String BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("ItemId", ItemId);
            Db.AddStrP("BranchId", BranchId);
            string name = BaseUtil.VarToStr(Db.GetScalar(@"select top 1 s.Name from ItemShelfEntry e inner join ItemShelf s on s.UniquenessStr=e.UniquenessStr
                where e.ItemId=@ItemId and s.BranchId=@BranchId order by e.FlowId"));
            Db.ClearParameters();
            return name;
        }

        /// <summary>
        /// 门店库存: ShopSheetServ.GetItemStock reads it.
        /// </summary>
        public static double GetBranchStockNum(String ItemId, String BranchId)
        {
            return ShopSheetServ.GetItemStock(ItemId, BranchId);
        }

        /// <summary>
        /// 增量下载散货包装
        /// </summary>
        public static DataSet GetBulkItemEntryEntityList(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_BulkItemEntry", flowId, out maxFlowId); }

        /// <summary>
        /// 公告: those newer than MaxFlowId meant for every branch (BranchFlag 0) or naming this one
        /// in their BranchId list (';' or ',' separated, as BulletinContentController saves it).
        /// </summary>
        public static DataTable GetBulletinContent(string BranchId, int MaxFlowId)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            Db.AddIntP("MaxFlowId", MaxFlowId);
            DataTable dt = Db.GetTable(@"select FlowId,Type,Ttitle,Content,Oper,OperDate,ExpiryDate from BulletinContent
                where FlowId>@MaxFlowId and (isnull(BranchFlag,'0')='0' or charindex(';'+@BranchId+';',';'+replace(isnull(BranchId,''),',',';')+';')>0)
                order by FlowId");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 收银日汇总: per cashier and duty day of the branch (with its POS storages, Property 9) the takings
        /// by payment (Retail{付款方式}{币种}, change 'D' taken off as RetailDao.GetCashierDaysum does on the
        /// POS) and the sheet and return counts, duty days BeginDate..EndDate (2000-01-01..now when
        /// empty); OperId narrows it to one cashier.
        /// </summary>
        public static DataTable GetCashierDaysum(string OperId, string BeginDate, string EndDate, string BranchId)
        {
            List<string> payIds = PosPayIds();
            Db.ClearParameters();
            Db.AddStrP("BeginDate", string.IsNullOrEmpty(BeginDate) ? "2000-01-01" : BeginDate);
            Db.AddStrP("EndDate", string.IsNullOrEmpty(EndDate) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm") : EndDate);
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("OperId", OperId ?? "");
            string where = " where r.DutyTime between @BeginDate and @EndDate and (@OperId='' or r.OperId=@OperId) and r." + ShiftBranchIn
                + " group by r.BranchId,r.OperId,convert(char(10),r.DutyTime,120)";
            DataTable dt = Db.GetTable("select t1.*,t2.RetailRetailCount,t2.RetailReturnCount from (select r.BranchId as RBranchId,r.OperId,convert(char(10),r.DutyTime,120) as DutyTime"
                + PaySums(payIds, "Retail", "rtrim(p.PayWay)+p.CoinId", "p.SellWay", "p.PayAmt", "") + " from Retail r inner join RetailPay p on r.Id=p.SheetId" + where
                + @") t1 left join (select r.BranchId,r.OperId,convert(char(10),r.DutyTime,120) as DutyTime,count(r.Id) as RetailRetailCount,
                sum(case when r.SellWay='B' then 1 else 0 end) as RetailReturnCount from Retail r" + where
                + ") t2 on t2.BranchId=t1.RBranchId and t2.OperId=t1.OperId and t2.DutyTime=t1.DutyTime order by t1.DutyTime,t1.OperId");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 班次(或营业日)的开始、结束时间: the first and last OperDate of the branch's retail sheets of
        /// the duty day, the operator's only unless IsDaySum, as RetailDao.GetCashierDaysumDate on the POS.
        /// </summary>
        public static DataTable GetCashierDaysumDate(string OperId, string DutyTime, string BranchId, bool IsDaySum)
        {
            Db.ClearParameters();
            Db.AddStrP("DutyTime", DutyTime);
            Db.AddStrP("BranchId", BranchId);
            string sql = "select min(OperDate) as BeginWorkTime,max(OperDate) as EndWorkTime from Retail where DutyTime=@DutyTime and BranchId=@BranchId";
            if (!IsDaySum)
            {
                Db.AddStrP("OperId", OperId);
                sql += " and OperId=@OperId";
            }
            DataTable dt = Db.GetTable(sql);
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 增量下载币种
        /// </summary>
        public static DataSet GetCurrency(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_Currency", flowId, out maxFlowId); }

        /// <summary>
        /// 零售单收货人资料 last used with this mobile number (RetailCustomer.ConMobile).
        /// </summary>
        public static DataSet GetCusInfoByMobile(string Mobile)
        {
            Db.ClearParameters();
            Db.AddStrP("Mobile", Mobile);
            DataSet ds = Db.GetDateSetByText(@"select top 1 Id,SheetId,Consignee,ConMobile,ConAddr,Taker,TakerMobile,SendDate,TakeDate,ConMemo,TakeMemo
                from RetailCustomer where ConMobile=@Mobile order by SendDate desc");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 增量下载客户
        /// </summary>
        public static DataSet GetCustomer(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_Customer", flowId, out maxFlowId); }

        /// <summary>
        /// 客户列表 by the POS's search (CustomerId, CustomerName, Mobile: by prefix); an operator without
        /// super grant (SuperGrantFlag) sees the customers of his branch and those of no branch.
        /// </summary>
        public static DataTable GetCustomerListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam)
        {
            Db.ClearParameters();
            Db.AddStrP("CustomerId", ParamOf(searchParam, "CustomerId") + "%");
            Db.AddStrP("CustomerName", ParamOf(searchParam, "CustomerName") + "%");
            Db.AddStrP("Mobile", ParamOf(searchParam, "Mobile") + "%");
            Db.AddStrP("OperBranchId", operBranchId);
            string sql = @"select Id as CustomerId,Name as CustomerName,Linkman,Tel,Mobile,Addr,SalesMan,BranchId,SettleFlag,CreditLine from Customer
                where Id like @CustomerId and Name like @CustomerName and isnull(Mobile,'') like @Mobile";
            if (ParamOf(searchParam, "SuperGrantFlag") != "1")
            {
                sql += " and (isnull(BranchId,'')='' or BranchId=@OperBranchId)";
            }
            DataTable dt = Db.GetTable(sql + " order by Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 增量下载字典表
        /// </summary>
        public static DataSet GetDictTable(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_DictTable", flowId, out maxFlowId); }

        /// <summary>
        /// 数据字典 of one type (DictTable: OptionId as Id, OptionName as Name, as VipDao reads it).
        /// </summary>
        public static DataSet GetDictTableByType(string type)
        {
            Db.ClearParameters();
            Db.AddStrP("DictType", type);
            DataSet ds = Db.GetDateSetByText("select OptionId as Id,OptionName as Name from DictTable where DictType=@DictType order by OptionId");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 增量下载双屏轮播文件
        /// </summary>
        public static DataSet GetDoubleScreenFileEntity(int flowId, out int maxFlowId, string branchId) { return GetFlowData("WCF_Pr_Get_DoubleScreenFile", flowId, out maxFlowId, branchId); }

        /// <summary>
        /// 快捷栏 (分类/商品显示区) as uploaded by UpLoadItemOrClsDisplay, in the columns the POS reads back.
        /// </summary>
        public static DataSet GetDownLoadItemOrClsDisplay()
        {
            Db.ClearParameters();
            return Db.GetDateSetByText("select DispalyType,OrginType,Id,Barcode from ItemOrClsDisplay");
        }

        /// <summary>
        /// 下传给POS的系统参数: the settings the tills keep in step (SysSetting.IsCanUpLoad '1', the flag
        /// the POS's own SysSetting carries since its upgrade 10.13.7), in the columns the POS's
        /// SysSettingDao.DownLoadSyssetting reads.
        /// </summary>
        public static DataSet GetDownLoadSysSetting()
        {
            Db.ClearParameters();
            return Db.GetDateSetByText("select Id,Name,Value,ModifiableFlag,Description from SysSetting where IsCanUpLoad='1' order by Id");
        }

        /// <summary>
        /// 按班次取时间段: the first and last OperDate (BeginWorkTime, EndWorkTime, as GetCashierDaysumDate
        /// gives them) of the branch's retail sheets of the duty days BeginDutyTime..EndDutyTime, the
        /// cashier's only when OperId is given.
        /// </summary>
        public static DataTable GetDutyTimeBeginEndDate(string BeginDutyTime, string EndDutyTime, string OperId, string BranchId)
        {
            Db.ClearParameters();
            Db.AddStrP("BeginDutyTime", BeginDutyTime);
            Db.AddStrP("EndDutyTime", EndDutyTime);
            Db.AddStrP("BranchId", BranchId);
            string sql = "select min(OperDate) as BeginWorkTime,max(OperDate) as EndWorkTime from Retail where DutyTime between @BeginDutyTime and @EndDutyTime and BranchId=@BranchId";
            if (!string.IsNullOrEmpty(OperId))
            {
                Db.AddStrP("OperId", OperId);
                sql += " and OperId=@OperId";
            }
            DataTable dt = Db.GetTable(sql);
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 门店(及POS机)的外卖设置, the columns of EvtatixBranchSetDao.GetEvtatixBranchSetData.
        /// </summary>
        public static DataTable GetEvtatixBranchSet(string BranchId, string POSId)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId ?? "");
            Db.AddStrP("POSId", POSId ?? "");
            DataTable dt = Db.GetTable(@"select BranchId,EvtatixCustID,EvtatixCustKey,EvtatixReturnKey,EvtatixBranchId,EvtatixProxyIP,EvtatixProxyPort,
                EvtatixDefaultType,EvtatixShowUnCheap,isnull(POSId,'') as POSId,isnull(EvtatixTakeOut,'0') as EvtatixTakeOut
                from EvtatixBranchSet where BranchId=@BranchId and isnull(POSId,'')=@POSId");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 外卖单明细 (EvtatixRetailEntry, keyed by the order's id), as EvtatixRetailDao.GetEvtatixRetailEntryList on the POS.
        /// </summary>
        public static DataSet GetEvtatixRetailEntryTableById(string EvtatixId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", EvtatixId);
            DataSet ds = Db.GetDateSetByText("select Id,appFoodCode,boxNum,boxPrice,cartId,foodName,foodProperty,price,quantity,spec,unit from EvtatixRetailEntry where Id=@Id");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 外卖单商品 for printing, as RetailDao.GetEvtatixRetailItemTableByEvtatixId on the POS.
        /// </summary>
        public static DataSet GetEvtatixRetailItemTableByEvtatixId(string EvtatixId)
        {
            Db.ClearParameters();
            Db.AddStrP("EvtatixId", EvtatixId);
            DataSet ds = Db.GetDateSetByText(@"select foodName as ItemName,cast(quantity as varchar(20)) as ActualQty,cast(price as varchar(20)) as ActualPrice,quantity*price as SubAmt
                from EvtatixRetailEntry where Id=@EvtatixId");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 外卖单表头 (EvtatixRetail by its id).
        /// </summary>
        public static DataSet GetEvtatixRetailTableById(string EvtatixId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", EvtatixId);
            DataSet ds = Db.GetDateSetByText("select * from EvtatixRetail where id=@Id");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 增量下载礼券类型
        /// </summary>
        public static DataSet GetGiftTicketCls(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_GiftTicketCls", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载电脑小票打印模板
        /// </summary>
        public static DataSet GetInvoicePrintTemplate(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_InvoicePrintTemplate", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载商品
        /// </summary>
        public static DataSet GetItem(int flowId, out int maxFlowId, string branchId) { return GetFlowData("WCF_Pr_Get_Item", flowId, out maxFlowId, branchId); }

        /// <summary>
        /// 增量下载条码
        /// </summary>
        public static DataSet GetItemBarcode(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_ItemBarcode", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载条码单位
        /// </summary>
        public static DataSet GetItemBarcodeUnit(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_ItemBarcodeUnit", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载条码分店单位价格
        /// </summary>
        public static DataSet GetItemBarcodeUnitBranch(int flowId, out int maxFlowId, string branchId) { return GetFlowData("WCF_Pr_Get_ItemBarcodeUnitBranch", flowId, out maxFlowId, branchId); }

        /// <summary>
        /// 增量下载分店库存
        /// </summary>
        public static DataSet GetItemBranch(int flowId, out int maxFlowId, string branchId) { return GetFlowData("WCF_Pr_Get_ItemBranch", flowId, out maxFlowId, branchId); }

        /// <summary>
        /// 增量下载商品品牌
        /// </summary>
        public static DataSet GetItemBrand(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_ItemBrand", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载商品类别
        /// </summary>
        public static DataSet GetItemCls(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_ItemCls", flowId, out maxFlowId); }

        /// <summary>
        /// 配送价 through Dm_Pr_Get_Item_DeliveryPrice (022's DeliveryPrice procedure).
        /// </summary>
        public static double GetItemDeliveryPrice(string sheetType, string branchId, string dcBranchId, string itemId, string barCode)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetType", sheetType);
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("DestBranchId", dcBranchId);
            Db.AddStrP("ItemId", itemId);
            Db.AddStrP("Barcode", barCode);
            Db.AddStrPOut("ReturnActualPrice");
            Db.ExecByOracle("Dm_Pr_Get_Item_DeliveryPrice");
            double price = BaseUtil.VarToFloat(Db.GetOutPValue("ReturnActualPrice"));
            Db.ClearParameters();
            return price;
        }

        /// <summary>
        /// 增量下载商品图片
        /// </summary>
        public static DataSet GetItemPic(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_ItemPic", flowId, out maxFlowId); }

        /// <summary>
        /// 进价: the supplier's (ItemSup), else the package's, else the item's, as ItemDao.GetPurchasePrice.
        /// </summary>
        public static double GetItemPurchasePrice(string sheetType, string supplierId, string branchId, string itemId, string barCode)
        {
            Db.ClearParameters();
            Db.AddStrP("ItemId", itemId);
            Db.AddStrP("Barcode", barCode);
            Db.AddStrP("SupplierId", supplierId);
            double price = BaseUtil.VarToFloat(Db.GetScalar(@"select isnull((select top 1 PurchasePrice from ItemSup where ItemId=@ItemId and SupplierId=@SupplierId),
                isnull((select top 1 PurchasePrice from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode),(select PurchasePrice from Item where Id=@ItemId)))"));
            Db.ClearParameters();
            return price;
        }

        /// <summary>
        /// 增量下载商品供应商
        /// </summary>
        public static DataSet GetItemSup(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_ItemSup", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载无实物卡分店授权
        /// </summary>
        public static DataSet GetNoneMatterCardBranchVip(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_NoneMatterCardBranchVip", flowId, out maxFlowId); }

        /// <summary>
        /// 即时库存不足 through ma_pr_GetNoStockFlag, as MiscBiz.GetNoStockFlag (item and quantity as 商品编码_数量).
        /// </summary>
        public static bool GetNoStockFlag(string BranchId, string ItemId, double ActualQty)
        {
            Db.ClearParameters();
            Db.AddStrP("WareHouseId", BranchId);
            Db.AddStrP("ItemId", ItemId);
            Db.AddStrP("itemIdAndQty", ItemId + "_" + ActualQty);
            Db.AddIntPOut("NoStockFlag");
            Db.AddStrPOut("Msg");
            Db.ExecByOracle("ma_pr_GetNoStockFlag");
            int flag = BaseUtil.VarToInt(Db.GetOutPValue("NoStockFlag"));
            Db.ClearParameters();
            return flag == 1;
        }

        /// <summary>
        /// 增量下载操作员
        /// </summary>
        public static DataSet GetOperator(int flowId, out int maxFlowId, string branchId) { return GetFlowData("WCF_Pr_Get_Operator", flowId, out maxFlowId, branchId); }

        /// <summary>
        /// 增量下载门店总限额
        /// </summary>
        public static DataSet GetOverAlllimit(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_OverAlllimit", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载收款方式
        /// </summary>
        public static DataSet GetPayment(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_Payment", flowId, out maxFlowId); }

        /// <summary>
        /// The same look-up as SearchPos: the till's POS号 by branch and machine address.
        /// </summary>
        public static string GetPosIdByBranchIdAndMac(string BranchId, string LoginIp)
        {
            return SearchPos(BranchId, LoginIp);
        }

        /// <summary>
        /// 要传给POS的支付方式: the ids of the payments marked for the POS (Payment.PosFlag).
        /// </summary>
        public static List<string> GetPosPayMentList()
        {
            Db.ClearParameters();
            List<string> ids = new List<string>();
            foreach (DataRow row in Db.GetTable("select Id from Payment where PosFlag='1' order by Id").Rows)
            {
                ids.Add(BaseUtil.VarToStr(row["Id"]).Trim());
            }
            return ids;
        }

        /// <summary>
        /// 会员充值限额: the member's RechargeLimitSummaryFlow rows (all, or only those with an amount
        /// left), then the item limits of their schemes (RechargeAmountLimit), the two tables the service
        /// joins by RechargeSchemeId.
        /// </summary>
        public static DataSet GetRechargeLimitSummary(string vipId, bool isSelectAll)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            string summary = "select * from RechargeLimitSummaryFlow where VipId=@VipId" + (isSelectAll ? "" : " and UsableAmount>0");
            DataSet ds = Db.GetDateSetByText(summary + " order by OperDate;"
                + " select FlowId,RechargeSchemeId,KeyType,KeyTypeName,KeyValue,KeyValueBarcode from RechargeAmountLimit where RechargeSchemeId in (select RechargeSchemeId from (" + summary + ") s)");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 会员最近一次充值的分期赠送: the periods of the member's latest staged top-up
        /// (RechargeStagingLimitFlow) not yet given (Status '0', as RechargeSchemeDao reads the open ones).
        /// </summary>
        public static DataSet GetRechargeStagingLimitFlow(string vipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            DataSet ds = Db.GetDateSetByText(@"select * from RechargeStagingLimitFlow where VipId=@VipId and Status='0'
                and RechargeId=(select top 1 RechargeId from RechargeStagingLimitFlow where VipId=@VipId order by FlowId desc) order by Staging");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 零售门店: the branches in use that sell through POS (POS storages, Property 9, left out), in the
        /// columns of BranchDao.getRetailBranchById; where is the caller's extra condition.
        /// </summary>
        public static DataTable GetRetailBranch(string where)
        {
            Db.ClearParameters();
            return Db.GetTable("select Id as BranchId,Name,ReceiptPrintFlag,PosPrintTemplate,DefaultPOSStorage from Branch where Property<>'9' and POSFlag='1' and UseFlag='1' "
                + where + " order by Id");
        }

        /// <summary>
        /// 零售单顾客代购(收货人)信息, as RetailDao.GetRetailCustomerById on the POS.
        /// </summary>
        public static DataSet GetRetailCustomerTableBySheet(string SheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", SheetId);
            DataSet ds = Db.GetDateSetByText("select * from RetailCustomer where SheetId=@SheetId");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 零售单明细 with the item's (or package's) name, as RetailDao.GetRetailItemTableBySheet on the POS.
        /// </summary>
        public static DataSet GetRetailItemTableBySheet(string SheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", SheetId);
            DataSet ds = Db.GetDateSetByText(@"select a.*,case when rtrim(u.BarcodeName) is null then b.Name
                    when rtrim(u.BarcodeName)='' then b.Name+'('+c.Name+')' else u.BarcodeName end as ItemName,isnull(b.PosPrintFlag,'0') as PosPrintFlag
                from RetailEntry a left join Item b on a.ItemId=b.Id
                left join ItemBarcodeUnit u on a.ItemId=u.ItemId and a.Barcode=u.Barcode left join Unit c on u.UnitId=c.Id
                where a.SheetId=@SheetId order by a.Sequence");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 零售单付款明细 (RetailPay of the sheet).
        /// </summary>
        public static DataSet GetRetailPayListById(string id)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", id);
            DataSet ds = Db.GetDateSetByText("select * from RetailPay where SheetId=@SheetId order by Sequence");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 零售单付款明细: the same rows as GetRetailPayListById.
        /// </summary>
        public static DataSet GetRetailPayTableBySheet(string SheetId)
        {
            return GetRetailPayListById(SheetId);
        }

        /// <summary>
        /// 零售单表头 with the operator's name, as RetailDao.GetRetailTableBySheet on the POS.
        /// </summary>
        public static DataSet GetRetailTableBySheet(string SheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", SheetId);
            DataSet ds = Db.GetDateSetByText("select a.*,b.Name as OperName from Retail a left join Operator b on a.OperId=b.Id where a.Id=@SheetId");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 商品销售明细 of the branch by sale time (Retail.OperDate), as RetailDao.RetailStatisticRetailFlow on
        /// the POS: each line with its class and its class of level ClsLevel (BigClsId, BigClsName).
        /// CashierId is the till operator (Retail.OperId); OperId is the one asking, not a filter;
        /// a ComboFlag leaves out the lines carrying that flag, as on the POS.
        /// </summary>
        public static DataTable GetSaleDetail(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId, string ItemId, string AssistantId, string ItemClsId, string ClsLevel, string ComboFlag)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("BeginDate", BeginDate);
            Db.AddStrP("EndDate", EndDate);
            Db.AddStrP("ClsLevel", ClsLevel);
            string where = "";
            if (!string.IsNullOrEmpty(AssistantId)) { Db.AddStrP("AssistantId", AssistantId); where += " and e.AssistantId=@AssistantId"; }
            if (!string.IsNullOrEmpty(CashierId)) { Db.AddStrP("CashierId", CashierId); where += " and a.OperId=@CashierId"; }
            if (!string.IsNullOrEmpty(ItemClsId)) { Db.AddStrP("ItemClsId", ItemClsId); where += " and b.ItemClsId=@ItemClsId"; }
            if (!string.IsNullOrEmpty(ComboFlag)) { Db.AddStrP("ComboFlag", ComboFlag); where += " and e.ComboFlag!=@ComboFlag"; }
            if (!string.IsNullOrEmpty(ItemId)) { Db.AddStrP("ItemId", ItemId); where += " and b.Id=@ItemId"; }
            DataTable dt = Db.GetTable(@"select a.Id as SheetId,b.Id as ItemId,b.Barcode,b.Name as ItemName,e.ActualQty,e.ActualPrice,e.SubAmt,
                c.Name as ItemClsName,c.Id as ItemClsId,(e.OriginalPrice-e.ActualPrice)*e.ActualQty as DiscountSubAmt,e.ComboFlag,
                isnull(big.BigClsId,'') as BigClsId,isnull(big.BigClsName,'') as BigClsName
                from Retail a inner join RetailEntry e on a.Id=e.SheetId
                inner join Item b on e.ItemId=b.Id
                inner join ItemCls c on b.ItemClsId=c.Id
                inner join (select x.Id,y.Id as BigClsId,y.Name as BigClsName from ItemCls x
                    left join (select Id,Name from ItemCls where [Level]=@ClsLevel) y on charindex(rtrim(ltrim(y.Id)),rtrim(ltrim(x.Id)))=1) big on b.ItemClsId=big.Id
                where a.BranchId=@BranchId and a.OperDate between @BeginDate and @EndDate" + where + @"
                order by a.OperDate desc");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 销售汇总(按收银员), RetailDao.GetSaleSum of the POS over the server's sheets: per branch and
        /// cashier the sold (A), returned (B, F) and given (C) quantities and amounts of the duty days
        /// BeginDate..EndDate (2000-01-01..today when empty); CashierId picks cashiers by id or name.
        /// </summary>
        public static DataTable GetSaleSum(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId)
        {
            return SaleSum("CashierName", "Operator.Id=Retail.OperId", CashierId, BeginDate, EndDate, BranchId);
        }

        /// <summary>
        /// 销售汇总(按营业员), RetailDao.GetSaleSumByAssistant of the POS: the same sums per line assistant
        /// (RetailEntry.AssistantId); like the POS's it takes no cashier.
        /// </summary>
        public static DataTable GetSaleSumByAssistant(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId)
        {
            return SaleSum("AssistantName", "rtrim(Operator.Id)=rtrim(RetailEntry.AssistantId)", "", BeginDate, EndDate, BranchId);
        }

        /// <summary>
        /// 服务器日期 (the database server time, yyyy-MM-dd HH:mm:ss)
        /// </summary>
        public static string GetServerDateTime()
        {
            return BaseUtil.VarToStr(Db.GetScalar("select convert(varchar(19), getdate(), 120)"));
        }

        /// <summary>
        /// 新单号 through sys_pr_get_sheetno, as MiscBiz.GetSheetNo.
        /// </summary>
        public static void GetSheetNo(string sheetType, string OperBranchId, out string result)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetType", sheetType);
            Db.AddStrP("OperBranchId", OperBranchId);
            Db.AddStrPOut("SheetNo");
            Db.ExecByOracle("sys_pr_get_sheetno");
            result = BaseUtil.VarToStr(Db.GetOutPValue("SheetNo"));
            Db.ClearParameters();
        }

        /// <summary>
        /// 预盘单的商品 of the branch, in the columns of PelmeRa.Model's StockPretakingEntry (its joins).
        /// </summary>
        public static DataTable GetStockPretakingItemList(string voucherId, string branchId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", voucherId);
            Db.AddStrP("BranchId", branchId);
            DataTable dt = Db.GetTable(@"select a.Id,a.SheetId,a.ItemId,isnull(ibu.BarcodeName,b.Name) as ItemName,a.Barcode,a.UnitId,c.Name as UnitName,b.Size,
                h.Id as ItemClsId,h.Name as ItemClsName,i.Id as ItemBrandId,i.Name as ItemBrandName,a.UnitFactor,a.ActualQty,a.PreTakingNum,a.PreTaker,
                a.ReTakingNum,a.ReTaker,isnull(ibu.RetailPrice,isnull(e.RetailPrice,b.RetailPrice)) as RetailPrice,
                case when ibu.Barcode is null then 0 else 1 end as UnitBarcodeFlag,s.StockQty,a.ItemShelfId
                from StockPretakingEntry a left join Item b on b.Id=a.ItemId
                left join Unit c on c.Id=a.UnitId
                left join ItemCls h on h.Id=b.ItemClsId
                left join ItemBrand i on i.Id=b.ItemBrandId
                left join StockPretaking d on a.SheetId=d.Id
                left join ItemBarcodeUnit ibu on a.Barcode=ibu.Barcode and a.ItemId=ibu.ItemId
                left join ItemBranch e on e.ItemId=a.ItemId and e.BranchId=d.BranchId
                left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId
                where a.SheetId=@SheetId and d.BranchId=@BranchId order by a.Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 增量下载供应商
        /// </summary>
        public static DataSet GetSupplier(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_Supplier", flowId, out maxFlowId); }

        /// <summary>
        /// 供应商 whose id starts with, and whose name holds, what was typed (GetSupplierResponse's selectSupplierId/Name).
        /// </summary>
        public static DataTable GetSupplier(string selectBranchId, string selectBranchName)
        {
            Db.ClearParameters();
            Db.AddStrP("SupplierId", (selectBranchId ?? "") + "%");
            Db.AddStrP("SupplierName", "%" + (selectBranchName ?? "") + "%");
            DataTable dt = Db.GetTable("select Id,Name,SalesMan,Linkman,Tel,Mobile from Supplier where Id like @SupplierId and Name like @SupplierName order by Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 供应商业务员 (Supplier.SalesMan).
        /// </summary>
        public static string GetSupplierSalesman(string supplierId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", supplierId);
            string salesMan = BaseUtil.VarToStr(Db.GetScalar("select SalesMan from Supplier where Id=@Id"));
            Db.ClearParameters();
            return salesMan;
        }

        /// <summary>
        /// POS快捷键设置 (SysHotKeyConfig).
        /// </summary>
        public static List<SysHotKeyConfigEntity> GetSysHotKeyConfigEntityList()
        {
            Db.ClearParameters();
            List<SysHotKeyConfigEntity> list = new List<SysHotKeyConfigEntity>();
            foreach (DataRow row in Db.GetTable("select FuncId,FuncName,KeyCode,KeyName,FuncDesc from SysHotKeyConfig order by FuncId").Rows)
            {
                list.Add(new SysHotKeyConfigEntity
                {
                    FuncId = BaseUtil.VarToInt(row["FuncId"]),
                    FuncName = BaseUtil.VarToStr(row["FuncName"]),
                    KeyCode = row["KeyCode"] == DBNull.Value ? null : BaseUtil.VarToInt(row["KeyCode"]),
                    KeyName = BaseUtil.VarToStr(row["KeyName"]),
                    FuncDesc = BaseUtil.VarToStr(row["FuncDesc"])
                });
            }
            return list;
        }

        /// <summary>
        /// 增量下载POS机与门店
        /// </summary>
        public static DataSet GetSysMacAddr(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_SysMacAddr", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载POS小票打印模板
        /// </summary>
        public static DataSet GetSysPOSTemplate(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_SysPOSTemplate", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载POS小票图片
        /// </summary>
        public static DataSet GetSysPOSTemplatePic(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_SysPOSTemplatePic", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载系统设置
        /// </summary>
        public static DataSet GetSysSetting(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_SysSetting", flowId, out maxFlowId); }

        /// <summary>
        /// 获取软件授权信息: refused, the authorisation data is not read in this build
        /// </summary>
        public static bool GetSysSoftWareAuthInfo(ref string message)
        {
            // The authorisation check stays in force: nothing here reads or passes it.
            message = "未获取到软件授权信息";
            return false;
        }

        /// <summary>
        /// 退货单的付款明细: RetailPay of the sheets returning sheet id, as RetailDao.GetTkRetailPayListById.
        /// </summary>
        public static DataSet GetTkRetailPayListById(string id)
        {
            Db.ClearParameters();
            Db.AddStrP("VoucherId", id);
            DataSet ds = Db.GetDateSetByText("select * from RetailPay where SheetId in (select Id from Retail where VoucherId=@VoucherId)");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 调拨门店: the other branches whose id starts with, and whose name holds, what was typed.
        /// </summary>
        public static DataTable GetTransferBranch(string BranchId, string SelectBranchId, string SelectBranchName)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("SelectBranchId", (SelectBranchId ?? "") + "%");
            Db.AddStrP("SelectBranchName", "%" + (SelectBranchName ?? "") + "%");
            DataTable dt = Db.GetTable("select Id,Name from Branch where Id<>@BranchId and Id like @SelectBranchId and Name like @SelectBranchName order by Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 增量下载单位
        /// </summary>
        public static DataSet GetUnit(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_Unit", flowId, out maxFlowId); }

        /// <summary>
        /// 收银员本班信息, RetailDao.GetUserClassInfo of the POS over the server's sheets of the cashier's
        /// duty day: (0) takings by payment (Retail…), sheet and return counts, coupon sales (CouponAmt),
        /// the non-business balance (NonBusinessAmt) and a column per takeaway platform (Retail+wmCode);
        /// (1) card top-ups by payment (Vip…); (2) the member cash flow sums (ZAmt…PaidVipSum); (3) the
        /// member settlements by payment (GZ…; the server's VipSettle keeps OperBranchId and OperDate).
        /// The POS's fifth table (its card payments, VipCardPay) has no table on the server; StorageId
        /// is not used, as on the POS.
        /// </summary>
        public static DataSet GetUserClassInfo(string BranchId, string StorageId, string DutyTime, string OperId)
        {
            List<string> payIds = PosPayIds();
            Db.ClearParameters();
            Db.AddStrP("DutyTime", DutyTime);
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("OperId", OperId);
            DataSet ds = Db.GetDateSetByText("select * from (select max(r.OperId) as OperId" + PaySums(payIds, "Retail", "rtrim(p.PayWay)+p.CoinId", "p.SellWay", "p.PayAmt", "")
                + " from Retail r inner join RetailPay p on r.Id=p.SheetId where r.DutyTime=@DutyTime and r.OperId=@OperId and r." + ShiftBranchIn + @") t1
                left join (select count(Id) as RetailRetailCount,sum(case when SellWay='B' then 1 else 0 end) as RetailReturnCount from Retail
                    where DutyTime=@DutyTime and OperId=@OperId and " + ShiftBranchIn + @") t2 on 1=1
                left join (select sum(PayAmt) as CouponAmt from CouponRetail where DutyTime=@DutyTime and BranchId=@BranchId and OperId=@OperId) tcp on 1=1
                left join (select sum(case IOFlag when 1 then Amount else -1*Amount end) as NonBusinessAmt from NonBusinessFlow
                    where OperId=@OperId and DutyTime=@DutyTime and BranchId=@BranchId) tnb on 1=1;
                select max(a.OperId) as OperId" + PaySums(payIds, "Vip", "rtrim(b.PayWay)+b.CoinId", "b.SellWay", "b.PayAmt", "'ERMB','SRMB','TRMB','VRMB','NRMB','URMB','WRMB','YRMB','XRMB'")
                + @" from VipRecharge a inner join VipRechargeEntry b on a.Id=b.SheetId where a.DutyTime=@DutyTime and a.BranchId=@BranchId and a.OperId=@OperId;
                select sum(case Type when '0' then isnull(AcqtualAmt-PayAmt,0) else 0 end) as ZAmt,
                sum(case when Type='3' and PayAmt<0 then isnull(PayAmt,0) else 0 end) as YAmt,sum(case Type when '6' then isnull(PayAmt,0) else 0 end) as TAmt,
                sum(case Type when '9' then isnull(PayAmt,0) else 0 end) as HAmt,sum(case Type when '4' then isnull(PayAmt,0) else 0 end) as CAmt,
                sum(case Type when '7' then isnull(PayAmt,0) else 0 end) as TWAmt,sum(case Type when '10' then isnull(PayAmt,0) else 0 end) as PaidVipSum
                from VipCashFlow where DutyTime=@DutyTime and BranchId=@BranchId and Type in ('0','3','6','9','4','7','10') and OperId=@OperId;
                select max(OperId) as OperId" + PaySums(payIds, "GZ", "rtrim(PayWay)+'RMB'", null, "SettleAmt", "'SRMB','GRMB','GHKD','GUSD','ERMB','TRMB','NRMB','URMB','VRMB','WRMB','YRMB','XRMB'")
                + @" from VipSettle where datediff(day,OperDate,@DutyTime)=0 and OperBranchId=@BranchId and OperId=@OperId;
                select 'Retail'+e.wmCode as wmCode,sum(e.shopReceiptAmount) as shopReceiptAmount from EvtatixRetail e
                inner join Retail r on e.id=r.UniquenessStr where not exists(select 1 from Retail r2 where r2.VoucherId=r.Id and r2.SellWay='F')
                and e.payType=2 and r.DutyTime=@DutyTime and r.BranchId=@BranchId and r.OperId=@OperId group by e.wmCode");
            Db.ClearParameters();
            DataTable takeaway = ds.Tables[4];
            ds.Tables.Remove(takeaway);
            foreach (DataRow row in takeaway.Rows)
            {
                ds.Tables[0].Columns.Add(BaseUtil.VarToStr(row["wmCode"]));
                ds.Tables[0].Rows[0][BaseUtil.VarToStr(row["wmCode"])] = BaseUtil.VarToStr(row["shopReceiptAmount"]);
            }
            return ds;
        }

        /// <summary>
        /// 增量下载会员
        /// </summary>
        public static DataSet GetVip(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_Vip", flowId, out maxFlowId); }

        /// <summary>
        /// 获取加密后的会员卡余额 (as VipDao.GetVipBalance)
        /// </summary>
        public static string GetVipBalance(string vipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            string result = BaseUtil.VarToStr(Db.GetScalar("select EncryptBalance from Vip where Id=@VipId"));
            Db.ClearParameters();
            return result;
        }

        /// <summary>
        /// 会员资料 by card number, as a set (the service reads its first table).
        /// </summary>
        public static DataSet GetVipBaseInfo(string VipId)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(GetVipRows("a.Id=@Key", VipId));
            return ds;
        }

        /// <summary>
        /// 增量下载会员基础积分控制
        /// </summary>
        public static DataSet GetVipBaseIntegralEntityList(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipBaseIntegral", flowId, out maxFlowId); }

        /// <summary>
        /// 会员交易流水 of one card between two dates, in VipCashFlowEntity's columns.
        /// </summary>
        public static DataTable GetVipCashFlow(string BeginDate, string EndDate, string operId, string VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddDateP("BeginDate", BaseUtil.VarToDate(BeginDate).Date);
            Db.AddDateP("EndDate", BaseUtil.VarToDate(EndDate).Date.AddDays(1));
            DataTable dt = Db.GetTable(@"select a.FlowId,a.VipId,a.AcqtualAmt,a.PayAmt,a.BalanceAmt,a.PresentAmt,a.Type,a.OperId,a.OperDate,a.BranchId,b.Name as BranchName,
                a.Memo,a.SheetId,a.ItemId,a.UseCounter,a.SalesMan,a.DutyTime,a.RemainCounter,a.PayFlag
                from VipCashFlow a left join Branch b on b.Id=a.BranchId
                where a.VipId=@VipId and a.OperDate>=@BeginDate and a.OperDate<@EndDate order by a.OperDate");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 会员卡变动流水 (VipChangeFlow, as VipDao.InseretVipChangeFlow writes it) between two days, of one branch when given.
        /// </summary>
        public static DataTable GetVipChangeFlow(string VipId, string BeginDate, string EndDate, string BranchId, string OperId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("BranchId", BranchId ?? "");
            Db.AddDateP("BeginDate", BaseUtil.VarToDate(BeginDate).Date);
            Db.AddDateP("EndDate", BaseUtil.VarToDate(EndDate).Date.AddDays(1));
            DataTable dt = Db.GetTable(@"select a.VipId,a.VipClsId,c.Name as VipClsName,a.Status,a.Type,a.OperId,o.Name as OperName,a.OperDate,a.BranchId,b.Name as BranchName,a.Memo
                from VipChangeFlow a left join Branch b on b.Id=a.BranchId left join VipCls c on c.Id=a.VipClsId left join Operator o on o.Id=a.OperId
                where a.VipId=@VipId and a.OperDate>=@BeginDate and a.OperDate<@EndDate and (@BranchId='' or a.BranchId=@BranchId) order by a.OperDate");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 增量下载会员类型
        /// </summary>
        public static DataSet GetVipCls(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipCls", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载会员分类分店授权
        /// </summary>
        public static DataSet GetVipClsBranchGrant(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipClsBranchGrant", flowId, out maxFlowId); }

        /// <summary>
        /// 卡类型名称 from the VipClsCardFlag dictionary (DictTable, as VipDao.GetVipCardInfo reads it).
        /// </summary>
        public static string GetVipClsCardFlagName(string vipClsCardFlag)
        {
            Db.ClearParameters();
            Db.AddStrP("OptionId", vipClsCardFlag);
            string name = BaseUtil.VarToStr(Db.GetScalar("select OptionName from DictTable where DictType='VipClsCardFlag' and OptionId=@OptionId"));
            Db.ClearParameters();
            return name;
        }

        /// <summary>
        /// 会员类别的类别/品牌折扣 (VipClsDiscount).
        /// </summary>
        public static DataSet GetVipClsDiscountEntity(string VipClsId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipClsId", VipClsId);
            DataSet ds = Db.GetDateSetByText("select FlowId,VipClsId,ClsOrBrandId,Discount,ClsBrandType from VipClsDiscount where VipClsId=@VipClsId");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 增量下载会员分类类型控制
        /// </summary>
        public static DataSet GetVipClsItemClsGrant(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipClsItemClsGrant", flowId, out maxFlowId); }

        /// <summary>
        /// 会员消费明细 (RetailEntityS's columns): the lines of the member's sheets between two days, of one branch when given.
        /// </summary>
        public static DataTable GetVipConsumeDetailEntity(string VipId, string begindate, string EndDate, string BranchId, string OperId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            Db.AddStrP("BranchId", BranchId ?? "");
            Db.AddDateP("BeginDate", BaseUtil.VarToDate(begindate).Date);
            Db.AddDateP("EndDate", BaseUtil.VarToDate(EndDate).Date.AddDays(1));
            DataTable dt = Db.GetTable(@"select b.Name as BranchName,r.VipId,r.Id as SheetId,r.OperDate,s.OptionName as SellWayName,e.ItemId,i.Name as ItemName,
                    e.ActualQty,e.ActualPrice,e.SubAmt,o.Name as CashierName
                from Retail r inner join RetailEntry e on e.SheetId=r.Id left join Item i on i.Id=e.ItemId left join Branch b on b.Id=r.BranchId
                left join DictTable s on s.DictType='Sellway' and s.OptionId=r.SellWay left join Operator o on o.Id=r.OperId
                where r.VipId=@VipId and r.OperDate>=@BeginDate and r.OperDate<@EndDate and (@BranchId='' or r.BranchId=@BranchId)
                order by r.OperDate,e.Sequence");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 会员计次商品 with counts left (as VipDao.GetVipConsumeItemById reads them), in VipConsumeItemEntity's columns.
        /// </summary>
        public static DataTable GetVipConsumeItem(string VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            DataTable dt = Db.GetTable(@"select a.VipId,a.ItemId,b.Name as ItemName,a.TotalCounter,a.UsedCounter,a.RemainCounter,
                convert(char(10),a.BeginDate,120) as BeginDate,convert(char(10),a.EndDate,120) as EndDate
                from VipConsumeItem a left join Item b on b.Id=a.ItemId where a.VipId=@VipId and a.RemainCounter>0");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 增量下载授信额度控制
        /// </summary>
        public static DataSet GetVipCreditBranchGrant(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipCreditBranchGrant", flowId, out maxFlowId); }

        /// <summary>
        /// 会员梯度积分 (VipGradientIntegral), lowest limit first.
        /// </summary>
        public static DataTable GetVipGradientIntegralList()
        {
            Db.ClearParameters();
            return Db.GetTable("select FlowId,PointLimit,Point from VipGradientIntegral order by PointLimit");
        }

        /// <summary>
        /// 增量下载会员组关系
        /// </summary>
        public static DataSet GetVipGroupRelation(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipGroupRelation", flowId, out maxFlowId); }

        /// <summary>
        /// 会员资料 by card number, in VipMEntity's columns.
        /// </summary>
        public static DataTable GetVipInfoById(string VipId)
        {
            return GetVipRows("a.Id=@Key", VipId);
        }

        /// <summary>
        /// 会员资料 by mobile number (the argument carries the number), in VipMEntity's columns.
        /// </summary>
        public static DataTable GetVipInfoByMobile(string VipId)
        {
            return GetVipRows("a.Mobile=@Key", VipId);
        }

        /// <summary>
        /// 年度限额支付流水 of a sheet (VipLimitCashFlow, as InsertRetailPayInfo writes it).
        /// </summary>
        public static DataSet GetVipLimitCashFlow(string retailId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", retailId);
            DataSet ds = Db.GetDateSetByText(@"select FlowId,SheetId,RechargeLimitSummaryFlowId,VipId,PayAmount,LastLimitAmount,CashType,Memo
                from VipLimitCashFlow where SheetId=@SheetId");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 增量下载会员倍增积分控制
        /// </summary>
        public static DataSet GetVipMultipleIntegral(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipMultipleIntegral", flowId, out maxFlowId); }

        /// <summary>
        /// 增量下载会员照片
        /// </summary>
        public static DataSet GetVipPhoto(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipPhoto", flowId, out maxFlowId); }

        /// <summary>
        /// 会员照片 (VipPhoto), newest first.
        /// </summary>
        public static DataTable GetVipPhotoInfo(string VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId);
            DataTable dt = Db.GetTable("select FlowId,VipId,VipPhoto,Memo from VipPhoto where VipId=@VipId order by FlowId desc");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 会员已享受该促销的次数: the member's sales sheets (SellWay A) with a line under the promotion sheet.
        /// </summary>
        public static int GetVipPromotionLimitedUsedTimes(string PromotionSheetId, string vipId)
        {
            Db.ClearParameters();
            Db.AddStrP("PromotionSheetId", PromotionSheetId);
            Db.AddStrP("VipId", vipId);
            int times = BaseUtil.VarToInt(Db.GetScalar(@"select count(distinct a.Id) from Retail a inner join RetailEntry e on e.SheetId=a.Id
                where a.VipId=@VipId and a.SellWay='A' and e.PromotionSheet=@PromotionSheetId"));
            Db.ClearParameters();
            return times;
        }

        /// <summary>
        /// 增量下载会员推荐门店控制
        /// </summary>
        public static DataSet GetVipReferComSettingEntityList(int flowId, out int maxFlowId) { return GetFlowData("WCF_Pr_Get_VipReferComSetting", flowId, out maxFlowId); }

        /// <summary>
        /// 执行SQL语句, 返回结果表
        /// </summary>
        public static DataTable GetVoucherCTTable(string SQL)
        {
            return Db.GetTable(SQL);
        }

        /// <summary>
        /// 扫码支付明细 of a sheet and pay type, as RetailDao.GetZFBRetailEntry on the POS.
        /// </summary>
        public static DataSet GetZFBRetailEntry(string SheetId, string PayType)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", SheetId);
            Db.AddStrP("PayType", PayType);
            DataSet ds = Db.GetDateSetByText("select * from ZFBRetailEntry where SheetId=@SheetId and PayType=@PayType");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 上传享钱退款异常 (the POS's EvtatixRefundQuestion rows); the saved ones come back.
        /// </summary>
        public static List<EvtatixRefundQuestionEntity> InsertEvtatixRefundQuestionEntity(List<EvtatixRefundQuestionEntity> list)
        {
            foreach (EvtatixRefundQuestionEntity q in list)
            {
                Db.ClearParameters();
                Db.AddStrP("OnlineTradeNo", q.OnlineTradeNo);
                Db.AddStrP("PayTime", q.PayTime);
                Db.AddStrP("FundBills", q.FundBills);
                Db.AddFloatP("PayAmt", q.PayAmt);
                Db.Exec("insert into EvtatixRefundQuestion(OnlineTradeNo,PayTime,FundBills,PayAmt) values(@OnlineTradeNo,@PayTime,@FundBills,@PayAmt)");
            }
            Db.ClearParameters();
            return list;
        }

        /// <summary>
        /// 上传POS系统日志 into SysLog; the saved ones come back.
        /// </summary>
        public static List<SysLogEntity> InsertSysLogEntity(List<SysLogEntity> list)
        {
            foreach (SysLogEntity log in list)
            {
                Db.ClearParameters();
                Db.AddStrP("BranchId", log.BranchId);
                Db.AddStrP("LogType", log.LogType);
                Db.AddStrP("OperId", log.OperId);
                Db.AddStrP("OperDate", log.OperDate);
                Db.AddStrP("FuncName", log.FuncName);
                Db.AddStrP("Description", log.Description);
                Db.Exec("insert into SysLog(BranchId,LogType,OperId,OperDate,FuncName,Description) values(@BranchId,@LogType,@OperId,@OperDate,@FuncName,@Description)");
            }
            Db.ClearParameters();
            return list;
        }

        /// <summary>
        /// 上传用户日志 (UserLog) for the branch: the POS's row (funid, operid, operdate, loginfo, sum, Sole,
        /// DutyTime as its UserLogDao writes them, names in any case). A row whose Sole is already there
        /// is not written twice.
        /// </summary>
        public static bool InsertUserLog(Dictionary<string, string> data, string BranchId)
        {
            Dictionary<string, string> row = new Dictionary<string, string>(data, StringComparer.OrdinalIgnoreCase);
            Db.ClearParameters();
            foreach (string column in new[] { "FunId", "OperId", "OperDate", "LogInfo", "Sum", "Sole", "DutyTime" })
            {
                string value;
                Db.AddStrP(column, row.TryGetValue(column, out value) ? value : null);
            }
            Db.AddStrP("BranchId", BranchId);
            Db.Exec(@"if not exists(select 1 from UserLog where sole=@Sole and isnull(@Sole,'')<>'')
                insert into UserLog(FunId,operId,BranchId,operDate,sum,LogInfo,sole,DutyTime) values(@FunId,@OperId,@BranchId,@OperDate,@Sum,@LogInfo,@Sole,@DutyTime)");
            Db.ClearParameters();
            return true;
        }

        /// <summary>
        /// ShopSheetServ.InsertVipCashFlowEntity writes the flow and brings the account up to date (Vip_Pr_VipCashFlowUpLoad).
        /// </summary>
        public static void InsertVipCashFlowAndUpdateBalance(VipCashFlowEntity vipCashFlow)
        {
            ShopSheetServ.InsertVipCashFlowEntity(new List<VipCashFlowEntity> { vipCashFlow });
        }

        /// <summary>
        /// 新增会员照片.
        /// </summary>
        public static bool InsertVipPhotoInfo(VipPhotoEntity VipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", VipId.VipId);
            Db.AddPBlob("VipPhoto", VipId.VipPhoto);
            Db.AddStrP("Memo", VipId.Memo);
            int rows = Db.Exec("insert into VipPhoto(VipId,VipPhoto,Memo) values(@VipId,@VipPhoto,@Memo)");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// 客户是否存在 (Customer).
        /// </summary>
        public static bool IsExistCustId(string custId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", custId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from Customer where Id=@Id"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 外卖单是否已上传 (EvtatixRetail by its id).
        /// </summary>
        public static bool IsExistEvtatixRetail(string EvtatixId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", EvtatixId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from EvtatixRetail where id=@Id"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 外卖退单是否已存在, as EvtatixReturnRetailDao.ExistEvtatixReturnRetail on the POS.
        /// </summary>
        public static bool IsExistEvtatixReturnRetail(string Id)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", (Id ?? "").Trim());
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(1) from EVTATIXOrderRefundVo where id=@Id"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 手机号是否已被其他会员使用 (as VipDao.IsExistMobile)
        /// </summary>
        public static bool IsExistMobile(string vipId, string mobile)
        {
            Db.ClearParameters();
            Db.AddStrP("Mobile", mobile);
            Db.AddStrP("Id", vipId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(Id) from dbo.Vip where Mobile=@Mobile and Id!=@Id"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>
        /// 是否首次充值: no cash flow names the member yet (as VipDao.isFirstDeposit)
        /// </summary>
        public static bool isFirstDeposit(string vipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(VipId) from dbo.VipCashFlow where charindex(@VipId,Memo) >0"));
            Db.ClearParameters();
            return count == 0;
        }

        /// <summary>
        /// 是否检查弱口令: SysSetting System_Oper_WeakPwdCheck is "1" (as the web login reads it).
        /// </summary>
        public static bool IsWeakPwd()
        {
            return SysSettingValue("System_Oper_WeakPwdCheck") == "1";
        }

        /// <summary>
        /// 操作员的密码 (as stored; "" for an unknown operator): callers compare it with what was typed.
        /// </summary>
        public static string Login(string operId)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", operId);
            string pwd = BaseUtil.VarToStr(Db.GetScalar("select Password from Operator where Id=@Id"));
            Db.ClearParameters();
            return pwd;
        }

        /// <summary>
        /// 挂失 through Vip_Pr_LostStatus, as VipMBiz.MakeLost does.
        /// </summary>
        public static bool MakeLost(string vipId, string OperId, string BranchId, string Reason)
        {
            return ExecVipStatusProc("Vip_Pr_LostStatus", vipId, OperId, BranchId, Reason);
        }

        /// <summary>
        /// 当前最大赠券号 of this till and day (ids "0"+sysId+nowDate+posId+..., 16 long for a one-character
        /// POS号, 17 for two), as GiftTicketActivityEntryDAO.NowMaxGiftId on the POS.
        /// </summary>
        public static string NowMaxGiftId(string sysId, string posId, string nowDate)
        {
            string sql = "select max(GiftTicketId) from GiftTicketActivityEntry where GiftTicketId like @GiftIdPrefix";
            if (posId.Length == 1) sql += " and len(rtrim(GiftTicketId))=16";
            if (posId.Length == 2) sql += " and len(rtrim(GiftTicketId))=17";
            Db.ClearParameters();
            Db.AddStrP("GiftIdPrefix", "0" + sysId + nowDate + posId + "%");
            string max = BaseUtil.VarToStr(Db.GetScalar(sql));
            Db.ClearParameters();
            return max;
        }

        /// <summary>
        /// 退卡 through Vip_Pr_ReturnCard (the procedure of 022's VipReturnCard, same arguments; it takes no duty day).
        /// </summary>
        public static bool ReturnCard(string vipId, double deposit, double balanceAmt, double returnPayAmt, double integral, double totalConsAmt, string operId, string operBranchId, string DutyTime)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            Db.AddFloatP("Deposit", deposit);
            Db.AddFloatP("BalanceAmt", balanceAmt);
            Db.AddFloatP("ReturnPayAmt", returnPayAmt);
            Db.AddFloatP("Integral", integral);
            Db.AddFloatP("TotalConsAmt", totalConsAmt);
            Db.AddStrP("OperId", operId);
            Db.AddStrP("OperBranchId", operBranchId);
            Db.ExecByOracle("Vip_Pr_ReturnCard");
            Db.ClearParameters();
            return true;
        }

        /// <summary>
        /// 登记POS (SavePosResponse: 0 加载, 1 添加): a machine already registered in the branch keeps its
        /// POS号 (0); a new one gets the POS号 asked for, or the next free one when another machine holds
        /// it (1). POSId2 is the POS号 the till is to use.
        /// </summary>
        public static int SavePos(string BranchId, string POSId, string MachineName, string LoginIp, out string POSId2)
        {
            POSId2 = SearchPos(BranchId, LoginIp);
            if (POSId2 != "")
            {
                return 0;
            }
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("POSId", POSId);
            List<string> used = new List<string>();
            foreach (DataRow row in Db.GetTable("select POSId from POS where BranchId=@BranchId").Rows)
            {
                used.Add(BaseUtil.VarToStr(row["POSId"]).Trim());
            }
            POSId2 = NextFreePosId(POSId, used);
            Db.AddStrP("POSId", POSId2);
            Db.AddStrP("MachineName", MachineName);
            Db.AddStrP("LoginIP", LoginIp);
            Db.Exec("insert into POS(BranchId,POSId,MachineName,LoginIP) values(@BranchId,@POSId,@MachineName,@LoginIP)");
            Db.ClearParameters();
            return 1;
        }

        /// <summary>
        /// 按微信标识查营业员, in OperatorEntity's columns (as OperatorDAO.SearchByWeixinId on the POS).
        /// </summary>
        public static DataTable SearchOperatorByWeixinId(string WeixinId)
        {
            Db.ClearParameters();
            Db.AddStrP("WeixinId", WeixinId);
            DataTable dt = Db.GetTable(@"select Id as OperatorId,Name,Status,BranchId,Password,SuperGrantFlag,SubordinateGrantFlag,ParticularGrantFlag,CashierGrant,
                DiscountRate,RequireValidateMacAddr,RoleId,DiscountAmt,SheetDiscountAmtRate,DiscountAmtFlag,CashierFlag,SalesmanFlag,Mobile as mobile,EvtatixReturnPwd,
                WeixinId,WeixinPhoto,PurchasePriceFlag,HideCostPriceFlag,HideDeliveryPriceFlag,HideSalesPriceFlag from Operator where WeixinId=@WeixinId");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// POS号 registered for this branch and machine address (POS.LoginIP), "" when none.
        /// </summary>
        public static String SearchPos(string BranchId, string LoginIp)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", BranchId);
            Db.AddStrP("LoginIP", LoginIp);
            string posId = BaseUtil.VarToStr(Db.GetScalar("select top 1 POSId from POS where BranchId=@BranchId and LoginIP=@LoginIP order by FlowId"));
            Db.ClearParameters();
            return posId;
        }

        /// <summary>
        /// 补打小票的单据查找, as RetailDao.RePrintSheet on the POS: retail sheets (Type 0, 3 for SheetSource 2;
        /// returns only when IsHasReturnRetail) and member recharges (Type 1) of the branch, newest first.
        /// OnlineOrder is 1 for a sheet of the online shop (O2oOrderno), and IsOnlineOrder keeps only those;
        /// a recharge has no till, so POSId narrows the retail sheets.
        /// </summary>
        public static DataSet SearchRetailByPrint(string SheetId, string BeginDate, string EndDate, string BranchNo, bool IsHasReturnRetail, string OperId, string SheetType, bool IsOnlineOrder, string POSId)
        {
            string k = IsHasReturnRetail ? "" : " and SellWay!='B'";
            string sql = @"select T1.*,T2.Name as OperName from (
                select Id,0 as Type,VipId,Amount,OperId,OperDate,BranchId,PosId,case when isnull(O2oOrderno,'')='' then 0 else 1 end as OnlineOrder
                from Retail where isnull(SheetSource,'')!='2'" + k + @"
                union
                select Id,1 as Type,VipId,PayAmt as Amount,OperId,OperDate,BranchId,null as PosId,0 as OnlineOrder from VipRecharge
                union
                select Id,3 as Type,VipId,Amount,OperId,OperDate,BranchId,PosId,case when isnull(O2oOrderno,'')='' then 0 else 1 end as OnlineOrder
                from Retail where SheetSource='2'" + k + @"
                ) as T1 inner join Operator T2 on T1.OperId=T2.Id where 1=1";
            Db.ClearParameters();
            if (!string.IsNullOrEmpty(SheetId)) { Db.AddStrP("SheetId", SheetId); sql += " and T1.Id=@SheetId"; }
            if (!string.IsNullOrEmpty(BranchNo)) { Db.AddStrP("BranchId", BranchNo); sql += " and T1.BranchId=@BranchId"; }
            if (!string.IsNullOrEmpty(OperId)) { Db.AddStrP("OperId", OperId); sql += " and T1.OperId=@OperId"; }
            if (!string.IsNullOrEmpty(SheetType)) { Db.AddIntP("Type", BaseUtil.VarToInt(SheetType)); sql += " and T1.Type=@Type"; }
            if (!string.IsNullOrEmpty(BeginDate)) { Db.AddStrP("StartTime", BeginDate); sql += " and T1.OperDate>=@StartTime"; }
            if (!string.IsNullOrEmpty(EndDate)) { Db.AddStrP("EndTime", EndDate); sql += " and T1.OperDate<=@EndTime"; }
            if (!string.IsNullOrEmpty(POSId)) { Db.AddStrP("PosId", POSId); sql += " and (T1.Type=1 or T1.PosId=@PosId)"; }
            if (IsOnlineOrder) { sql += " and T1.OnlineOrder=1"; }
            DataSet ds = Db.GetDateSetByText(sql + " order by T1.OperDate desc");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 退货查原单: the lines of the retail sheet with what was already returned against it (the B sheets
        /// naming it as VoucherId), as RetailDao.searchReturnRetail reads them on the POS, here over the
        /// server's sheets (those of every till); a sheet paid by 'S' gives none. The server's lines keep
        /// no weight (ActualWeight null); StorageId is not used, as on the POS.
        /// </summary>
        public static DataSet SearchReturnRetail(string RetailId, string StorageId)
        {
            Db.ClearParameters();
            Db.AddStrP("RetailId", RetailId);
            DataSet ds = Db.GetDateSetByText(@"select A.SellWay,A.VipId,A.Amount,A.IntegralFlow,B.FlowId,B.UnitFactor
                ,case when E.FlowId is null then '0' else '1' end as IsItemBarcodeUnit,C.Id as ItemId
                ,case when E.Barcode is null then C.Name else case when E.BarcodeName='' then C.Name+'('+F.Name+')' else E.BarcodeName end end as ItemName
                ,case when B.Barcode is null then C.Barcode else B.Barcode end as Barcode,case when E.Barcode is null then D.Name else F.Name end as UnitName
                ,B.FreshNeedWeighing,null as ActualWeight,B.ActualQty
                ,(select sum(RetailEntry.ActualQty) from RetailEntry,Retail where Retail.Id=RetailEntry.SheetId and Retail.VoucherId=@RetailId
                    and RetailEntry.ItemId=C.Id and RetailEntry.Barcode=B.Barcode and Retail.SellWay='B') as ReturnActualQty
                ,(select count(*) from RetailPay where SheetId=A.Id and PayWay='E') as isHasVip
                ,B.OriginalPrice,B.ActualPrice,G.Id as AssistantId,G.Name as AssistantName,B.PickUpType,C.POSSwapFlag,C.POSDiscountFlag,C.POSBargainingFlag
                ,B.PromotionSheet,B.AllPromotionSheet,B.ComboFlag,B.ComboItemSequence,B.ComboItemId
                ,(select top 1 1 from Retail where SellWay='F' and VoucherId=@RetailId) as IsReturnAmt,'' as IndentState,B.PromotionFlag,A.SheetSource,B.SubAmt,B.ItemIntegral
                ,(select sum(RetailEntry.SubAmt) from RetailEntry,Retail where Retail.Id=RetailEntry.SheetId and Retail.VoucherId=@RetailId
                    and RetailEntry.ItemId=C.Id and RetailEntry.Barcode=B.Barcode and Retail.SellWay='B') as ReturnSubAmt
                from Retail A inner join RetailEntry B on A.Id=B.SheetId inner join Item C on B.ItemId=C.Id inner join Unit D on C.UnitId=D.Id
                left join ItemBarcodeUnit E on B.ItemId=E.ItemId and B.Barcode=E.Barcode left join Unit F on E.UnitId=F.Id
                left join Operator G on B.AssistantId=G.Id
                where A.Id=@RetailId and A.Id not in (select SheetId from RetailPay where PayWay='S')");
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// 收银员验证: the operator's id when id and password match, else "".
        /// </summary>
        public static string SelectOperId(string OperId, string Password)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", OperId);
            Db.AddStrP("Password", Password);
            string id = BaseUtil.VarToStr(Db.GetScalar("select Id from Operator where Id=@Id and Password=@Password"));
            Db.ClearParameters();
            return id;
        }

        /// <summary>
        /// 服务器账套版本标识: SysSetting System_MultiVersion_Ident (as ShopSheetServ.GetSqlMultiVersionService).
        /// </summary>
        public static string ServerMultiVersion_Type()
        {
            return SysSettingValue("System_MultiVersion_Ident");
        }

        /// <summary>
        /// 更新订单状态, 并记下各行已完成数量 (as RetailIndentDao.UpdateIndentState)
        /// </summary>
        public static void UpdateIndentState(string Id, string State, RetailEntity entity)
        {
            Db.ClearParameters();
            Db.AddStrP("State", State);
            Db.AddStrP("Id", Id);
            Db.Exec("update RetailIndent set State=@State,PickUpDate=getdate() where Id=@Id update RetailIndentEntry set lastFinishQty=ActualQty where SheetId=@Id");
            Db.ClearParameters();
        }

        /// <summary>
        /// 修改密码 only when the old one matches: the rows changed (0 for a wrong password).
        /// </summary>
        public static int UpdatePwd(string operId, string OldPwd, string NewPwd)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", operId);
            Db.AddStrP("OldPwd", OldPwd);
            Db.AddStrP("NewPwd", NewPwd);
            int rows = Db.Exec("update Operator set Password=@NewPwd where Id=@Id and Password=@OldPwd");
            Db.ClearParameters();
            return rows;
        }

        /// <summary>
        /// 返款状态 (o2o): the online return order ReturnAmtIdNum refunded, its PayFlag set as updatePayment sets it.
        /// </summary>
        public static void UpdateStateByReturnId(string ReturnAmtIdNum)
        {
            updatePayment(ReturnAmtIdNum);
        }

        /// <summary>
        /// 会员人脸标识 (Vip.FaceId, VipMEntity.FaceId).
        /// </summary>
        public static bool UpdateVipFaceId(string vipId, string faceId)
        {
            Db.ClearParameters();
            Db.AddStrP("FaceId", faceId);
            Db.AddStrP("Id", vipId);
            int rows = Db.Exec("update Vip set FaceId=@FaceId where Id=@Id");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// 更换会员照片: the picture str for the card's photo rows.
        /// </summary>
        public static bool UpdateVipPhotoInfo(VipPhotoEntity vipPhoto, byte[] str)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipPhoto.VipId);
            Db.AddPBlob("VipPhoto", str);
            Db.AddStrP("Memo", vipPhoto.Memo);
            int rows = Db.Exec("update VipPhoto set VipPhoto=@VipPhoto,Memo=@Memo where VipId=@VipId");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// POS上传的外卖设置: the row of its branch and POS号 takes the values sent (the columns the web
        /// page alone keeps stay as they are); a new row, under a new UniquenessStr, when there is none.
        /// </summary>
        public static bool UpLoadEvtatixBranchSet(EvtatixBranchSetEntity evtatixBranchSet)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", evtatixBranchSet.BranchId ?? "");
            Db.AddStrP("POSId", evtatixBranchSet.POSId ?? "");
            Db.AddStrP("EvtatixCustID", evtatixBranchSet.EvtatixCustID);
            Db.AddStrP("EvtatixCustKey", evtatixBranchSet.EvtatixCustKey);
            Db.AddStrP("EvtatixReturnKey", evtatixBranchSet.EvtatixReturnKey);
            Db.AddStrP("EvtatixBranchId", evtatixBranchSet.EvtatixBranchId);
            Db.AddStrP("EvtatixProxyIP", evtatixBranchSet.EvtatixProxyIP);
            Db.AddStrP("EvtatixProxyPort", evtatixBranchSet.EvtatixProxyPort);
            Db.AddStrP("EvtatixDefaultType", evtatixBranchSet.EvtatixDefaultType);
            Db.AddStrP("EvtatixShowUnCheap", evtatixBranchSet.EvtatixShowUnCheap);
            Db.AddStrP("EvtatixTakeOut", evtatixBranchSet.EvtatixTakeOut);
            Db.AddStrP("UniquenessStr", Guid.NewGuid().ToString());
            int rows = Db.Exec(@"if exists(select 1 from EvtatixBranchSet where BranchId=@BranchId and isnull(POSId,'')=@POSId)
                update EvtatixBranchSet set EvtatixCustID=@EvtatixCustID,EvtatixCustKey=@EvtatixCustKey,EvtatixReturnKey=@EvtatixReturnKey,
                    EvtatixBranchId=@EvtatixBranchId,EvtatixProxyIP=@EvtatixProxyIP,EvtatixProxyPort=@EvtatixProxyPort,EvtatixDefaultType=@EvtatixDefaultType,
                    EvtatixShowUnCheap=@EvtatixShowUnCheap,EvtatixTakeOut=@EvtatixTakeOut
                where BranchId=@BranchId and isnull(POSId,'')=@POSId
            else
                insert into EvtatixBranchSet(UniquenessStr,BranchId,POSId,EvtatixCustID,EvtatixCustKey,EvtatixReturnKey,EvtatixBranchId,EvtatixProxyIP,
                    EvtatixProxyPort,EvtatixDefaultType,EvtatixShowUnCheap,EvtatixTakeOut)
                values(@UniquenessStr,@BranchId,@POSId,@EvtatixCustID,@EvtatixCustKey,@EvtatixReturnKey,@EvtatixBranchId,@EvtatixProxyIP,
                    @EvtatixProxyPort,@EvtatixDefaultType,@EvtatixShowUnCheap,@EvtatixTakeOut)");
            Db.ClearParameters();
            return rows > 0;
        }

        /// <summary>
        /// POS上传的快捷栏 (分类/商品显示区): they take the place of those kept, in one transaction, as
        /// SysSettingDao.InsertItemOrClsDisplayALL does on the POS; no list leaves them as they are.
        /// </summary>
        public static bool UpLoadItemOrClsDisplay(List<ItemOrClsDisplay> listUpload)
        {
            if (listUpload == null)
            {
                return true;
            }
            try
            {
                Db.BeginTrans();
                Db.ClearParameters();
                Db.Exec("delete from ItemOrClsDisplay");
                foreach (ItemOrClsDisplay display in listUpload)
                {
                    Db.ClearParameters();
                    Db.AddStrP("DispalyType", display.DispalyType);
                    Db.AddStrP("OrginType", display.OrginType);
                    Db.AddStrP("Id", display.Id);
                    Db.AddStrP("Barcode", display.Barcode);
                    Db.Exec("insert into ItemOrClsDisplay(DispalyType,OrginType,Id,Barcode) values(@DispalyType,@OrginType,@Id,@Barcode)");
                }
                Db.CommitTrans();
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
            return true;
        }

        /// <summary>
        /// 上传POS版本: POS.PosVersion of the till.
        /// </summary>
        public static void UpLoadPosVersion(string branchId, string posId, string currentVersion)
        {
            Db.ClearParameters();
            Db.AddStrP("PosVersion", currentVersion);
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("POSId", posId);
            Db.Exec("update POS set PosVersion=@PosVersion where BranchId=@BranchId and POSId=@POSId");
            Db.ClearParameters();
        }

        /// <summary>
        /// POS上传的系统参数 (those its SysSettingDao.GetUpLoadSysSetting marks IsCanUpLoad): each one takes
        /// the values of the setting of its id, or is added, marked for download to the tills, in one
        /// transaction.
        /// </summary>
        public static bool UpLoadSysSetting(List<SysSettingEntity> listUpload)
        {
            try
            {
                Db.BeginTrans();
                foreach (SysSettingEntity setting in listUpload)
                {
                    Db.ClearParameters();
                    Db.AddStrP("Id", (setting.Id ?? "").Trim());
                    Db.AddStrP("Name", setting.Name);
                    Db.AddStrP("Value", setting.Value);
                    Db.AddStrP("ModifiableFlag", setting.ModifiableFlag);
                    Db.AddStrP("Description", setting.Description);
                    Db.Exec(@"if exists(select 1 from SysSetting where Id=@Id)
                        update SysSetting set Name=@Name,Value=@Value,ModifiableFlag=@ModifiableFlag,Description=@Description,IsCanUpLoad='1' where Id=@Id
                    else
                        insert into SysSetting(Id,Name,Value,ModifiableFlag,Description,IsCanUpLoad) values(@Id,@Name,@Value,@ModifiableFlag,@Description,'1')");
                }
                Db.CommitTrans();
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
            return true;
        }

        /// <summary>
        /// 增量下载: the rows changed after flowId, through the data's WCF_Pr_Get_ procedure, as
        /// ShopSheetServ.GetPromotion, GetItemTare and GetItemCombine fetch theirs (@FlowId, @BranchId
        /// where the data is per branch, @MaxFlowId out: the flow id to ask from next time).
        /// </summary>
        private static DataSet GetFlowData(string procName, int flowId, out int maxFlowId, string branchId)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", branchId);
            return RunFlowProc(procName, flowId, out maxFlowId);
        }

        private static DataSet GetFlowData(string procName, int flowId, out int maxFlowId)
        {
            Db.ClearParameters();
            return RunFlowProc(procName, flowId, out maxFlowId);
        }

        private static DataSet RunFlowProc(string procName, int flowId, out int maxFlowId)
        {
            Db.AddIntP("FlowId", flowId);
            Db.AddIntPOut("MaxFlowId");
            DataSet ds = Db.GetDateSetBySql(procName);
            maxFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            Db.ClearParameters();
            return ds;
        }

        /// <summary>
        /// A card status change through its procedure (@VipId, @OperId, @BranchId, @Reason), as the
        /// web app's VipLostStatus/VipDeleteLostStatus run them.
        /// </summary>
        private static bool ExecVipStatusProc(string procName, string vipId, string operId, string branchId, string reason)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            Db.AddStrP("OperId", operId);
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("Reason", reason);
            Db.ExecByOracle(procName);
            Db.ClearParameters();
            return true;
        }

        /// <summary>
        /// 会员资料 in VipMEntity's columns: the Vip row with its class, branch and status names (the
        /// joins of PelmeRa.Model.VipM). where compares a column with @Key.
        /// </summary>
        private static DataTable GetVipRows(string where, string key)
        {
            Db.ClearParameters();
            Db.AddStrP("Key", key);
            DataTable dt = Db.GetTable(@"select a.*,b.Name as VipClsName,b.VipClsCardFlag,c.Name as BranchName,
                (case isnull(a.Status,'0') when '0' then '未制卡' when '1' then '未发卡' when '2' then '正常'
                 when '3' then '无效' when '4' then '挂失' when '5' then '回收' end) as StatusName
                from Vip a left join VipCls b on b.Id=a.VipClsId left join Branch c on c.Id=a.BranchId where " + where);
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// The POS号 asked for when no other till of the branch holds it, else the next number not in
        /// use, as wide as the one asked for ("01" taken: "02").
        /// </summary>
        private static string NextFreePosId(string asked, List<string> used)
        {
            string id = (asked ?? "").Trim();
            int n = BaseUtil.VarToInt(id);
            while (id == "" || used.Contains(id))
            {
                n++;
                id = n.ToString().PadLeft(Math.Max((asked ?? "").Trim().Length, 2), '0');
            }
            return id;
        }

        /// <summary>系统参数的值 (SysSetting.Value), "" when the setting is not there.</summary>
        private static string SysSettingValue(string id)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", id);
            string value = BaseUtil.VarToStr(Db.GetScalar("select Value from SysSetting where Id=@Id"));
            Db.ClearParameters();
            return value;
        }

        /// <summary>A search parameter the POS sent, "" when it sent none.</summary>
        private static string ParamOf(Dictionary<string, string> searchParam, string key)
        {
            string value;
            return searchParam != null && searchParam.TryGetValue(key, out value) ? value : "";
        }

        /// <summary>The branch and its POS storages (Property 9), as the POS's shift reports take them.</summary>
        private const string ShiftBranchIn = "BranchId in (select Id from Branch where Id=@BranchId or (ParentId=@BranchId and Property='9'))";

        /// <summary>
        /// The sums of GetSaleSum and GetSaleSumByAssistant (RetailDao's on the POS), the operator joined by
        /// operJoin; SQLite's integer casts are 64-bit, hence bigint.
        /// </summary>
        private static DataTable SaleSum(string nameColumn, string operJoin, string cashierId, string beginDate, string endDate, string branchId)
        {
            Db.ClearParameters();
            Db.AddStrP("BeginDate", string.IsNullOrEmpty((beginDate ?? "").Trim()) ? "2000-01-01" : beginDate);
            Db.AddStrP("EndDate", string.IsNullOrEmpty((endDate ?? "").Trim()) ? DateTime.Today.ToString("yyyy-MM-dd") : endDate);
            string sql = "select Retail.BranchId as BranchId,Branch.Name as BranchName,rtrim(Operator.Id) as CashierID,rtrim(Operator.Name) as " + nameColumn + @"
                ,cast(sum((case Retail.SellWay when 'A' then 1.00 else 0 end)*RetailEntry.ActualQty*1000) as bigint)/1000.000 as SalesQty
                ,cast(sum((case Retail.SellWay when 'A' then 1.00 else 0 end)*RetailEntry.SubAmt*100) as bigint)/100.00 as SalesAmt
                ,cast(sum((case Retail.SellWay when 'B' then -1.00 when 'F' then -1 else 0 end)*RetailEntry.ActualQty*1000) as bigint)/1000.000 as ReturnQty
                ,cast(sum((case Retail.SellWay when 'B' then -1.00 when 'F' then -1 else 0 end)*RetailEntry.SubAmt*100) as bigint)/100.00 as ReturnAmt
                ,cast(sum((case Retail.SellWay when 'C' then 1.00 else 0 end)*RetailEntry.ActualQty*1000) as bigint)/1000.000 as PresentQty
                ,cast(sum((case when Retail.SellWay in ('A','B','C','F') then 1.00 else 0 end)*RetailEntry.ActualQty*1000) as bigint)/1000.000 as SubQty
                ,cast(sum((case when Retail.SellWay in ('A','B','C','F') then 1.00 else 0 end)*RetailEntry.SubAmt*100) as bigint)/100.00 as SubAmt
                from Retail inner join RetailEntry on Retail.Id=RetailEntry.SheetId inner join Branch on Retail.BranchId=Branch.Id
                inner join Item on RetailEntry.ItemId=Item.Id inner join Operator on " + operJoin + @"
                where Retail.DutyTime between @BeginDate and @EndDate";
            if (!string.IsNullOrEmpty((branchId ?? "").Trim()))
            {
                Db.AddStrP("BranchId", branchId.Trim());
                sql += " and ltrim(rtrim(Retail.BranchId))=@BranchId";
            }
            if (!string.IsNullOrEmpty((cashierId ?? "").Trim()))
            {
                Db.AddStrP("CashierId", cashierId.Trim());
                sql += " and (Retail.OperId like '%'+@CashierId+'%' or Operator.Name like '%'+@CashierId+'%')";
            }
            DataTable dt = Db.GetTable(sql + " group by Retail.BranchId,Branch.Name,rtrim(Operator.Id),rtrim(Operator.Name)");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// The POS's payments with their currency ("ARMB", "GUSD", ...), as its PaymentDao.loadPayMent lists
        /// them for the shift reports: foreign currencies go with payment 'G' only.
        /// </summary>
        private static List<string> PosPayIds()
        {
            Db.ClearParameters();
            List<string> ids = new List<string>();
            foreach (DataRow row in Db.GetTable(@"select rtrim(a.Id)+isnull(rtrim(b.Id),'RMB') as PayId from Payment a
                left join Currency b on a.Id='G' and b.Id<>'RMB' where a.PosFlag='1' order by a.orderNum").Rows)
            {
                ids.Add(BaseUtil.VarToStr(row["PayId"]));
            }
            return ids;
        }

        /// <summary>
        /// The per-payment columns of the POS's shift reports (prefix + pay id): amt summed where payKey is
        /// the pay id, less twice the change rows (sellWay 'D') when sellWay is given. The ids go in as
        /// @{prefix}Pay0..., so that several sets can share one batch; those named in skip get no column.
        /// </summary>
        private static string PaySums(List<string> payIds, string prefix, string payKey, string sellWay, string amt, string skip)
        {
            string sums = "";
            for (int i = 0; i < payIds.Count; i++)
            {
                if (skip.Contains("'" + payIds[i] + "'"))
                {
                    continue;
                }
                Db.AddStrP(prefix + "Pay" + i, payIds[i]);
                sums += string.Format(",sum(case when {0}=@{3}Pay{1} then {2} else 0 end)", payKey, i, amt, prefix)
                    + (sellWay == null ? "" : string.Format("-2*sum(case when {0}='D' and {1}=@{4}Pay{2} then {3} else 0 end)", sellWay, payKey, i, amt, prefix))
                    + " as [" + prefix + payIds[i].Replace("]", "") + "]";
            }
            return sums;
        }

        /// <summary>The ids of a list the POS sends (',' or ';' separated), trimmed, each once, empty ones left out.</summary>
        private static List<string> SplitIds(string ids)
        {
            return (ids ?? "").Split(',', ';').Select(i => i.Trim()).Where(i => i != "").Distinct().ToList();
        }

        /// <summary>
        /// Adds one parameter per value (@prefix0, @prefix1, ...) and gives their names for an "in (...)".
        /// </summary>
        private static string InParams(string prefix, IEnumerable<string> values)
        {
            List<string> names = new List<string>();
            foreach (string value in values)
            {
                Db.AddStrP(prefix + names.Count, value);
                names.Add("@" + prefix + names.Count);
            }
            return names.Count == 0 ? "''" : string.Join(",", names);
        }

        /// <summary>value as UTF-8 JSON, for the members that answer a Stream.</summary>
        private static Stream JsonStream(object value)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
        }
    }
}
