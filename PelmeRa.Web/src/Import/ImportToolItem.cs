/*
 * Describes the Item import for ImportToolBase and fills in missing mnemonic codes. The three name
 * overrides return strings ending in Item. ColHeaderList returns the full set of item sheet
 * columns, each pairing a Chinese header with an English name, a SQL type string and a length.
 * FillAddColumn handles one DataRow and FillNullColumn a whole DataTable; both use GetMnemonicCode
 * to replace a blank 助记码 cell with a code built from the trimmed 商品名称 cell. The rule and the
 * helper match ImportToolCustomer except for the source column.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoRa.Core;

namespace PelmeRa.Web.Import
{
    public class ImportToolItem : ImportToolBase
    {
        /// <summary>
        /// Empty constructor. The class declares no fields, so any two instances give the same
        /// results.
        /// </summary>
        public ImportToolItem()
        {

        }

        /// <summary>
        /// The three names share the Item suffix: ImportTypeName is Item, ImportProc is
        /// Import_Pr_Item and ImportTableName is In_Item. This is the same pattern as the other
        /// import classes here.
        /// </summary>
        public override string ImportTypeName
        {
            get { return "Item"; }
        }

        public override string ImportProc
        {
            get { return "Import_Pr_Item"; }
        }

        public override string ImportTableName
        {
            get { return "In_Item"; }
        }

        /// <summary>
        /// Builds a new list on every read, so edits by a caller never reach later reads, and
        /// entries keep the order written. Six entries set ColumnState true: Name, ItemClsId,
        /// ItemBrandId, SupplierId, UnitId and RetailPrice. Id is false here, unlike the Id entries
        /// of the customer, region, brand and class imports.
        /// </summary>
        public override List<ImportToolExcelColumn> ColHeaderList
        {
            get
            {
                // ItemClsId is varchar(15) and ItemBrandId varchar(6), the same widths as the Id
                // entries in ImportToolItemCls and ImportToolItemBrand; Barcode is varchar(16), as
                // in ImportToolItemBarcode. PurchaseUnit, SalesUnit and DeliveryUnit are each
                // varchar(4), the width of UnitId, and each is followed by a money-typed Factor
                // entry. PurchaseTaxRate and SalesTaxRate use numeric(5,4), which as a SQL type
                // holds at most 9.9999, so a rate of 0.13 is kept as 0.1300. POSSwapDays is
                // smallint, limited to 32767, and ShelfLife is numeric(6,0), which holds whole
                // numbers up to 999999.
                List<ImportToolExcelColumn> list = new List<ImportToolExcelColumn>()
                {
                    

                    #region 系统表的字段

                    new ImportToolExcelColumn(){ColumnName = "商品编码", ColumnState = false,  ColumnNameEng ="Id" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "商品名称", ColumnState = true,  ColumnNameEng ="Name" , ColumnType = "varchar(100)" , ColumnLength = 100},
                    new ImportToolExcelColumn(){ColumnName = "国际条码", ColumnState = false,  ColumnNameEng ="Barcode" , ColumnType = "varchar(16)" , ColumnLength = 16},
                    new ImportToolExcelColumn(){ColumnName = "商品类别编码", ColumnState = true,  ColumnNameEng ="ItemClsId" , ColumnType = "varchar(15)" , ColumnLength = 15},
                    new ImportToolExcelColumn(){ColumnName = "商品品牌编码", ColumnState = true,  ColumnNameEng ="ItemBrandId" , ColumnType = "varchar(6)" , ColumnLength = 6},
                    new ImportToolExcelColumn(){ColumnName = "主供应商编码", ColumnState = true,  ColumnNameEng ="SupplierId" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "库存单位", ColumnState = true,  ColumnNameEng ="UnitId" , ColumnType = "varchar(4)" , ColumnLength = 4},
                    new ImportToolExcelColumn(){ColumnName = "进价", ColumnState = false,  ColumnNameEng ="PurchasePrice" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "批发价", ColumnState = false,  ColumnNameEng ="SalesPrice" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "零售价", ColumnState = true,  ColumnNameEng ="RetailPrice" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "配送价", ColumnState = false,  ColumnNameEng ="DeliveryPrice" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "会员价", ColumnState = false,  ColumnNameEng ="VipPrice" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "会员价一", ColumnState = false,  ColumnNameEng ="VipPrice2" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "会员价二", ColumnState = false,  ColumnNameEng ="VipPrice3" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "会员价三", ColumnState = false,  ColumnNameEng ="VipPrice4" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "会员价四", ColumnState = false,  ColumnNameEng ="VipPrice5" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "采购单位", ColumnState = false,  ColumnNameEng ="PurchaseUnit" , ColumnType = "varchar(4)" , ColumnLength = 4},
                    new ImportToolExcelColumn(){ColumnName = "采购单位转换规格", ColumnState = false,  ColumnNameEng ="PurchaseUnitFactor" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "批发单位", ColumnState = false,  ColumnNameEng ="SalesUnit" , ColumnType = "varchar(4)" , ColumnLength = 4},
                    new ImportToolExcelColumn(){ColumnName = "批发单位转换规格", ColumnState = false,  ColumnNameEng ="SalesUnitFactor" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "配送单位", ColumnState = false,  ColumnNameEng ="DeliveryUnit" , ColumnType = "varchar(4)" , ColumnLength = 4},
                    new ImportToolExcelColumn(){ColumnName = "配送单位转换规格", ColumnState = false,  ColumnNameEng ="DeliveryUnitFactor" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "提货方式", ColumnState = false,  ColumnNameEng ="PickUpType" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "计价方式", ColumnState = false,  ColumnNameEng ="ValuationFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "商品状态", ColumnState = false,  ColumnNameEng ="ItemStatus" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "服务类商品", ColumnState = false,  ColumnNameEng ="ServesItemFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "进项税率", ColumnState = false,  ColumnNameEng ="PurchaseTaxRate" , ColumnType = "numeric(5,4)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "销项税率", ColumnState = false,  ColumnNameEng ="SalesTaxRate" , ColumnType = "numeric(5,4)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "前台折扣状态", ColumnState = false,  ColumnNameEng ="POSDiscountFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "前台议价状态", ColumnState = false,  ColumnNameEng ="POSBargainingFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "前台赠送状态", ColumnState = false,  ColumnNameEng ="POSPresentFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "前台退换货状态", ColumnState = false,  ColumnNameEng ="POSSwapFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "退换货天数", ColumnState = false,  ColumnNameEng ="POSSwapDays" , ColumnType = "smallint" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "积分标志", ColumnState = false,  ColumnNameEng ="IntegralFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "积分金额", ColumnState = false,  ColumnNameEng ="IntegralScore" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "营业员提成方式", ColumnState = false,  ColumnNameEng ="AssistantCommissionFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "营业员提成比例", ColumnState = false,  ColumnNameEng ="AssistantCommissionRate" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "营业员提成金额", ColumnState = false,  ColumnNameEng ="AssistantCommissionAmt" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "业务员提成方式", ColumnState = false,  ColumnNameEng ="SalesmanCommissionFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "业务员提成比例", ColumnState = false,  ColumnNameEng ="SalesmanCommissionRate" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "业务员提成金额", ColumnState = false,  ColumnNameEng ="SalesmanCommissionAmt" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "商品简称", ColumnState = false,  ColumnNameEng ="SubName" , ColumnType = "varchar(50)" , ColumnLength = 50},
                    new ImportToolExcelColumn(){ColumnName = "第三方编码", ColumnState = false,  ColumnNameEng ="ThirdPartyID" , ColumnType = "varchar(30)" , ColumnLength = 30},
                    new ImportToolExcelColumn(){ColumnName = "助记码", ColumnState = false,  ColumnNameEng ="MnemonicCode" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "规格", ColumnState = false,  ColumnNameEng ="Size" , ColumnType = "varchar(50)" , ColumnLength = 50},
                    new ImportToolExcelColumn(){ColumnName = "产地", ColumnState = false,  ColumnNameEng ="ProductPlace" , ColumnType = "varchar(100)" , ColumnLength = 100},
                    new ImportToolExcelColumn(){ColumnName = "最低售价", ColumnState = false,  ColumnNameEng ="MinRetailPrice" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "等级商品", ColumnState = false,  ColumnNameEng ="GradeItemFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "父商品编码", ColumnState = false,  ColumnNameEng ="ParentId" , ColumnType = "varchar(20)" , ColumnLength = 20},                
                    new ImportToolExcelColumn(){ColumnName = "联营扣点", ColumnState = false,  ColumnNameEng ="PoolRate" , ColumnType = "money" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "保质天数", ColumnState = false,  ColumnNameEng ="ShelfLife" , ColumnType = "numeric(6,0)" , ColumnLength = 20},                            
                    new ImportToolExcelColumn(){ColumnName = "备注", ColumnState = false,  ColumnNameEng ="Memo" , ColumnType = "varchar(100)" , ColumnLength = 100},
                    
                    new ImportToolExcelColumn(){ColumnName = "前台定价", ColumnState = false,  ColumnNameEng ="RetailSetPriceFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "管理库存", ColumnState = false,  ColumnNameEng ="StockFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "管理序列号", ColumnState = false,  ColumnNameEng ="SerialNumberFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "失效预警天数", ColumnState = false,  ColumnNameEng ="DisPreDays" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "商品隐藏", ColumnState = false,  ColumnNameEng ="DisplayObsoleteFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "前台打印标签", ColumnState = false,  ColumnNameEng ="PosPrintFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "允许参与促销", ColumnState = false,  ColumnNameEng ="AllowPromotionFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "启用批次管理", ColumnState = false,  ColumnNameEng ="BatchMGTFlag" , ColumnType = "varchar(20)" , ColumnLength = 20},
                    new ImportToolExcelColumn(){ColumnName = "套餐主商品", ColumnState = false,  ColumnNameEng ="ComboFlag" , ColumnType = "varchar(20)" , ColumnLength = 20}
                   
                    #endregion
                };
                return list; 
            }
        }
        /// <summary>
        /// Passes the text to ChineseConvertor.GetChineseSpell and keeps at most the first 10
        /// characters of what comes back. It is a private copy of the helper in ImportToolCustomer,
        /// with the same logic.
        /// </summary>
        private string GetMnemonicCode(string mnemonicCode)
        {
            string str = ChineseConvertor.GetChineseSpell(mnemonicCode);
            // Example: a name whose spelled form is 13 characters long yields only the first 10.
            // MnemonicCode is declared varchar(20), so generated codes are limited by this cap
            // rather than by the column width.
            if (str.Length>10)
            {
                str = str.Substring(0, 10); 
            }            

            return str;          
        }

        /// <summary>
        /// Fills the code for one row. The column check uses dr.Table because reading 助记码 through
        /// the row indexer from a table that lacks it would throw. DBNull becomes an empty string
        /// through ToString, so null, empty and whitespace-only cells are all treated as blank.
        /// </summary>
        public override void FillAddColumn(DataRow dr)
        {
            if (dr.Table.Columns.Contains("助记码") && dr["助记码"].ToString().Trim() == "")
            {
                // The name is trimmed before conversion, so leading and trailing spaces never
                // reach GetMnemonicCode. 商品名称 is read without a check, so a table that holds 助记码
                // must also hold 商品名称.
                dr["助记码"] = GetMnemonicCode(dr["商品名称"].ToString().Trim());                       
            }
        }

        /// <summary>
        /// Applies the FillAddColumn rule to every row of dt, checking for the column once rather
        /// than per row. An absent 助记码 column or an empty table leaves dt unchanged.
        /// </summary>
        public override void FillNullColumn(DataTable dt)
        {
            if (dt.Columns.Contains("助记码"))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Only blank cells are rewritten; a code the sheet already supplied is kept as
                    // it is, without trimming and without the 10-character cap.
                    if (dr["助记码"].ToString().Trim() == "")
                    {
                        // Writes into the row in place, so the caller's DataTable carries the
                        // generated codes afterwards.
                        dr["助记码"] = GetMnemonicCode(dr["商品名称"].ToString().Trim());                       
                    }
                }                
            }
        }
    }
}
