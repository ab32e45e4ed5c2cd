/*
 * Queries and edits item barcodes, which live in three places: the Item row's own Barcode, extra
 * barcodes in ItemBarcode, and per-unit barcodes in ItemBarcodeUnit, which carry a UnitFactor.
 * Existence checks return raw scalars or bools, edits run single statements, and the two
 * GetItemStrBy methods build quoted id lists from a barcode.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    public class ItemBarcodeUnitDao : BaseDao
    {
        public IDataReader GetItemBarcode(string ItemId)
        {
            string strSql = "SELECT * FROM ItemBarcode WHERE ItemId = @ItemId ";
             return this.Context.GetRecordReader(strSql, new SqlParameter("@ItemId", ItemId ?? ""));
        }

        public IDataReader GetItemBarcodeUnit(string ItemId,string BranchId)
        {
            // JM_Price is the value of Dm_Pr_Get_Item_LeaguePrice1 for the branch and item, times
            // UnitFactor. For example, 5 with a factor of 12 gives 60.
            string strSql = "SELECT t.* ,u.name as UnitName ,dbo.Dm_Pr_Get_Item_LeaguePrice1(@BranchId,Item.Id)*  t.UnitFactor  as JM_Price FROM ItemBarcodeUnit t left join unit u on t.unitid =u.id  left join Item on Item.Id = t.ItemId  WHERE  t.ItemId = @ItemId ";

            return this.Context.GetRecordReader(strSql, new SqlParameter("@BranchId", BranchId ?? ""), new SqlParameter("@ItemId", ItemId ?? ""));
        }

        public object IsExistBarcodeUnit(string ItemId, string Barcode)
        {
            // Counts the barcode in all three barcode places, both for this item and for other
            // items. UNION drops equal counts before the sum, so counts 1,0,1,0,0,0 reduce to
            // {1,0} and sum to 1. Only zero versus non-zero is meaningful here.
            string strSql = @" select sum(counts) from (
                                          SELECT COUNT(*) as counts FROM ItemBarcodeUnit WHERE ItemId = @ItemId and Barcode = @Barcode 
                                          union 
                                          SELECT COUNT(*) as counts FROM ItemBarcodeUnit WHERE ItemId <> @ItemId and Barcode = @Barcode 
                                          union              
                                          SELECT COUNT(*) as counts FROM ItemBarcode WHERE ItemId = @ItemId and Barcode = @Barcode 
                                          union 
                                          SELECT COUNT(*) as counts FROM ItemBarcode WHERE ItemId <> @ItemId and Barcode = @Barcode 
                                          union  
                                          SELECT COUNT(*) as counts FROM Item WHERE Id = @ItemId and Barcode = @Barcode
                                          union  
                                          SELECT COUNT(*) as counts FROM Item WHERE Id <> @ItemId and Barcode = @Barcode ) as t ";

            return this.Context.GetScalar(strSql, new SqlParameter("@ItemId", ItemId ?? ""), new SqlParameter("@Barcode", Barcode ?? ""));
        }

        public object IsEqualItem(string ItemId, string Barcode)
        {
            // Checks whether the barcode equals the Id of some other item.
            string strSql = "SELECT COUNT(1) FROM Item WHERE Id = @Barcode and Id <> @ItemId";

            return this.Context.GetScalar(strSql, new SqlParameter("@Barcode", Barcode ?? ""), new SqlParameter("@ItemId", ItemId ?? ""));
        }

        public void DeleteItemBarcodeUnit(string ItemId, string Barcode)
        {
            string strSql = "DELETE FROM ItemBarcodeUnit WHERE ItemId= @ItemId and Barcode = @Barcode ";
            this.Context.Execute(strSql, new SqlParameter("@ItemId", ItemId ?? ""), new SqlParameter("@Barcode", Barcode ?? ""));
        }

        public void DeleteItemBarcode(string ItemId, string Barcode)
        {
            string strSql = "DELETE FROM ItemBarcode WHERE ItemId= @ItemId and Barcode = @Barcode ";
            this.Context.Execute(strSql, new SqlParameter("@ItemId", ItemId ?? ""), new SqlParameter("@Barcode", Barcode ?? ""));
        }

        /// <summary>
        /// This overload removes every extra barcode of the item.
        /// </summary>
        public void DeleteItemBarcode(string ItemId)
        {
            string strSql = "DELETE FROM ItemBarcode WHERE ItemId= @ItemId";
            this.Context.Execute(strSql, new SqlParameter("@ItemId", ItemId ?? ""));
        }

        public void InsertItemBarcode(string ItemId, string Barcode)
        {
            string strSql = "INSERT INTO ItemBarcode(ItemId,Barcode) VALUES(@ItemId,@Barcode)";
            this.Context.Execute(strSql, new SqlParameter("@ItemId", ItemId ?? ""), new SqlParameter("@Barcode", Barcode ?? ""));
        }

        public object SelectIsExistItem(string ItemId)
        {
            // The scalar is 1 when the item exists; otherwise no row is returned.
            string strSql = "SELECT 1 FROM Item WHERE Id= @ItemId";
            return this.Context.GetScalar(strSql, new SqlParameter("@ItemId", ItemId ?? ""));
        }

        public object  SelectIsExistItemBarcode(string ItemId)
        {
            // The ItemId argument is bound as @Barcode, so callers pass a barcode value.
            string strSql = "SELECT 1 FROM dbo.ItemBarcode WHERE Barcode= @Barcode";
            return this.Context.GetScalar(strSql, new SqlParameter("@Barcode", ItemId ?? ""));
        }
        
        public bool SelectIsExistItemBarcodeUnit(string ItemId)
        {
            string strSql = "SELECT  COUNT(1) FROM dbo.ItemBarcodeUnit WHERE Barcode= @Barcode";
             // Same barcode lookup against the unit table, turned into a bool.
             if(BaseUtil.VarToInt(this.Context.GetScalar(strSql, new SqlParameter("@Barcode", ItemId ?? "")))>0)
             {
                 return true;
             }
             else
             {
                 return false;
             }
        }

        public string SelectIsExistItemBarcodeUnit1(string ItemId, string Name)
        {
            string strSql = "SELECT COUNT(1) FROM ItemBarcodeUnit WHERE ItemId= @ItemId and BarcodeName = @BarcodeName";
            // Trim is called directly on both arguments, so a null argument throws
            // NullReferenceException here. The barcode is fetched only after the count confirms a
            // match; otherwise "" is returned.
            if (BaseUtil.VarToInt(this.Context.GetScalar(strSql, new SqlParameter("@ItemId", ItemId.Trim()), new SqlParameter("@BarcodeName", Name.Trim()))) > 0)
            {
                strSql = "SELECT Barcode FROM dbo.ItemBarcodeUnit WHERE ItemId= @ItemId and BarcodeName = @BarcodeName";
                return BaseUtil.VarToStr(this.Context.GetScalar(strSql, new SqlParameter("@ItemId", ItemId.Trim()), new SqlParameter("@BarcodeName", Name.Trim())));
            }
            else
            {
                return "";
            }
        }

        public string GetItemStrByBarCode(string barcode)
        {
            // Each row adds "','" plus the id, and STUFF removes the first three characters: ids
            // I1 and I2 give "','I1','I2", then "I1','I2", ready to be wrapped in outer quotes for
            // an IN list.
            string strSql = "select stuff((SELECT ''','''+rtrim(ItemId) FROM dbo.ItemBarcode WHERE Barcode =@Barcode  for xml path ('')),1,3,'')";
            return BaseUtil.VarToStr( this.Context.GetScalar(strSql, new SqlParameter("@Barcode", barcode ?? "")));
        }

        public string GetItemStrByBarCodeUnit(string barcode)
        {
            // Same quoted-list construction, reading ItemBarcodeUnit instead of ItemBarcode.
            string strSql = "select stuff((SELECT ''','''+rtrim(ItemId) FROM dbo.ItemBarcodeUnit WHERE Barcode =@Barcode  for xml path ('')),1,3,'')";
            return BaseUtil.VarToStr(this.Context.GetScalar(strSql, new SqlParameter("@Barcode", barcode ?? "")));
        }
    }
}
