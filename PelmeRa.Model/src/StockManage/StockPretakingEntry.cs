/*
 * Describes one line of a stock pre-taking sheet, with its item, unit, shelf and counted
 * quantities. The joins attach the item, unit, category, brand, the StockPretaking header through
 * SheetId, the barcode unit row, and the branch's item and stock rows. The branch for those last
 * two comes from that header. Many properties wrap the private string fields by hand with no extra
 * logic, and the counts are kept as strings.
 */
using LanteTec.Model;

namespace PelmeRa.Model.StockManage
{
    /// <summary>
    /// 实体类StockPretakingEntry 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [JoinTables(@"left join Item b on b.Id=a.ItemId
                  left join Unit c on c.Id=a.UnitId
                  left join ItemCls h on h.Id = b.ItemClsId
                  left join ItemBrand i on i.Id = b.ItemBrandId
                  left join StockPretaking d on a.SheetId=d.Id
                  left join ItemBarcodeUnit ibu on a.Barcode=ibu.Barcode and a.ItemId=ibu.ItemId
                  left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
                  left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
    public class StockPretakingEntry : Entity
    {
        #region Model

        /// <summary>
        /// Backing fields for the hand-written properties; each is read and written only through
        /// its matching property and does nothing beyond storage.
        /// </summary>
        private string barcode;
        private string actualqty;
        private string itemid;
        private string itemname;
        private string unitid;
        private string unitname;
        private string size;
        private string itemclsid;
        private string itemclsname;
        private string itembrandid;
        private string itembrandname;
        private string pretakingnum;
        private string pretaker;
        private string retakingnum;
        private string retaker;
        private string itemshelfid;

        /// <summary>
        /// 编号
        /// </summary>
        [PK]
        [Desc("编号")]
        public double Id { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        public string SheetId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编号")]
        public string ItemId
        {
            // Plain store; the joins to b, ibu, e and s all match on this row's item code.
            set { itemid = value; }
            get { return itemid; }
        }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("isnull(ibu.BarcodeName,b.Name)")]
        public string ItemName
        {
            // Uses the barcode unit's name when one exists, else the item's name, since isnull
            // returns its first non-null argument.
            set { itemname = value; }
            get { return itemname; }
        }
        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode
        {
            set { barcode = value; }
            get { return barcode; }
        }
        /// <summary>
        /// 单位编码
        /// </summary>
        [Desc("单位")]
        public string UnitId
        {
            // Joined to Unit under c, which supplies UnitName.
            set { unitid = value; }
            get { return unitid; }
        }
        /// <summary>
        /// 单位名称
        /// </summary>
        [Desc("单位名称")]
        [Derive("c.Name")]
        public string UnitName
        {
            set { unitname = value; }
            get { return unitname; }
        }
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size
        {
            set { size = value; }
            get { return size; }
        }
        /// <summary>
        /// 类别编码
        /// </summary>
        [Desc("类别编码")]
        [Derive("h.Id")]
        public string ItemClsId
        {
            // Taken from the category row h, reached through the item's ItemClsId rather than a
            // column of this table.
            set { itemclsid = value; }
            get { return itemclsid; }
        }
        /// <summary>
        /// 类别名称
        /// </summary>
        [Desc("商品类别")]
        [Derive("h.Name")]
        public string ItemClsName
        {
            set { itemclsname = value; }
            get { return itemclsname; }
        }
        /// <summary>
        /// 品牌编码
        /// </summary>
        [Desc("品牌编码")]
        [Derive("i.Id")]
        public string ItemBrandId
        {
            // Comes from the brand row i through the item's ItemBrandId; an item with no brand
            // leaves it without a value.
            set { itembrandid = value; }
            get { return itembrandid; }
        }
        /// <summary>
        /// 品牌名称
        /// </summary>
        [Desc("商品品牌")]
        [Derive("i.Name")]
        public string ItemBrandName
        {
            set { itembrandname = value; }
            get { return itembrandname; }
        }
        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Desc("数量")]
        public string ActualQty
        {
            // Quantities here are strings, not numbers, so callers parse them before doing
            // arithmetic.
            set { actualqty = value; }
            get { return actualqty; }
        }
        /// <summary>
        /// 初盘数量
        /// </summary>
        [Desc("初盘数量")]
        public string PreTakingNum
        {
            // First count, kept with PreTaker; the recount and its counter follow in ReTakingNum
            // and ReTaker.
            set { pretakingnum = value; }
            get { return pretakingnum; }
        }
        /// <summary>
        /// 初盘人
        /// </summary>
        [Desc("初盘人")]
        public string PreTaker
        {
            set { pretaker = value; }
            get { return pretaker; }
        }
        /// <summary>
        /// 复盘数量
        /// </summary>
        [Desc("复盘数量")]
        public string ReTakingNum
        {
            set { retakingnum = value; }
            get { return retakingnum; }
        }
        /// <summary>
        /// 复盘人
        /// </summary>
        [Desc("复盘人")]
        public string ReTaker
        {
            set { retaker = value; }
            get { return retaker; }
        }


        /// <summary>
        /// The price falls back in order from the barcode unit, to the branch's item row e, to the
        /// item's base price. For example, with no barcode row and a branch price of 5, the result
        /// is 5 whatever the item's base price is.
        /// </summary>
        [Desc("零售价")]
        [Derive("isnull(ibu.RetailPrice,isnull(e.RetailPrice,b.RetailPrice))")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// Gives 1 when the line's barcode and item match an ItemBarcodeUnit row, else 0; the value
        /// is numeric in the query but held here as a string.
        /// </summary>
        [Derive("case when ibu.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        [Desc("库存数量")]
        [Derive("s.StockQty")]
        public double StockQty { get; set; }

        /// <summary>
        /// 货架编码
        /// </summary>
        [Desc("货架编码")]
        public string ItemShelfId
        {
            // The shelf code is stored on the row itself and is not joined to anything.
            set { itemshelfid = value; }
            get { return itemshelfid; }
        }

        #endregion Model
    }
}
