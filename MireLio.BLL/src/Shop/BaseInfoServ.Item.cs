using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Quanerel.Core;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;

namespace MireLio.BLL.Shop
{
    /// <summary>BaseInfoServ: items, item classes, price tags, pictures.</summary>
    public partial class BaseInfoServ
    {
        /// <summary>
        /// 价签单商品: the lines of the branch's approved price-tag sheets (PriceTag/PriceTagEntry, as
        /// the web app's PriceTagController saves them) of type specFlag made on the day SpecDate,
        /// each with its print count, in the label columns (see PriceTagRows) as a GB2312 XML stream.
        /// </summary>
        public static Stream GetBarcodeItemListByParame(string operId, string branchId, string specFlag, string SpecDate)
        {
            Db.ClearParameters();
            Db.AddStrP("SpecFlag", specFlag);
            Db.AddDateP("SpecDate", BaseUtil.VarToDate(SpecDate).Date);
            DataTable dt = PriceTagRows("convert(varchar(20),e.PrintNum)", "e.Barcode", "''",
                "PriceTagEntry e inner join PriceTag t on t.Id=e.SheetId inner join Item i on i.Id=e.ItemId",
                "t.Type=@SpecFlag and t.BranchId=@BranchId and t.ApproveFlag='1' and datediff(day,t.OperDate,@SpecDate)=0", branchId);
            return XmlStream(dt, "PriceTag");
        }

        /// <summary>
        /// 零售单下载标打印, RetailDao.GetBarcodePrintData of the POS over the server's sheets: a label line
        /// (tab-separated, see PriceTagLine) for each line of the branch's retail sheet sheetId whose
        /// item is in itemIdList (the POS's quoted list, 'A','B'); item_other3 is the sheet number's
        /// last four characters.
        /// </summary>
        public static string GetBarcodePrintDataBrServices(string itemIdList, string branchId, string sheetId)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", sheetId);
            string items = InParams("Item", (itemIdList ?? "").Split(',').Select(s => s.Trim().Trim('\'').Replace("''", "'")));
            string sheetNo = sheetId.Length > 4 ? sheetId.Substring(sheetId.Length - 4, 4) : sheetId;
            DataTable dt = PriceTagRows("convert(varchar(20),b.ActualQty)", "b.Barcode", "@SheetNo",
                "Retail a inner join RetailEntry b on b.SheetId=a.Id inner join Item i on i.Id=b.ItemId",
                "a.BranchId=@BranchId and a.Id=@SheetId and b.ItemId in (" + items + ")", branchId, sheetNo);
            return PriceTagText(dt);
        }

