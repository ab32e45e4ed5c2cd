/*
 * Item master data access for lookups and batch edits: finding items by code or barcode, price
 * fallbacks across supplier, pack barcode, branch and item rows, unit lists, stock checks and
 * next-number queries. The private helpers Text, Number, Exists, Table and Reader wrap Context
 * calls and convert the result, and InList turns a delimited string into numbered parameters so
 * list filters stay parameterised. Values go through CreateParameter, which binds null as '', so
 * the SQL tests optional arguments with @X='' and null and empty arguments behave alike. Returned
 * readers stay open for the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 商品档案数据持久化 (ItemBiz 的查询与批量修改)。
    /// 参数 where/sql 是调用方拼好的条件片段, 原样接在语句后; 其余值都作为参数传入。
    /// </summary>
    public class ItemDao : BaseDao
    {
        #region 辅助
        /// <summary>
        /// Null becomes '' rather than DBNull, which is why optional filters below compare
        /// parameters with '' instead of using IS NULL.
        /// </summary>
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <summary>
        /// 把 "'A','B'"、"(A,B)"、"A;B" 之类的列表拆成参数 @prefix0,@prefix1...; 空列表给出 NULL(不匹配任何行)
        /// </summary>
        internal static string InList(string list, string prefix, List<SqlParameter> parameters)
        {
            // Example: "('A','B','A')" loses its outer brackets, splits on commas and semicolons,
            // has quotes stripped and doubled quotes made single, drops blanks and the repeated A,
            // leaving A and B.
            string[] values = BaseUtil.VarToStr(list).Trim().TrimStart('(').TrimEnd(')').Split(',', ';')
                .Select(v => v.Trim().Trim('\'').Replace("''", "'").Trim()).Where(v => v != "").Distinct().ToArray();
            if (values.Length == 0)
                return "NULL";
            // Parameter names are prefix plus position, so two lists in one command need different
            // prefixes, as GetItemPurchasePrice does with Id and B; the returned placeholders
            // match the added parameters one to one.
            for (int i = 0; i < values.Length; i++)
                parameters.Add(CreateParameter("@" + prefix + i, values[i]));
            return string.Join(",", values.Select((v, i) => "@" + prefix + i));
        }

        private string Text(string sql, params SqlParameter[] parameters)
        {
            // A NULL or missing scalar becomes '' through VarToStr, and surrounding blanks are
            // trimmed off.
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, parameters)).Trim();
        }

        private double Number(string sql, params SqlParameter[] parameters)
        {
            return BaseUtil.VarToFloat(this.Context.GetScalar(sql, parameters));
        }

        private bool Exists(string sql, params SqlParameter[] parameters)
        {
            // The query is counted as a derived table, so every column it returns needs a name; a
            // UNION ALL works too, and true means at least one row.
            return BaseUtil.VarToInt(this.Context.GetScalar("select count(1) from (" + sql + ") t", parameters)) > 0;
        }

        private DataTable Table(string sql, params SqlParameter[] parameters)
        {
            return DbUtil.ConvertTable(this.Context.GetRecordReader(sql, parameters));
        }

        private IDataReader Reader(string sql, params SqlParameter[] parameters)
        {
            return this.Context.GetRecordReader(sql, parameters);
        }
        #endregion

        #region 修改
        public void UpdateByKeys(string keys, string status)
        {
            // The status parameter is added first and InList appends @Id0, @Id1... to the same
            // list, so all go to one command; an empty key list gives "in (NULL)" and updates no
            // row.
            List<SqlParameter> ps = new List<SqlParameter> { CreateParameter("@ItemStatus", status) };
            this.Context.Execute("update Item set ItemStatus=@ItemStatus where Id in (" + InList(keys, "Id", ps) + ")", ps.ToArray());
        }

        /// <summary>
        /// 批量修改商品属性: 空值的属性保持不变
        /// </summary>
        public void UpdateItemProperty(string AdjustFlag, string POSDiscountFlag, string POSBargainingFlag, string POSPresentFlag, string POSSwapFlag, string IntegralFlag, string ItemStatus, string ids)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            // Keys are fixed Item column names, so only the values are bound as parameters.
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "BranchPriceAdjustFlag", AdjustFlag }, { "POSDiscountFlag", POSDiscountFlag }, { "POSBargainingFlag", POSBargainingFlag },
                { "POSPresentFlag", POSPresentFlag }, { "POSSwapFlag", POSSwapFlag }, { "IntegralFlag", IntegralFlag }, { "ItemStatus", ItemStatus }
            };
            List<string> sets = new List<string>();
            // Only non-empty values become SET items: passing just POSDiscountFlag and ItemStatus
            // produces two assignments and leaves the other five columns unchanged.
            foreach (KeyValuePair<string, string> kv in values.Where(v => !string.IsNullOrEmpty(v.Value)))
            {
                sets.Add(kv.Key + "=@" + kv.Key);
                ps.Add(CreateParameter("@" + kv.Key, kv.Value));
            }
            // With nothing to set the method returns before the id list is parsed, since "update
            // Item set where" would not be valid SQL.
            if (sets.Count == 0)
                return;
            this.Context.Execute("update Item set " + string.Join(",", sets) + " where Id in (" + InList(ids, "Id", ps) + ")", ps.ToArray());
        }

        public void UpdateMnemonicCodebyItemId(string itemId, string MnemonicCode, string BulkItemFlag)
        {
            this.Context.Execute("update Item set MnemonicCode=@MnemonicCode,BulkItemFlag=@BulkItemFlag where Id=@ItemId",
                CreateParameter("@MnemonicCode", MnemonicCode), CreateParameter("@BulkItemFlag", BulkItemFlag), CreateParameter("@ItemId", itemId));
        }

        /// <summary>
        /// 删除商品及其单位、供应商、多包装和门店价
        /// </summary>
        public void DeleteItem(string id)
        {
            // The rows in ItemUnit, ItemSup, ItemBarcodeUnit and ItemBranch are deleted before the
            // Item row, in one batch that shares @Id.
            this.Context.Execute(@"delete from ItemUnit where ItemId=@Id; delete from ItemSup where ItemId=@Id; delete from ItemBarcodeUnit where ItemId=@Id;
                delete from ItemBranch where ItemId=@Id; delete from Item where Id=@Id", CreateParameter("@Id", id));
        }

        public void DeleteItemSup(string itemId, string supplierId)
        {
            this.Context.Execute("delete from ItemSup where ItemId=@ItemId and SupplierId=@SupplierId", CreateParameter("@ItemId", itemId), CreateParameter("@SupplierId", supplierId));
        }

        public void UpdateItemSellWay(string supplierId, string sellWay)
        {
            // The CASE reads @SellWay: when the supplier's items become 'B' their StockFlag is set
            // to 0, otherwise StockFlag keeps its value; every item with that SupplierId is
            // changed.
            this.Context.Execute("update Item set SellWay=@SellWay,StockFlag=case when @SellWay='B' then 0 else StockFlag end where SupplierId=@SupplierId",
                CreateParameter("@SellWay", sellWay), CreateParameter("@SupplierId", supplierId));
        }

        /// <summary>
        /// 批量修改: 键为商品编码, 值为 "列名=值;列名=值"; 列名须是商品表的普通列名
        /// </summary>
        public void SaveBatchUpdateItem(Dictionary<string, string> dict)
        {
            // A null dictionary does nothing; each entry becomes its own UPDATE statement.
            if (dict == null)
                return;
            foreach (KeyValuePair<string, string> kv in dict)
            {
                List<SqlParameter> ps = new List<SqlParameter> { CreateParameter("@ItemId", kv.Key) };
                List<string> sets = new List<string>();
                foreach (string pair in BaseUtil.VarToStr(kv.Value).Split(';'))
                {
                    // Only the first '=' separates name from value, so "Name=a=b" sets Name to
                    // "a=b".
                    int pos = pair.IndexOf('=');
                    string column = pos > 0 ? pair.Substring(0, pos).Trim() : "";
                    // Pairs without '=' or whose name is empty or holds anything but letters,
                    // digits and '_' are skipped, and the name is bracketed, so only a plain
                    // column name reaches the SQL text.
                    if (column == "" || !column.All(c => char.IsLetterOrDigit(c) || c == '_'))
                        continue;
                    // ps.Count is read before the add, so placeholder and parameter share a
                    // number: with @ItemId at index 0 the first column gets @V1, the next @V2.
                    sets.Add("[" + column + "]=@V" + ps.Count);
                    ps.Add(CreateParameter("@V" + ps.Count, pair.Substring(pos + 1)));
                }
                // An entry with no usable pair runs no statement.
                if (sets.Count > 0)
                    this.Context.Execute("update Item set " + string.Join(",", sets) + " where Id=@ItemId", ps.ToArray());
            }
        }

        public void UpdateItemEVTATIXFlagByIds(string ids, string value)
        {
            List<SqlParameter> ps = new List<SqlParameter> { CreateParameter("@EVTATIXFlag", value) };
            this.Context.Execute("update Item set EVTATIXFlag=@EVTATIXFlag where Id in (" + InList(ids, "Id", ps) + ")", ps.ToArray());
        }

        public void UpdateItemEVTATIXFlagAndEVTATIXLimitStockQtyById(List<Item> list)
        {
            // A null list does nothing; each item is updated separately with its own limit
            // quantity and a trimmed id.
            foreach (Item item in list ?? new List<Item>())
            {
                this.Context.Execute("update Item set EVTATIXFlag='1',EVTATIXLimitStockQty=@Qty where Id=@Id",
                    CreateParameter("@Qty", item.EVTATIXLimitStockQty), CreateParameter("@Id", BaseUtil.VarToStr(item.Id).Trim()));
            }
        }

        /// <summary>
        /// 库存为零(或无库存)的商品改为给定状态
        /// </summary>
        public void UpdateItemStatusOutByZero(string itemStatus)
        {
            // An item counts as zero stock when no Stock row has an absolute quantity above
            // 0.0001, which also covers items with no Stock row and treats tiny remainders as
            // zero; every such item is updated.
            this.Context.Execute(@"update Item set ItemStatus=@ItemStatus
                where not exists(select 1 from Stock where Stock.ItemId=Item.Id and abs(isnull(Stock.StockQty,0))>0.0001)", CreateParameter("@ItemStatus", itemStatus));
        }

        /// <summary>
        /// 配送费用商品(000000)不存在时建立
        /// </summary>
        public void InitDeliveryAmt()
        {
            // The IF NOT EXISTS guard lets this run repeatedly without a duplicate; the unit is
            // the lowest Unit.Id, and if Unit is empty that subquery yields NULL.
            this.Context.Execute(@"if not exists(select 1 from Item where Id='000000')
                insert into Item(Id,Barcode,Name,SubName,SellWay,UnitId,ItemStatus,StockFlag,ServesItemFlag,OperDate,ModifyDate)
                select '000000','000000','配送费','配送费','A',(select top 1 Id from Unit order by Id),'0',0,1,getdate(),getdate()");
        }

        /// <summary>
        /// 建立临时表: sql 为调用方给出的完整语句
        /// </summary>
        public void CreateTempTable(string sql)
        {
            this.Context.Execute(sql);
        }
        #endregion

        #region 商品编码与条码
        public IDataReader IsHaveAllItemClsGrant(string operId)
        {
            return Reader("select ItemClsId from OperatorItemClsGrant where OperId=@OperId", CreateParameter("@OperId", operId));
        }

        public IDataReader GetItemId(string id)
        {
            // One value is matched against both Id and Barcode, so two rows come back when one
            // item's barcode equals another item's code.
            return Reader("select Id from Item where Id=@Id or Barcode=@Id", CreateParameter("@Id", id));
        }

        public IDataReader SearchByOperId(string where)
        {
            // where must be text that can follow "from Item a", such as a join or a WHERE clause
            // using alias a.
            return Reader("select a.Id from Item a " + where);
        }

        public IDataReader GetItemIdAndPromotionEntry(string id, string sheetid)
        {
            // Matches by code or main barcode, but only among items listed in the given promotion
            // sheet.
            return Reader(@"select a.Id from Item a inner join PromotionEntry b on b.ItemId=a.Id
                where b.SheetId=@SheetId and (a.Id=@Id or a.Barcode=@Id)", CreateParameter("@SheetId", sheetid), CreateParameter("@Id", id));
        }

        public IDataReader GetItemIdAndPromotionEntry_BarcodeUnit(string Barcode, string sheetid)
        {
            // The join needs the promotion row to name the same item and the same pack barcode, so
            // another item's pack barcode does not match.
            return Reader(@"select a.Barcode from ItemBarcodeUnit a inner join PromotionEntry b on b.ItemId=a.ItemId and b.Barcode=a.Barcode
                where b.SheetId=@SheetId and a.Barcode=@Barcode", CreateParameter("@SheetId", sheetid), CreateParameter("@Barcode", Barcode));
        }

        public IDataReader GetBarcdoe(string Barcode)
        {
            return Reader("select Barcode from ItemBarcodeUnit where Barcode=@Barcode", CreateParameter("@Barcode", Barcode));
        }

        /// <summary>
        /// 某父商品下, 编码或条码为 itemid 的子商品
        /// </summary>
        public IDataReader GetItemIdByPrId(string id, string itemid)
        {
            return Reader("select Id from Item where ParentId=@ParentId and (Id=@ItemId or Barcode=@ItemId)", CreateParameter("@ParentId", id), CreateParameter("@ItemId", itemid));
        }

        public IDataReader GetAllItemBarCodeWithIds()
        {
            return Reader("select Id,Barcode from Item");
        }

        /// <summary>
        /// 计重商品的条码
        /// </summary>
        public IDataReader GetAllItemBarcodeFromValuation()
        {
            return Reader("select Barcode from Item where ValuationFlag='1'");
        }

        public IDataReader GetAllItemIds()
        {
            return Reader("select Id from Item");
        }

        /// <summary>
        /// 门店经营范围内的商品编码; 门店未设经营范围时为全部商品
        /// </summary>
        public IDataReader GetItemIdsByBranch(string BranchId)
        {
            // A scope that exists but has no entries is treated like having no scope, because NOT
            // EXISTS is then true and every item is returned.
            return Reader(@"select a.Id from Item a where not exists(select 1 from BranchManageScopeEntry e where e.ScopeId=(select ManageScope from Branch where Id=@BranchId))
                or a.Id in (select e.ItemId from BranchManageScopeEntry e where e.ScopeId=(select ManageScope from Branch where Id=@BranchId))", CreateParameter("@BranchId", BranchId));
        }

        public IDataReader GetAllItemNames()
        {
            return Reader("select Id,Name from Item");
        }

        /// <summary>
        /// 编码、第三方编码(或条码、多码)等于 str 的商品
        /// </summary>
        public IDataReader GetMatchedItemKeys(string str, bool byBarcode)
        {
            // Without byBarcode only Id and ThirdPartyID are compared; with it the main barcode
            // and the ItemBarcode list are compared too, all against the same @Str.
            string sql = "select a.Id,a.Barcode,a.Name from Item a where a.Id=@Str or a.ThirdPartyID=@Str";
            if (byBarcode)
                sql += " or a.Barcode=@Str or a.Id in (select ItemId from ItemBarcode where Barcode=@Str)";
            return Reader(sql, CreateParameter("@Str", str));
        }

        public IDataReader GetMatchedItemKeysByName(string str)
        {
            // Name must match exactly here, unlike the partial match in GetAlikeItemId.
            return Reader("select a.Id,a.Barcode,a.Name from Item a where a.Id=@Str or a.Barcode=@Str or a.Name=@Str", CreateParameter("@Str", str));
        }

        /// <summary>
        /// 编码、条码或助记码包含 str 的商品编码
        /// </summary>
        public IDataReader GetAlikeItemId(string str)
        {
            // The wildcards are added on the SQL side; an empty str gives '%%', which matches
            // every item with a non-null code, barcode or mnemonic code.
            return Reader("select Id from Item where Id like '%'+@Str+'%' or Barcode like '%'+@Str+'%' or MnemonicCode like '%'+@Str+'%' order by Id", CreateParameter("@Str", str));
        }

        public string GetMaxItemNo(string no, int autoIdLength)
        {
            // Example: prefix "01" and length 4 consider only 6-character ids whose last 4
            // characters pass isnumeric, such as "010023", and return the greatest as text; with
            // none, Text returns ''. Text order matches numeric order here because all candidates
            // have equal length.
            return Text("select max(Id) from Item where Id like @Prefix+'%' and len(rtrim(Id))=len(@Prefix)+@Length and isnumeric(substring(Id,len(@Prefix)+1,@Length))=1",
                CreateParameter("@Prefix", no), CreateParameter("@Length", autoIdLength));
        }

        /// <summary>
        /// 颜色尺码子商品的编码在主编码后还有 DefaultPrefixlen 位, 取主编码部分的最大号
        /// </summary>
        public string GetMaxItemNoByColorSize(string no, int autoIdLength, int DefaultPrefixlen)
        {
            // Plain ids (prefix+length) and colour/size child ids (prefix+length+suffix) are both
            // scanned and cut to prefix+length before MAX, so with prefix "01", length 4 and
            // suffix 2, both "010023" and "01002305" count as "010023".
            return Text(@"select max(left(Id,len(@Prefix)+@Length)) from Item where Id like @Prefix+'%'
                and len(rtrim(Id)) in (len(@Prefix)+@Length, len(@Prefix)+@Length+@Suffix) and isnumeric(substring(Id,len(@Prefix)+1,@Length))=1",
                CreateParameter("@Prefix", no), CreateParameter("@Length", autoIdLength), CreateParameter("@Suffix", DefaultPrefixlen));
        }

        /// <summary>
        /// 生鲜店内码(长度为 autoIdLength 的数字条码)最大号
        /// </summary>
        public string GetMaxBarCode(int autoIdLength)
        {
            // Only barcodes of exactly the given trimmed length that isnumeric accepts take part,
            // and MAX compares them as text.
            return Text("select max(Barcode) from Item where len(rtrim(Barcode))=@Length and isnumeric(Barcode)=1", CreateParameter("@Length", autoIdLength));
        }

        public bool IsExistsBarCodeForFreshGoods(string barcode)
        {
            return Exists("select Id from Item where Barcode=@Barcode and ValuationFlag<>'0'", CreateParameter("@Barcode", barcode));
        }

        public bool IsExistsBarCodeForFreshGoodsByItemId(string barcode, string itemId)
        {
            // Same test as IsExistsBarCodeForFreshGoods but leaving out the item being edited, so
            // an item keeping its own barcode is not a conflict.
            return Exists("select Id from Item where Barcode=@Barcode and ValuationFlag<>'0' and Id<>@ItemId", CreateParameter("@Barcode", barcode), CreateParameter("@ItemId", itemId));
        }

        /// <summary>
        /// 条码已被其它商品(商品条码、一品多码)使用
        /// </summary>
        public bool IsExistsBarCode(string barcode, string itemid)
        {
            // The two halves cover the main barcode and the ItemBarcode list, both excluding
            // itemid so an item's own barcodes never count; pack barcodes are checked separately
            // by IsExistsBarCodeUnit.
            return Exists("select Id from Item where Barcode=@Barcode and Id<>@ItemId union all select ItemId from ItemBarcode where Barcode=@Barcode and ItemId<>@ItemId",
                CreateParameter("@Barcode", barcode), CreateParameter("@ItemId", itemid));
        }

        /// <summary>
        /// 生鲜主条码与商品编码相同
        /// </summary>
        public bool IfBarcodeLikeItemId(string itemId, string Barcode)
        {
            // Runs in memory only: a null or blank item id gives false, otherwise both values are
            // trimmed and compared ignoring case, so "A01 " and "a01" match.
            return BaseUtil.VarToStr(itemId).Trim() != "" && string.Equals(BaseUtil.VarToStr(itemId).Trim(), BaseUtil.VarToStr(Barcode).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public bool IsExistItemBarcode(string itemId, string Barcode)
        {
            // The arguments are passed in swapped order because IsExistsBarCode takes the barcode
            // first.
            return IsExistsBarCode(Barcode, itemId);
        }

        public bool IsItemId(string itemId)
        {
            return Exists("select Id from Item where Id=@Id", CreateParameter("@Id", itemId));
        }

        public bool IsExistIdNew(string id)
        {
            return IsItemId(id);
        }

        /// <summary>
        /// 条码在本商品的一品多码中
        /// </summary>
        public bool IsExistsMutilBarCode(string itemId, string barcode)
        {
            return Exists("select ItemId from ItemBarcode where ItemId=@ItemId and Barcode=@Barcode", CreateParameter("@ItemId", itemId), CreateParameter("@Barcode", barcode));
        }

        /// <summary>
        /// 条码已是(其它商品的)多包装条码; itemId 为空时不排除任何商品
        /// </summary>
        public bool IsExistsBarCodeUnit(string barcode, string itemId)
        {
            // A null itemId is bound as '', which makes the @ItemId='' branch true and turns off
            // the exclusion.
            return Exists("select ItemId from ItemBarcodeUnit where Barcode=@Barcode and (@ItemId='' or ItemId<>@ItemId)",
                CreateParameter("@Barcode", barcode), CreateParameter("@ItemId", BaseUtil.VarToStr(itemId)));
        }

        /// <summary>
        /// 重复的商品条码, 以逗号连接
        /// </summary>
        public string GetSameBarCode()
        {
            // Only non-empty barcodes used by more than one item row are listed, each once.
            DataTable dt = Table("select rtrim(Barcode) from Item where isnull(Barcode,'')<>'' group by Barcode having count(1)>1");
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(r => BaseUtil.VarToStr(r[0])));
        }

        public string GetBarcodeByItemId(string itemId)
        {
            return Text("select Barcode from Item where Id=@Id", CreateParameter("@Id", itemId));
        }

        public IDataReader GetAllBarcodes()
        {
            // UNION removes duplicates across the three tables, so a barcode used in several of
            // them appears once.
            return Reader("select Barcode from Item union select Barcode from ItemBarcode union select Barcode from ItemBarcodeUnit");
        }

        /// <summary>
        /// 编码或条码为 ItemId 的商品及多包装: flag 1 为单品(商品档案), 0 为多包装条码
        /// </summary>
        public IDataReader GetItemIdBarcode(string ItemId, bool isPromotionSheet, string manageScopeBranchId, string sheetType)
        {
            // @BranchId is bound even when the scope filter is not added.
            List<SqlParameter> ps = new List<SqlParameter> { CreateParameter("@Key", ItemId), CreateParameter("@BranchId", manageScopeBranchId) };
            // The same filter is appended to both halves of the UNION, so status '2' items, items
            // not allowed in promotions (a null AllowPromotionFlag counts as allowed) and items
            // outside the branch scope are dropped whether matched by code or by pack barcode.
            string filter = " and a.ItemStatus<>'2'";
            if (isPromotionSheet)
                filter += " and isnull(a.AllowPromotionFlag,1)=1";
            if (!string.IsNullOrEmpty(manageScopeBranchId))
                filter += @" and (not exists(select 1 from BranchManageScopeEntry e where e.ScopeId=(select ManageScope from Branch where Id=@BranchId))
                    or a.Id in (select e.ItemId from BranchManageScopeEntry e where e.ScopeId=(select ManageScope from Branch where Id=@BranchId)))";
            // UNION collapses identical rows; a key that is both an item code and a pack barcode
            // still yields one row per flag.
            string sql = @"select a.Id,a.Barcode,'1' as flag from Item a where (a.Id=@Key or a.Barcode=@Key or a.Id in (select ItemId from ItemBarcode where Barcode=@Key))" + filter + @"
                union select a.Id,b.Barcode,'0' as flag from ItemBarcodeUnit b inner join Item a on a.Id=b.ItemId where b.Barcode=@Key" + filter;
            return Reader(sql, ps.ToArray());
        }

        public IDataReader GetChildItemBarcode(string ItemId)
        {
            return Reader("select Id,Barcode from Item where ParentId=@ParentId order by Id", CreateParameter("@ParentId", ItemId));
        }

        /// <summary>
        /// 以五位码(末位为0)开头的生鲜子条码个数
        /// </summary>
        public int GetChildItemCount(string barCode)
        {
            // Example: barcode "12340" counts other 5-character barcodes that start with "1234",
            // such as "12341"; the given barcode itself is left out.
            return BaseUtil.VarToInt(this.Context.GetScalar("select count(1) from Item where Barcode like left(@Barcode,4)+'%' and Barcode<>@Barcode and len(rtrim(Barcode))=5",
                CreateParameter("@Barcode", barCode)));
        }

        public IDataReader GetItemDtByBarcode(List<string> dic)
        {
            // Null or empty input returns null rather than an empty reader, so callers must test
            // for null.
            if (dic == null || dic.Count == 0)
                return null;
            List<SqlParameter> ps = new List<SqlParameter>();
            // Commas inside values are removed before joining, since InList would otherwise split
            // them into separate barcodes.
            string list = InList(string.Join(",", dic.Select(d => BaseUtil.VarToStr(d).Replace(",", ""))), "B", ps);
            return Reader("select a.Id,a.Barcode,a.Name,a.UnitId,a.RetailPrice from Item a where a.Barcode in (" + list + ")", ps.ToArray());
        }

        public int GetItemCount(List<string> itemid)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            // A null or empty list gives "in (NULL)" and a count of 0; InList drops repeated ids,
            // so the count is against distinct ids.
            string list = InList(string.Join(",", (itemid ?? new List<string>()).Select(d => BaseUtil.VarToStr(d).Replace(",", ""))), "Id", ps);
            return BaseUtil.VarToInt(this.Context.GetScalar("select count(1) from Item where Id in (" + list + ")", ps.ToArray()));
        }

        /// <summary>
        /// 商品编码或条码等于 itemId/barcode, 或名称包含 itemName 的商品(空条件不参与)
        /// </summary>
        public DataTable GetItemIdByBarcodeOrItemName(string itemId, string barcode, string itemName)
        {
            // Each condition applies only when its trimmed argument is non-empty and the
            // conditions are ORed, so all-empty arguments return no rows.
            return Table(@"select Id,Barcode,Name from Item where (@ItemId<>'' and Id=@ItemId) or (@Barcode<>'' and Barcode=@Barcode) or (@Name<>'' and Name like '%'+@Name+'%')",
                CreateParameter("@ItemId", BaseUtil.VarToStr(itemId).Trim()), CreateParameter("@Barcode", BaseUtil.VarToStr(barcode).Trim()), CreateParameter("@Name", BaseUtil.VarToStr(itemName).Trim()));
        }

        public IDataReader GetItemByIdBarcode(string itemId, string barcode)
        {
            // Id is always compared, the barcode only when non-empty; a.* returns every Item
            // column.
            return Reader("select a.*,b.Name as UnitName from Item a left join Unit b on b.Id=a.UnitId where a.Id=@ItemId or (@Barcode<>'' and a.Barcode=@Barcode)",
                CreateParameter("@ItemId", itemId), CreateParameter("@Barcode", BaseUtil.VarToStr(barcode)));
        }
        #endregion

        #region 价格
        public double GetLastPurchar(string ItemId, string barcode)
        {
            // isnull takes the pack's LastPurchasePrice when that item and barcode pair has a
            // non-null value, otherwise the item's own.
            return Number("select isnull((select top 1 LastPurchasePrice from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode),(select LastPurchasePrice from Item where Id=@ItemId))",
                CreateParameter("@ItemId", ItemId), CreateParameter("@Barcode", barcode));
        }

        /// <summary>
        /// 门店最近一次已审核进货验收的进价
        /// </summary>
        public double GetLastPurcharPrice(string ItemId, string barcode, string branchId)
        {
            // An empty barcode skips the barcode test so any unit of the item counts; TOP 1 with
            // ApproveDate desc picks the latest approved receipt at that branch.
            return Number(@"select top 1 b.ActualPrice from ReceivingNote a inner join ReceivingNoteEntry b on b.SheetId=a.Id
                where a.ApproveFlag='1' and a.BranchId=@BranchId and b.ItemId=@ItemId and (@Barcode='' or b.Barcode=@Barcode) order by a.ApproveDate desc",
                CreateParameter("@ItemId", ItemId), CreateParameter("@Barcode", BaseUtil.VarToStr(barcode)), CreateParameter("@BranchId", branchId));
        }

        /// <summary>
        /// 最近一次已审核的对该客户的批发销售价
        /// </summary>
        public string GetLastSalesPrice(string ItemId, string Barcode, string CustomerId)
        {
            // Returned as text; '' when the customer has no approved ticket with this item.
            return Text(@"select top 1 b.ActualPrice from SalesTicket a inner join SalesTicketEntry b on b.SheetId=a.Id
                where a.ApproveFlag='1' and a.CustomerId=@CustomerId and b.ItemId=@ItemId and (@Barcode='' or b.Barcode=@Barcode) order by a.ApproveDate desc",
                CreateParameter("@ItemId", ItemId), CreateParameter("@Barcode", BaseUtil.VarToStr(Barcode)), CreateParameter("@CustomerId", CustomerId));
        }

        public double GetItemPurchar(string ItemId, string barcode)
        {
            return Number("select isnull((select top 1 PurchasePrice from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode),(select PurchasePrice from Item where Id=@ItemId))",
                CreateParameter("@ItemId", ItemId), CreateParameter("@Barcode", barcode));
        }

        public IDataReader GetItemPurchasePrice(string itemIds, string Barcodes)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            string ids = InList(itemIds, "Id", ps), barcodes = InList(Barcodes, "B", ps);
            // ids is used in both halves and pack rows must also match the barcode list; UNION ALL
            // keeps rows from both sources, so an item can appear once from Item and again for
            // each listed pack barcode.
            return Reader("select Id as ItemId,Barcode,PurchasePrice from Item where Id in (" + ids + ") union all select ItemId,Barcode,PurchasePrice from ItemBarcodeUnit where ItemId in (" + ids + ") and Barcode in (" + barcodes + ")", ps.ToArray());
        }

        /// <summary>
        /// 供应商进价(ItemSup), 没有时取多包装或商品进价
        /// </summary>
        public double GetPurchasePrice(string ItemId, string Barcode, string SupplierId)
        {
            // Fallback order is supplier price, then pack price, then item price; each level is
            // used only when the one before it is missing or null.
            return Number(@"select isnull((select top 1 PurchasePrice from ItemSup where ItemId=@ItemId and SupplierId=@SupplierId),
                isnull((select top 1 PurchasePrice from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode),(select PurchasePrice from Item where Id=@ItemId)))",
                CreateParameter("@ItemId", ItemId), CreateParameter("@Barcode", Barcode), CreateParameter("@SupplierId", SupplierId));
        }

        /// <summary>
        /// 门店零售价: 多包装条码取多包装价, 否则取门店价, 没有门店价取商品零售价
        /// </summary>
        public string GetItemBranchRetailPrice(string BranchId, string ItemId, string BarCode)
        {
            // A pack barcode takes its price straight from ItemBarcodeUnit, even when that value
            // is null; only the non-pack path falls back from ItemBranch to Item.
            return Text(@"select case when @Barcode<>'' and exists(select 1 from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode)
                                      then (select top 1 RetailPrice from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode)
                                      else isnull((select top 1 RetailPrice from ItemBranch where ItemId=@ItemId and BranchId=@BranchId),(select RetailPrice from Item where Id=@ItemId)) end",
                CreateParameter("@BranchId", BranchId), CreateParameter("@ItemId", ItemId), CreateParameter("@Barcode", BaseUtil.VarToStr(BarCode)));
        }

        public IDataReader GetItemPriceByBranch(string itemid, string branchid)
        {
            // Returns no row when the branch has no ItemBranch row for the item; there is no
            // fallback to Item here.
            return Reader(@"select a.ItemId,a.BranchId,a.PurchasePrice,a.SalesPrice,a.RetailPrice,a.MinRetailPrice,a.VipPrice,a.DeliveryPrice,a.VipPrice2,a.VipPrice3,a.VipPrice4,a.VipPrice5
                from ItemBranch a where a.ItemId=@ItemId and a.BranchId=@BranchId", CreateParameter("@ItemId", itemid), CreateParameter("@BranchId", branchid));
        }

        /// <summary>
        /// 加盟店价: 门店价, 没有时取商品档案价
        /// </summary>
        public IDataReader GetItemAlliedShopPriceByBranch(string itemid, string branchid)
        {
            // Starting from Item with a left join returns the item even without a branch row, and
            // each price falls back to Item column by column.
            return Reader(@"select i.Id as ItemId,isnull(a.PurchasePrice,i.PurchasePrice) as PurchasePrice,isnull(a.DeliveryPrice,i.DeliveryPrice) as DeliveryPrice,
                isnull(a.RetailPrice,i.RetailPrice) as RetailPrice from Item i left join ItemBranch a on a.ItemId=i.Id and a.BranchId=@BranchId where i.Id=@ItemId",
                CreateParameter("@ItemId", itemid), CreateParameter("@BranchId", branchid));
        }

        public IDataReader GetItemBarcodeUnitPriceByBranch(string itemid, string branchid)
        {
            // BranchId is echoed from the argument; the prices come from ItemBarcodeUnit and do
            // not depend on the branch.
            return Reader(@"select b.ItemId,b.Barcode,b.UnitId,b.UnitFactor,b.PurchasePrice,b.SalesPrice,b.RetailPrice,b.VipPrice,b.DeliveryPrice,@BranchId as BranchId
                from ItemBarcodeUnit b where b.ItemId=@ItemId order by b.FlowId", CreateParameter("@ItemId", itemid), CreateParameter("@BranchId", branchid));
        }

        public double GetItemPurchasePriceByBranch(string itemid, string branchid, string barcode)
        {
            // Same choice as GetItemBranchRetailPrice, but for PurchasePrice and returned as a
            // number.
            return Number(@"select case when @Barcode<>'' and exists(select 1 from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode)
                                        then (select top 1 PurchasePrice from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode)
                                        else isnull((select top 1 PurchasePrice from ItemBranch where ItemId=@ItemId and BranchId=@BranchId),(select PurchasePrice from Item where Id=@ItemId)) end",
                CreateParameter("@ItemId", itemid), CreateParameter("@BranchId", branchid), CreateParameter("@Barcode", BaseUtil.VarToStr(barcode)));
        }

        public double GetItemStockCostPrice(string itemId, string barcode, string branchId)
        {
            // Branch cost per base unit times the pack factor: cost 2.5 and a pack factor of 12
            // give 30. No Stock row gives 0, and a barcode that is not a pack uses factor 1.
            return Number(@"select isnull((select top 1 CostPrice from Stock where ItemId=@ItemId and BranchId=@BranchId),0)
                * isnull((select top 1 UnitFactor from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode),1)",
                CreateParameter("@ItemId", itemId), CreateParameter("@Barcode", BaseUtil.VarToStr(barcode)), CreateParameter("@BranchId", branchId));
        }

        public double GetTaxRateByItemId(string ItemId)
        {
            return Number("select PurchaseTaxRate from Item where Id=@Id", CreateParameter("@Id", ItemId));
        }

        public double GetSalesTaxRateByItemId(string ItemId)
        {
            return Number("select SalesTaxRate from Item where Id=@Id", CreateParameter("@Id", ItemId));
        }
        #endregion

        #region 属性与状态
        public string GetItemStatus(string itemId)
        {
            return Text("select ItemStatus from Item where Id=@Id", CreateParameter("@Id", itemId));
        }

        public string GetSupplierIdByItemId(string itemId)
        {
            return Text("select SupplierId from Item where Id=@Id", CreateParameter("@Id", itemId));
        }

        /// <summary>
        /// 商品的主供应商: 第1列编码, 第2列名称
        /// </summary>
        public DataTable GetSupplierForId(string itemId)
        {
            return Table("select a.SupplierId,b.Name as SupplierName from Item a left join Supplier b on b.Id=a.SupplierId where a.Id=@Id", CreateParameter("@Id", itemId));
        }

        public bool IsSuppierConsign(string supplierId)
        {
            return Exists("select Id from Supplier where Id=@Id and SellWay='C'", CreateParameter("@Id", supplierId));
        }

        public int ShelfLife(string Id)
        {
            return BaseUtil.VarToInt(this.Context.GetScalar("select ShelfLife from Item where Id=@Id", CreateParameter("@Id", Id)));
        }

        public string GetItemValuationFlag(string ItemId)
        {
            return Text("select ValuationFlag from Item where Id=@Id", CreateParameter("@Id", ItemId));
        }

        /// <summary>
        /// 1: 商品为等级(一品多规)商品; 0: 否
        /// </summary>
        public int GetIs1VNById(string Id)
        {
            // The existence test is turned into 1 or 0.
            return Exists("select Id from Item where Id=@Id and GradeItemFlag=1", CreateParameter("@Id", Id)) ? 1 : 0;
        }

        /// <summary>
        /// 生鲜商品: 计价方式为计重或计件
        /// </summary>
        public bool IsFreshItemId(string id)
        {
            return Exists("select Id from Item where Id=@Id and ValuationFlag in ('1','2')", CreateParameter("@Id", id));
        }

        public IDataReader GetFrashItemByBarcode(string barcode)
        {
            return Reader("select a.*,b.Name as UnitName from Item a left join Unit b on b.Id=a.UnitId where a.Barcode=@Barcode and a.ValuationFlag in ('1','2')", CreateParameter("@Barcode", barcode));
        }

        /// <summary>
        /// 生鲜分割商品: Type 为 1 时看是否在分割(拆分)组合中, 否则看是否是计重商品
        /// </summary>
        public bool IsFreshCutItem(string itemid, string Type)
        {
            // With Type "1" the item may be either a component or the parent of a combination with
            // CombineSplitFlag '2'; any other Type, null included, uses the ValuationFlag '1'
            // test.
            if (Type == "1")
                return Exists(@"select e.ItemId from ItemCombineEntry e inner join ItemCombine c on c.ParentItemId=e.CombineId
                    where c.CombineSplitFlag='2' and (e.ItemId=@ItemId or e.CombineId=@ItemId)", CreateParameter("@ItemId", itemid));
            return Exists("select Id from Item where Id=@ItemId and ValuationFlag='1'", CreateParameter("@ItemId", itemid));
        }

        public bool IsItemBarcodeUnit(string itemid)
        {
            // The argument is compared with pack barcodes, not with item ids.
            return Exists("select ItemId from ItemBarcodeUnit where Barcode=@Id", CreateParameter("@Id", itemid));
        }

        /// <summary>
        /// 商品所在的经营范围编号, 以逗号连接
        /// </summary>
        public string GetItemScopeIds(string ItemId)
        {
            // distinct removes repeats; an item in no scope gives ''.
            DataTable dt = Table("select distinct rtrim(ScopeId) from BranchManageScopeEntry where ItemId=@ItemId", CreateParameter("@ItemId", ItemId));
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(r => BaseUtil.VarToStr(r[0])));
        }

        public bool CheckComboItem(string ItemId)
        {
            return Exists("select ComboItemId from ComboItemEntry where ComboItemId=@ItemId", CreateParameter("@ItemId", ItemId));
        }

        public IDataReader GetItemById(string Id)
        {
            return Reader("select a.*,b.Name as UnitName from Item a left join Unit b on b.Id=a.UnitId where a.Id=@Id", CreateParameter("@Id", Id));
        }

        /// <summary>
        /// 按某一商品列的值取商品; param 须是商品表的普通列名
        /// </summary>
        public DataTable GetListItembyParam(string param, string paramValue)
        {
            // A column name cannot be a parameter, so it must be only letters, digits and '_' and
            // is bracketed; anything else throws ArgumentException before any SQL runs.
            string column = BaseUtil.VarToStr(param).Trim();
            if (column == "" || !column.All(c => char.IsLetterOrDigit(c) || c == '_'))
                throw new ArgumentException("Invalid item column: " + param);
            return Table("select * from Item where [" + column + "]=@Value", CreateParameter("@Value", paramValue));
        }

        /// <summary>
        /// 商品信息: where 以别名 t 指 ItemId/ItemBarcode/ItemName 等列
        /// </summary>
        public DataTable GetItemInfobyCondi(string where)
        {
            // where must begin with AND and use the renamed columns of t, such as ItemId and
            // ItemBarcode, not Item's own column names.
            return Table(@"select * from (select a.Id as ItemId,a.Barcode as ItemBarcode,a.Name as ItemName,a.UnitId,u.Name as UnitName,a.Size,a.RetailPrice,a.PurchasePrice,a.ItemClsId,a.ItemBrandId,a.SupplierId
                from Item a left join Unit u on u.Id=a.UnitId) t where 1=1 " + where);
        }

        /// <summary>
        /// 淘汰检查用的商品状态表: 1 = 淘汰商品; 2 = 预淘汰及淘汰商品
        /// </summary>
        public DataTable GetAllRemoveItemList(string branchId)
        {
            // Only the exact value "2" widens the status set; any other value, null included,
            // gives just ItemStatus '2'. The IN list is a fixed literal.
            string status = branchId == "2" ? "('1','2')" : "('2')";
            return Table(@"select a.Id,a.Name,a.ItemStatus,(case isnull(a.ItemStatus,'0') when '0' then '正常' when '1' then '预淘汰' when '2' then '淘汰' when '3' then '新品' end) as ItemStatusName
                from Item a where a.ItemStatus in " + status);
        }

        public IDataReader LoadPickUpType(string value)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            // InList splits value into @V0, @V1...; each of the four SysSetting rows is returned
            // only when its Value is among them, and PickUpType maps its Id to '0'–'3' for
            // ordering.
            return Reader(@"select Id,(case Id when 'Retail_PickUpType_Now' then '0' when 'Retail_PickUpType_SelfTake' then '1'
                when 'Retail_PickUpType_Send' then '2' when 'Retail_PickUpType_OurSelfSend' then '3' end) as PickUpType,Name,Value from SysSetting
                where Id in ('Retail_PickUpType_Now','Retail_PickUpType_SelfTake','Retail_PickUpType_Send','Retail_PickUpType_OurSelfSend') and Value in (" + InList(value, "V", ps) + ") order by PickUpType", ps.ToArray());
        }

        /// <summary>
        /// 商品在门店经营范围中(门店无经营范围时任何商品都在)
        /// </summary>
        public IDataReader GetItemByBranchManageScope(string ItemId, string BranchId)
        {
            return Reader(@"select a.Id from Item a where a.Id=@ItemId and (not exists(select 1 from BranchManageScopeEntry e where e.ScopeId=(select ManageScope from Branch where Id=@BranchId))
                or a.Id in (select e.ItemId from BranchManageScopeEntry e where e.ScopeId=(select ManageScope from Branch where Id=@BranchId)))",
                CreateParameter("@ItemId", ItemId), CreateParameter("@BranchId", BranchId));
        }

        /// <summary>
        /// 上次上传(ItemTracing 流水号 maxFlowId)后有变动的外卖商品; 列名即外卖平台菜品字段
        /// </summary>
        public IDataReader SelectEVTATIXItem(string maxFlowId)
        {
            // Only items with EVTATIXFlag 1, status not '2' and an ItemTracing row with FlowId
            // above the given one are returned; maxFlowId is converted with VarToInt64 before
            // binding.
            return Reader(@"select rtrim(a.Name) as name,rtrim(a.Id) as app_food_code,a.RetailPrice as price,'1' as min_order_count,0 as box_price,1 as box_num,
                rtrim(u.Name) as unit,rtrim(c.Name) as category_name,0 as is_sold_out
                from Item a left join Unit u on u.Id=a.UnitId left join ItemCls c on c.Id=a.ItemClsId
                where a.EVTATIXFlag=1 and a.ItemStatus<>'2' and a.Id in (select ItemId from ItemTracing where FlowId>@MaxFlowId) order by a.Id",
                CreateParameter("@MaxFlowId", BaseUtil.VarToInt64(maxFlowId)));
        }
        #endregion

        #region 单位
        /// <summary>
        /// 商品的某单位名称(列 Name)
        /// </summary>
        public IDataReader GetItemUnit(string id, string type)
        {
            // nullif turns an empty unit id into NULL so isnull falls back to the item's base
            // unit; a non-empty type is used as the unit id directly.
            return Reader("select u.Id,u.Name from Unit u where u.Id=isnull(nullif(@UnitId,''),(select UnitId from Item where Id=@ItemId))",
                CreateParameter("@ItemId", id), CreateParameter("@UnitId", BaseUtil.VarToStr(type).Trim()));
        }

        public IDataReader GetUnitsByIdOrName(string unitIdName)
        {
            return Reader("select Id,Name from Unit where Id=@Key or Name=@Key", CreateParameter("@Key", unitIdName));
        }

        /// <summary>
        /// 商品可选单位: 基本单位, 以及按标志加上销售/进货/配送单位和多包装单位
        /// </summary>
        public DataTable GetItemUnits(string ItemId, bool SalesUnitflag, bool PurchaseUnitflag, bool ItemBarcodeflag, bool DeliveryUnitflag)
        {
            // The base unit always takes part with factor 1; each flag adds one more branch to the
            // UNION, which also removes repeated unit, factor and barcode rows.
            string sql = "select a.UnitId,u.Name as UnitName,1 as UnitFactor,a.Barcode from Item a inner join Unit u on u.Id=a.UnitId where a.Id=@ItemId";
            if (SalesUnitflag)
                sql += " union select a.SalesUnit,u.Name,a.SalesUnitFactor,a.Barcode from Item a inner join Unit u on u.Id=a.SalesUnit where a.Id=@ItemId";
            if (PurchaseUnitflag)
                sql += " union select a.PurchaseUnit,u.Name,a.PurchaseUnitFactor,a.Barcode from Item a inner join Unit u on u.Id=a.PurchaseUnit where a.Id=@ItemId";
            if (DeliveryUnitflag)
                sql += " union select a.DeliveryUnit,u.Name,a.DeliveryUnitFactor,a.Barcode from Item a inner join Unit u on u.Id=a.DeliveryUnit where a.Id=@ItemId";
            if (ItemBarcodeflag)
                sql += " union select b.UnitId,u.Name,b.UnitFactor,b.Barcode from ItemBarcodeUnit b inner join Unit u on u.Id=b.UnitId where b.ItemId=@ItemId";
            // The derived table lets the whole UNION be sorted by UnitFactor, smallest first;
            // units with no Unit row are left out because every branch uses an inner join.
            return Table("select * from (" + sql + ") t order by UnitFactor", CreateParameter("@ItemId", ItemId));
        }

        public DataTable GetItemUnitsData(string ItemId)
        {
            return GetItemUnits(ItemId, true, true, true, true);
        }

        public DataTable GetItemPurchaseUnits(string itemId)
        {
            // Purchase choices: base, purchase and pack units only.
            return GetItemUnits(itemId, false, true, true, false);
        }

        /// <summary>
        /// 条码对应的商品与单位: 多包装条码取多包装单位, 否则取基本单位(系数1)
        /// </summary>
        public DataTable GetItemInfoByItemIdAndBarcode(string itemid, string barcode)
        {
            // The NOT EXISTS makes the halves exclusive: the base row with factor 1 is returned
            // only when the barcode is not a pack barcode of that item.
            return Table(@"select b.ItemId,b.Barcode,b.UnitId,u.Name as UnitName,b.UnitFactor from ItemBarcodeUnit b left join Unit u on u.Id=b.UnitId where b.ItemId=@ItemId and b.Barcode=@Barcode
                union all select a.Id,a.Barcode,a.UnitId,u.Name,1 from Item a left join Unit u on u.Id=a.UnitId
                where a.Id=@ItemId and not exists(select 1 from ItemBarcodeUnit where ItemId=@ItemId and Barcode=@Barcode)",
                CreateParameter("@ItemId", itemid), CreateParameter("@Barcode", barcode));
        }
        #endregion

        #region 库存与业务
        public bool IsExistItemIdInStockFlow(string itemId)
        {
            // top 1 inside the counted subquery stops at the first StockFlow row.
            return Exists("select top 1 ItemId from StockFlow where ItemId=@ItemId", CreateParameter("@ItemId", itemId));
        }

        public double ItemIdStockQtys(string itemId)
        {
            // Sums over every branch; no Stock row gives 0.
            return Number("select isnull(sum(StockQty),0) from Stock where ItemId=@ItemId", CreateParameter("@ItemId", itemId));
        }

        public IDataReader GetItemStockByItemID(string itemid)
        {
            return Reader("select a.BranchId,b.Name as BranchName,a.ItemId,a.StockQty,a.CostPrice from Stock a left join Branch b on b.Id=a.BranchId where a.ItemId=@ItemId", CreateParameter("@ItemId", itemid));
        }

        public bool ItemStockIsZero(string itemid)
        {
            // Uses the same 0.0001 tolerance as UpdateItemStatusOutByZero, so both agree on zero
            // stock; an item with no Stock row counts as zero.
            return !Exists("select ItemId from Stock where ItemId=@ItemId and abs(isnull(StockQty,0))>0.0001", CreateParameter("@ItemId", itemid));
        }

        public bool ItemHasNegativeStock(string ItemId)
        {
            // Any negative quantity counts, with no tolerance.
            return Exists("select ItemId from Stock where ItemId=@ItemId and StockQty<0", CreateParameter("@ItemId", ItemId));
        }

        /// <summary>
        /// 商品库存合计; BranchIds 为门店列表, 为空时合计所有门店
        /// </summary>
        public double GetItemStockQtyTotal(string ItemId, string BranchIds)
        {
            List<SqlParameter> ps = new List<SqlParameter> { CreateParameter("@ItemId", ItemId) };
            string sql = "select isnull(sum(StockQty),0) from Stock where ItemId=@ItemId";
            // IsNullOrWhiteSpace also treats a blank list as all branches.
            if (!string.IsNullOrWhiteSpace(BranchIds))
                sql += " and BranchId in (" + InList(BranchIds, "BranchId", ps) + ")";
            return Number(sql, ps.ToArray());
        }

        /// <summary>
        /// 盘点单的商品库存、已调整与盈亏数量; where 为调用方以 Item 表名拼好的条件
        /// </summary>
        public IDataReader GetStockQty(string sheetId, string where)
        {
            // Stock is joined on the stocktaking sheet's branch, and BalanceQty is counted minus
            // stock: counted 8 and stock 10 give -2; a missing Stock row counts as 0. where must
            // begin with AND and name the table as Item.
            return Reader(@"select Item.Id as ItemId,Item.Name as ItemName,Item.Barcode,e.BranchId,isnull(s.StockQty,0) as StockQty,isnull(e.ActualQty,0) as ActualQty,
                isnull(e.ActualQty,0)-isnull(s.StockQty,0) as BalanceQty
                from StocktakingEntry e inner join Stocktaking k on k.Id=e.SheetId inner join Item on Item.Id=e.ItemId
                left join Stock s on s.ItemId=e.ItemId and s.BranchId=k.BranchId where e.SheetId=@SheetId " + where, CreateParameter("@SheetId", sheetId));
        }

        /// <summary>
        /// 各门店库存; where 为调用方以 Item 表名拼好的条件
        /// </summary>
        public IDataReader GetItemStockQty(string where)
        {
            // Only items that have Stock rows are listed, because of the inner join.
            return Reader("select Stock.BranchId,Item.Id as ItemId,isnull(Stock.StockQty,0) as StockQty,Stock.CostPrice from Stock inner join Item on Item.Id=Stock.ItemId where 1=1 " + where);
        }

        /// <summary>
        /// 零售导购查找商品: 门店价与库存; where 以别名 a 指商品
        /// </summary>
        public IDataReader GetRetailItem(string branchId, string where)
        {
            // The branch price falls back to the item's retail price and stock to 0; status '2'
            // items are excluded, and where must begin with AND.
            return Reader(@"select a.Id,a.Barcode,a.Name,u.Name as UnitName,a.Size,isnull(p.RetailPrice,a.RetailPrice) as RetailPrice,isnull(s.StockQty,0) as StockQty
                from Item a left join Unit u on u.Id=a.UnitId left join ItemBranch p on p.ItemId=a.Id and p.BranchId=@BranchId
                left join Stock s on s.ItemId=a.Id and s.BranchId=@BranchId where a.ItemStatus<>'2' " + where, CreateParameter("@BranchId", branchId));
        }

        public bool IsExistsSales(string itemId)
        {
            // Two top 1 probes joined by UNION ALL give at most two rows; Exists needs only one.
            return Exists("select top 1 ItemId from RetailEntry where ItemId=@ItemId union all select top 1 ItemId from SalesTicketEntry where ItemId=@ItemId", CreateParameter("@ItemId", itemId));
        }

        public string GetItemLastSaleDate(string itemId)
        {
            // Style 120 gives "yyyy-mm-dd hh:mi:ss"; with no sale MAX is NULL and Text returns ''.
            return Text("select convert(varchar(19),max(a.OperDate),120) from Retail a inner join RetailEntry b on b.SheetId=a.Id where b.ItemId=@ItemId", CreateParameter("@ItemId", itemId));
        }

        /// <summary>
        /// 某门店商品在时间段内的销售量(零售)
        /// </summary>
        public DataTable GetSaleQtyByTimeSpace(string itemID, Tuple<DateTime, DateTime> timeSpaceTuple, string branchId)
        {
            // The end bound is exclusive while the start is inclusive; with no sales the table is
            // empty rather than holding a zero row, because of group by.
            return Table(@"select b.ItemId,isnull(sum(b.ActualQty),0) as SaleQty from Retail a inner join RetailEntry b on b.SheetId=a.Id
                where b.ItemId=@ItemId and a.BranchId=@BranchId and a.OperDate>=@BeginDate and a.OperDate<@EndDate group by b.ItemId",
                CreateParameter("@ItemId", itemID), CreateParameter("@BranchId", branchId),
                CreateParameter("@BeginDate", timeSpaceTuple.Item1), CreateParameter("@EndDate", timeSpaceTuple.Item2));
        }

        /// <summary>
        /// 批次号在门店的批次库存中已存在
        /// </summary>
        public bool CheckBatchId(string BatchId, string BranchId)
        {
            return Exists("select BatchId from BatchManagementStock where BatchId=@BatchId and BranchId=@BranchId", CreateParameter("@BatchId", BatchId), CreateParameter("@BranchId", BranchId));
        }

        /// <summary>
        /// 外部商品列表(逗号分隔的编码或条码)对应的商品
        /// </summary>
        public DataTable GetItemListTable(string OutSideItemList)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            string list = InList(OutSideItemList, "K", ps);
            // The same placeholders serve both Id and Barcode, so each value may match either
            // column.
            return Table("select a.Id,a.Barcode,a.Name,a.UnitId,a.RetailPrice from Item a where a.Id in (" + list + ") or a.Barcode in (" + list + ")", ps.ToArray());
        }

        /// <summary>
        /// 门店 PLU(生鲜秤)商品: 计重/计件商品, 可按类别与条码过滤
        /// </summary>
        public DataTable GetItemPlu(string BranchId, string ItemClsId, string BarCode)
        {
            // Empty class and barcode arguments turn off their filters; the class is a prefix
            // match, so "01" also matches "0101".
            return Table(@"select a.Id,a.Barcode,a.Name,a.ValuationFlag,isnull(p.RetailPrice,a.RetailPrice) as RetailPrice,a.ShelfLife,u.Name as UnitName
                from Item a left join Unit u on u.Id=a.UnitId left join ItemBranch p on p.ItemId=a.Id and p.BranchId=@BranchId
                where a.ValuationFlag in ('1','2') and a.ItemStatus<>'2' and (@ItemClsId='' or a.ItemClsId like @ItemClsId+'%') and (@Barcode='' or a.Barcode=@Barcode)
                order by a.Barcode", CreateParameter("@BranchId", BranchId), CreateParameter("@ItemClsId", BaseUtil.VarToStr(ItemClsId)), CreateParameter("@Barcode", BaseUtil.VarToStr(BarCode)));
        }

        /// <summary>
        /// 组合/拆分关系; 可分页
        /// </summary>
        public IDataReader GetItemCombine(IPagerInfo info, string CombineSplitFlag, string ItemId)
        {
            // The same two parameters serve the plain and the paged query; empty values turn off
            // their filters.
            SqlParameter[] ps = { CreateParameter("@CombineSplitFlag", CombineSplitFlag), CreateParameter("@ItemId", ItemId) };
            string sql = @"select c.ParentItemId as Id,c.Name,c.CombineSplitFlag,e.ItemId,e.ItemQty from ItemCombine c inner join ItemCombineEntry e on e.CombineId=c.ParentItemId
                where (@CombineSplitFlag='' or c.CombineSplitFlag=@CombineSplitFlag) and (@ItemId='' or c.ParentItemId=@ItemId or e.ItemId=@ItemId)";
            if (info == null)
                return Reader(sql, ps);
            AutoPager pager = new AutoPagerByTop(this.Context);
            // For paging the query is wrapped, ordered by Id and passed to AutoPagerByTop with Id
            // as the key; Id is the parent item, so all component rows of one combination share
            // it.
            SqlTable table = pager.Convert(new SqlTable("select * from (" + sql + ") a where 1=1 order by a.Id ", ps, "Id"), info);
            return this.Context.GetRecordReader(table);
        }

        public string GetItemCombineSXParentId(string ItemId)
        {
            // '' when the item is in no combination with CombineSplitFlag '2'.
            return Text(@"select top 1 c.ParentItemId from ItemCombine c inner join ItemCombineEntry e on e.CombineId=c.ParentItemId
                where c.CombineSplitFlag='2' and e.ItemId=@ItemId", CreateParameter("@ItemId", ItemId));
        }

        public IDataReader IsInItemCombineExist(string id)
        {
            return Reader("select e.CombineId,e.ItemId from ItemCombineEntry e where e.ItemId=@Id or e.CombineId=@Id", CreateParameter("@Id", id));
        }

        /// <summary>
        /// 商品已用于某单据的明细(进货、零售、批发)
        /// </summary>
        public IDataReader IdInSheetExist(string id)
        {
            // UNION merges the three probes, so the reader holds at most one row per distinct
            // sheet found, three at most.
            return Reader(@"select top 1 SheetId from ReceivingNoteEntry where ItemId=@Id union select top 1 SheetId from RetailEntry where ItemId=@Id
                union select top 1 SheetId from SalesTicketEntry where ItemId=@Id", CreateParameter("@Id", id));
        }

        public string GetAlliedSupplierLastPayDate(string supplierId)
        {
            // Returned as text in style 120; '' when there is no approved settlement.
            return Text("select top 1 convert(varchar(19),SettleDate,120) from AlliedSupSettle where SupplierId=@SupplierId and ApproveFlag='1' order by SettleDate desc",
                CreateParameter("@SupplierId", supplierId));
        }

        public bool IsExistAlliedSupplierUnSettledAccount(string supplierId)
        {
            return Exists("select SupplierId from AlliedSupplierAccount where SupplierId=@SupplierId and PayStatus in ('0','1')", CreateParameter("@SupplierId", supplierId));
        }

        public bool IsExistSupplierUnSettledAccount(string supplierId)
        {
            // A null PayStatus counts as '0'.
            return Exists("select SheetId from SupSheetStatus where SupplierId=@SupplierId and isnull(PayStatus,'0') in ('0','1')", CreateParameter("@SupplierId", supplierId));
        }

        /// <summary>
        /// 代销供应商有未审核的代销结算单
        /// </summary>
        public bool IsExistSupplierUnSettledAgentAccount(string supplierId)
        {
            // A null ApproveFlag counts as '0'.
            return Exists("select Id from ConsignSupSettle where SupplierId=@SupplierId and isnull(ApproveFlag,'0')='0'", CreateParameter("@SupplierId", supplierId));
        }

        /// <summary>
        /// 模式问题查询: 按供应商、品牌、类别、名称与修改日期找商品
        /// </summary>
        public IDataReader ModifyItemToBOMFQuery(string MainProviderId, string BrandId, string TypeId, string IName, string BeginDate, string EndDate)
        {
            // An empty value turns off its filter; the class is a prefix match, the name a
            // contains match, and the end date includes its whole day by comparing with the next
            // day through dateadd. Dates are bound as strings and converted by SQL Server.
            return Reader(@"select a.Id,a.Barcode,a.Name,a.SupplierId,e.Name as SupplierName,a.ItemBrandId,c.Name as BrandName,a.ItemClsId,d.Name as ClsName,a.SellWay,a.ModifyDate
                from Item a left join Supplier e on e.Id=a.SupplierId left join ItemBrand c on c.Id=a.ItemBrandId left join ItemCls d on d.Id=a.ItemClsId
                where (@SupplierId='' or a.SupplierId=@SupplierId) and (@BrandId='' or a.ItemBrandId=@BrandId) and (@ClsId='' or a.ItemClsId like @ClsId+'%')
                  and (@Name='' or a.Name like '%'+@Name+'%') and (@BeginDate='' or a.ModifyDate>=@BeginDate) and (@EndDate='' or a.ModifyDate<dateadd(day,1,@EndDate))",
                CreateParameter("@SupplierId", BaseUtil.VarToStr(MainProviderId)), CreateParameter("@BrandId", BaseUtil.VarToStr(BrandId)),
                CreateParameter("@ClsId", BaseUtil.VarToStr(TypeId)), CreateParameter("@Name", BaseUtil.VarToStr(IName)),
                CreateParameter("@BeginDate", BaseUtil.VarToStr(BeginDate)), CreateParameter("@EndDate", BaseUtil.VarToStr(EndDate)));
        }
        #endregion
    }
}
