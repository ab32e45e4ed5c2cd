/*
 * Reads item catalog data from a local SQLite database or from the in-memory CacheInfo.ItemList,
 * and writes branch prices back. Queries are built as SQL text with string.Format and
 * concatenation, text values are quote-doubled by EscapeSql, and the text runs through inherited
 * SQLiteHelper helpers that return a reader, a DataTable, a scalar or a row count. Prices for a
 * branch come from left joins to ItemBranch or ItemBarcodeUnitBranch, with IFNULL falling back to
 * the base Item or ItemBarcodeUnit price, and many queries also limit rows to the branch's manage
 * scope. UpdateItemBranchPrice is the only method here that opens a transaction, and the
 * label-print methods turn query rows into tab-separated lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalnoVo;
using System.Data.SQLite;
using System;
using Quanerel.Core;
using System.Data;

namespace MiraRen
{
    /// <summary>
    /// Inherits SQLiteHelper for its static query helpers and for the connection setup the
    /// constructor calls; ItemDAO declares no fields, so every method works only from its
    /// arguments, CacheInfo and the database.
    /// </summary>
    public class ItemDAO : SQLiteHelper
    {
       

        /// <summary>
        /// Each new ItemDAO calls the base class's static connection-string setup, and every query
        /// method is an instance method, so that setup has run before any of them. Other DAOs used
        /// here (BranchDao, ItemClsDAO, PosCookScopeDao) are created on demand inside methods.
        /// </summary>
        public ItemDAO()
        {
            ItemDAO.CreateConnectionString_Base();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: O'Neil
        /// becomes O''Neil. A null input returns null, which string.Format and string concatenation
        /// turn into an empty string, giving ''. The LIKE wildcards % and _ are left as they are,
        /// so in the LIKE filters below they keep their pattern meaning.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Paged item search for a branch that returns plain items and extra barcode units
        /// (ItemBarcodeUnit rows) together, each filtered by status, class sale flag and branch
        /// manage scope, then narrowed by the optional text, brand, class, price, parent and bulk
        /// filters. A null or empty filter argument adds no condition. Rows are mapped to Item
        /// objects in query order, and IsItemBarcodeUnit tells the two kinds apart.
        /// </summary>
        public List<Item> SearchItemInfo(string strWhere
            , string ItemBrandId
            , string ItemClsId
            , string beginPrice
            , string endPrice
            , string branchId
            , int MaxItemSize
            , int CurrentItemPage
            , bool isSelectBulkItemFlag=false
            ,bool isSelectChild=true
            )
        {
            List<Item> result = new List<Item>();
            // Both halves of the union give the same 19 columns in the same order, as UNION ALL
            // requires, and the outer select names the union item so the filters appended below
            // can write item.x for both kinds. {0} is the escaped branch id, used in every scope
            // subquery. A row passes the scope test when the branch's managescope is '', or its id
            // or its ParentId is listed in BranchManageScopeEntry for that scope. If the branch
            // row is missing or its managescope is NULL, the first comparison is NULL and the IN
            // lists are empty, so no rows pass.
            string sql = string.Format(@"
                           select * from ( SELECT item.id
                                   ,item.barcode
                                   ,item.name
                                   ,ifnull(ItemBranch.retailprice,0) as branchprice
                                   ,ifnull( ItemBranch.retailprice ,item.retailprice) retailprice
                                   ,ifnull( itembranch.vipprice,item.vipprice) vipprice
                                   ,ifnull( itembranch.vipprice2,item.vipprice2) vipprice2
                                   ,ifnull( itembranch.vipprice3,item.vipprice3) vipprice3
                                   ,ifnull( itembranch.vipprice4,item.vipprice4) vipprice4
                                   ,ifnull( itembranch.vipprice5,item.vipprice5) vipprice5
                                   ,item.mnemoniccode
                                   ,item.itemclsid
                                   ,ifnull(item.ParentId,'')as ParentId
                                   ,ifnull(item.BulkItemFlag,'0')as BulkItemFlag
                                   ,item.ItemStatus
                                   ,item.BulkItemFlag
                                   ,item.itembrandid
                                   ,'0' as IsItemBarcodeUnit
                                   ,ifnull(item.ComboFlag,'0') AS ComboFlag
                              FROM ITEM
                         LEFT JOIN ItemBranch ON ITEM.ID = ItemBranch.ITEMID  and ItemBranch.BranchId='{0}'
                        INNER JOIN ItemCls ON Item.ItemClsId = ItemCls.ID
                             WHERE Item.ItemStatus != '2'  
                                   AND ItemCls.PosSale!='1' 
                                   and ((select managescope 
                                           from branch 
                                          where branch.id='{0}') =''  or
                                        ( item.id in(  select b.ItemId 
                                                         from branch 
                                                   inner join branchmanagescope a on branch.managescope=  a.id
                                                   inner join BranchManageScopeEntry b on  a.id=b.scopeid   
                                                        where branch.id='{0}') ) or 
                                        ( item.PARENTID in(select b.ItemId 
                                                             from branch 
                                                       inner join branchmanagescope a on branch.managescope=  a.id
                                                       inner join BranchManageScopeEntry b on  a.id=b.scopeid   
                                                            where branch.id='{0}') )
                                       )  
                    union all

                    SELECT item.id
                                   ,ItemBarcodeUnit.Barcode
                                   ,ItemBarcodeUnit.BarcodeName as name 
                                   ,ifnull( ItemBarcodeUnitBranch.retailprice,0) as branchprice
                                   ,ifnull( ItemBarcodeUnitBranch.retailprice ,ItemBarcodeUnit.retailprice) retailprice
                                   ,ifnull( ItemBarcodeUnitBranch.vipprice,ItemBarcodeUnit.vipprice) vipprice
                                   ,ifnull( ItemBarcodeUnitBranch.vipprice2,ItemBarcodeUnit.vipprice2) vipprice2
                                   ,ifnull( ItemBarcodeUnitBranch.vipprice3,ItemBarcodeUnit.vipprice3) vipprice3
                                   ,ifnull( ItemBarcodeUnitBranch.vipprice4,ItemBarcodeUnit.vipprice4) vipprice4
                                   ,ifnull( ItemBarcodeUnitBranch.vipprice5,ItemBarcodeUnit.vipprice5) vipprice5
                                   ,item.mnemoniccode
                                   ,item.itemclsid
                                   ,ifnull(item.ParentId,'')as ParentId
                                   ,ifnull(item.BulkItemFlag,'0')as BulkItemFlag
                                   ,item.ItemStatus
                                   ,item.BulkItemFlag
                                   ,item.itembrandid
                                   ,'1' as IsItemBarcodeUnit
                                   ,ifnull(item.ComboFlag,'0') AS ComboFlag
                              FROM Item
                         inner join ItemBarcodeUnit on Item.Id = ItemBarcodeUnit.ItemId                           
                         left join ItemBarcodeUnitBranch  ON ItemBarcodeUnit.Barcode=ItemBarcodeUnitBranch.Barcode and ItemBarcodeUnitBranch.BranchId='{0}'
                         inner join unit D on ItemBarcodeUnit.UnitId = D.id 
                         INNER JOIN ItemCls ON Item.ItemClsId = ItemCls.ID
                             WHERE Item.ItemStatus != '2'  
                                   AND ItemCls.PosSale!='1' 
                                   and ((select managescope 
                                           from branch 
                                          where branch.id='{0}') =''  or
                                        ( item.id in(  select b.ItemId 
                                                         from branch 
                                                   inner join branchmanagescope a on branch.managescope=  a.id
                                                   inner join BranchManageScopeEntry b on  a.id=b.scopeid   
                                                        where branch.id='{0}') ) or 
                                        ( item.PARENTID in(select b.ItemId 
                                                             from branch 
                                                       inner join branchmanagescope a on branch.managescope=  a.id
                                                       inner join BranchManageScopeEntry b on  a.id=b.scopeid   
                                                            where branch.id='{0}') )
                                       )  
                            ) item where 1=1 
                        ", EscapeSql(branchId));

            // Free-text filter, escaped once and used five times: item id starting with the text,
            // main barcode ending with it, name containing it, any ItemBarcode alternate barcode
            // ending with it, or mnemonic code containing it. For strWhere '123', an id '12345'
            // and a barcode '6900123' both match.
            if (!string.IsNullOrEmpty(strWhere))
            {
                sql += string.Format(@" and (item.id like '{0}%' or 
                                                item.barcode like  '%{0}' or 
                                                 item.name like '%{0}%' or      
                                                 item.id in (select ItemId from ItemBarcode where Barcode like '%{0}')  or      
                                                 item.mnemoniccode like '%{0}%') ", EscapeSql(strWhere));
            }

            // Brand must match exactly, after escaping.
            if (!string.IsNullOrEmpty(ItemBrandId))
            {
                sql += " and item.itembrandid='" + EscapeSql(ItemBrandId) + "' ";
            }
            // Class filter is a prefix match, so ItemClsId '01' also keeps items in class '0102'.
            if (!string.IsNullOrEmpty(ItemClsId))
            {
                sql += " and item.itemclsid like '" + EscapeSql(ItemClsId) + "%' ";
            }

            // Price bounds apply to the outer retailprice column, which is already the branch
            // price when one exists and the base price otherwise. The converted number is written
            // with the invariant culture so the SQL text uses '.' as the decimal separator
            // whatever the machine's regional settings.
            if (!string.IsNullOrEmpty(beginPrice))
            {
                sql += " and item.retailprice >= " + BaseUtil.VarToFloat(beginPrice).ToString(System.Globalization.CultureInfo.InvariantCulture) + " ";
            }

            if (!string.IsNullOrEmpty(endPrice))
            {
                sql += " and item.retailprice <= " + BaseUtil.VarToFloat(endPrice).ToString(System.Globalization.CultureInfo.InvariantCulture) + " ";
            }

            // Excluding child items tests ParentId = '' on the outer column; the inner selects
            // turned a NULL ParentId into '' with ifnull, so items with no parent in either form
            // are kept.
            if (!isSelectChild) {
                sql += " and item.ParentId ='' ";
            }

            // Bulk selection keeps only top-level, non-status-2 items flagged BulkItemFlag '1'
            // that appear as a BulkItemId in BulkItemEntry; it applies the same ParentId test as
            // isSelectChild=false whatever that flag says.
            if (isSelectBulkItemFlag)
            {
                sql += " and item.ParentId='' and item.ItemStatus<>'2'  and item.BulkItemFlag = '1' and item.id in (select BulkItemId from  BulkItemEntry) ";
            }

            // Rows come shortest barcode first, then shortest id. The page is zero-based: with
            // MaxItemSize 20 and CurrentItemPage 2 the clause is limit 21 offset 20*2, so rows 41
            // to 61 are read. The 21st row is returned only when at least one more row follows the
            // page, and it is also the first row of the next page.
            sql += string.Format(" order by length(item.barcode) asc , length(item.id)  asc limit {0} offset {1}*{2} ", MaxItemSize + 1, MaxItemSize, CurrentItemPage);
           

            // The reader is disposed by the using block even if a mapping step throws; rows are
            // read one at a time in the order set above.
            using (IDataReader Reader = ExecuteReader_Base(sql))
            {
                while (Reader.Read())
                {
                    Item varItem = new Item();
                    varItem.Id = BaseUtil.VarToStr(Reader["id"]);
                    varItem.ItemClsId = BaseUtil.VarToStr(Reader["itemclsid"]);
                    // Barcode is read with "" as the default argument and trimmed, so stored
                    // padding does not reach the result.
                    varItem.BarCode = BaseUtil.VarToStr(Reader["barcode"],"").Trim();
                    varItem.ItemName = BaseUtil.VarToStr(Reader["name"]);
                    // BranchPrice is 0 when the branch has no price row for the item or barcode
                    // unit, while RetailPrice and the VIP prices already fell back to the base
                    // values in SQL.
                    varItem.BranchPrice = BaseUtil.VarToFloat(Reader["branchprice"]);
                    varItem.RetailPrice = BaseUtil.VarToFloat(Reader["retailprice"]);
                    varItem.ViplPrice = BaseUtil.VarToFloat(Reader["vipprice"]);
                    varItem.ViplPrice2 = BaseUtil.VarToFloat(Reader["vipprice2"]);
                    varItem.ViplPrice3 = BaseUtil.VarToFloat(Reader["vipprice3"]);
                    varItem.ViplPrice4 = BaseUtil.VarToFloat(Reader["vipprice4"]);
                    varItem.ViplPrice5 = BaseUtil.VarToFloat(Reader["vipprice5"]);
                    varItem.MnemonicCode = BaseUtil.VarToStr(Reader["mnemoniccode"]);
                    varItem.ParentId =BaseUtil.VarToStr(Reader["ParentId"] );
                    varItem.BulkItemFlag = BaseUtil.VarToStr(Reader["BulkItemFlag"]);
                    // Only the literal '1' selected by the barcode-unit half sets
                    // IsItemBarcodeUnit; plain item rows carry '0'.
                    varItem.IsItemBarcodeUnit = BaseUtil.VarToStr(Reader["IsItemBarcodeUnit"]) == "1";
                    varItem.ComboFlag = BaseUtil.VarToStr(Reader["ComboFlag"]);

                    result.Add(varItem);
                }
            }
            return result;
        }


        /// <summary>
        /// Loads items by id for one branch. Ids is placed unchanged inside IN (...), so the caller
        /// passes it already in SQL list form, for example 'A1','A2'. Ids outside the branch's
        /// manage scope, with status '2' or in a class with PosSale '1' are left out, and each
        /// returned item gets UnitFactor 1.
        /// </summary>
        public List<Item> GetItemInfoByIds(string Ids, string branchId)
        {
            List<Item> result = new List<Item>();
            // A child item whose own Size is NULL or empty takes its parent's Size; a top-level
            // item, or a child with its own Size, keeps its value. The scope test is the same as
            // in SearchItemInfo, so a missing branch row returns nothing.
            string sql = string.Format(@"
                            SELECT item.id
                                   ,item.barcode
                                   ,item.name
                                   ,ifnull(ItemBranch.retailprice,0) as branchprice
                                   ,ifnull( ItemBranch.retailprice ,item.retailprice) retailprice
                                   ,ifnull( itembranch.vipprice,item.vipprice) vipprice
                                   ,item.mnemoniccode
                                   ,item.itemclsid
                                   ,item.ValuationFlag,item.StockFlag,item.ServesItemFlag,cast(1 as double) as UnitFactor
                                   ,case when IFNULL(item.ParentId,'')!='' and IFNULL(item.Size,'')='' then (select Size from item where id=item.ParentId) else item.Size end as Size
                              FROM ITEM
                         LEFT JOIN ItemBranch ON ITEM.ID = ItemBranch.ITEMID  and ItemBranch.BranchId='{0}'
                        INNER JOIN ItemCls ON Item.ItemClsId = ItemCls.ID
                             WHERE Item.ItemStatus != '2'  
                                   AND ItemCls.PosSale!='1' 
                                   and ((select managescope 
                                           from branch 
                                          where branch.id='{0}') =''  or
                                        ( item.id in(  select b.ItemId 
                                                         from branch 
                                                   inner join branchmanagescope a on branch.managescope=  a.id
                                                   inner join BranchManageScopeEntry b on  a.id=b.scopeid   
                                                        where branch.id='{0}') ) or 
                                        ( item.PARENTID in(select b.ItemId 
                                                             from branch 
                                                       inner join branchmanagescope a on branch.managescope=  a.id
                                                       inner join BranchManageScopeEntry b on  a.id=b.scopeid   
                                                            where branch.id='{0}') )
                                       ) and item.id in ({1})", EscapeSql(branchId), Ids);

            using (IDataReader Reader = ExecuteReader_Base(sql))
            {
                while (Reader.Read())
                {
                    // Several columns use ToString on the reader value, which turns a database
                    // NULL (DBNull) into an empty string; UnitFactor is read with 0 as the default
                    // argument.
                    result.Add(new Item
                    {
                        Id = BaseUtil.VarToStr(Reader["id"]),
                        BarCode = BaseUtil.VarToStr(Reader["barcode"]),
                        ItemName = BaseUtil.VarToStr(Reader["name"]),
                        BranchPrice = BaseUtil.VarToFloat(Reader["branchprice"]),
                        RetailPrice = BaseUtil.VarToFloat(Reader["retailprice"]),
                        ViplPrice = BaseUtil.VarToFloat(Reader["vipprice"]),
                        ItemClsId = Reader["itemclsid"].ToString(),
                        ValuationFlag = Reader["ValuationFlag"].ToString(),
                        StockFlag = Reader["StockFlag"].ToString(),
                        ItemSize = Reader["Size"].ToString(),
                        MnemonicCode = BaseUtil.VarToStr(Reader["mnemoniccode"]),
                        ServesItemFlag=BaseUtil.VarToStr(Reader["ServesItemFlag"]),
                        UnitFactor = BaseUtil.VarToFloat(Reader["UnitFactor"], 0)
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Lists non-status-2 items from the in-memory cache, not the database, filtered by class.
        /// A null or empty ClsID returns every such item. The query runs through PLINQ without
        /// AsOrdered, so the order of the result is not bound to the cache order.
        /// </summary>
        public IEnumerable<JalnoVo.Item> ListByCls(string ClsID)
        {
            var tmpLst = new List<Item>();
            if (string.IsNullOrEmpty(ClsID))
            {
                tmpLst = CacheInfo.ItemList.AsParallel().Where(t => t.ItemStatus != "2").ToList();
            }
            else
            {
                // Prefixing both sides with a comma matches a class id that starts with ClsID or
                // one that follows a comma inside ItemClsId: for ItemClsId '0102', ClsID '01'
                // matches (',0102' contains ',01') but '02' does not.
                tmpLst = CacheInfo.ItemList.AsParallel().Where(t => ("," + t.ItemClsId).Contains("," + ClsID) && t.ItemStatus != "2").ToList();
            }

            return tmpLst;
        }

        /// <summary>
        /// Same cache-based listing as ListByCls, keyed by exact brand id; a null or empty BrandID
        /// returns all non-status-2 cached items.
        /// </summary>
        public IEnumerable<Item> ListByBrand(string BrandID)
        {
            var tmpLst = new List<Item>();
            if (string.IsNullOrEmpty(BrandID))
            {
                tmpLst = CacheInfo.ItemList.AsParallel().Where(t => t.ItemStatus != "2").ToList();
            }
            else
            {
                tmpLst = CacheInfo.ItemList.AsParallel().Where(t => t.ItemBrandId == BrandID && t.ItemStatus != "2").ToList();
            }

            return tmpLst;
        }

        /// <summary>
        /// Loads full item records for a branch, looked up by item id (which also brings its child
        /// items), else by barcode, and optionally by name. The status filter, the manage-scope
        /// filter and the extra barcode-unit rows are switched by the flags. An empty result is an
        /// empty list, never null.
        /// </summary>
        public List<JalnoVo.Item> SelectItem(string branchId, string itemid = "", string ItemBarCode = "", bool IsSearchManagescope = true, bool ContainUnitChildItem=false ,bool isSelectDieItem=false,string itemName="",bool isYsJustByBarcode=false)
        {
            // An id holding ';' after its first character is cut at the first ';': 'A100;2'
            // becomes 'A100'. A ';' at position 0 gives IndexOf 0, so that id is left whole.
            // itemid must not be null, since IndexOf is called on it.
            if (itemid.IndexOf(';') > 0)
            {
                itemid = itemid.Split(';')[0];
            }
            List<JalnoVo.Item> Lst = new List<JalnoVo.Item>();
            // Starting from where 1=1 lets every later condition be appended with a leading AND,
            // whichever ones are present.
            string sqlwhere = " where 1=1 ";
            string sqlwhere2 = "";

            // Status '2' rows are left out unless isSelectDieItem asks for them.
            if (!isSelectDieItem)
            {
                sqlwhere += " and A.ItemStatus != '2' ";
            }

            // The manage-scope restriction needs one extra database read through BranchDao.Load;
            // an empty or null Managescope means no restriction. A child item is tested by its
            // ParentId and a top-level item (ParentId NULL or '') by its own Id, so children
            // follow their parent's scope entry.
            if (IsSearchManagescope)
            {
                BranchDao mydao = new BranchDao();
                string Managescope = mydao.Load(branchId).Managescope;
                if (!string.IsNullOrEmpty(Managescope))
                {
                    sqlwhere +=string.Format( @" and  (case when A.ParentId is null then A.Id when A.ParentId = '' then A.Id  else A.ParentId end) in ( SELECT ItemId FROM BranchManageScopeEntry where ScopeId ='{0}'  ) ",EscapeSql(Managescope));
                }
            }

            // keyIndex marks where the key conditions (id or barcode) begin, just after the status
            // and scope filters; the name branch below inserts an opening parenthesis at this
            // position.
            int keyIndex = sqlwhere.Length;
            if (!string.IsNullOrEmpty(itemid))
            {
                // Matching an id also returns its children, the items whose ParentId equals that
                // id.
                sqlwhere += " AND (A.id ='" + EscapeSql(itemid.Trim())  + "'  or A.Id in (select Id from Item where ParentId ='"+EscapeSql(itemid.Trim())+"' ))";
            }
            else if (!string.IsNullOrEmpty(ItemBarCode))
            {
                 // isYsJustByBarcode builds a separate filter for the barcode-unit half of the
                 // union, matching either the item's barcode A.Barcode or the unit barcode
                 // E.Barcode; the item half cannot use it because it has no E table. sqlwhere2 is
                 // copied before the name filter below is added, so a name never widens the
                 // unit-half query in this mode.
                 if (isYsJustByBarcode){
                     sqlwhere2 = sqlwhere + string.Format(" and (A.Barcode='{0}' or E.Barcode='{0}') ", EscapeSql(ItemBarCode.Trim()));
                     sqlwhere += " AND A.Barcode ='" + EscapeSql(ItemBarCode.Trim()) + "' ";
                 }else{
                     sqlwhere += " AND A.Barcode ='" + EscapeSql(ItemBarCode.Trim()) + "' ";
                 }
            }

            // A name alone is an exact extra condition; together with an id or barcode it becomes
            // an alternative to them.
            if (!string.IsNullOrEmpty(itemName))
            {
                if (string.IsNullOrEmpty(itemid) && string.IsNullOrEmpty(ItemBarCode))
                {
                    sqlwhere += " and A.Name ='" + EscapeSql(itemName.Trim()) + "' ";
                }
                else
                {
                    // Trace: with " where 1=1  and A.ItemStatus != '2' " plus " AND A.Barcode ='X'
                    // ", the insert at keyIndex gives "... != '2'  AND (1=1  AND A.Barcode ='X'
                    // OR A.Name ='N') ". AND binds tighter than OR, so the group means barcode X
                    // or name N, while status and scope stay required.
                    sqlwhere = sqlwhere.Insert(keyIndex, " AND (1=1 ") + " OR A.Name ='" + EscapeSql(itemName.Trim()) + "') ";
                }
            }

            // Item half of the query. BranchPrice is 0 without a branch row; RetailPrice,
            // MinRetailPrice and Vipprice take the branch value when present, otherwise the
            // item's. ParentValuationFlag is the item's own flag when ParentId is '' and the
            // parent's flag otherwise; a NULL ParentId does not match '' and takes the subquery
            // path. UnitFactor 1 and IsFactor 0 mark the base unit. The inner joins on unit and on
            // unit D by DeliveryUnit drop items whose UnitId or DeliveryUnit has no Unit row.
            string sql = string.Format(@" SELECT a.Id
	                                                   ,a.Name
	                                                   ,A.Barcode
                                                       ,A.SubName
	                                                   ,A.ItemBrandId
	                                                   ,A.ItemClsId
                                                       ,A.ParentId
	                                                   ,A.RetailSetPriceFlag
	                                                   ,A.POSBargainingFlag
	                                                   ,A.ItemStatus
	                                                   ,A.POSDiscountFlag
	                                                   ,A.POSPresentFlag
	                                                   ,A.PickUpType
                                                       ,A.POSSwapFlag
                                                       ,(case a.ParentId     
                                                         when '' then ValuationFlag 
                                                                 else (select ValuationFlag from item where Id=(a.ParentId))  
                                                         end ) ParentValuationFlag 
                                                       ,A.ValuationFlag
	                                                   ,A.MnemonicCode
	                                                   ,A.UnitId
	                                                   ,A.StockFlag
                                                       ,unit.name UnitName
                                                       ,cast(ifnull(B.retailprice,0) as double) as BranchPrice 
	                                                   ,cast(IFNULL(B.RetailPrice,A.RetailPrice) as double) AS RetailPrice
                                                       ,cast(IFNULL(B.MinRetailPrice,A.MinRetailPrice) as double) AS MinRetailPrice
                                                       ,cast(IFNULL(B.Vipprice,A.Vipprice) as double) AS Vipprice
                                                       ,ServesItemFlag
                                                       ,A.IntegralFlag
                                                       ,A.IntegralScore
                                                       --,A.Size
                                                       ,case when IFNULL(A.ParentId,'')!='' and IFNULL(A.Size,'')='' then (select Size from item where id=A.ParentId) else A.Size end as Size 
                                                       ,A.DeliveryUnitFactor
                                                       ,A.PosPrintFlag
                                                       ,A.SerialNumberFlag
                                                       ,A.PurchasePrice
                                                       ,A.DeliveryUnit
                                                       ,D.name DeliveryUnitName,A.PurchaseUnitFactor,A.ClearoutFlag
                                                       ,A.DisplayObsoleteFlag
                                                       ,cast(1 as double) as UnitFactor
                                                       ,0 as IsFactor
                                                       ,ItemCls.Name as ItemClsName
                                                       ,A.ShelfLife,ItemBrand.Name as ItemBrandName,A.CardPaymentFlag
                                                       ,A.SalesUnitFactor,A.SalesUnit,S.name SalesUnitName,A.BulkItemFlag,A.AllowPromotionFlag
                                                       ,ifnull(A.ItemTare,'0.00') AS ItemTare
                                                       ,ifnull(A.BatchMGTFlag,'0') AS BatchMGTFlag
                                                       ,ifnull(A.ComboFlag,'0') AS ComboFlag
	   	                                          FROM Item A
                                            inner join unit on A.unitid = unit.id   
                                            LEFT JOIN ItemCls ON A.itemclsid =ItemCls.ID
                                            LEFT JOIN ItemBrand ON A.ItemBrandId=ItemBrand.ID
                                            inner join unit D on A.DeliveryUnit = D.id  
                                            LEFT JOIN unit S ON A.SalesUnit= S.id  
		                                     LEFT JOIN ItemBranch B ON A.Id=B.ItemId and b.BranchId='{0}' {1}"
                                             , EscapeSql(branchId), sqlwhere);

            // Adds one row per ItemBarcodeUnit of each matching item: name, barcode, unit, prices
            // and UnitFactor come from the barcode unit and its branch row, IsFactor is 1 and
            // ItemTare is fixed at '0.00'. Its column list must keep the same length and order as
            // the item half. Without isYsJustByBarcode the item half's WHERE text is reused, so a
            // barcode filter here tests the parent item's own barcode.
            if (ContainUnitChildItem)
            {
                sql += string.Format(@" 
                                                union all
                                            SELECT a.Id
	                                                   ,E.BarcodeName as name
	                                                   ,E.barcode
                                                       ,A.SubName
	                                                   ,A.ItemBrandId
	                                                   ,A.ItemClsId
                                                       ,A.ParentId
	                                                   ,A.RetailSetPriceFlag
	                                                   ,A.POSBargainingFlag
	                                                   ,A.ItemStatus
	                                                   ,A.POSDiscountFlag
	                                                   ,A.POSPresentFlag
	                                                   ,A.PickUpType
                                                       ,A.POSSwapFlag
                                                       ,(case a.ParentId     
                                                         when '' then ValuationFlag 
                                                                 else (select ValuationFlag from item where Id=(a.ParentId))  
                                                         end ) ParentValuationFlag 
                                                       ,A.ValuationFlag
	                                                   ,A.MnemonicCode
	                                                   ,E.UnitId
	                                                   ,A.StockFlag
                                                       ,D.name UnitName
                                                       ,cast(ifnull(B.retailprice,0) as double) as BranchPrice 
	                                                   ,cast(IFNULL(B.RetailPrice,E.RetailPrice) as double) AS RetailPrice
                                                       ,cast(IFNULL(B.MinRetailPrice,E.MinRetailPrice) as double) AS MinRetailPrice
                                                       ,cast(IFNULL(B.Vipprice,E.Vipprice) as double) AS Vipprice
                                                       ,ServesItemFlag
                                                       ,A.IntegralFlag
                                                       ,A.IntegralScore
                                                       --,A.Size
                                                       ,case when IFNULL(A.ParentId,'')!='' and IFNULL(A.Size,'')='' then (select Size from item where id=A.ParentId) else A.Size end as Size 
                                                       ,A.DeliveryUnitFactor
                                                       ,A.PosPrintFlag
                                                       ,A.SerialNumberFlag
                                                       ,E.PurchasePrice
                                                       ,A.DeliveryUnit
                                                       ,D.name DeliveryUnitName,A.PurchaseUnitFactor,A.ClearoutFlag
                                                       ,A.DisplayObsoleteFlag
                                                       ,cast(E.UnitFactor as double) UnitFactor
                                                       ,1 as IsFactor
                                                       ,ItemCls.Name as ItemClsName
                                                        ,A.ShelfLife,ItemBrand.Name as ItemBrandName,A.CardPaymentFlag
                                                       ,A.SalesUnitFactor,A.SalesUnit,S.name SalesUnitName,A.BulkItemFlag,A.AllowPromotionFlag
                                                       ,'0.00' AS ItemTare
                                                       ,ifnull(A.BatchMGTFlag,'0') AS BatchMGTFlag
                                                       ,ifnull(A.ComboFlag,'0') AS ComboFlag
                                                FROM ITEM a
                                          inner join ItemBarcodeUnit E on a.Id = E.ItemId              
                                           LEFT JOIN ItemCls ON a.itemclsid =ItemCls.ID
                                            LEFT JOIN ItemBrand ON a.ItemBrandId=ItemBrand.ID                              
                                           left join ItemBarcodeUnitBranch B ON E.Barcode=B.Barcode and B.BranchId='{0}'
                                          inner join unit D on E.UnitId = D.id 
                                            LEFT JOIN unit S ON A.SalesUnit= S.id  {1} ", EscapeSql(branchId), (isYsJustByBarcode ? sqlwhere2 : sqlwhere));  
            }
                                              
            // The whole statement is read into a DataTable; a null table or no rows gives an empty
            // list.
            DataTable dt = ExecuteDataTable_Base(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    JalnoVo.Item item = new Item();
                    // Id is trimmed, while name and barcode are taken as stored.
                    item.Id = dt.Rows[i]["Id"].ToString().Trim();
                    item.ItemName = dt.Rows[i]["Name"].ToString();
                    item.BarCode = dt.Rows[i]["Barcode"].ToString();
                    item.SubName = dt.Rows[i]["SubName"].ToString();

                    item.ItemBrandId = dt.Rows[i]["ItemBrandId"].ToString();
                    item.ItemClsId = dt.Rows[i]["ItemClsId"].ToString();
                    item.ParentId = dt.Rows[i]["ParentId"].ToString();
                    item.RetailSetPriceFlag = dt.Rows[i]["RetailSetPriceFlag"].ToString();
                    item.MinRetailPrice = BaseUtil.VarToFloat(dt.Rows[i]["MinRetailPrice"].ToString());

                    item.POSBargainingFlag = dt.Rows[i]["POSBargainingFlag"].ToString();
                    item.ItemStatus = dt.Rows[i]["ItemStatus"].ToString();
                    item.POSDiscountFlag = dt.Rows[i]["POSDiscountFlag"].ToString();
                    item.POSPresentFlag = dt.Rows[i]["POSPresentFlag"].ToString();
                    item.PickUpType = dt.Rows[i]["PickUpType"].ToString();
                    item.ParentValuationFlag = dt.Rows[i]["ParentValuationFlag"].ToString();
                    item.ValuationFlag = dt.Rows[i]["ValuationFlag"].ToString();
                    // Mnemonic codes are upper-cased, so callers can compare them against
                    // upper-cased input.
                    item.MnemonicCode = dt.Rows[i]["MnemonicCode"].ToString().ToUpper();
                    item.UnitId = dt.Rows[i]["UnitId"].ToString();
                    item.StockFlag = dt.Rows[i]["StockFlag"].ToString();

                    item.BranchPrice = BaseUtil.VarToFloat(dt.Rows[i]["BranchPrice"].ToString());
                    item.RetailPrice = BaseUtil.VarToFloat(dt.Rows[i]["RetailPrice"].ToString());
                    item.ViplPrice = BaseUtil.VarToFloat(dt.Rows[i]["Vipprice"].ToString());
                    item.UnitName = dt.Rows[i]["UnitName"].ToString();
                    item.ServesItemFlag = dt.Rows[i]["ServesItemFlag"].ToString();

                    item.IntegralFlag = dt.Rows[i]["IntegralFlag"].ToString();
                    item.IntegralScore = BaseUtil.VarToFloat(dt.Rows[i]["IntegralScore"].ToString());
                    item.POSSwapFlag = dt.Rows[i]["POSSwapFlag"].ToString();
                    item.ItemSize = dt.Rows[i]["Size"].ToString();
                    item.DeliverySize = dt.Rows[i]["DeliveryUnitFactor"].ToString();
                    item.PurchaseSize = dt.Rows[i]["PurchaseUnitFactor"].ToString();
                    item.PosPrintFlag = dt.Rows[i]["PosPrintFlag"].ToString();
                    item.SerialNumberFlag = dt.Rows[i]["SerialNumberFlag"].ToString();
                    item.PurchasePrice = BaseUtil.VarToFloat(dt.Rows[i]["PurchasePrice"].ToString());
                    item.DeliveryUnit = dt.Rows[i]["DeliveryUnit"].ToString();
                    item.DeliveryUnitName = dt.Rows[i]["DeliveryUnitName"].ToString();
                    item.ClearoutFlag = dt.Rows[i]["ClearoutFlag"].ToString();

                    item.DisplayObsoleteFlag = dt.Rows[i]["DisplayObsoleteFlag"].ToString();
                    item.UnitFactor = BaseUtil.VarToFloat(dt.Rows[i]["UnitFactor"].ToString());
                    // IsFactor from the query decides IsItemBarcodeUnit: 1 for barcode-unit rows,
                    // 0 for item rows.
                    item.IsItemBarcodeUnit = dt.Rows[i]["IsFactor"].ToString() == "1" ? true : false;
                    item.ShelfLife = dt.Rows[i]["ShelfLife"].ToString();
                    item.ItemClsName = dt.Rows[i]["ItemClsName"].ToString();
                    item.ItemBrandName = dt.Rows[i]["ItemBrandName"].ToString();

                    item.CardPaymentFlag = dt.Rows[i]["CardPaymentFlag"].ToString();
                    item.SalesSize = dt.Rows[i]["SalesUnitFactor"].ToString();
                    item.SalesUnit = dt.Rows[i]["SalesUnit"].ToString();
                    item.SalesUnitName = dt.Rows[i]["SalesUnitName"].ToString();
                    item.BulkItemFlag = dt.Rows[i]["BulkItemFlag"].ToString();
                    item.AllowPromotionFlag = dt.Rows[i]["AllowPromotionFlag"].ToString();
                    item.ItemTare =BaseUtil.VarToFloat( BaseUtil.VarToStr(dt.Rows[i]["ItemTare"],"0.00"), 3);
                    item.BatchMGTFlag = BaseUtil.VarToStr(dt.Rows[i]["BatchMGTFlag"]);
                    item.ComboFlag = dt.Rows[i]["ComboFlag"].ToString();
                    Lst.Add(item);
                }
            }
            return Lst;
        }

        /// <summary>
        /// Items whose ValuationFlag is '1' or '2' and whose status is not '2', with the branch
        /// retail price or else the base price, mapped to id, name, barcode, subname, unit name and
        /// price. The inner join on unit drops items without a unit row; a null table returns an
        /// empty list.
        /// </summary>
        public List<JalnoVo.Item> GetAIItemList(string branchid)
        {
            List<JalnoVo.Item> Lst = new List<JalnoVo.Item>();
            string sql = string.Format(@"select A.Id,A.Name,A.Barcode,A.SubName,unit.Name as UnitName,CAST(IFNULL(B.RetailPrice,A.RetailPrice) as double) AS RetailPrice from Item A 
                                            LEFT JOIN ItemBranch B ON A.Id=B.ItemId and b.BranchId='{0}'  
                                            inner join unit on A.unitid = unit.id     
                                                WHERE A.ItemStatus != '2' and (A.ValuationFlag = '1' or A.ValuationFlag = '2')",EscapeSql(branchid));

            DataTable dt = ExecuteDataTable_Base(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Lst.Add(new JalnoVo.Item()
                    {
                        Id = dr["Id"].ToString().Trim(),
                        ItemName = dr["Name"].ToString(),
                        BarCode = dr["Barcode"].ToString(),
                        SubName = dr["SubName"].ToString(),
                        RetailPrice = BaseUtil.VarToFloat(dr["RetailPrice"].ToString()),
                        UnitName = dr["UnitName"].ToString()
                    });
                }
            }
            return Lst;
        }

        /// <summary>
        /// Resolves typed or scanned input to item ids by trying, in order, registered barcodes,
        /// main barcode, id, mnemonic code and, for input starting with http, an item memo; each
        /// later step runs only while nothing has been found. When CacheInfo.ItemList has entries
        /// the steps run against the cache, otherwise against the database. The cache path ignores
        /// managescope, and the database path ignores IsShowGrade and bigItem_To_SmallItem.
        /// </summary>
        public List<string> SelectItemList(string str, string mnemonicCode_Flag, string RetailMnemonicWeighingGoods_Flag, bool IsShowGrade,string managescope,bool bigItem_To_SmallItem)
        {
            List<string> Lst = new List<string>();
            // Single quotes are removed from the input rather than doubled, so the input AB'C is
            // looked up in ItemBarcode as ABC.
            string sqlBarcode = string.Format(@" select ItemId
                                               from ItemBarcode 
                                              where Barcode ='{0}' ", str.Replace("'", ""));
            // With bigItem_To_SmallItem the lookup also takes owning item ids from
            // ItemBarcodeUnit; UNION drops duplicate ids, so an id found in both tables appears
            // once.
            if (bigItem_To_SmallItem) {
                  sqlBarcode = string.Format(@" select ItemId
                                               from ItemBarcode 
                                              where Barcode ='{0}'
                                          union
                                          select ItemId
                                               from ItemBarcodeUnit 
                                              where Barcode ='{0}'  ", str.Replace("'", ""));
            }
            // The barcode query runs before the path is chosen, but only the cache path reads its
            // result.
            DataTable dtBarcode = ExecuteDataTable_Base(sqlBarcode);

            if (CacheInfo.ItemList.Count > 0)
            {
                List<Item> newList = new List<Item>();
                // The cache is copied into newList and all later cache queries run on that copy.
                newList.AddRange(CacheInfo.ItemList);
                if (dtBarcode != null && dtBarcode.Rows.Count > 0)
                {
                    // Keeps, in table order, barcode-table ids that exist in the cache (compared
                    // case-insensitively by upper-casing) and pass the grade filter, at most 10;
                    // the id returned is the table's spelling, not the cache's.
                    Lst = dtBarcode.Rows.Cast<DataRow>().Where(a => newList.AsParallel().Where(b => b.Id.ToUpper() == BaseUtil.VarToStr(a["itemid"]).ToUpper() && (IsShowGrade || (!IsShowGrade && string.IsNullOrEmpty(b.ParentId)))).Count() > 0).Select(a => a["itemId"].ToString()).Take(10).ToList();
                }
                // No registered-barcode hit: fall back to items whose main barcode equals the
                // input ignoring case, with no cap on the count.
                if (Lst.Count() == 0)
                {
                    Lst = newList.AsParallel().Where(a => a.BarCode.ToUpper() == str.ToUpper() && (IsShowGrade || (!IsShowGrade && string.IsNullOrEmpty(a.ParentId)))).Select(b => b.Id).ToList();
                }
                else
                {
                    // After a registered-barcode hit, up to 10 main-barcode matches are appended
                    // as well, so an id found both ways appears twice.
                    List<string> lst2 = new List<string>();
                    lst2 = newList.AsParallel().Where(a => a.BarCode.ToUpper() == str.ToUpper() && (IsShowGrade || (!IsShowGrade && string.IsNullOrEmpty(a.ParentId)))).Select(b => b.Id).Take(10).ToList();
                    foreach (var item in lst2)
                    {
                        Lst.Add(item);
                    }
                }
                // Third step: id equality ignoring case, at most 10.
                if (Lst.Count() == 0)
                {
                    Lst = newList.AsParallel().Where(a => a.Id.ToUpper() == str.ToUpper() && (IsShowGrade || (!IsShowGrade && string.IsNullOrEmpty(a.ParentId)))).Select(b => b.Id).Take(10).ToList();
                }
                // Mnemonic search runs only when mnemonicCode_Flag is '1'; with
                // RetailMnemonicWeighingGoods_Flag '1' an item must also have a ValuationFlag
                // other than '0'. Matches are ordered by mnemonic length, shorter codes first, at
                // most 50.
                if (Lst.Count() == 0)
                {
                    Lst = newList.AsParallel().Where(a => (mnemonicCode_Flag == "1" && a.MnemonicCode.ToUpper().Contains(str.ToUpper()) && ((RetailMnemonicWeighingGoods_Flag == "1" && a.ValuationFlag != "0") || (RetailMnemonicWeighingGoods_Flag != "1"))) && (IsShowGrade || (!IsShowGrade && string.IsNullOrEmpty(a.ParentId))))
                        .OrderBy(a => a.MnemonicCode.Length).Select(b => b.Id).Take(50).ToList();
                }
                // Input starting with http, in any letter case, is treated as a link: the text
                // after its last '/' is compared with each cached item's Memo. For input ending in
                // '/p/ABC' the memo looked for is 'ABC'.
                if (Lst.Count() == 0 && str.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                {
                    string memo = string.Empty;
                    try
                    {
                        // Splitting on '/' and taking the last part gives the text after the final
                        // slash, which is empty when the input ends in '/'.
                        string[] strsArray = str.Split('/');
                        if (strsArray != null && strsArray.Count() > 0)
                        {
                            memo = strsArray.Last();
                        }
                    }
                    catch (Exception)
                    {
                        memo = string.Empty;
                    }
                    if (memo != null)
                    {
                        Lst = newList.AsParallel().Where(x => memo.Trim().Equals(x.Memo)).Select(b => b.Id).Take(10).ToList();
                    }

                }
            }
            else
            {
                // Database path, used while the cache is empty. Each query excludes status '2',
                // compares in lower case and adds the manage-scope filter when managescope is not
                // empty.
                DataTable dt = new DataTable();

                // Scope filter shared by all database queries below: a child item is tested by
                // ParentId and a top-level item by its own Id against the BranchManageScopeEntry
                // rows of the scope.
                string sqlWhere2 = string.Format(@" and  (case when item.ParentId is null then Item.Id when item.ParentId = '' then Item.Id  else item.ParentId end) in ( SELECT ItemId FROM BranchManageScopeEntry where ScopeId ='{0}'  ) ",EscapeSql(managescope));

                // First try: main barcode, or a registered ItemBarcode barcode, lower-cased and
                // compared with the lower-cased input.
                string sql = string.Format(@"  select id
                                                     from   item
                                                     where  Item.ItemStatus != '2' and 
 		                                             (LOWER(Barcode) = '{0}' or id in (select itemid from itembarcode where LOWER(barcode) ='{0}'))  ", EscapeSql(str.ToLower()));
                if (!string.IsNullOrEmpty(managescope))
                {
                    sql += sqlWhere2;
                }
                dt = ExecuteDataTable_Base(sql);

                // Second try: lower-cased id.
                if (dt.Rows.Count == 0)
                {
                    sql = string.Format(@"  select id
                                                     from   item
                                                     where  Item.ItemStatus != '2' and 
 		                                                    LOWER(Id) = '{0}'  ", EscapeSql(str.ToLower()));
                    if (!string.IsNullOrEmpty(managescope))
                    {
                        sql += sqlWhere2;
                    }
                    dt = ExecuteDataTable_Base(sql);
                }

                // Third try, only with mnemonicCode_Flag '1': lower-cased mnemonic containing the
                // input.
                if (dt.Rows.Count == 0 && mnemonicCode_Flag == "1")
                {
                    sql = string.Format(@"  select id
                                                     from   item
                                                     where  Item.ItemStatus != '2' and 
 		                                                    LOWER(MnemonicCode) like '%{0}%'  ", EscapeSql(str.ToLower()));
                    // Here the weighing restriction requires ValuationFlag exactly '1', whereas
                    // the cache path accepts any value other than '0'; SQLite reads == as =.
                    if (RetailMnemonicWeighingGoods_Flag == "1")
                    {
                        sql += " And ValuationFlag=='1' ";
                    }
                    if (!string.IsNullOrEmpty(managescope))
                    {
                        sql += sqlWhere2;
                    }
                    // Shortest mnemonic codes first, at most 10 rows here against 50 in the cache
                    // path.
                    sql += " order by Length(MnemonicCode) LIMIT 10 ";
                    dt = ExecuteDataTable_Base(sql);
                }

                // Last try for http input: the whole lower-cased input is compared with the
                // lower-cased memo, unlike the cache path, which compares only the part after the
                // final '/'.
                if (dt.Rows.Count == 0 && str.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                {
                    sql = string.Format(@"  select id
                                                     from   item
                                                     where  Item.ItemStatus != '2' and 
 		                                                    LOWER(memo) = '{0}'  ", EscapeSql(str.ToLower()));
                    if (!string.IsNullOrEmpty(managescope))
                    {
                        sql += sqlWhere2;
                    }
                    dt = ExecuteDataTable_Base(sql);
                }

                // Ids are trimmed before they are returned.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        Lst.Add(dr["Id"].ToString().Trim());
                    }
                }
            }
            return Lst;
        }

        /// <summary>
        /// Works out the price a member pays for one item at a branch. Without a member or member
        /// class mode it returns itemObj.ItemSellprice at once. Otherwise it takes
        /// PreferentialFlag, PreferentialType, PriceType and Discount from the class mode, may
        /// replace Discount with a class or brand rate from VipClsDiscount, computes a candidate in
        /// SQL, then applies the minimum price and the POS discount flag.
        /// </summary>
        public double GetVIPPrice(string BranchId, Vip mainVip, Item itemObj, double itemSellprice=0)
        {
            double VIPPrice = 0;
            if (mainVip == null || mainVip.VipClsMode == null)
            {
                return itemObj.ItemSellprice;
            }

            string PreferentialFlag = string.Empty;
            string PreferentialType = string.Empty;

            string PriceType = string.Empty;
            double Discount = 1;
            
            PreferentialFlag = mainVip.VipClsMode.PreferentialFlag;
            PreferentialType = mainVip.VipClsMode.PreferentialType;

            PriceType = mainVip.VipClsMode.PriceType;
            Discount = mainVip.VipClsMode.Discount;

            // A class or brand discount rate is looked up only when both PreferentialFlag and
            // PreferentialType are '1'; otherwise the class mode's own Discount stays.
            if (mainVip.VipClsMode.PreferentialFlag == "1" && mainVip.VipClsMode.PreferentialType == "1")
            {
                if (mainVip.VipClsMode.DiscountType == "1")
                {
                    ItemClsDAO itemClassDao = new ItemClsDAO();
                    // GetClsListByChild supplies the classes tested for the item's class; their
                    // ids are escaped, quoted and joined with commas, then the trailing comma is
                    // removed, giving for example '01','0102'. With no classes no query runs and
                    // the mode's Discount stays.
                    List<ItemCls> LstItemCls = itemClassDao.GetClsListByChild(itemObj.ItemClsId);
                    string clslist = "";
                    foreach (ItemCls itemCls in LstItemCls)
                    {
                        clslist += "'" + EscapeSql(itemCls.Id) + "',";
                    }
                    if (clslist.Length > 0)
                    {
                        clslist = clslist.Substring(0, clslist.Length - 1);
                        DataTable dt = ExecuteDataTable_Base("select Discount from VipClsDiscount where VipClsId='" + EscapeSql(mainVip.VipClsMode.Id) + "' and ClsOrBrandId in (" + clslist + ")  order by ClsOrBrandId desc");
                        if (dt != null && dt.Rows.Count > 0) Discount = Convert.ToDouble( dt.Rows[0]["Discount"].ToString());
                    }
                }
                else if (mainVip.VipClsMode.DiscountType == "2")
                {
                    // DiscountType '2' looks up a single rate for the item's brand; no row keeps
                    // the mode's Discount.
                    DataTable dt = ExecuteDataTable_Base("select Discount from VipClsDiscount where VipClsId='" + EscapeSql(mainVip.VipClsMode.Id) + "' and ClsOrBrandId='" + EscapeSql(itemObj.ItemBrandId) + "'");
                    if (dt != null && dt.Rows.Count > 0) Discount = Convert.ToDouble(dt.Rows[0]["Discount"].ToString());
                }
            }

            string sql = "";

            // A plain item is priced from Item and ItemBranch by Id; a barcode unit is priced from
            // ItemBarcodeUnit and its branch row by barcode. Both queries return the same two
            // columns, VipPrice and RetailPrice.
            if (!itemObj.IsItemBarcodeUnit)
            {
                // The outer CASE on PreferentialType ({0}) picks VipPrice: '0' chooses VipPrice to
                // VipPrice5 by PriceType ({3}) and yields NULL for any other PriceType; '1'
                // multiplies the retail price by Discount ({4}); any other value gives the retail
                // price. Wherever the retail price is used, RetailSetPriceFlag '1' replaces it
                // with itemObj.RetailSetPrice ({6}), including the RetailPrice column returned.
                sql = string.Format(@" 
                                SELECT (CASE '{0}' WHEN '0' THEN 
						                                    CASE '{3}' WHEN '1' THEN T.VipPrice  
								                                       WHEN '2' THEN T.VipPrice2 
								                                       WHEN '3' THEN T.VipPrice3  
								                                       WHEN '4' THEN T.VipPrice4 
								                                       WHEN '5' THEN T.VipPrice5  END    
                                                   WHEN '1' THEN (case '{5}' when '1' then {6} else T.RetailPrice end) * {4}
                                                   ELSE  (case '{5}' when '1' then {6} else T.RetailPrice end)  END ) AS VipPrice
                                         ,RetailPrice
		                          FROM ( SELECT (case '{5}' when '1' then {6} else IfNULL(ItemBranch.RetailPrice,Item.RetailPrice) end)  AS RetailPrice
			                                ,IfNULL(ItemBranch.VipPrice   ,Item.VipPrice) AS VipPrice
			                                ,IfNULL(ItemBranch.VipPrice2  ,Item.VipPrice2) AS VipPrice2
			                                ,IfNULL(ItemBranch.VipPrice3  ,Item.VipPrice3) AS VipPrice3
			                                ,IfNULL(ItemBranch.VipPrice4  ,Item.VipPrice4) AS VipPrice4
			                                ,IfNULL(ItemBranch.VipPrice5  ,Item.VipPrice5) AS VipPrice5 
                                           FROM Item         
                                      Left join ItemBranch ON Item.Id=ItemBranch.ItemId AND 
                                                              ItemBranch.BranchId='{1}'
                                          WHERE Id='{2}') AS T ",
                EscapeSql(PreferentialType), EscapeSql(BranchId), EscapeSql(itemObj.Id), EscapeSql(PriceType), Discount, EscapeSql(itemObj.RetailSetPriceFlag), itemObj.RetailSetPrice);
            }
            else
            {
                // Same price rules as above, with the retail and VIP prices taken from the barcode
                // unit and its branch row, matched by barcode.
                sql = string.Format(@" 
                                SELECT (CASE '{0}' WHEN '0' THEN 
						                                    CASE '{3}' WHEN '1' THEN T.VipPrice  
								                                       WHEN '2' THEN T.VipPrice2 
								                                       WHEN '3' THEN T.VipPrice3  
								                                       WHEN '4' THEN T.VipPrice4 
								                                       WHEN '5' THEN T.VipPrice5  END    
                                                   WHEN '1' THEN (case '{5}' when '1' then {6} else T.RetailPrice end) * {4}
                                                   ELSE  (case '{5}' when '1' then {6} else T.RetailPrice end)  END ) AS VipPrice
                                         ,RetailPrice
		                          FROM ( SELECT (case '{5}' when '1' then {6} else IfNULL(ItemBarcodeUnitBranch.RetailPrice,ItemBarcodeUnit.RetailPrice) end) AS RetailPrice
			                                ,IfNULL(ItemBarcodeUnitBranch.VipPrice   ,ItemBarcodeUnit.VipPrice) AS VipPrice
			                                ,IfNULL(ItemBarcodeUnitBranch.VipPrice2  ,ItemBarcodeUnit.VipPrice2) AS VipPrice2
			                                ,IfNULL(ItemBarcodeUnitBranch.VipPrice3  ,ItemBarcodeUnit.VipPrice3) AS VipPrice3
			                                ,IfNULL(ItemBarcodeUnitBranch.VipPrice4  ,ItemBarcodeUnit.VipPrice4) AS VipPrice4
			                                ,IfNULL(ItemBarcodeUnitBranch.VipPrice5  ,ItemBarcodeUnit.VipPrice5) AS VipPrice5 
                                           FROM ItemBarcodeUnit         
                                      Left join ItemBarcodeUnitBranch ON ItemBarcodeUnit.Barcode=ItemBarcodeUnitBranch.Barcode AND 
                                                              ItemBarcodeUnitBranch.BranchId='{1}'
                                          WHERE ItemBarcodeUnit.Barcode='{2}') AS T ",
                EscapeSql(PreferentialType), EscapeSql(BranchId), EscapeSql(itemObj.BarCode), EscapeSql(PriceType), Discount, EscapeSql(itemObj.RetailSetPriceFlag), itemObj.RetailSetPrice);
            }

            DataTable dtResult = ExecuteDataTable_Base(sql);

            // No row, for example an id or barcode that is not found, leaves the result at 0.
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                // The starting result is the retail price, which is also what a member gets when
                // PreferentialFlag is not '1'.
                VIPPrice = Convert.ToDouble(dtResult.Rows[0]["RetailPrice"].ToString());
                if (PreferentialFlag == "1")
                {
                    // An empty VipPrice (NULL, as with a PriceType outside 1 to 5) falls back to
                    // the retail price; a VIP price of 0 or less is ignored and the retail price
                    // kept.
                    double vipPrice = dtResult.Rows[0]["VipPrice"].ToString() == "" ? VIPPrice : Convert.ToDouble(dtResult.Rows[0]["VipPrice"].ToString());

                    if (vipPrice > 0)
                    {
                        VIPPrice = vipPrice;

                        // A positive MinRetailPrice acts as a floor: with a VIP price of 9 and
                        // MinRetailPrice 9.5 the member pays 9.5.
                        if (itemObj.MinRetailPrice > VIPPrice && itemObj.MinRetailPrice > 0)
                        {
                            VIPPrice = itemObj.MinRetailPrice;
                        }
                    }
                }
                // Discount-mode pricing is cancelled for items whose POSDiscountFlag is not '1'.
                // Trace: retail 10, PreferentialFlag '1', PreferentialType '1', Discount 0.9 gives
                // VipPrice 9; MinRetailPrice 9.5 lifts it to 9.5; POSDiscountFlag '0' then resets
                // it to 10.
                if (itemObj.POSDiscountFlag != "1" && PreferentialType == "1")
                {
                    VIPPrice = Convert.ToDouble(dtResult.Rows[0]["RetailPrice"].ToString());
                }
            }
            return VIPPrice;
        }

        /// <summary>
        /// Finds cached items whose main barcode ends with Code or, with mnemonicCode_Flag '1',
        /// whose mnemonic contains it, applying the weighing and grade filters as in
        /// SelectItemList. With IsSelectBarcodeUnit it also adds items owning an ItemBarcodeUnit
        /// barcode that ends with Code. A null cache or empty Code returns an empty list.
        /// </summary>
        public List<Item> SearchItemInfoByMnemonicCode(string Code, string mnemonicCode_Flag, string RetailMnemonicWeighingGoods_Flag, bool IsShowGrade, bool IsSelectBarcodeUnit = false)
        {
            List<Item> lstItem = new List<Item>();
            if (CacheInfo.ItemList != null && !string.IsNullOrEmpty(Code))
            {
                int itemCount = CacheInfo.ItemList.Count;
                List<Item> newCustomItems = new List<Item>();
                DataTable barcodeUnititemDataTable = null;
                // The barcode-unit table is loaded only when the cache has items and
                // IsSelectBarcodeUnit is true; otherwise it stays null and the check in the loop
                // is skipped.
                if (itemCount > 0 & IsSelectBarcodeUnit)
                {
                    barcodeUnititemDataTable = GetBarcodeUnitItemIdByMnemonicCode(Code);
                }

                for (int n = 0; n <= itemCount - 1; n++)
                {
                    Item b = CacheInfo.ItemList.ElementAt(n);
                    if (b != null)
                    {
                        // Both sides are upper-cased; the barcode test is a suffix match, so Code
                        // '0123' finds barcode '6900123'. Both tests are subject to the grade
                        // filter.
                        if ((b.BarCode.ToUpper().EndsWith(Code.ToUpper())
                            || (mnemonicCode_Flag == "1"
                            && BaseUtil.VarToStr(b.MnemonicCode, "").ToUpper().Contains(BaseUtil.VarToStr(Code).ToUpper()) && ((RetailMnemonicWeighingGoods_Flag == "1" && b.ValuationFlag != "0") || (RetailMnemonicWeighingGoods_Flag != "1"))))
                            && (IsShowGrade || (!IsShowGrade && string.IsNullOrEmpty(b.ParentId))))
                        {
                            newCustomItems.Add(b);
                        }
                        // DataTable.Select uses the DataTable expression syntax, where a quote
                        // inside a literal is also doubled, so EscapeSql fits here too. This
                        // addition skips the grade filter, and an item that also passed the test
                        // above is added a second time.
                        if (barcodeUnititemDataTable != null && barcodeUnititemDataTable.Select(string.Format(" ItemId = '{0}' ", EscapeSql(b.Id))).Any())
                        {
                            newCustomItems.Add(b);
                        }
                    }

                }

                int newItemCount = newCustomItems.Count();

                for (int n = 0; n < newItemCount; n++)
                {
                    Item c = newCustomItems.ElementAt(n);
                    lstItem.Add(c);
                }
            }

            return lstItem;
        }

        /// <summary>
        /// Returns the ItemId of every barcode unit whose barcode ends with the trimmed code, as a
        /// one-column table.
        /// </summary>
        public DataTable GetBarcodeUnitItemIdByMnemonicCode(string code)
        {
            string sql = string.Format("select ItemId from ItemBarcodeUnit where BarCode like '%{0}'", EscapeSql(code.Trim()));
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// Returns a price table for an item. With justByid false the input may be an id, a
        /// barcode, part of a mnemonic code or a registered ItemBarcode barcode, and the result is
        /// limited by status and manage scope; with justByid true it matches the id only, with
        /// neither limit.
        /// </summary>
        public DataTable GetItemPrice(string ItemId, string BranchId, bool justByid)
        {
            if (!justByid)
            {
                // Counts Item rows whose id or barcode equals the input or whose upper-cased
                // mnemonic contains the upper-cased input; this count does not look at status.
                int itemCount = BaseUtil.VarToInt(ExecuteScalar_Base(string.Format("SELECT COUNT(1) FROM Item WHERE Id='{0}' OR Barcode='{0}' or upper(MnemonicCode) like '%{1}%'", EscapeSql(ItemId), EscapeSql(ItemId.ToUpper()))));

                if (itemCount < 1)
                {
                    // With no Item match, a registered barcode is mapped to its ItemId, which
                    // replaces the input for the query below: a scanned '6901' stored in
                    // ItemBarcode for item 'A1' makes ItemId 'A1'. No ItemBarcode hit leaves the
                    // input unchanged.
                    string findItemId = BaseUtil.VarToStr(ExecuteScalar_Base(string.Format("SELECT ItemId FROM ItemBarcode WHERE ItemId='{0}' OR Barcode='{0}'", EscapeSql(ItemId))));

                    if (!string.IsNullOrWhiteSpace(findItemId)) ItemId = findItemId;
                }

                // Several rows can come back, because a mnemonic fragment can match many items;
                // they end up ordered by mnemonic length, shortest first. branchprice is 0 when
                // the branch has no own price.
                string sql = string.Format(@" SELECT Item.Id as ItemId
                                                ,Item.Barcode as Barcode
                                                ,Item.Name as ItemName
                                                ,ifnull(ItemBranch.retailprice,0) as branchprice
                                                ,IfNULL(ItemBranch.RetailPrice,Item.RetailPrice) AS RetailPrice
                                                ,IfNULL(ItemBranch.VipPrice   ,Item.VipPrice) AS VipPrice
                                                ,IfNULL(ItemBranch.VipPrice2  ,Item.VipPrice2) AS VipPrice2
                                                ,IfNULL(ItemBranch.VipPrice3  ,Item.VipPrice3) AS VipPrice3
                                                ,IfNULL(ItemBranch.VipPrice4  ,Item.VipPrice4) AS VipPrice4
                                                ,IfNULL(ItemBranch.VipPrice5  ,Item.VipPrice5) AS VipPrice5 
                                           FROM Item
                                      Left join ItemBranch ON Item.Id=ItemBranch.ItemId AND 
                                                              ItemBranch.BranchId='{0}'
                                          WHERE Item.ItemStatus != '2' and (Id='{1}'
                                             or Barcode='{1}' or upper(MnemonicCode) like '%{2}%') 
                                       ",
                    EscapeSql(BranchId), EscapeSql(ItemId), EscapeSql(ItemId.ToUpper()));
                // The branch is loaded to read its manage scope; when it is set, only items in the
                // scope, or whose parent is, stay.
                string Managescope = (new BranchDao()).Load(BranchId).Managescope;
                if (!string.IsNullOrEmpty(Managescope))
                {
                    sql += string.Format(@" and  (case when Item.ParentId is null then Item.Id when Item.ParentId = '' then Item.Id  else Item.ParentId end) in ( SELECT ItemId FROM BranchManageScopeEntry where ScopeId ='{0}'  ) ", EscapeSql(Managescope));
                }
                sql += " order by Length(Item.MnemonicCode) ";

                return ExecuteDataTable_Base(sql);
            }
            else
            {
                // Id-only variant: no status, scope, barcode or mnemonic test.
                string sql = string.Format(@" SELECT Item.Id as ItemId
                                                ,Item.Barcode as Barcode
                                                ,Item.Name as ItemName
                                                ,ifnull(ItemBranch.retailprice,0) as branchprice
                                                ,IfNULL(ItemBranch.RetailPrice,Item.RetailPrice) AS RetailPrice
                                                ,IfNULL(ItemBranch.VipPrice   ,Item.VipPrice) AS VipPrice
                                                ,IfNULL(ItemBranch.VipPrice2  ,Item.VipPrice2) AS VipPrice2
                                                ,IfNULL(ItemBranch.VipPrice3  ,Item.VipPrice3) AS VipPrice3
                                                ,IfNULL(ItemBranch.VipPrice4  ,Item.VipPrice4) AS VipPrice4
                                                ,IfNULL(ItemBranch.VipPrice5  ,Item.VipPrice5) AS VipPrice5 
                                           FROM Item
                                           Left join ItemBranch ON Item.Id=ItemBranch.ItemId AND ItemBranch.BranchId='{1}'
                                           WHERE Id='{0}'",

                    EscapeSql(ItemId), EscapeSql(BranchId));

                return ExecuteDataTable_Base(sql);
            }
        }

        /// <summary>
        /// Fetches branch prices for one item or one barcode unit, chosen by
        /// item.IsItemBarcodeUnit. Ids, barcodes and branch ids are trimmed on both sides of each
        /// comparison, so stored values with padding still match.
        /// </summary>
        public DataTable GetItemPriceInfo(Item item, string branchId)
        {
            string sql = string.Empty;
            if (!item.IsItemBarcodeUnit)
            {
                sql = string.Format(@" SELECT Item.Id as ItemId
                                                ,Item.Barcode as Barcode
                                                ,Item.Name as ItemName
                                                ,IfNULL(ItemBranch.RetailPrice,Item.RetailPrice) AS RetailPrice
                                                ,IfNULL(ItemBranch.VipPrice   ,Item.VipPrice) AS VipPrice
                                                ,IfNULL(ItemBranch.VipPrice2  ,Item.VipPrice2) AS VipPrice2
                                                ,IfNULL(ItemBranch.VipPrice3  ,Item.VipPrice3) AS VipPrice3
                                                ,IfNULL(ItemBranch.VipPrice4  ,Item.VipPrice4) AS VipPrice4
                                                ,IfNULL(ItemBranch.VipPrice5  ,Item.VipPrice5) AS VipPrice5 
                                           FROM Item
                                           Left join ItemBranch ON Item.Id=ItemBranch.ItemId AND trim(ItemBranch.BranchId)='{1}'
                                           WHERE trim(Item.Id)='{0}' ",
                EscapeSql(item.Id.Trim()), EscapeSql(branchId.Trim()));
            }
            else
            {
                // A barcode unit is matched on both ItemId and Barcode, and its branch row must
                // match ItemId, Barcode and the trimmed BranchId.
                sql = string.Format(@" SELECT ItemBarcodeUnit.ItemId as ItemId
                                                ,ItemBarcodeUnit.Barcode as Barcode
                                                ,ItemBarcodeUnit.BarcodeName as ItemName
                                                ,IfNULL(ItemBarcodeUnitbranch.RetailPrice,ItemBarcodeUnit.RetailPrice) AS RetailPrice
                                                ,IfNULL(ItemBarcodeUnitbranch.VipPrice   ,ItemBarcodeUnit.VipPrice) AS VipPrice
                                                ,IfNULL(ItemBarcodeUnitbranch.VipPrice2  ,ItemBarcodeUnit.VipPrice2) AS VipPrice2
                                                ,IfNULL(ItemBarcodeUnitbranch.VipPrice3  ,ItemBarcodeUnit.VipPrice3) AS VipPrice3
                                                ,IfNULL(ItemBarcodeUnitbranch.VipPrice4  ,ItemBarcodeUnit.VipPrice4) AS VipPrice4
                                                ,IfNULL(ItemBarcodeUnitbranch.VipPrice5  ,ItemBarcodeUnit.VipPrice5) AS VipPrice5 
                                           FROM ItemBarcodeUnit
                                           Left join ItemBarcodeUnitbranch ON ItemBarcodeUnit.ItemId=ItemBarcodeUnitbranch.ItemId
                                                                          AND ItemBarcodeUnit.Barcode=ItemBarcodeUnitbranch.Barcode
                                                                          AND trim(ItemBarcodeUnitbranch.BranchId)='{2}'
                                           WHERE trim(ItemBarcodeUnit.ItemId)='{0}' and trim(ItemBarcodeUnit.Barcode)='{1}' ",
                EscapeSql(item.Id.Trim()), EscapeSql(item.BarCode.Trim()), EscapeSql(branchId.Trim()));
            }
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// Writes new branch prices from a price-adjust table: for each row it deletes the existing
        /// branch price and inserts the new one, in ItemBranch when UnitBarcodeFlag is '0' and in
        /// itembarcodeunitBranch for any other value. All deletes run as one batch before all
        /// inserts, inside one transaction that is committed on success; any exception rolls back
        /// and is thrown again. An empty table runs no statements, commits and returns true.
        /// </summary>
        public bool UpdateItemBranchPrice(DataTable dt_PriceAdjust, string BranchId)
        {
            SQLiteTransaction transaction = GetTransaction_Base();
            bool ret = false;
            try
            {
                StringBuilder deleteSQL = new StringBuilder();
                StringBuilder insertSQL = new StringBuilder();
                int rowindex = 0;
                foreach (DataRow dr in dt_PriceAdjust.Rows)
                {
                    rowindex++;
                    if (dr["UnitBarcodeFlag"].ToString() == "0")
                    {
                        deleteSQL.Append(string.Format(@" delete from ItemBranch 
                                                 where ItemId='{0}'
                                                   and BranchId='{1}'; ", EscapeSql(dr["ItemId"].ToString()), EscapeSql(BranchId)));
                        // FlowId is max(FlowId) plus rowindex. The batch's statements run one
                        // after another, so each max already includes rows inserted before it:
                        // with max 100 after the deletes, rows 1 and 2 get 101 and 101+2 = 103.
                        // rowindex counts rows of both kinds, so barcode-unit rows also advance
                        // it.
                        insertSQL.Append(string.Format(" insert into ItemBranch(FlowId,BranchId,ItemId,RetailPrice,VipPrice,VipPrice2,VipPrice3,VipPrice4,VipPrice5) " +
                                                          "select IfNULL(max(FlowId),0)+" + rowindex + @" as FlowId,'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}' from ItemBranch ;",
                            EscapeSql(BranchId),
                            EscapeSql(dr["ItemId"].ToString()),
                            Convert.ToDouble(dr["NewRetailPrice"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice2"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice3"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice4"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice5"].ToString())));
                    }
                    else
                    {
                        deleteSQL.Append(string.Format(@" delete from itembarcodeunitBranch 
                                                 where ItemId='{0}'
                                                   and BranchId='{1}' 
                                                   and Barcode='{2}'
                                                    ; ", EscapeSql(dr["ItemId"].ToString()), EscapeSql(BranchId), EscapeSql(dr["Barcode"].ToString())));
                        // Same delete-then-insert pattern for a barcode unit, keyed by ItemId,
                        // BranchId and Barcode, with FlowId taken from itembarcodeunitBranch.
                        insertSQL.Append(string.Format(" insert into itembarcodeunitBranch(FlowId,BranchId,ItemId,RetailPrice,VipPrice,VipPrice2,VipPrice3,VipPrice4,VipPrice5,Barcode) " +
                                                          "select IfNULL(max(FlowId),0)+" + rowindex + @" as FlowId,'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}' from itembarcodeunitBranch ;",
                            EscapeSql(BranchId),
                            EscapeSql(dr["ItemId"].ToString()),
                            Convert.ToDouble(dr["NewRetailPrice"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice2"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice3"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice4"].ToString()),
                            Convert.ToDouble(dr["NewVipPrice5"].ToString()),
                            EscapeSql(dr["Barcode"].ToString())));
                    }
                }
                // Deletes run before inserts; in the other order the delete for a row would also
                // remove the price just inserted for it. Both batches share the transaction.
                if (deleteSQL.Length > 0)
                {
                    ExecuteNonQuery_Base(deleteSQL.ToString(), transaction, null);
                }
                if (insertSQL.Length > 0)
                {
                    ExecuteNonQuery_Base(insertSQL.ToString(), transaction, null);
                }
                ret = true;
                CommitTransaction_Base();
            }
            catch (Exception ex)
            {
                // Undo every statement of the transaction, then pass the exception on to the
                // caller.
                RollbackTransaction_Base();
                ret = false;
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Cached items marked for clear-out (ClearoutFlag '1') that are not service items
        /// (ServesItemFlag other than '1'), read from the cache rather than the database.
        /// </summary>
        public List<JalnoVo.Item> ClearOutList()
        {
            List<Item> Lst = new List<Item>();

            Lst = (from tmpItem in CacheInfo.ItemList.AsParallel()
                   where tmpItem.ClearoutFlag == "1" && tmpItem.ServesItemFlag != "1"
                   select tmpItem).ToList();

            return Lst;
        }

        /// <summary>
        /// Loads barcode units for several barcodes in one query. Each barcode is escaped and the
        /// list is joined as A','B inside ('...'), giving ('A','B'). The stored barcode is
        /// upper-cased before the IN test but the inputs are not, so callers pass barcodes
        /// containing letters in upper case. One entry is returned per matching unit.
        /// </summary>
        public List<ItemBarcodeUnit> SelectItemBarcodeUnit(string[] barcodes, string branchId)
        {
            List<ItemBarcodeUnit> Lst = new List<ItemBarcodeUnit>();
            ItemBarcodeUnit item = null;
            string sql = string.Format(@" select ItemBarcodeUnit.ItemId,ItemBarcodeUnit.Barcode,ItemBarcodeUnit.unitId ,BarcodeName,Unitfactor,
                                             ifnull(ItemBarcodeUnitBranch.retailprice,0) as BranchPrice, 
	                                         IFNULL(ItemBarcodeUnitBranch.RetailPrice,ItemBarcodeUnit.RetailPrice) AS RetailPrice,
                                             IFNULL(ItemBarcodeUnitBranch.MinRetailPrice,ItemBarcodeUnit.MinRetailPrice) AS MinRetailPrice,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice,ItemBarcodeUnit.VipPrice) AS VipPrice,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice2,ItemBarcodeUnit.VipPrice2) AS VipPrice2,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice3,ItemBarcodeUnit.VipPrice3) AS VipPrice3,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice4,ItemBarcodeUnit.VipPrice4) AS VipPrice4,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice5,ItemBarcodeUnit.VipPrice5) AS VipPrice5,
                                             unit.Name as unitName from ItemBarcodeUnit inner join 
                                             unit on  ItemBarcodeUnit.unitid = unit.id
                                             left join ItemBarcodeUnitBranch on ItemBarcodeUnitBranch.itemId =ItemBarcodeUnit.ItemId 
                                             and  ItemBarcodeUnitBranch.Barcode =ItemBarcodeUnit.Barcode and ItemBarcodeUnitBranch.BranchId='{1}' 
                                             where upper(ItemBarcodeUnit.Barcode) in ('{0}') ", string.Join("','", barcodes.Select(x => EscapeSql(x))), EscapeSql(branchId));
            DataTable dt = ExecuteDataTable_Base(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    item = new ItemBarcodeUnit();
                    item.Id = row["ItemId"].ToString();
                    item.UnitId = row["UnitId"].ToString();
                    item.BarCode = row["Barcode"].ToString() ?? "";
                    item.MinRetailPrice = BaseUtil.VarToFloat(row["MinRetailPrice"]);
                    item.RetailPrice = BaseUtil.VarToFloat(row["RetailPrice"]);
                    item.UnitFactor = BaseUtil.VarToFloat(row["Unitfactor"]);
                    item.VipPrice = BaseUtil.VarToFloat(row["VipPrice"]);
                    item.VipPrice2 = BaseUtil.VarToFloat(row["VipPrice2"]);
                    item.VipPrice3 = BaseUtil.VarToFloat(row["VipPrice3"]);
                    item.VipPrice4 = BaseUtil.VarToFloat(row["VipPrice4"]);
                    item.VipPrice5 = BaseUtil.VarToFloat(row["VipPrice5"]);
                    item.UnitName = row["unitName"].ToString();
                    item.BarCodeName = row["BarcodeName"].ToString();
                    item.BranchPrice = BaseUtil.VarToFloat(row["BranchPrice"]);
                    item.UnitId = row["unitId"].ToString();
                    Lst.Add(item);
                }
            }
            return Lst;
        }

        /// <summary>
        /// Single-barcode version that also reads PurchasePrice. Both sides are upper-cased, so
        /// letter case in the input does not matter, and quotes are stripped from the input rather
        /// than doubled. Only the first row is used; no match returns null.
        /// </summary>
        public ItemBarcodeUnit SelectItemBarcodeUnit(string barcode, string branchId)
        {
            ItemBarcodeUnit item = null;
            string sql = string.Format(@" select ItemBarcodeUnit.ItemId,ItemBarcodeUnit.unitId ,BarcodeName,Unitfactor,
                                             ifnull(ItemBarcodeUnitBranch.retailprice,0) as BranchPrice, 
	                                         IFNULL(ItemBarcodeUnitBranch.RetailPrice,ItemBarcodeUnit.RetailPrice) AS RetailPrice,
                                             IFNULL(ItemBarcodeUnitBranch.MinRetailPrice,ItemBarcodeUnit.MinRetailPrice) AS MinRetailPrice,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice,ItemBarcodeUnit.VipPrice) AS VipPrice,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice2,ItemBarcodeUnit.VipPrice2) AS VipPrice2,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice3,ItemBarcodeUnit.VipPrice3) AS VipPrice3,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice4,ItemBarcodeUnit.VipPrice4) AS VipPrice4,
                                             IFNULL(ItemBarcodeUnitBranch.VipPrice5,ItemBarcodeUnit.VipPrice5) AS VipPrice5,
                                             IFNULL(ItemBarcodeUnitBranch.PurchasePrice,ItemBarcodeUnit.PurchasePrice) AS PurchasePrice,
                                             unit.Name as unitName from ItemBarcodeUnit inner join 
                                             unit on  ItemBarcodeUnit.unitid = unit.id
                                             left join ItemBarcodeUnitBranch on ItemBarcodeUnitBranch.itemId =ItemBarcodeUnit.ItemId 
                                             and  ItemBarcodeUnitBranch.Barcode =ItemBarcodeUnit.Barcode and ItemBarcodeUnitBranch.BranchId='{1}' 
                                             where upper(ItemBarcodeUnit.Barcode) =upper('{0}') ", barcode.Replace("'", ""), EscapeSql(branchId));
            DataTable dt = ExecuteDataTable_Base(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                item = new ItemBarcodeUnit();
                item.Id = dt.Rows[0]["ItemId"].ToString();
                item.UnitId = dt.Rows[0]["UnitId"].ToString();
                // BarCode is set from the argument as passed, not from the stored value, so its
                // letter case follows the caller.
                item.BarCode = barcode;
                item.MinRetailPrice = BaseUtil.VarToFloat(dt.Rows[0]["MinRetailPrice"]);
                item.RetailPrice = BaseUtil.VarToFloat(dt.Rows[0]["RetailPrice"]);
                item.UnitFactor = BaseUtil.VarToFloat(dt.Rows[0]["Unitfactor"]);
                item.VipPrice = BaseUtil.VarToFloat(dt.Rows[0]["VipPrice"]);
                item.VipPrice2 = BaseUtil.VarToFloat(dt.Rows[0]["VipPrice2"]);
                item.VipPrice3 = BaseUtil.VarToFloat(dt.Rows[0]["VipPrice3"]);
                item.VipPrice4 = BaseUtil.VarToFloat(dt.Rows[0]["VipPrice4"]);
                item.VipPrice5 = BaseUtil.VarToFloat(dt.Rows[0]["VipPrice5"]);
                item.PurchasePrice = BaseUtil.VarToFloat(dt.Rows[0]["PurchasePrice"]);
                item.UnitName = dt.Rows[0]["unitName"].ToString();
                item.BarCodeName = dt.Rows[0]["BarcodeName"].ToString();
                item.BranchPrice =BaseUtil.VarToFloat( dt.Rows[0]["BranchPrice"]);
                item.UnitId = dt.Rows[0]["unitId"].ToString();
            }
            return item;
        }

        /// <summary>
        /// Unit name for an id, or an empty string when no unit matches.
        /// </summary>
        public string SelectUnitName(string UnitId)
        {
            string unitname = "";
            string sql = string.Format(@" select name from Unit 
                                             where Unit.Id ='{0}' ", EscapeSql(UnitId));
            DataTable dt = ExecuteDataTable_Base(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                unitname = dt.Rows[0]["name"].ToString();
            }
            return unitname;
        }

        /// <summary>
        /// Builds entries from EvtatixItem rows with Func 'A', joined to item, unit and class for
        /// display fields. The left joins keep an entry even when its item row is gone, leaving
        /// name, unit and class empty.
        /// </summary>
        public List<EVTATIXItemNewEntry> SelectEVTATIXItem()
        {
            List<EVTATIXItemNewEntry> Lst = new List<EVTATIXItemNewEntry>();
            string sql = string.Format(@"SELECT X.Id ItemId
	                                                   ,A.Name
	                                                   ,A.RetailPrice
                                                       ,unit.Name UnitName
	                                                   ,A.Size
	                                                   ,C.name ItemClsName
	   	                                          FROM EvtatixItem X 
                                            left join Item A on X.Id=A.Id
                                            left join unit on A.unitid = unit.id
                                            left join ItemCls C on A.ItemClsId = C.id  
                                                WHERE X.Func = 'A'");
            DataTable dt = ExecuteDataTable_Base(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Fixed values go with every entry: minimum order 1, box price and box count
                    // 0, not sold out; the price is narrowed from double to float.
                    Lst.Add(new EVTATIXItemNewEntry()
                    {
                        name = dt.Rows[i]["Name"].ToString().Trim(),
                        app_food_code = dt.Rows[i]["ItemId"].ToString().Trim(),
                        price = (float)BaseUtil.VarToFloat(dt.Rows[i]["RetailPrice"].ToString()),
                        min_order_count = 1,
                        box_price = 0,
                        box_num = 0,
                        unit = dt.Rows[i]["UnitName"].ToString().Trim(),
                        category_name = dt.Rows[i]["ItemClsName"].ToString().Trim(),
                        is_sold_out = 0
                    });
                }
            }
            return Lst;
        }

        /// <summary>
        /// Removes EvtatixItem rows with Func 'A' for the given ids. ItemId goes unchanged into IN
        /// (...), so the caller passes an SQL list such as 'A1','A2'. Any exception is caught and
        /// reported as false.
        /// </summary>
        public bool DeleteEVTATIXItem(string ItemId)
        {
            bool ret = false;
            try
            {
                string sql = string.Format(@" delete from EvtatixItem where Id in ({0}) and Func='A'; ", ItemId);

                ExecuteNonQuery_Base(sql);
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Class id of one item, or an empty string when the id is not found.
        /// </summary>
        public string GetItemCls(string Id)
        {
            string ItemClsId = "";
            string sql = string.Format(@" select ItemClsId from Item 
                                             where Id ='{0}' ", EscapeSql(Id));
            DataTable dt = ExecuteDataTable_Base(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                ItemClsId = dt.Rows[0]["ItemClsId"].ToString();
            }
            return ItemClsId;
        }

        /// <summary>
        /// Cached items whose class has PosKitchenPrint '1'. Unless ScopeId is exactly "", only
        /// items also listed in that PosCookScope stay, and an item listed several times in the
        /// scope is returned that many times. The classes are read by a new ItemClsDAO on each
        /// call.
        /// </summary>
        public List<Item> GetItemListWithPosKitchenPrint(string ScopeId)
        {
            List<Item> lstItemInfo = new List<Item>();
            
            if (ScopeId != "")
            {
                lstItemInfo = (from item in CacheInfo.ItemList
                               join tmp in (new ItemClsDAO()).List()
                                on item.ItemClsId equals tmp.Id
                               join scopeItem in (new PosCookScopeDao()).LoadPosCookScope(ScopeId) on item.Id equals scopeItem.ItemId
                               where tmp.PosKitchenPrint == "1"
                               select item
                               ).ToList();
            }
            else
            {
                lstItemInfo = (from item in CacheInfo.ItemList
                               join scopeItem in (new ItemClsDAO()).List() on item.ItemClsId equals scopeItem.Id
                               where scopeItem.PosKitchenPrint == "1"
                               select item).ToList();
            }
            return lstItemInfo;
        }

        /// <summary>
        /// Produces printable label lines for a set of items: the query fetches label fields with
        /// promotional and member prices, and the loop writes one tab-separated line per copy, the
        /// count taken from dict. itemIdList goes unchanged inside IN (...), so it arrives as an
        /// SQL list. dict must hold a key for every item returned and, when PracticeMethod has
        /// entries, so must PracticeMethod; a missing key throws KeyNotFoundException.
        /// </summary>
        public string GetBarcodePrintData(string itemIdList, string branchId, string sheetId, string number, Dictionary<string,double> dict, DataTable dtComponent ,Dictionary<string,string> PracticeMethod)
        {
            StringBuilder strBuilder = new StringBuilder();
            // bTaocan is true only for a non-null, non-empty PracticeMethod; it decides where each
            // line's option name comes from.
            bool bTaocan = PracticeMethod!=null && PracticeMethod.Count > 0;

            string subsheetId = sheetId;
            // Only the last four characters of a longer sheet id are kept, so 'AB123456' becomes
            // '3456'; that short value is printed as item_other3 and feeds Flow_no.
            if (sheetId.Length > 4)
                sheetId = sheetId.Substring(sheetId.Length - 4, 4);

            // spec_price is the current retail promotion price or else the branch/base retail
            // price; sale_price is the branch/base retail price; vipspec_price is the member
            // promotion price or else the base Item.VipPrice; vip_price to vip_price4 are
            // branch/base VipPrice to VipPrice5. When the unit name is one of the three listed
            // names (one is 'kg') and SysSetting PriceTag_ChangeJin is '1', unit_no becomes a
            // fixed replacement name and every price is halved. Flow_no is substr(sheetId,
            // length-3, 4), which for a four-character sheet id is the whole id.
            string sqlbarcode =string.Format(@"select  '1' as prt_flag,rtrim(Item.Id) as item_no ,
                                            Item.Barcode as item_subno ,
                                            substr(Item.Name, 1, 20) as item_name ,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                            or Unit.Name like '公斤'
                                                            or Unit.Name like 'kg'
                                                        )
                                                        and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                        ) then '斤'
                                                    else Unit.Name
                                            end,'') as unit_no,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then  
                                                    case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                    then (CASE WHEN ItemBranch.RetailPrice is null THEN Item.RetailPrice ELSE ItemBranch.RetailPrice END)
                                                    else PromotionRetailPriceTable.RetailSpecPrice
                                                    end/2
                                                else
                                                    case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                        then (CASE WHEN ItemBranch.RetailPrice is null THEN Item.RetailPrice ELSE ItemBranch.RetailPrice END)
                                                        else PromotionRetailPriceTable.RetailSpecPrice
                                                    end 
                                            end,0) as spec_price,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.RetailPrice is null
                                                    then Item.RetailPrice
                                                    else ItemBranch.RetailPrice
                                                    end/2
                                                else
                                                    case when ItemBranch.RetailPrice is null
                                                        then Item.RetailPrice
                                                        else ItemBranch.RetailPrice
                                                    end
                                            end,0) as sale_price,
                                              ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                   (CASE  WHEN (  case when ItemBranch.RetailPrice is null
                                                    then Item.RetailPrice
                                                    else ItemBranch.RetailPrice
                                                    end/2) = 0 THEN '0%' 
                                                         ELSE  CAST(ROUND((100*( case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                    then (CASE WHEN ItemBranch.RetailPrice is null THEN Item.RetailPrice ELSE ItemBranch.RetailPrice END)
                                                    else PromotionRetailPriceTable.RetailSpecPrice
                                                    end/2 )/(  case when ItemBranch.RetailPrice is null
                                                    then Item.RetailPrice
                                                    else ItemBranch.RetailPrice
                                                    end/2)),2) AS VARCHAR ) || '%' 
                                                    END )
                                                else
                                                    (CASE  WHEN ( case when ItemBranch.RetailPrice is null
                                                        then Item.RetailPrice
                                                        else ItemBranch.RetailPrice
                                                    end) = 0 THEN '0%'  ELSE 
                                                        CAST(ROUND((100*( case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                        then (CASE WHEN ItemBranch.RetailPrice is null THEN Item.RetailPrice ELSE ItemBranch.RetailPrice END)
                                                        else PromotionRetailPriceTable.RetailSpecPrice
                                                    end  )/( case when ItemBranch.RetailPrice is null
                                                        then Item.RetailPrice
                                                        else ItemBranch.RetailPrice
                                                    end)),2) AS VARCHAR ) || '%' 
                                                    END )
                                            end,0)   as goods_attrib1,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when PromotionVipPriceTable.VipSpecPrice is null
                                                        then Item.VipPrice
                                                        else PromotionVipPriceTable.VipSpecPrice
                                                    end/2
                                                else
                                                    case when PromotionVipPriceTable.VipSpecPrice is null
                                                        then Item.VipPrice
                                                        else PromotionVipPriceTable.VipSpecPrice
                                                    end
                                            end,0) as vipspec_price,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.VipPrice is null
											            then Item.VipPrice
											            else ItemBranch.VipPrice
											            end/2
                                                else
                                                    case when ItemBranch.VipPrice is null
											            then Item.VipPrice
											            else ItemBranch.VipPrice
											            end
                                            end,0) as vip_price,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.VipPrice2 is null
											            then Item.VipPrice2
											            else ItemBranch.VipPrice2
											            end/2
                                                else
                                                    case when ItemBranch.VipPrice2 is null
											            then Item.VipPrice2
											            else ItemBranch.VipPrice2
											            end
                                            end,0) as vip_price1,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.VipPrice3 is null
											            then Item.VipPrice3
											            else ItemBranch.VipPrice3
											            end/2
                                                else
                                                    case when ItemBranch.VipPrice3 is null
											            then Item.VipPrice3
											            else ItemBranch.VipPrice3
											            end
                                            end,0) as vip_price2,
                                        ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.VipPrice4 is null
											            then Item.VipPrice4
											            else ItemBranch.VipPrice4
											            end/2
                                                else
                                                    case when ItemBranch.VipPrice4 is null
											            then Item.VipPrice4
											            else ItemBranch.VipPrice4
											            end
                                            end,0) as vip_price3,
                              ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.VipPrice5 is null
											            then Item.VipPrice5
											            else ItemBranch.VipPrice5
											            end/2
                                                else
                                                    case when ItemBranch.VipPrice5 is null
											            then Item.VipPrice5
											            else ItemBranch.VipPrice5
											            end
                                            end,0) as vip_price4,
                                            ifnull(rtrim(Item.ItemClsId),'') as item_clsno ,
                                            ifnull(Item.SIZE, '') as item_size ,
                                            '' as Price_Oper ,
                                            strftime('%Y-%m-%dT%H:%M:%f','now','localtime') as print_date ,
                                            '' as sup_no, --rtrim(Item.SupplierId) as sup_no ,
                                            '' as item_other1 ,--ifnull(Item.Memo, '') as item_other1 ,
                                            '' as item_other2 ,
                                            '" + EscapeSql(sheetId) + @"' as item_other3 ,
                                            ifnull(Item.SubName, '') as item_subname ,
                                            '' as base_qty ,
                                            '' as base_Price ,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.BeginDate,'localtime'),'') as start_date ,    
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.EndDate,'localtime'),'') as end_date ,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.BeginDate,'localtime'),'') as VipPriceBeginDate,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.EndDate,'localtime'),'') as VipPriceEndDate ,
                                            ifnull(strftime('%Y-%m-%d',PromotionVipPriceTable.BeginDate,'localtime'),'') as vipstart_date ,
                                            ifnull(strftime('%Y-%m-%d',PromotionVipPriceTable.EndDate,'localtime'),'') as vipend_date ,
                                            item.ShelfLife as valid_days ,
                                            rtrim(Item.ItemBrandId) as item_brand ,
                                            '' as item_grade ,
                                            '' as product_area , --ifnull(Item.ProductPlace, '') as product_area ,
                                            ifnull(ItemBrand.Name, '') as item_brname ,
                                            '' as sup_name , --ifnull(Supplier.Name,'') as sup_name ,
                                            ifnull(ItemCls.Name,'') as item_clsname ,
                                            ifnull(item.Property1, '') as Property1 ,
                                            ifnull(item.Property2, '') as Property2 ,
                                            ifnull(item.Property3, '') as Property3 ,
                                            ifnull(item.Property4, '') as Property4 ,
                                            ifnull(item.Property5, '') as Property5 ,
                                            ifnull(item.Property6, '') as Property6 ,
                                            '' as Component ,
                                            substr({6},{7},4) as Flow_no ,
                                            '' as Order_no ,
                                            '' as Option_name ,
                                            '' as add_date1  
                                            from Item
                                            left join ItemBranch on Item.Id = ItemBranch.ItemId and ItemBranch.BranchId = {0}
                                            inner join ItemCls on ItemCls.Id = Item.ItemClsId  
                                            left join Unit on Item.UnitId = Unit.Id
                                            --left join Supplier on item.SupplierId = Supplier.Id  
                                            left join ItemBrand on Item.ItemBrandId = ItemBrand.Id
                                            left join
                                            (
                                                    select pe.ItemId ,   
                                                    pe.PromotionPrice as RetailSpecPrice,
                                                    p.BeginDate,
                                                    p.EndDate,
                                                    p.BeginTime,
                                                    p.EndTime
                                                    from      Promotion as p
                                                            left join PromotionEntry pe on p.Id = pe.SheetId
                                                    where     PromotionFun = '6'
                                                            and ( p.PromotionFlag = '2'
                                                                    or p.PromotionFlag = '0'
                                                                )
                                                            and p.EffectFlag = '1'
                                                            and p.BeginDate <= strftime('%Y-%m-%d','now','localtime')
                                                            and p.EndDate >= strftime('%Y-%m-%d','now','localtime')
                                                            and strftime('%H%M','now','localtime') >= p.BeginTime
                                                            and strftime('%H%M','now','localtime') <= p.EndTime
			                                                and (
						                                                p.BranchFlag = '0' 
						                                                or ( 
							                                                p.BranchFlag = '1'
							                                                and (p.BranchId like '%,' || rtrim(ltrim({2})) || ',%' 
							                                                OR p.BranchId like rtrim(ltrim({3})) || ',%')
						                                                )
					                                                )
	                                                order by p.OperDate desc
                                                    limit 1
                                            ) as PromotionRetailPriceTable on PromotionRetailPriceTable.ItemId = Item.Id
                                            left join
                                            (
                                                    select  pe.ItemId ,
                                                        pe.PromotionPrice as VipSpecPrice,
                                                        p.BeginDate,
                                                        p.EndDate
                                                    from    Promotion as p
                                                            left join PromotionEntry pe on p.Id = pe.SheetId
                                                    where     PromotionFun = '6'
                                                            and ( p.PromotionFlag = '1'
                                                                    or p.PromotionFlag = '0'
                                                                )
                                                            and p.EffectFlag = '1'
                                                            and p.BeginDate <= strftime('%Y-%m-%d','now','localtime')
                                                            and p.EndDate >= strftime('%Y-%m-%d','now','localtime')
                                                            and strftime('%H%M','now','localtime') >= p.BeginTime
                                                            and strftime('%H%M','now','localtime') <= p.EndTime
		                                                    and (
				                                                        p.BranchFlag = '0' 
				                                                        or ( 
					                                                    p.BranchFlag = '1'
                                                                            and (p.BranchId like '%,' || rtrim(ltrim({4})) || ',%' 
                                                                            OR p.BranchId like rtrim(ltrim({5})) || ',%')
					                                                    )
			                                                        ) 
		                                                    order by p.OperDate desc
                                                            limit 1
                                            ) as PromotionVipPriceTable on PromotionVipPriceTable.ItemId = Item.Id  
                                           
                                            where Item.ItemStatus in ('0','3')
                                            and Item.Id in ({1})"
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , itemIdList      //itemidlist
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(sheetId)   //sheetid
                                                       , sheetId.Length-3 //sheetid
                                                       );
                                                       
            int allprintnumber = (int)dict.Sum(x => x.Value);
            int now = 1;
            string oldId = "";
            // The query runs through the static base helper and the table is disposed after the
            // loop; no rows gives an empty string.
            using (System.Data.DataTable dtSql = SQLiteHelper.ExecuteDataTable_Base(sqlbarcode))
            {
                if (dtSql != null && dtSql.Rows.Count > 0)
                {
                    string componentstr = "";
                    string taocansth = "";
                    string optionname = "";
                    foreach (DataRow dr in dtSql.Rows)
                    {
                        // Component text is matched on the trimmed ItemId against item_no; with no
                        // component table it stays empty for every item, and an item without a
                        // component row resets it to empty.
                        if (dtComponent != null && dtComponent.Rows.Count > 0)
                        {
                            if (dtComponent.Rows.Cast<DataRow>().Where(a => a["ItemId"].ToString().Trim() == BaseUtil.VarToStr(dr["item_no"])).Count() > 0)
                            {
                                componentstr = dtComponent.Rows.Cast<DataRow>().Where(a => a["ItemId"].ToString().Trim() == BaseUtil.VarToStr(dr["item_no"])).FirstOrDefault()["ComponentName"].ToString().TrimEnd('、');
                                // After trailing separator characters are trimmed, a text of 60 or
                                // more characters is cut to 58 plus a one-character suffix: a
                                // 75-character list prints as 59 characters.
                                if (componentstr.Length >= 60)
                                {
                                    componentstr = componentstr.Substring(0, 58) + "等";
                                }
                            }
                            else
                            {
                                componentstr = "";
                            }
                        }

                        // With a PracticeMethod map the option name comes from it by item_no;
                        // otherwise from the query's Option_name column, which the query sets to
                        // ''.
                        if (bTaocan)
                        {
                            optionname = PracticeMethod[BaseUtil.VarToStr(dr["item_no"])] ;
                        }
                        else
                        {
                            optionname = BaseUtil.VarToStr(dr["Option_name"]);
                        }

                        oldId = BaseUtil.VarToStr(dr["item_no"]).Trim();

                        // Printnum is the copy count for this item, and the loop runs while i <
                        // Printnum, so 2.5 prints three lines (i = 0, 1, 2) and zero or a negative
                        // count prints none.
                        double Printnum = dict[oldId];
                        for (int i = 0; i < Printnum; i++)
                        {
                            // Every line starts with '1' and a tab, followed by the query's
                            // prt_flag, which is also '1'.
                            string insertstr = "1" + "\t";
                            // Fields carry no names, so their order is the label format: changing,
                            // adding or dropping one shifts every later field. The field after
                            // sale_price is a percentage recomputed here as spec_price /
                            // sale_price * 100 to two places, 0 when sale_price is 0: spec 8 and
                            // sale 10 give 80%. vip_price is replaced by sale_price when Dequal
                            // reports it equal to 0. valid_days appears twice, and number is
                            // written near the end.
                            string barcodeNum = BaseUtil.VarToStr(dr["prt_flag"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_no"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_subno"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_name"]) +
                                "\t" + BaseUtil.VarToStr(dr["unit_no"]) +
                                "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["spec_price"], 2)) +
                                "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["sale_price"], 2)) +
                                "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(BaseUtil.VarToFloat(dr["sale_price"], 2) == 0 ? 0 : ((BaseUtil.VarToFloat(dr["spec_price"], 2) / BaseUtil.VarToFloat(dr["sale_price"], 2)) * 100), 2)) + "%" +
                                "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vipspec_price"], 2)) +
                                "\t" + BaseUtil.VarToStr(BaseUtil.Dequal(BaseUtil.VarToFloat(dr["vip_price"], 2), 0, 4) ? BaseUtil.VarToFloat(dr["sale_price"], 2) : BaseUtil.VarToFloat(dr["vip_price"], 2)) +
                                "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price1"], 2)) +
                                "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price2"], 2)) +
                                "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price3"], 2)) +
                                "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price4"], 2)) +
                                "\t" + BaseUtil.VarToStr(dr["item_clsno"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_size"]) +
                                "\t" + BaseUtil.VarToStr(dr["Price_Oper"]) +
                                "\t" + BaseUtil.VarToStr(dr["print_date"]) +
                                "\t" + BaseUtil.VarToStr(dr["sup_no"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_other1"]) +
                                "\t" + BaseUtil.VarToStr(dr["valid_days"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_other3"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_subname"]) +
                                "\t" + BaseUtil.VarToStr(dr["base_qty"]) +
                                "\t" + BaseUtil.VarToStr(dr["base_Price"]) +
                                "\t" + BaseUtil.VarToStr(dr["start_date"]) +
                                "\t" + BaseUtil.VarToStr(dr["end_date"]) +
                                "\t" + BaseUtil.VarToStr(dr["VipPriceBeginDate"]) +
                                "\t" + BaseUtil.VarToStr(dr["VipPriceEndDate"]) +
                                "\t" + BaseUtil.VarToStr(dr["vipstart_date"]) +
                                "\t" + BaseUtil.VarToStr(dr["vipend_date"]) +
                                "\t" + BaseUtil.VarToStr(dr["valid_days"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_brand"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_grade"]) +
                                "\t" + BaseUtil.VarToStr(dr["product_area"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_brname"]) +
                                "\t" + BaseUtil.VarToStr(dr["sup_name"]) +
                                "\t" + BaseUtil.VarToStr(dr["item_clsname"]) +
                                "\t" + BaseUtil.VarToStr(dr["Property1"]) +
                                "\t" + BaseUtil.VarToStr(dr["Property2"]) +
                                "\t" + BaseUtil.VarToStr(dr["Property3"]) +
                                "\t" + BaseUtil.VarToStr(dr["Property4"]) +
                                "\t" + BaseUtil.VarToStr(dr["Property5"]) +
                                "\t" + BaseUtil.VarToStr(dr["Property6"]) +
                                "\t" + BaseUtil.VarToStr(componentstr) +
                                "\t" + BaseUtil.VarToStr(dr["Flow_no"]) +
                                "\t" + BaseUtil.VarToStr(number) +
                                "\t" + optionname +
                                "\t" + BaseUtil.VarToStr(taocansth);

                            strBuilder.AppendLine(insertstr + barcodeNum);

                            now++;
                        }
                    }
                }
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Returns label data for a list of items as a DataTable for GetSheetBarcodePrintStr: the
        /// same price and promotion columns as GetBarcodePrintData, but only vip_price to
        /// vip_price2, no sheet id, empty property, flow and option fields, and an extra empty
        /// CodeResult column. itemIdList goes unchanged inside IN (...).
        /// </summary>
        public DataTable GetSheetBarcodePrintData(string itemIdList, string branchId)
        {
            // Promotion subqueries keep PromotionFun '6' entries with EffectFlag '1' where today
            // lies between BeginDate and EndDate and the current HHMM between BeginTime and
            // EndTime; PromotionFlag '2' or '0' feeds the retail promotion, '1' or '0' the member
            // promotion. A branch qualifies when BranchFlag is '0', or BranchId lists it as ',id,'
            // inside or 'id,' at the start. Each subquery is ordered newest OperDate first and
            // limited to one row. The branch id slots have no quotes in the template, so
            // SqlUtil.GetSQLValue supplies the whole literal.
            string sqlbarcode = string.Format(@"select rtrim(Item.Id) as item_no ,
                                            Item.Barcode as item_subno ,
                                            substr(Item.Name, 1, 20) as item_name ,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                            or Unit.Name like '公斤'
                                                            or Unit.Name like 'kg'
                                                        )
                                                        and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                        ) then '斤'
                                                    else Unit.Name
                                            end,'') as unit_no,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then  
                                                    case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                    then (CASE WHEN ItemBranch.RetailPrice is null THEN Item.RetailPrice ELSE ItemBranch.RetailPrice END)
                                                    else PromotionRetailPriceTable.RetailSpecPrice
                                                    end/2
                                                else
                                                    case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                        then (CASE WHEN ItemBranch.RetailPrice is null THEN Item.RetailPrice ELSE ItemBranch.RetailPrice END)
                                                        else PromotionRetailPriceTable.RetailSpecPrice
                                                    end 
                                            end,0) as spec_price,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.RetailPrice is null
                                                    then Item.RetailPrice
                                                    else ItemBranch.RetailPrice
                                                    end/2
                                                else
                                                    case when ItemBranch.RetailPrice is null
                                                        then Item.RetailPrice
                                                        else ItemBranch.RetailPrice
                                                    end
                                            end,0) as sale_price,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when PromotionVipPriceTable.VipSpecPrice is null
                                                        then Item.VipPrice
                                                        else PromotionVipPriceTable.VipSpecPrice
                                                    end/2
                                                else
                                                    case when PromotionVipPriceTable.VipSpecPrice is null
                                                        then Item.VipPrice
                                                        else PromotionVipPriceTable.VipSpecPrice
                                                    end
                                            end,0) as vipspec_price,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.VipPrice is null
											            then Item.VipPrice
											            else ItemBranch.VipPrice
											            end/2
                                                else
                                                    case when ItemBranch.VipPrice is null
											            then Item.VipPrice
											            else ItemBranch.VipPrice
											            end
                                            end,0) as vip_price,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.VipPrice2 is null
											            then Item.VipPrice2
											            else ItemBranch.VipPrice2
											            end/2
                                                else
                                                    case when ItemBranch.VipPrice2 is null
											            then Item.VipPrice2
											            else ItemBranch.VipPrice2
											            end
                                            end,0) as vip_price1,
                                            ifnull(case when ( ( Unit.Name like '千克'
                                                                  or Unit.Name like '公斤'
                                                                  or Unit.Name like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ItemBranch.VipPrice3 is null
											            then Item.VipPrice3
											            else ItemBranch.VipPrice3
											            end/2
                                                else
                                                    case when ItemBranch.VipPrice3 is null
											            then Item.VipPrice3
											            else ItemBranch.VipPrice3
											            end
                                            end,0) as vip_price2,
                                            ifnull(rtrim(Item.ItemClsId),'') as item_clsno ,
                                            ifnull(Item.SIZE, '') as item_size ,
                                            '' as Price_Oper ,
                                            strftime('%Y-%m-%dT%H:%M:%f','now','localtime') as print_date ,
                                            '' as sup_no, --rtrim(Item.SupplierId) as sup_no ,
                                            '' as item_other1 ,--ifnull(Item.Memo, '') as item_other1 ,
                                            '' as item_other2 ,
                                            '' as item_other3 ,
                                            ifnull(Item.SubName, '') as item_subname ,
                                            '' as base_qty ,
                                            '' as base_Price ,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.BeginDate,'localtime'),'') as start_date ,    
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.EndDate,'localtime'),'') as end_date ,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.BeginDate,'localtime'),'') as VipPriceBeginDate,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.EndDate,'localtime'),'') as VipPriceEndDate ,
                                            ifnull(strftime('%Y-%m-%d',PromotionVipPriceTable.BeginDate,'localtime'),'') as vipstart_date ,
                                            ifnull(strftime('%Y-%m-%d',PromotionVipPriceTable.EndDate,'localtime'),'') as vipend_date ,
                                            item.ShelfLife as valid_days ,
                                            rtrim(Item.ItemBrandId) as item_brand ,
                                            '' as item_grade ,
                                            '' as product_area , --ifnull(Item.ProductPlace, '') as product_area ,
                                            ifnull(ItemBrand.Name, '') as item_brname ,
                                            '' as sup_name , --ifnull(Supplier.Name,'') as sup_name ,
                                            ifnull(ItemCls.Name,'') as item_clsname ,
                                            '' as Property1 ,--ifnull(item.Property1, '') as Property1 ,
                                            '' as Property2 ,--ifnull(item.Property2, '') as Property2 ,
                                            '' as Property3 ,--ifnull(item.Property3, '') as Property3 ,
                                            '' as Property4 ,--ifnull(item.Property4, '') as Property4 ,
                                            '' as Property5 ,--ifnull(item.Property5, '') as Property5 ,
                                            '' as Property6 ,--ifnull(item.Property6, '') as Property6 ,
                                            '' as Component ,
                                            '' as Flow_no ,
                                            '' as Order_no ,
                                            '' as Option_name ,
                                            '' as add_date1,  
                                            '' as CodeResult
                                            from Item
                                            left join ItemBranch on Item.Id = ItemBranch.ItemId and ItemBranch.BranchId = {0}
                                            inner join ItemCls on ItemCls.Id = Item.ItemClsId  
                                            left join Unit on Item.UnitId = Unit.Id
                                            --left join Supplier on item.SupplierId = Supplier.Id  
                                            left join ItemBrand on Item.ItemBrandId = ItemBrand.Id
                                            left join
                                            (
                                                    select pe.ItemId ,   
                                                    pe.PromotionPrice as RetailSpecPrice,
                                                    p.BeginDate,
                                                    p.EndDate,
                                                    p.BeginTime,
                                                    p.EndTime
                                                    from      Promotion as p
                                                            left join PromotionEntry pe on p.Id = pe.SheetId
                                                    where     PromotionFun = '6'
                                                            and ( p.PromotionFlag = '2'
                                                                    or p.PromotionFlag = '0'
                                                                )
                                                            and p.EffectFlag = '1'
                                                            and p.BeginDate <= strftime('%Y-%m-%d','now','localtime')
                                                            and p.EndDate >= strftime('%Y-%m-%d','now','localtime')
                                                            and strftime('%H%M','now','localtime') >= p.BeginTime
                                                            and strftime('%H%M','now','localtime') <= p.EndTime
			                                                and (
						                                                p.BranchFlag = '0' 
						                                                or ( 
							                                                p.BranchFlag = '1'
							                                                and (p.BranchId like '%,' || rtrim(ltrim({2})) || ',%' 
							                                                OR p.BranchId like rtrim(ltrim({3})) || ',%')
						                                                )
					                                                )
	                                                order by p.OperDate desc
                                                    limit 1
                                            ) as PromotionRetailPriceTable on PromotionRetailPriceTable.ItemId = Item.Id
                                            left join
                                            (
                                                    select  pe.ItemId ,
                                                        pe.PromotionPrice as VipSpecPrice,
                                                        p.BeginDate,
                                                        p.EndDate
                                                    from    Promotion as p
                                                            left join PromotionEntry pe on p.Id = pe.SheetId
                                                    where     PromotionFun = '6'
                                                            and ( p.PromotionFlag = '1'
                                                                    or p.PromotionFlag = '0'
                                                                )
                                                            and p.EffectFlag = '1'
                                                            and p.BeginDate <= strftime('%Y-%m-%d','now','localtime')
                                                            and p.EndDate >= strftime('%Y-%m-%d','now','localtime')
                                                            and strftime('%H%M','now','localtime') >= p.BeginTime
                                                            and strftime('%H%M','now','localtime') <= p.EndTime
		                                                    and (
				                                                        p.BranchFlag = '0' 
				                                                        or ( 
					                                                    p.BranchFlag = '1'
                                                                            and (p.BranchId like '%,' || rtrim(ltrim({4})) || ',%' 
                                                                            OR p.BranchId like rtrim(ltrim({5})) || ',%')
					                                                    )
			                                                        ) 
		                                                    order by p.OperDate desc
                                                            limit 1
                                            ) as PromotionVipPriceTable on PromotionVipPriceTable.ItemId = Item.Id  
                                           
                                            where Item.ItemStatus in ('0','3')
                                            and Item.Id in ({1})"
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , itemIdList      //itemidlist
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       , Quanerel.Core.SqlUtil.GetSQLValue(branchId)  //branchid
                                                       );

            
            return ExecuteDataTable_Base(sqlbarcode);
        }


        /// <summary>
        /// Turns the sheet label table into one tab-separated line per row, not per copy, adding a
        /// quantity and an amount. quantity sums every dict value whose trimmed key equals the
        /// trimmed item_no; amount is sale_price times quantity to two places, so quantity 3 and
        /// sale 2.50 give 7.50.
        /// </summary>
        public string GetSheetBarcodePrintStr(DataTable barcodeTable, Dictionary<string, double> dict)
        {
            StringBuilder strBuilder = new StringBuilder();

            // The total shown in the sequence field is the sum of all dict values cast to int, so
            // values 2.5 and 1 give 3.
            int allprintnumber = (int)dict.Sum(x => x.Value);
            int now = 1;
            if (barcodeTable != null && barcodeTable.Rows.Count > 0)
            {
                foreach (DataRow dr in barcodeTable.Rows)
                {
                    double quantity = dict.Where(x => x.Key.Trim() == BaseUtil.VarToStr(dr["item_no"]).Trim()).Sum(x => x.Value);
                    double amt = BaseUtil.VarToFloat(dr["sale_price"], 2);

                    string quantityStr = BaseUtil.VarToStr(BaseUtil.VarToFloat(quantity, 3));
                    string amtStr = BaseUtil.VarToStr(BaseUtil.VarToFloat(amt * quantity, 2));
                    // Field order again is the format. The expiry field is today plus valid_days
                    // as yyyy-MM-dd when valid_days is positive, otherwise empty; the sequence
                    // field is total-position, for example '5-3' for the third row with a total of
                    // 5, counting rows rather than copies.
                    string barcodeNum = "1" +
                         "\t" + BaseUtil.VarToStr(dr["item_no"]) +
                        "\t" + BaseUtil.VarToStr(dr["CodeResult"]) +
                        "\t" + BaseUtil.VarToStr(dr["item_name"]) +
                        "\t" + BaseUtil.VarToStr(dr["unit_no"]) +
                        "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["spec_price"], 2)) +
                        "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["sale_price"], 2)) +
                        "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vipspec_price"], 2)) +
                        "\t" + BaseUtil.VarToStr(BaseUtil.Dequal(BaseUtil.VarToFloat(dr["vip_price"], 2), 0, 4) ? BaseUtil.VarToFloat(dr["sale_price"], 2) : BaseUtil.VarToFloat(dr["vip_price"], 2)) +
                        "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price1"], 2)) +
                        "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price2"], 2)) +
                        "\t" + BaseUtil.VarToStr(dr["item_clsno"]) +
                        "\t" + BaseUtil.VarToStr(dr["item_size"]) +
                        "\t" + BaseUtil.VarToStr(dr["Price_Oper"]) +
                        "\t" + BaseUtil.VarToStr(dr["print_date"]) +
                        "\t" + BaseUtil.VarToStr(dr["sup_no"]) +
                        "\t" + BaseUtil.VarToStr(dr["item_other1"]) +
                        "\t" + BaseUtil.VarToStr(BaseUtil.VarToInt(dr["valid_days"]) > 0 ? System.DateTime.Now.AddDays(BaseUtil.VarToInt(dr["valid_days"])).ToString("yyyy-MM-dd") : "") +
                        "\t" + BaseUtil.VarToStr(dr["item_other3"]) +
                        "\t" + BaseUtil.VarToStr(dr["item_subname"]) +
                        "\t" + BaseUtil.VarToStr(dr["base_qty"]) +
                        "\t" + BaseUtil.VarToStr(dr["base_Price"]) +
                        "\t" + BaseUtil.VarToStr(dr["start_date"]) +
                        "\t" + BaseUtil.VarToStr(dr["end_date"]) +
                        "\t" + BaseUtil.VarToStr(dr["VipPriceBeginDate"]) +
                        "\t" + BaseUtil.VarToStr(dr["VipPriceEndDate"]) +
                        "\t" + BaseUtil.VarToStr(dr["vipstart_date"]) +
                        "\t" + BaseUtil.VarToStr(dr["vipend_date"]) +
                        "\t" + BaseUtil.VarToStr(dr["valid_days"]) +
                        "\t" + BaseUtil.VarToStr(dr["item_brand"]) +
                        "\t" + BaseUtil.VarToStr(dr["item_grade"]) +
                        "\t" + BaseUtil.VarToStr(dr["product_area"]) +
                        "\t" + BaseUtil.VarToStr(dr["item_brname"]) +
                        "\t" + BaseUtil.VarToStr(dr["sup_name"]) +
                        "\t" + BaseUtil.VarToStr(dr["item_clsname"]) +
                        "\t" + BaseUtil.VarToStr(dr["Property1"]) +
                        "\t" + BaseUtil.VarToStr(dr["Property2"]) +
                        "\t" + BaseUtil.VarToStr(dr["Property3"]) +
                        "\t" + BaseUtil.VarToStr(dr["Property4"]) +
                        "\t" + BaseUtil.VarToStr(dr["Property5"]) +
                        "\t" + BaseUtil.VarToStr((BaseUtil.VarToStr(allprintnumber) + "-" + BaseUtil.VarToStr(now))) +
                        "\t" + BaseUtil.VarToStr("") +
                        "\t" + BaseUtil.VarToStr(dr["Flow_no"]) +
                        "\t" + BaseUtil.VarToStr("") +
                        "\t" + BaseUtil.VarToStr(dr["Option_name"]) +
                        "\t" + BaseUtil.VarToStr("") +
                        "\t" + BaseUtil.VarToStr(quantityStr) +
                        "\t" + BaseUtil.VarToStr(amtStr);

                    strBuilder.AppendLine(barcodeNum);
                    now++;
                }
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// True when the item appears as ItemId in any BulkItemEntry row.
        /// </summary>
        public bool IsBulkItemEntry(string itemId)
        {
            string sql = string.Format("select count(0) from BulkItemEntry a where a.ItemId='{0}'", EscapeSql(itemId));
            return (BaseUtil.VarToInt(ExecuteScalar_Base(sql))) > 0;
        }

        /// <summary>
        /// Every ItemId in BulkItemEntry, duplicates kept, in table order; only the ItemId column
        /// is returned.
        /// </summary>
        public List<string> GetBulkItemEntry()
        {
            List<string> resultl = new List<string>();
            DataTable DT = ExecuteDataTable_Base("select BulkItemId, ItemId from BulkItemEntry");
            if (DT != null && DT.Rows.Count > 0)
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    resultl.Add(BaseUtil.VarToStr(DT.Rows[i]["ItemId"]));
                }
            }
            return resultl;
        }

        /// <summary>
        /// Bulk item pairs filtered by BulkItemId when isByBulkItem is true, otherwise by ItemId.
        /// ids goes unchanged inside IN (...), so it arrives as an SQL list such as 'A1','A2'.
        /// </summary>
        public List<BulkItemEntry> GetBulkItemEntryList(string ids, bool isByBulkItem = false)
        {
            List<BulkItemEntry> result = new List<BulkItemEntry>();
            string sql = string.Empty;
            if (isByBulkItem)
            {
                sql = string.Format("SELECT BulkItemId, ItemId FROM BulkItemEntry WHERE BulkItemId IN ({0})", ids);
            }
            else
            {
                sql = string.Format("SELECT BulkItemId, ItemId FROM BulkItemEntry WHERE ItemId IN ({0})", ids);
            }

            DataTable DT = ExecuteDataTable_Base(sql);
            if (DT != null && DT.Rows.Count > 0)
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    result.Add(new BulkItemEntry() { BulkItemId = BaseUtil.VarToStr(DT.Rows[i]["BulkItemId"]), ItemId = BaseUtil.VarToStr(DT.Rows[i]["ItemId"]) });
                }
            }
            return result;
        }

        /// <summary>
        /// ItemIds of combine entries whose combine, joined by CombineId to
        /// ItemCombine.ParentItemId, has CombineSplitFlag '2'. Entries with no matching ItemCombine
        /// row have a NULL flag and drop out despite the LEFT JOIN.
        /// </summary>
        public List<string> GetFreshCutItem()
        {
            List<string> lst = new List<string>();
            string sql = "select ItemId  from ItemCombineEntry left join ItemCombine on (ItemCombineEntry.CombineId=ItemCombine.ParentItemId) where CombineSplitFlag='2' ";

            DataTable DT = ExecuteDataTable_Base(sql);
            if (DT != null && DT.Rows.Count > 0)
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    lst.Add(BaseUtil.VarToStr(DT.Rows[i]["ItemId"]));
                }
            }
            return lst;
        }

        /// <summary>
        /// Maps a scanned code to an item's main barcode, trying in order: an Item whose trimmed
        /// barcode equals it, the main barcode of the item owning it as an ItemBarcode, then the
        /// barcode of an ItemBarcodeUnit with that trimmed barcode. Each step runs only when the
        /// previous one gave an empty result; an empty string means no match.
        /// </summary>
        public string GetBarcodeByItemBarcode(string barcode)
        {
            string sql = string.Format("select Barcode from item where trim(barcode)='{0}'  limit 1", EscapeSql(barcode));
            string result = BaseUtil.VarToStr(ExecuteScalar_Base(sql), "").Trim();
            if (string.IsNullOrEmpty(result))
            {
                // This step compares the ItemBarcode value without trimming and uses the first row
                // found.
                sql = string.Format("select Barcode from item where  id=  (select ItemId from ItemBarcode where Barcode='{0}'  limit 1)", EscapeSql(barcode));
                result = BaseUtil.VarToStr(ExecuteScalar_Base(sql), "").Trim();
            }
            if (string.IsNullOrEmpty(result))
            {
                // A barcode unit returns its own barcode, not the main barcode of its item.
                sql = string.Format("select Barcode from ItemBarcodeUnit where trim(barcode)='{0}'  limit 1", EscapeSql(barcode));
                result = BaseUtil.VarToStr(ExecuteScalar_Base(sql), "").Trim();
            }
            return result;
        }

        /// <summary>
        /// Combine entries for the given item ids as (CombineId, ItemId) pairs; ids goes unchanged
        /// inside IN (...) in SQL list form.
        /// </summary>
        public List<ItemCombineEntry> GetCombineItemEntryList(string ids)
        {
            List<ItemCombineEntry> result = new List<ItemCombineEntry>();
            string sql = string.Empty;
            sql = string.Format("SELECT CombineId, ItemId FROM ItemCombineEntry WHERE ItemId IN ({0})", ids);
            DataTable DT = ExecuteDataTable_Base(sql);
            if (DT != null && DT.Rows.Count > 0)
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    result.Add(new ItemCombineEntry() { CombineId = BaseUtil.VarToStr(DT.Rows[i]["CombineId"]), ItemId = BaseUtil.VarToStr(DT.Rows[i]["ItemId"]) });
                }
            }
            return result;
        }

        /// <summary>
        /// Name of one item, trimmed, or an empty string when the id is unknown.
        /// </summary>
        public string GetItemNameByItemId(string id)
        {
            string sql = string.Empty;
            sql = string.Format("SELECT Name from Item WHERE Id = '{0}'", EscapeSql(id));
            return BaseUtil.VarToStr(ExecuteScalar_Base(sql), "").Trim();
        }

        /// <summary>
        /// Integral flag of one item, trimmed, or an empty string when the id is unknown.
        /// </summary>
        public string GetIntegralFlagByItemId(string id)
        {
            string sql = string.Empty;
            sql = string.Format("SELECT IntegralFlag from Item WHERE Id = '{0}'", EscapeSql(id));
            return BaseUtil.VarToStr(ExecuteScalar_Base(sql), "").Trim();
        }

        /// <summary>
        /// IntegralScore of one item, read through VarToFloat with 3 as the second argument.
        /// </summary>
        public double GetIntegralScoreByItemId(string id)
        {
            string sql = string.Empty;
            sql = string.Format("SELECT IntegralScore from Item WHERE Id = '{0}'", EscapeSql(id));
            return BaseUtil.VarToFloat(ExecuteScalar_Base(sql), 3);
        }

        /// <summary>
        /// Tare options for one item in FlowId order; Weight is kept as text.
        /// </summary>
        public List<ItemTare> GetItemTare(string itemId)
        {
            List<ItemTare> resultl = new List<ItemTare>();
            string sql = "SELECT FlowId,ItemId,Name, Weight FROM ItemTare WHERE ItemId = '" + EscapeSql(itemId) + "' order by FlowId";
            DataTable DT = ExecuteDataTable_Base(sql);
            if (DT != null && DT.Rows.Count > 0)
            {
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    resultl.Add(new ItemTare() { FlowId = BaseUtil.VarToFloat(DT.Rows[i]["FlowId"]), ItemId = BaseUtil.VarToStr(DT.Rows[i]["ItemId"]), Name = BaseUtil.VarToStr(DT.Rows[i]["Name"]), Weight = BaseUtil.VarToStr(DT.Rows[i]["Weight"]) });
                }
            }
            return resultl;
        }

        /// <summary>
        /// The template wraps {0} in quotes itself, so itemIds is joined as A1','A2 and the list
        /// reads ('A1','A2'); the value is not escaped here.
        /// </summary>
        public DataTable GetItemClsByIds(string itemIds)
        {
            string sql = string.Format(@" select Id,ItemClsId from Item 
                                             where Id in ('{0}') ", itemIds);
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// Combo contents of one combo item: each ComboItemEntry row gives a component with its
        /// name and ActualQty and empty replacement fields, and each ComboItemEntryReplace row
        /// gives a replacement item and its name, with ItemName empty and ActualQty 0. Both kinds
        /// carry Sequence, and the left joins leave names NULL when the item row is missing.
        /// </summary>
        public DataTable GetComboItem(string ItemId)
        {
            string sql = string.Format(@" SELECT ItemId
                                                ,Item.Name as ItemName
                                                ,ActualQty
                                                ,Sequence 
                                                ,'' as ReplaceItemId
                                                ,'' as ReplaceItemName
                                           FROM ComboItemEntry
                                        left join Item on  ComboItemEntry.ItemId = Item.Id
                                          WHERE ComboItemId = '{0}' 
                                         UNION All
                                          SELECT ItemId
                                                ,'' as ItemName
                                                , 0 as ActualQty
                                                ,Sequence 
                                                ,ReplaceItemId
                                                ,Item.Name as ReplaceItemName
                                           FROM ComboItemEntryReplace
                                        left join Item on  ComboItemEntryReplace.ReplaceItemId = Item.Id
                                          WHERE ComboItemId = '{0}'   
                                       ", EscapeSql(ItemId));
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// Classifies a combo item by its entry tables and returns a code as text: '1' when
        /// ComboItemEntry has no row for it, '2' when it has entries and at least one replacement,
        /// '0' when it has entries but no replacement.
        /// </summary>
        public string CheckComboItem(string ItemId)
        {
            string Flag = "0";
            // select 1 gives 1 for the first matching row however many match; with no row the
            // scalar has no value, and the test below looks for exactly 1.
            int count = BaseUtil.VarToInt(ExecuteScalar_Base("select 1 from ComboItemEntry where ComboItemId='" + EscapeSql(ItemId) + "'"));
            if (count == 1)
            {
                count = BaseUtil.VarToInt(ExecuteScalar_Base("select 1 from ComboItemEntryReplace where ComboItemId='" + EscapeSql(ItemId) + "'"));
                if (count == 1)
                {
                    Flag = "2";
                }
                else
                {
                    Flag = "0";
                }
            }
            else
            {
                Flag = "1";
            }
            return Flag;
        }

        public DataTable GetComboItemEntry(string ItemId)
        {
            string sql = string.Format(@" SELECT ItemId
                                                ,ActualQty
                                           FROM ComboItemEntry
                                          WHERE ComboItemId = '{0}' 
                                       ", EscapeSql(ItemId));
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// Units filtered by id and name: SqlUtil.AndQDoubleLike appends a condition to sqlWhere
        /// for each argument that BaseUtil.IsEmpty does not treat as empty; with neither argument
        /// every unit is returned.
        /// </summary>
        public DataTable GetItemUnit(string id,string name)
        {
            string sqlWhere = string.Empty;
            if (!BaseUtil.IsEmpty(id)) {
                SqlUtil.AndQDoubleLike(ref sqlWhere, "Id", id);
            }
            if (!BaseUtil.IsEmpty(name)) {
                 SqlUtil.AndQDoubleLike(ref sqlWhere, "Name", name);
            }

            string sql = string.Format(@" SELECT Id,Name FROM Unit where 1=1 {0}", sqlWhere);
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// Pick-up types enabled by setting value: the four SysSetting ids are mapped to codes '0'
        /// to '3' and sorted by that code. value goes unchanged inside IN (...), so it arrives in
        /// SQL list form, for example '1'.
        /// </summary>
        public DataTable GetPickUpTypeList(string value)
        {
            string sql = string.Format(@"select Id,(case Id when 'Retail_PickUpType_Now' then '0'
               when 'Retail_PickUpType_SelfTake' then '1'
               when 'Retail_PickUpType_Send' then '2'
               when 'Retail_PickUpType_OurSelfSend' then '3' end) as PickUpType,Name,Value 
               from SysSetting 
               where Id in('Retail_PickUpType_Now','Retail_PickUpType_SelfTake','Retail_PickUpType_Send','Retail_PickUpType_OurSelfSend') 
               and Value in({0}) 
               order by PickUpType", value);
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// Options of one dictionary type as DictType, OptionId and OptionName rows.
        /// </summary>
        public DataTable GetDictTableList(string dictType)
        {
            string sql = string.Format(@"select DictType,OptionId,OptionName from DictTable where DictType= '{0}'", EscapeSql(dictType));
            return ExecuteDataTable_Base(sql);
        }
    }
}