        /// <summary>
        /// 散装商品盘点的库存, as the web app's BulkItemStocktakingController fills a line: each item's
        /// stock of the day through Bi_Pr_Select_BulkItemStock (last count, in, out; cost price the
        /// stock amount over the stock quantity when both are above 0), then its actual quantity
        /// (counted × factor), sold quantity (last + in − out − actual) and retail amount. A component
        /// of a counted bulk item that is not counted itself gets a message, as the web app's approval
        /// gives it.
        /// </summary>
        public static List<BulkItemStocktakingEntryEntity> GetBulkItemStocktInfo(string operId, string branchId, List<BulkItemStocktakingEntryEntity> bulkItems, DateTime OperDate, ref List<string> messages)
        {
            foreach (BulkItemStocktakingEntryEntity e in bulkItems)
            {
                Db.ClearParameters();
                Db.AddStrP("ItemId", e.ItemId);
                Db.AddStrP("BranchId", branchId);
                Db.AddStrP("OperDate", OperDate.ToString("yyyy-MM-dd"));
                DataSet ds = Db.GetDateSet("Bi_Pr_Select_BulkItemStock");
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    e.LastQty = BaseUtil.VarToFloat(row["StocktakingQty"]);
                    e.InQty = BaseUtil.VarToFloat(row["InQty"]);
                    e.OutQty = BaseUtil.VarToFloat(row["OutQty"]);
                    double stockAmt = BaseUtil.VarToFloat(row["StockAmt"]), stockQty = BaseUtil.VarToFloat(row["StockQty"]);
                    if (stockAmt > 0 && stockQty > 0)
                    {
                        e.CostPrice = stockAmt / stockQty;
                    }
                }
                e.ActualQty = e.StocktakingQty * e.UnitFactor;
                e.SaleQty = e.LastQty + e.InQty - e.OutQty - e.ActualQty;
                e.RetailAmt = e.RetailPrice * e.SaleQty;
            }
            if (bulkItems.Count > 0)
            {
                Db.ClearParameters();
                string ids = InParams("Item", bulkItems.Select(e => (e.ItemId ?? "").Trim()));
                foreach (DataRow row in Db.GetTable("select BulkItemId,ItemId from BulkItemEntry where BulkItemId in (select BulkItemId from BulkItemEntry where ItemId in ("
                    + ids + ")) and ItemId not in (" + ids + ")").Rows)
                {
                    messages.Add(string.Format("散装商品[{0}]的成分[{1}]没有盘点;", BaseUtil.VarToStr(row["BulkItemId"]).Trim(), BaseUtil.VarToStr(row["ItemId"]).Trim()));
                }
            }
            Db.ClearParameters();
            return bulkItems;
        }

        /// <summary>
        /// 手机端分类商品: the items of the class and its sub-classes (class codes begin with their parent's), one page at a time (see MobileItems).
        /// </summary>
        public static DataTable GetClsToItemList(string ItemClsId, string operId, string Page)
        {
            Db.ClearParameters();
            Db.AddStrP("ItemClsId", (ItemClsId ?? "").Trim());
            return MobileItems("", "i.ItemClsId like @ItemClsId+'%'", "i.Id", operId, BaseUtil.VarToInt(Page));
        }

        /// <summary>
        /// 商品图片 of the items named in files (ItemPic, the picture itself and its path, as APPServ.SaveItemPic
        /// writes it), in ItemPicEntity's columns with Func '0' (merge); no names, no rows.
        /// </summary>
        public static DataTable GetDownLoadPicture(List<string> files)
        {
            if (files == null || files.Count == 0)
            {
                return new DataTable();
            }
            Db.ClearParameters();
            DataTable dt = Db.GetTable("select FlowId,ItemId,ItemPicture,Memo,'0' as Func,HTMLPric as PicturePath from ItemPic where ItemId in ("
                + InParams("File", files) + ")");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 外卖估清: each take-out item (EVTATIXFlag) with the branch's stock and its take-out minimum stock
        /// (EVTATIXLimitStockQty); SoldOutFlag '1' where the stock is at or below it. Only while the head
        /// office keeps the take-out stock (setting EvtatixItemStockFlag, TakeOutItemController's 统一管理库存)
        /// is anything sold out.
        /// </summary>
        public static DataTable GetEvtatixFullOrSoldOutByBranchId(string branchId)
        {
            string soldOut = SysSettingValue("EvtatixItemStockFlag") == "1" ? EvtatixSoldOut : "1=0";
            Db.ClearParameters();
            Db.AddStrP("BranchId", branchId);
            DataTable dt = Db.GetTable(@"select rtrim(i.Id) as ItemId,i.Name as ItemName,isnull(s.StockQty,0) as StockQty,isnull(i.EVTATIXLimitStockQty,0) as EVTATIXLimitStockQty,
                case when " + soldOut + @" then '1' else '0' end as SoldOutFlag
                from Item i left join Stock s on s.ItemId=i.Id and s.BranchId=@BranchId where i.EVTATIXFlag='1' and i.ItemStatus<>'2' order by i.Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 送磅秤的生鲜商品 (ValuationFlag 1 or 2), as SendScaleServ.GetItemPluFromMssql reads them, with shelf
        /// life and unit, in the columns PrintPriceTagService.SendScaleStream reads; the branch's
        /// price, the special price in force; class (with its sub-classes), supplier and barcode (or
        /// item id) narrow it when given.
        /// </summary>
        public static DataTable GetFreshItemInfo(string BranchId, string ItemClsId, string SupplierId, string BarCode)
        {
            string where = "";
            Db.ClearParameters();
            if (!string.IsNullOrEmpty(ItemClsId))
            {
                Db.AddStrP("ItemClsId", ItemClsId.Trim());
                where += " and i.ItemClsId like @ItemClsId+'%'";
            }
            if (!string.IsNullOrEmpty(SupplierId))
            {
                Db.AddStrP("SupplierId", SupplierId.Trim());
                where += " and i.SupplierId=@SupplierId";
            }
            if (!string.IsNullOrEmpty(BarCode))
            {
                Db.AddStrP("BarCode", BarCode.Trim());
                where += " and (i.Barcode=@BarCode or i.Id=@BarCode)";
            }
            Db.AddStrP("BranchId", BranchId);
            DataTable dt = Db.GetTable(@"select rtrim(i.Barcode) as ItemScaleCode,rtrim(i.Id) as ItemId,rtrim(i.Barcode) as Barcode,i.Name,isnull(i.SubName,'') as SubName,
                isnull(i.ShelfLife,0) as ShelfLife,isnull(u.Name,'') as UnitName,isnull(ib.RetailPrice,i.RetailPrice) as Retailprice,
                isnull(sp.PromotionPrice,isnull(ib.RetailPrice,i.RetailPrice)) as PromotionPrice,i.ValuationFlag,rtrim(i.ItemClsId) as ItemClsId,c.Name as ItemclsName,
                rtrim(i.SupplierId) as SupplierId,s.Name as SupplierName
                from Item i inner join Supplier s on s.Id=i.SupplierId inner join ItemCls c on c.Id=i.ItemClsId left join Unit u on u.Id=i.UnitId
                left join ItemBranch ib on ib.ItemId=i.Id and ib.BranchId=@BranchId" + PromotionApply + @"
                where i.ValuationFlag in ('1','2')" + where + " order by i.Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// The same items: Type only tells the service a sheet's items (SheetNo) from these.
        /// </summary>
        public static DataTable GetFreshItemInfo(string BranchId, string ItemClsId, string SupplierId, string BarCode, string Type)
        {
            return GetFreshItemInfo(BranchId, ItemClsId, SupplierId, BarCode);
        }

        /// <summary>
        /// 手机端热销商品: the items most sold (sales sheets, SellWay A) in the last 30 days, most first, one page at a time.
        /// </summary>
        public static DataTable GetHotItemList(string Page, string operId)
        {
            Db.ClearParameters();
            return MobileItems(@" inner join (select e.ItemId,sum(e.ActualQty) as SaleQty from Retail r inner join RetailEntry e on e.SheetId=r.Id
                where r.SellWay='A' and r.OperDate>=dateadd(day,-30,getdate()) group by e.ItemId) h on h.ItemId=i.Id", "1=1", "h.SaleQty desc,i.Id", operId, BaseUtil.VarToInt(Page));
        }

        /// <summary>
        /// 商品属性 (flag 1: the items' six attributes Property1..6, those that have any), 故事导航 (flag 2:
        /// the recommended items on shelf with their pictures and text, ItemCommend) and, flag 3, the
        /// same for the fresh items taken by self pick-up (PickUpType set); a GB2312 XML stream.
        /// </summary>
        public static Stream GetItemAttributeList(string flag)
        {
            string sql;
            switch (flag)
            {
                case "1": sql = @"select rtrim(Id) as ItemId,Name,Property1,Property2,Property3,Property4,Property5,Property6 from Item
                    where isnull(Property1,'')+isnull(Property2,'')+isnull(Property3,'')+isnull(Property4,'')+isnull(Property5,'')+isnull(Property6,'')<>'' order by Id"; break;
                case "2": sql = "select rtrim(a.ItemId) as ItemId,b.Name,a.PicNames,a.ContentDetail from ItemCommend a inner join Item b on b.Id=a.ItemId where a.OnShelfFlag='1' order by a.ItemId"; break;
                case "3": sql = @"select rtrim(a.ItemId) as ItemId,b.Name,a.PicNames,a.ContentDetail from ItemCommend a inner join Item b on b.Id=a.ItemId
                    where a.OnShelfFlag='1' and b.ValuationFlag in ('1','2') and isnull(b.PickUpType,'0') not in ('','0') order by a.ItemId"; break;
                default: throw new ArgumentException("商品属性类型有误: " + flag, "flag");
            }
            Db.ClearParameters();
            return XmlStream(Db.GetTable(sql), "ItemAttribute");
        }

        /// <summary>
        /// 商品类别的级数 (setting Base_ItemCls_Levels, set at the system's first run).
        /// </summary>
        public static string GetItemClsLevels()
        {
            return SysSettingValue("Base_ItemCls_Levels");
        }

        /// <summary>
        /// 手机端显示的类别级别, as SetItemClsLevels keeps it (setting Mobile_ItemCls_Levels); "" when never set.
        /// </summary>
        public static string GetItemClsLevelsSet()
        {
            return SysSettingValue(MobileClsLevels);
        }

        /// <summary>
        /// 商品类别 of that level (ItemCls.Level), in their sort order.
        /// </summary>
        public static DataTable GetItemClsList(string ItemClsLevels)
        {
            Db.ClearParameters();
            Db.AddStrP("Level", ItemClsLevels);
            DataTable dt = Db.GetTable("select rtrim(Id) as Id,Name,rtrim(isnull(ParentId,'')) as ParentId from ItemCls where [Level]=@Level order by SortLevel,Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 单据的商品价格: the business price (ActualPrice) of Bi_Pr_Get_Item for the sheet type, branch and
        /// customer, as ItemBiz.ItemByProc asks it; without an item id the barcode finds the item through
        /// Bi_Pr_Get_ItemBarcodeUnitPrice, as ItemBarcodeUnitBiz does. 0 when either answers a message.
        /// </summary>
        public static double GetItemSalesPrice(string sheetType, string customerId, string branchId, string itemId, string barCode)
        {
            if (string.IsNullOrEmpty(itemId) && !string.IsNullOrEmpty(barCode))
            {
                Db.ClearParameters();
                Db.AddStrP("SheetType", sheetType);
                Db.AddStrP("OperId", "");
                Db.AddStrP("OperBranchId", "");
                Db.AddStrP("BranchId", branchId);
                Db.AddStrP("SupplierId", "");
                Db.AddStrP("CustomerId", customerId);
                Db.AddStrP("Barcode", barCode);
                Db.AddStrPOut("Message");
                DataSet unit = Db.GetDateSet("Bi_Pr_Get_ItemBarcodeUnitPrice");
                if (!BaseUtil.IsEmpty(Db.GetOutPValue("Message")) || unit.Tables.Count == 0 || unit.Tables[0].Rows.Count == 0)
                {
                    Db.ClearParameters();
                    return 0;
                }
                itemId = BaseUtil.VarToStr(unit.Tables[0].Rows[0]["ItemId"]);
            }
            Db.ClearParameters();
            Db.AddStrP("SheetType", sheetType);
            Db.AddStrP("OperId", "");
            Db.AddStrP("OperBranchId", "");
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("DestBranchId", null);
            Db.AddStrP("SupplierId", null);
            Db.AddStrP("CustomerId", customerId);
            Db.AddStrP("ItemId", itemId);
            Db.AddStrP("OptionId", null);
            Db.AddFloatP("ActualQty", 0);
            Db.AddStrP("VipClsId", null);
            Db.AddStrP("Mode", "");
            Db.AddStrP("InPutStr", "");
            Db.AddStrPOut("Message");
            DataSet ds = Db.GetDateSet("Bi_Pr_Get_Item");
            bool found = BaseUtil.IsEmpty(Db.GetOutPValue("Message")) && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
            Db.ClearParameters();
            return found ? BaseUtil.VarToFloat(ds.Tables[0].Rows[0]["ActualPrice"]) : 0;
        }

        /// <summary>
        /// 手机端新品: the items made (Item.OperDate) in the period Year names ("2019", "2019-05" or a day), newest first.
        /// </summary>
        public static DataTable GetLatelyItemList(string Year, string operId)
        {
            Db.ClearParameters();
            Db.AddStrP("Year", (Year ?? "").Trim());
            return MobileItems("", "convert(char(10),i.OperDate,120) like @Year+'%'", "i.OperDate desc,i.Id", operId, 0);
        }

        /// <summary>
        /// 优优AI识别的商品: the fresh items (ValuationFlag 1 or 2) in the form 016's KM_ScaleAutoGetItem sends
        /// them: plu_code "1" + item id, price in hundredths at the branch's price, price_type the
        /// valuation, the branch's stock, is_on 0 for a stopped item.
        /// </summary>
        public static DataTable GetObnoRioAIItem(string branchId)
        {
            Db.ClearParameters();
            Db.AddStrP("BranchId", branchId);
            DataTable dt = Db.GetTable(@"select '1'+rtrim(i.Id) as plu_code,i.Name as name,cast(isnull(s.StockQty,0) as int) as stock,
                cast(round(isnull(ib.RetailPrice,i.RetailPrice)*100,0) as int) as price,cast(i.ValuationFlag as int) as price_type,
                case i.ItemStatus when '2' then 0 else 1 end as is_on
                from Item i left join ItemBranch ib on ib.ItemId=i.Id and ib.BranchId=@BranchId left join Stock s on s.ItemId=i.Id and s.BranchId=@BranchId
                where i.ValuationFlag in ('1','2') order by i.Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// The price tags of kind specFlag (see GetPriceTagItemListALL) as of today, at the head office's prices.
        /// </summary>
        public static Stream GetPriceTagItemCBS(string specFlag)
        {
            return GetPriceTagItemListALL("", "", specFlag, DateTime.Today.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// 价签商品 by kind, at the branch's prices: 0 every item on sale, C those changed (ModifyDate) since
        /// SpecDate, B those made (OperDate) since, S those whose special price in force began since,
        /// F the fresh items; a GB2312 XML stream of the label columns.
        /// </summary>
        public static Stream GetPriceTagItemListALL(string operId, string branchId, string specFlag, string SpecDate)
        {
            string where;
            switch ((specFlag ?? "").ToUpper())
            {
                case "0": where = "1=1"; break;
                case "C": where = "i.ModifyDate>=@SpecDate"; break;
                case "B": where = "i.OperDate>=@SpecDate"; break;
                case "S": where = "sp.BeginDate>=@SpecDate"; break;
                case "F": where = "i.ValuationFlag in ('1','2')"; break;
                default: throw new ArgumentException("价签类型有误: " + specFlag, "specFlag");
            }
            Db.ClearParameters();
            Db.AddDateP("SpecDate", BaseUtil.VarToDate(SpecDate).Date);
            return XmlStream(PriceTagRows("'1'", "i.Barcode", "''", "Item i", where, branchId), "PriceTag");
        }

        /// <summary>
        /// 原因 of the kinds named by the digits in ReasonStr, each its dictionary (DictTable): 0 流程管理
        /// (Reason), 1 销售退单 (SalesReturn), 2 供应商退货 (PurchaseReturn), 3 仓库退货 (DeliveryReturn); Type is
        /// the digit. No kind, no rows.
        /// </summary>
        public static DataTable GetReturnReason(string ReasonStr)
        {
            string[] dicts = { "Reason", "SalesReturn", "PurchaseReturn", "DeliveryReturn" };
            List<string> parts = new List<string>();
            Db.ClearParameters();
            foreach (char kind in (ReasonStr ?? "").Where(c => c >= '0' && c <= '3').Distinct())
            {
                Db.AddStrP("Dict" + kind, dicts[kind - '0']);
                parts.Add("select '" + kind + "' as Type,OptionId as Id,OptionName as Name from DictTable where DictType=@Dict" + kind);
            }
            DataTable dt = parts.Count == 0 ? new DataTable() : Db.GetTable(string.Join(" union all ", parts) + " order by Type,Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 价签类型, the dictionary PriceTagDataType (Id, Name), as a GB2312 XML stream.
        /// </summary>
        public static Stream PriceTagDataType()
        {
            Db.ClearParameters();
            return XmlStream(Db.GetTable("select OptionId as Id,OptionName as Name from DictTable where DictType='PriceTagDataType' order by OptionId"), "PriceTagDataType");
        }

        /// <summary>
        /// Keeps the class level the phone shows (setting Mobile_ItemCls_Levels, added the first time).
        /// </summary>
        public static void SetItemClsLevels(string Levels)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", MobileClsLevels);
            Db.AddStrP("Value", (Levels ?? "").Trim());
            Db.Exec(@"if exists(select 1 from SysSetting where Id=@Id) update SysSetting set Value=@Value where Id=@Id
                else insert into SysSetting(Id,Name,Value) values(@Id,'手机端商品类别显示级别',@Value)");
            Db.ClearParameters();
        }

        /// <summary>
        /// 打印价签测试: the label line (as GetBarcodePrintDataBrServices gives it) of the branch's first item on sale, "" when none.
        /// </summary>
        public static string TestPrintPriceTag(string operId, string BranchId)
        {
            Db.ClearParameters();
            return PriceTagText(PriceTagRows("'1'", "i.Barcode", "''", "(select top 1 * from Item where ItemStatus in ('0','3') order by Id) i", "1=1", BranchId));
        }

        /// <summary>
        /// 发单时的估清: whether the take-out item is sold out at the branch once the order is taken
        /// (SoldOutFlag of GetEvtatixFullOrSoldOutByBranchId, read in one statement); never while the
        /// tills keep their own take-out stock.
        /// </summary>
        public static bool UpdateEvtatixItemStockFlag(string branchId, string itemId)
        {
            if (SysSettingValue("EvtatixItemStockFlag") != "1")
            {
                return false;
            }
            Db.ClearParameters();
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("ItemId", itemId);
            int soldOut = BaseUtil.VarToInt(Db.GetScalar("select case when " + EvtatixSoldOut
                + " then 1 else 0 end from Item i left join Stock s on s.ItemId=i.Id and s.BranchId=@BranchId where i.Id=@ItemId and i.EVTATIXFlag='1'"));
            Db.ClearParameters();
            return soldOut == 1;
        }

        /// <summary>The setting that keeps the class level the phone shows.</summary>
        private const string MobileClsLevels = "Mobile_ItemCls_Levels";

        /// <summary>A take-out item is sold out when the branch's stock is at or below its take-out minimum.</summary>
        private const string EvtatixSoldOut = "isnull(s.StockQty,0)<=isnull(i.EVTATIXLimitStockQty,0)";

        /// <summary>Items on one phone page (MobileItems).</summary>
        private const int MobilePageSize = 20;

        /// <summary>
        /// The retail special price in force for item i at @BranchId (sp.PromotionPrice, BeginDate, EndDate),
        /// the newest approved one, as SendScaleServ reads the specials ('ps').
        /// </summary>
        private const string PromotionApply = @"
                outer apply (select top 1 case e.PromotionFlag when '1' then e.ReferReatailPrice*e.Discount else e.PromotionPrice end as PromotionPrice,m.BeginDate,m.EndDate
                    from Promotion m inner join PromotionEntry e on m.Id=e.SheetId where e.ItemId=i.Id and m.Type='ps' and m.ApproveFlag='1' and m.EffectFlag='1'
                    and getdate() between m.BeginDate and m.EndDate and (m.BranchFlag='0' or charindex(','+rtrim(@BranchId)+',',m.BranchId)>0) order by m.OperDate desc) sp";

        /// <summary>
        /// 手机端商品 in the phone's columns: the operator's branch price and delivery price, the picture's
        /// path; join and where (over Item i) pick them, order sorts them; page (from 1) takes
        /// MobilePageSize rows, page 0 all.
        /// </summary>
        private static DataTable MobileItems(string join, string where, string order, string operId, int page)
        {
            Db.AddStrP("OperId", operId);
            string sql = "select * from (select row_number() over(order by " + order + @") as RowNo,rtrim(i.Id) as ItemId,i.Name as ItemName,i.Barcode,i.Size,
                u.Name as UnitName,c.Name as ItemClsName,isnull(ib.RetailPrice,i.RetailPrice) as RetailPrice,isnull(ib.DeliveryPrice,i.DeliveryPrice) as DeliveryPrice,
                isnull(p.HTMLPric,'') as PicturePath
                from Item i" + join + @" left join Unit u on u.Id=i.UnitId left join ItemCls c on c.Id=i.ItemClsId
                left join ItemBranch ib on ib.ItemId=i.Id and ib.BranchId=(select BranchId from Operator where Id=@OperId)
                outer apply (select top 1 HTMLPric from ItemPic where ItemId=i.Id order by FlowId desc) p
                where i.ItemStatus<>'2' and " + where + ") t";
            if (page > 0)
            {
                Db.AddIntP("From", (page - 1) * MobilePageSize + 1);
                Db.AddIntP("To", page * MobilePageSize);
                sql += " where RowNo between @From and @To";
            }
            DataTable dt = Db.GetTable(sql + " order by RowNo");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// 价签数据, the label columns of the POS's RetailDao.GetBarcodePrintData over the server's tables:
        /// items i from the from clause matching where (on sale, ItemStatus 0 or 3), qty as item_num, the
        /// barcode as item_subno (its unit's name and prices where it is a unit barcode), prices of
        /// the branch: unit barcode of the branch, unit barcode, branch, item, the first not 0; the
        /// special price in force (PromotionApply); per 斤, halved, for a kg unit under
        /// PriceTag_ChangeJin '1'; item_other3 the value of other3 (@SheetNo).
        /// </summary>
        private static DataTable PriceTagRows(string qty, string barcode, string other3, string from, string where, string branchId, string sheetNo = "")
        {
            Db.AddStrP("BranchId", branchId);
            Db.AddStrP("SheetNo", sheetNo);
            DataTable dt = Db.GetTable("select '1' as prt_flag," + qty + " as item_num,rtrim(i.Id) as item_no," + barcode + @" as item_subno,
                left(case when rtrim(ibu.BarcodeName) is null then i.Name when rtrim(ibu.BarcodeName)='' then i.Name+isnull(u2.Name,'') else ibu.BarcodeName end,20) as item_name,
                case when p.Div=2 then N'斤' else isnull(n.UnitName,'') end as unit_no,
                isnull(sp.PromotionPrice,p.RetailPrice)/p.Div as spec_price,p.RetailPrice/p.Div as sale_price,p.VipPrice/p.Div as vipspec_price,p.VipPrice/p.Div as vip_price,
                p.VipPrice2/p.Div as vip_price1,p.VipPrice3/p.Div as vip_price2,p.VipPrice4/p.Div as vip_price3,p.VipPrice5/p.Div as vip_price4,
                isnull(rtrim(i.ItemClsId),'') as item_clsno,isnull(i.Size,'') as item_size,convert(varchar(23),getdate(),126) as print_date," + other3 + @" as item_other3,
                isnull(i.SubName,'') as item_subname,isnull(convert(char(10),sp.BeginDate,120),'') as start_date,isnull(convert(char(10),sp.EndDate,120),'') as end_date,
                i.ShelfLife as valid_days,rtrim(i.ItemBrandId) as item_brand,isnull(br.Name,'') as item_brname,isnull(c.Name,'') as item_clsname,
                isnull(i.Property1,'') as Property1,isnull(i.Property2,'') as Property2,isnull(i.Property3,'') as Property3,
                isnull(i.Property4,'') as Property4,isnull(i.Property5,'') as Property5,isnull(i.Property6,'') as Property6
                from " + from + @" inner join ItemCls c on c.Id=i.ItemClsId left join Unit u on u.Id=i.UnitId left join ItemBrand br on br.Id=i.ItemBrandId
                left join ItemBranch ib on ib.ItemId=i.Id and ib.BranchId=@BranchId
                left join ItemBarcodeUnit ibu on ibu.ItemId=i.Id and ibu.Barcode=" + barcode + @"
                left join ItemBarcodeUnitBranch ibub on ibub.Barcode=ibu.Barcode and ibub.BranchId=@BranchId
                left join Unit u2 on u2.Id=ibu.UnitId" + PromotionApply + @"
                cross apply (select isnull(nullif(u2.Name,''),u.Name) as UnitName) n
                cross apply (select case when n.UnitName in (N'千克',N'公斤','kg') and (select Value from SysSetting where Id='PriceTag_ChangeJin')='1' then 2.0 else 1.0 end as Div,
                    coalesce(nullif(ibub.RetailPrice,0),nullif(ibu.RetailPrice,0),nullif(ib.RetailPrice,0),i.RetailPrice,0) as RetailPrice,
                    coalesce(nullif(ibub.VipPrice,0),nullif(ibu.VipPrice,0),case when ibu.Barcode is null then coalesce(nullif(ib.VipPrice,0),i.VipPrice) end,0) as VipPrice,
                    coalesce(nullif(ibub.VipPrice2,0),nullif(ibu.VipPrice2,0),case when ibu.Barcode is null then coalesce(nullif(ib.VipPrice2,0),i.VipPrice2) end,0) as VipPrice2,
                    coalesce(nullif(ibub.VipPrice3,0),nullif(ibu.VipPrice3,0),case when ibu.Barcode is null then coalesce(nullif(ib.VipPrice3,0),i.VipPrice3) end,0) as VipPrice3,
                    coalesce(nullif(ibub.VipPrice4,0),nullif(ibu.VipPrice4,0),case when ibu.Barcode is null then coalesce(nullif(ib.VipPrice4,0),i.VipPrice4) end,0) as VipPrice4,
                    coalesce(nullif(ibub.VipPrice5,0),nullif(ibu.VipPrice5,0),case when ibu.Barcode is null then coalesce(nullif(ib.VipPrice5,0),i.VipPrice5) end,0) as VipPrice5) p
                where i.ItemStatus in ('0','3') and " + where + " order by i.Id");
            Db.ClearParameters();
            return dt;
        }

        /// <summary>
        /// The label lines of the POS's RetailDao.GetBarcodePrintData: its 50 tab-separated fields a row,
        /// prices to two places, the special price as a share of the sale price ("80%"), a vip price of
        /// 0 printed as the sale price, "" in the fields the server has no value for.
        /// </summary>
        private static string PriceTagText(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in dt.Rows)
            {
                Func<string, string> s = c => BaseUtil.VarToStr(dr[c]);
                Func<string, string> money = c => BaseUtil.VarToStr(BaseUtil.VarToFloat(dr[c], 2));
                double sale = BaseUtil.VarToFloat(dr["sale_price"], 2);
                double share = sale != 0.0 ? BaseUtil.VarToFloat(dr["spec_price"], 2) / sale * 100 : 0.0;
                double vip = BaseUtil.VarToFloat(dr["vip_price"], 2);
                sb.AppendLine(string.Join("\t", new[] { s("prt_flag"), s("item_num"), s("item_no"), s("item_subno"), s("item_name"), s("unit_no"),
                    money("spec_price"), money("sale_price"), BaseUtil.VarToStr(BaseUtil.VarToFloat(share, 2)) + "%", money("vipspec_price"),
                    BaseUtil.VarToStr(BaseUtil.Dequal(vip, 0) ? sale : vip), money("vip_price1"), money("vip_price2"), money("vip_price3"), money("vip_price4"),
                    s("item_clsno"), s("item_size"), "", s("print_date"), "", "", s("valid_days"), s("item_other3"), s("item_subname"), "", "",
                    s("start_date"), s("end_date"), s("start_date"), s("end_date"), "", "", s("valid_days"), s("item_brand"), "", "", s("item_brname"), "",
                    s("item_clsname"), s("Property1"), s("Property2"), s("Property3"), s("Property4"), s("Property5"), s("Property6"), "", "", "", "", "" }));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The rows as XML (DataTable.WriteXml, rows named rowName) in GB2312 with its declaration, the
        /// form PrintPriceTagService.SendScaleStream answers in.
        /// </summary>
        private static Stream XmlStream(DataTable dt, string rowName)
        {
            dt.TableName = rowName;
            StringWriter sw = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                dt.WriteXml(writer);
            }
            return new MemoryStream(Encoding.GetEncoding("GB2312").GetBytes("<?xml version=\"1.0\" encoding=\"GB2312\"?>" + sw));
        }
    }
}
