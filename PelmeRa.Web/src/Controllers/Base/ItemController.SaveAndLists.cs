/*
 * Prepares an item before it is stored and serves the item's barcode, logistics-code, child-item
 * and per-branch price lists over HTTP GET. OnSaveEntity takes the posted item and works through
 * it in order: barcode defaults, colour and size variant rows, price and flag defaults, barcodes,
 * custom properties, picture, management scope, cloud barcode upload, batch stock and packaging.
 * The base controller does the actual save of the entity. OnSaveAfter and OnDeleteAfter then
 * broadcast "GetItem" to connected clients. OnDeleteAfter also removes the picture copy that
 * OnSaveEntity wrote under ItemPicture. The list actions build SQL filter strings and wrap the
 * business-layer results in a JSON result contract.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 基础控制器
    /// </summary>
    public partial class ItemController : BaseItemController<Item>
    {
        /// <summary>
        /// Runs on the item before the base controller stores it. The order matters: the variant
        /// block can replace Id, Barcode and Name, and every later step uses those replaced values.
        /// </summary>
        protected override void OnSaveEntity(Item entity)
        {
            // Read once per save and checked at every barcode decision below. A null setting is
            // treated the same as a value other than "1".
            SysSetting autoBarcodeV = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoBarcode", Sess.User.OrganNo);
            //如果是超市版，条码为空，则填充默认有关规则
            if (Sess.User.MultiVersion_Type == "C" && BaseUtil.IsEmpty(entity.Barcode) && autoBarcodeV != null && autoBarcodeV.Value == "1" && !BaseUtil.IsEmpty(entity.Id))
            {
                // Fills an empty barcode from the item Id. This only happens for MultiVersion_Type
                // "C" with the setting on and a non-empty Id.
                entity.Barcode = entity.Id;
            }

            // An item whose status becomes "2" has its combination detail rows removed first.
            if (entity.ItemStatus == "2")
            {
                //删除组合商品明细表对应记录
                DeleteItemCombineInfo(entity.Id);
            }
            // Collects one ItemColourSize row for each colour/size combination. It stays empty
            // when the variant block below does not run.
            var csList = new List<ItemColourSize>();

            #region 生成颜色尺寸记录
            // Runs only for type "C" when at least one of DColour or DSize holds a ';'-separated
            // list of option ids.
            if (Sess.User.MultiVersion_Type == "C" && (!string.IsNullOrWhiteSpace(entity.DColour) || !string.IsNullOrWhiteSpace(entity.DSize)))
            {
                // A blank field becomes an empty array so the Count() checks below can choose
                // between colour x size, colour only and size only.
                var colourList = string.IsNullOrWhiteSpace(entity.DColour) ? new string[0] : entity.DColour.Split(';').ToArray();
                var sizeList = string.IsNullOrWhiteSpace(entity.DSize) ? new string[0] : entity.DSize.Split(';').ToArray();

                #region 新增
                // A new item expands every combination. The first combination then becomes the
                // item itself.
                if (entity.IsNewEntity)
                {
                    if (colourList.Count() > 0 && sizeList.Count() > 0)
                    {
                        for (int i = 0; i < colourList.Count(); i++)
                        {
                            for (int j = 0; j < sizeList.Count(); j++)
                            {
                                // Names are looked up through the business proxy for every pair,
                                // so a 3x4 grid makes 24 name lookups of this kind.
                                var colourName = ItemBiz.Proxy.ColourName(colourList[i]);
                                var sizeName = ItemBiz.Proxy.SizeName(sizeList[j]);
                                var cs = new ItemColourSize();
                                cs.Barcode = entity.Barcode;
                                // The variant Id is barcode + colour id + size id. For example,
                                // barcode "1001" with colours "R;B" and sizes "S;M" gives 1001RS,
                                // 1001RM, 1001BS and 1001BM.
                                cs.Id = entity.Barcode + colourList[i] + sizeList[j];
                                // With the auto-barcode setting on, each variant's barcode equals
                                // its generated Id. Otherwise all variants share the parent
                                // barcode.
                                if (autoBarcodeV != null && autoBarcodeV.Value == "1")
                                {
                                    cs.Barcode = cs.Id;
                                }
                                // The option names are appended in full-width brackets. The edit
                                // branch later finds this "（" to recover the base name.
                                cs.Name = entity.Name + "（" + colourName + sizeName + "）";
                                cs.ColourOptionId = colourList[i];
                                cs.SizeOptionId = sizeList[j];
                                cs.ColoursName = colourName;
                                cs.SizesName = sizeName;
                                csList.Add(cs);
                            }
                        }
                    }
                    else if (colourList.Count() > 0)
                    {
                        // Colour-only case: the Id is barcode + colour id, and the size fields
                        // stay unset.
                        for (int i = 0; i < colourList.Count(); i++)
                        {
                            var colourName = ItemBiz.Proxy.ColourName(colourList[i]);
                            var cs = new ItemColourSize();
                            cs.Barcode = entity.Barcode;
                            cs.Id = entity.Barcode + colourList[i];
                            if (autoBarcodeV != null && autoBarcodeV.Value == "1")
                            {
                                cs.Barcode = cs.Id;
                            }
                            cs.Name = entity.Name + "（" + colourName + "）";
                            cs.ColourOptionId = colourList[i];
                            cs.ColoursName = colourName;
                            csList.Add(cs);
                        }
                    }
                    else
                    {
                        // Size-only case. This branch is also reached when both lists are empty,
                        // but the outer condition rules that out.
                        for (int i = 0; i < sizeList.Count(); i++)
                        {
                            var sizeName = ItemBiz.Proxy.SizeName(sizeList[i]);
                            var cs = new ItemColourSize();
                            cs.Barcode = entity.Barcode;
                            cs.Id = entity.Barcode + sizeList[i];
                            if (autoBarcodeV != null && autoBarcodeV.Value == "1")
                            {
                                cs.Barcode = cs.Id;
                            }
                            cs.Name = entity.Name + "（" + sizeName + "）";
                            cs.SizeOptionId = sizeList[i];
                            cs.SizesName = sizeName;
                            csList.Add(cs);
                        }
                    }

                    //需要把第一条赋给主表，第一条是主表中颜色尺码为第一项的那一条
                    entity.Id = csList[0].Id;
                    // In the 1001 example, the item becomes 1001RS with DColour/DSize set to the
                    // first option names. The remaining three rows stay in ItemColourSizeList.
                    // csList[0] always exists here because at least one list is non-empty.
                    entity.Name = csList[0].Name;
                    entity.Barcode = csList[0].Barcode;
                    entity.SubName = csList[0].Name;
                    entity.ColourOptionId = csList[0].ColourOptionId;
                    entity.SizeOptionId = csList[0].SizeOptionId;
                    entity.DColour = csList[0].ColoursName;
                    entity.DSize = csList[0].SizesName;
                    csList.RemoveAt(0);
                    entity.ItemColourSizeList = csList;
                }
                #endregion
                #region 修改
                else
                {
                    // Edit case: the current colour and size option ids are stripped from the
                    // barcode to get the base barcode. For example, "1001RS" with ids R and S
                    // gives "1001".
                    var cscId = entity.ColourOptionId + entity.SizeOptionId;
                    var barcode = entity.Barcode.Replace(cscId, "");
                    var cscName = (entity.ColourOptionName + entity.SizeOptionName);
                    // The "（colour size）" suffix is removed by exact match. The IndexOf check
                    // below then cuts at the first "（" past position 0 anyway, so a name like
                    // "Shirt（R S）" becomes "Shirt".
                    var name = entity.Name.Replace("（" + cscName + "）", "");
                    if (entity.Name.IndexOf("（") > 0)
                    {
                        name = entity.Name.Remove(entity.Name.IndexOf("（"));
                    }
                    if (colourList.Count() > 0 && sizeList.Count() > 0)
                    {
                        for (int i = 0; i < colourList.Count(); i++)
                        {
                            for (int j = 0; j < sizeList.Count(); j++)
                            {
                                var colourName = ItemBiz.Proxy.ColourName(colourList[i]);
                                var sizeName = ItemBiz.Proxy.SizeName(sizeList[j]);
                                var cs = new ItemColourSize();
                                cs.Barcode = barcode;
                                cs.Id = barcode + colourList[i] + sizeList[j];
                                if (autoBarcodeV != null && autoBarcodeV.Value == "1")
                                {
                                    cs.Barcode = cs.Id;
                                }
                                // Only combinations whose generated Id is not already an item are
                                // added. This way re-saving an item adds only newly ticked colours
                                // or sizes.
                                if (!ItemBiz.Proxy.IsItemId(cs.Id))
                                {
                                    cs.Name = name + "（" + colourName + sizeName + "）";
                                    cs.ColourOptionId = colourList[i];
                                    cs.SizeOptionId = sizeList[j];
                                    cs.ColoursName = colourName;
                                    cs.SizesName = sizeName;
                                    csList.Add(cs);
                                }
                            }
                        }
                    }
                    else if (colourList.Count() > 0)
                    {
                        for (int i = 0; i < colourList.Count(); i++)
                        {
                            var colourName = ItemBiz.Proxy.ColourName(colourList[i]);
                            var cs = new ItemColourSize();
                            cs.Barcode = barcode;
                            cs.Id = barcode + colourList[i];
                            if (autoBarcodeV != null && autoBarcodeV.Value == "1")
                            {
                                cs.Barcode = cs.Id;
                            }
                            // Here the loop stops at the first colour whose Id already exists, so
                            // colours after it in the list are not added.
                            if (ItemBiz.Proxy.IsItemId(cs.Id))
                            {
                                break;
                            }
                            cs.Name = name + "（" + colourName + "）";
                            cs.ColourOptionId = colourList[i];
                            cs.ColoursName = colourName;
                            csList.Add(cs);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < sizeList.Count(); i++)
                        {
                            var sizeName = ItemBiz.Proxy.SizeName(sizeList[i]);
                            var cs = new ItemColourSize();
                            cs.Barcode = barcode;
                            cs.Id = barcode + sizeList[i];
                            if (autoBarcodeV != null && autoBarcodeV.Value == "1")
                            {
                                cs.Barcode = cs.Id;
                            }
                            // The size-only loop stops the same way at the first existing Id.
                            if (ItemBiz.Proxy.IsItemId(cs.Id))
                            {
                                break;
                            }
                            cs.Name = name + "（" + sizeName + "）";
                            cs.SizeOptionId = sizeList[i];
                            cs.SizesName = sizeName;
                            csList.Add(cs);
                        }
                    }
                    entity.ItemColourSizeList = csList;
                    // On edit, ModifyOper and PurchaseUnit are passed through
                    // BaseUtil.DecodeKeyAsStr before the later defaults run. ModifyOper is
                    // overwritten again at the next region.
                    entity.ModifyOper = BaseUtil.DecodeKeyAsStr(entity.ModifyOper);
                    entity.Name = BaseUtil.VarToStr(entity.Name);
                    entity.PurchaseUnit = BaseUtil.DecodeKeyAsStr(entity.PurchaseUnit);
                }
                #endregion
            }
            else { entity.Name = BaseUtil.VarToStr(entity.Name); }
            #endregion
            #region 各种默认参数
            // Runs after the variant block, so a new variant item whose Id became csList[0].Id
            // gets that Id as its barcode too.
            if (Sess.User.MultiVersion_Type == "C" && autoBarcodeV != null && autoBarcodeV.Value == "1" && !BaseUtil.IsEmpty(entity.Id))
            {
                entity.Barcode = entity.Id;
            }
            entity.ModifyOper = Sess.User.ID;
            entity.ModifyDate = DateTime.Now;
            // Rounds the rate to two decimals by formatting and re-parsing. For example, 0.125
            // formats as "0.13" and is stored as 0.13.
            entity.PurchaseTaxRate = BaseUtil.VarToFloat(entity.PurchaseTaxRate.ToString("f2"));
            entity.SalesTaxRate = BaseUtil.VarToFloat(entity.SalesTaxRate.ToString("f2"));
			// A missing SellWay is inherited from the supplier. If the supplier does not load,
			// SellWay stays empty and the "B" check below fails.
			if (string.IsNullOrEmpty(entity.SellWay))
			{
				var supplier=SupplierBiz.Proxy.Load(entity.SupplierId);
                if (supplier != null)
                {
                    entity.SellWay = supplier.SellWay;
                }
			}
			if (entity.SellWay == "B")
            {
                // Only SellWay "B" keeps a pool rate, with "-1" when none was given. Every other
                // sell way is forced to "0".
                entity.PoolRate = string.IsNullOrWhiteSpace(entity.PoolRate) ? "-1" : entity.PoolRate;
            }
            else { entity.PoolRate = "0"; }
            bool flagP = true;
            // flagP is false when the operator's branch has Property "8" or "6". That hides cost
            // and delivery prices the same way the user's hide flags do.
            Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            if (branch.Property == "8" || branch.Property == "6")
            {
                flagP = false;
            }
            if (Sess.User.HideCostPriceFlag || !flagP)
            {
                // On edit, a hidden price is replaced by the value already stored for the item, so
                // this save does not change it. New items keep the posted values.
                if (!entity.IsNewEntity)
                {
                    entity.PurchasePrice = ItemBiz.Proxy.Load(entity.Id).PurchasePrice;
                    entity.LastPurchasePrice = ItemBiz.Proxy.Load(entity.Id).LastPurchasePrice;
                }
            }
            if (Sess.User.HideSalesPriceFlag)
            {
                if (!entity.IsNewEntity)
                {
                    entity.SalesPrice = ItemBiz.Proxy.Load(entity.Id).SalesPrice;
                }
            }
            if (Sess.User.HideDeliveryPriceFlag || !flagP)
            {
                if (!entity.IsNewEntity)
                {
                    entity.DeliveryPrice = ItemBiz.Proxy.Load(entity.Id).DeliveryPrice;
                }
            }
            //服务类型、供应商的不是普通类型时，去库存选项必须选中
            if (!entity.ServesItemFlag && entity.SellWay != "B")
            {
                entity.StockFlag = true;
            }
            else
            {
                entity.StockFlag = (!entity.ServesItemFlag && entity.StockFlag) ? true : false;
            }
            // A combo item is forced to no stock tracking and no promotions, whatever the branches
            // above set.
            if (entity.ComboFlag)
            {
                entity.StockFlag = false;
                entity.AllowPromotionFlag = false;
            }
            #endregion
            #region 其它信息保存
            //保存商品的多条码       
            ItemBarcodeBiz.Proxy.DeleteItemBarcodeByItem(entity);
            //如果助记符为空值,则以商品全名转换为拼音做为助记符
            if (BaseUtil.VarToStr(entity.MnemonicCode) == "")
            {
                // The pinyin of the full name is cut to its first 10 characters. For example, a
                // 14-letter spelling keeps only 10.
                string mnemonicCode = ChineseConvertor.GetChineseSpell(entity.Name);
                if (mnemonicCode.Length > 10) { mnemonicCode = mnemonicCode.Substring(0, 10); }
                entity.MnemonicCode = mnemonicCode;
            }
            //保存其它信息
            if (entity.IsNewEntity)
            {
                entity.OperId = Sess.User.ID;
                entity.OperDate = DateTime.Now;
                // A custom-property row is created when none exists, for both new and edited
                // items. UpdateItemInfo near the end of this method relies on that row.
                if (CustomPropertyBiz.Proxy.GetItemInfo(entity.Id).Rows.Count == 0)
                {
                    CustomPropertyBiz.Proxy.InsertItemInfo(entity.Id);
                }
            }
            else
            {
                if (CustomPropertyBiz.Proxy.GetItemInfo(entity.Id).Rows.Count == 0)
                {
                    CustomPropertyBiz.Proxy.InsertItemInfo(entity.Id);
                }
                entity.ModifyDate = System.DateTime.Now;
                entity.ModifyOper = user.ID;
            }       
            // The default picture source is Upload\Preview{Id}.jpg under the application base
            // directory.
            string uploadFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload");
            string saveFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload\\Preview" + entity.Id.Trim() + ".jpg");
            if (entity.PicUrls != null && entity.PicUrls.Count > 0 && !string.IsNullOrEmpty(entity.SavePicUrl))
            {
                // The path is taken from SavePicUrl between "Upload" and the last "?". For
                // example, ".../Upload/a/b.jpg?v=3" becomes Upload\a\b.jpg. When there is no "?",
                // LastIndexOf gives -1, which is below uploadIndex, so the end is the string
                // length.
                if (entity.SavePicUrl.IndexOf("Upload") >= 0)
                {
                    var uploadIndex = entity.SavePicUrl.IndexOf("Upload");
                    var endLocation = entity.SavePicUrl.LastIndexOf("?");
                    if (endLocation < uploadIndex) { endLocation = entity.SavePicUrl.Length; }
                    string picUrl = entity.SavePicUrl.Substring(uploadIndex, endLocation - uploadIndex).Replace("/", "\\");
                    string picFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, picUrl);
                    // The URL-derived path replaces the default only when it resolves inside the
                    // Upload folder. Otherwise the preview path is kept.
                    if (IsUnderFolder(picFileName, uploadFolder))
                    {
                        saveFileName = picFileName;
                    }
                }
            }
            // The picture is stored only if the chosen file is inside Upload and exists. Otherwise
            // the picture steps are skipped entirely.
            if (IsUnderFolder(saveFileName, uploadFolder) && File.Exists(saveFileName))
            {
                using (FileStream fs = File.OpenRead(saveFileName))
                {
                    // The whole file is read into one buffer sized from the stream length cast to
                    // int.
                    int length = (int)fs.Length;
                    ItemPic itempic = new ItemPic();
                    itempic.ItemId = entity.Id;
                    //获取传过来的多个文件名，拼接
                    string arryPic = string.Empty;
                    if (entity.PicUrls != null && entity.PicUrls.Count > 0)
                    {
                        // Each picture URL is cut to start one character before "Upload", which
                        // keeps the preceding slash. The results are joined with ';'.
                        var ss = entity.PicUrls.Select(i => {
                            int indexEm = i.IndexOf("Upload");
                            return i.Substring(indexEm - 1);
                        });
                        arryPic = string.Join(";", ss);
                    }
                    itempic.HTMLPric = arryPic;
                    // Any existing picture record for the item is deleted before the new one is
                    // inserted, so each item keeps a single ItemPic row.
                    if (ItemPicBiz.Proxy.SearchById(entity.Id) != null)
                    {
                        ItemPicBiz.Proxy.Delete(entity.Id);
                    }
                    ItemPicBiz.Proxy.Insert(itempic);
                    byte[] fileData = new byte[length];
                    fs.Read(fileData, 0, length);
                    // The image bytes are uploaded under itempic.FlowId after the record is
                    // inserted.
                    ItemPicBiz.Proxy.UpPicture(itempic.FlowId, fileData);
                    //原图片保存到新加目录下，文件名以对应主键Id编写
                    string fileInfo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemPicture");
                    if (!Directory.Exists(fileInfo))
                    {
                        Directory.CreateDirectory(fileInfo);
                    }
                    // The bytes are also copied to ItemPicture\{Id}.jpg. OnDeleteAfter removes
                    // this file when the item is deleted.
                    File.WriteAllBytes(fileInfo + "\\" + BaseUtil.VarToStr(entity.Id) + ".jpg", fileData);
                }
            }
            //保存商品管理范围***************************Start
            if (entity.IsNewEntity)
            {
                List<string> branchId = new List<string>();
                // A new item gets its branch management scope from the branches configured for its
                // item class. Nothing is inserted when the class has no scope rows.
                DataTable tb = ItemClsManageScopeBiz.Proxy.GetScopeByItemClsNo(entity.ItemClsId);
                if (tb != null && tb.Rows.Count > 0)
                {
                    foreach (DataRow dr in tb.Rows)
                    {
                        branchId.Add(Convert.ToString(dr["Id"]));
                    }
                    if (branchId != null && branchId.Count > 0)
                    {
                        BranchManageScopeBiz.Proxy.CheckManageScopeAndInsert(entity.Id, branchId);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(entity.ScopeId))
                {
                    // On edit, the posted ScopeId ';' list is de-duplicated and passed on. An
                    // empty ScopeId removes every scope row for the item.
                    List<string> branchId = entity.ScopeId.Split(';').Distinct().ToList<string>();
                    BranchManageScopeBiz.Proxy.CheckManageScopeAndInsert(entity.Id, branchId);
                }
                else
                {
                    BranchManageScopeBiz.Proxy.DeleteAllManageScopeByItemId(entity.Id);
                }
            }      
            //保存商品管理范围***************************End
            #endregion

            if (MiscBiz.Proxy.GetSystemValue("EnableCloudBarcode","1") == "1" && !entity.IsExistCloudBarcode && entity.Barcode.Length == 13 && entity.Barcode.Substring(0, 2) == "69")
            {
                // The upload runs on a separate thread with the item as its argument. The save
                // does not wait for it or see its outcome.
                Thread thread = new Thread(new ParameterizedThreadStart(UploadCloudBarcode));
                thread.Start(entity);
            }
            #region 颜色和尺寸的商品进行操作
            // Variant rows are inserted here only for edited type "C" items. New items carry their
            // variants in ItemColourSizeList.
            if (!entity.IsNewEntity && entity.ItemColourSizeList != null && entity.ItemColourSizeList.Count > 0 && Sess.User.MultiVersion_Type == "C")
            {
                ItemBiz.Proxy.InsertCS(entity);
            }
            #endregion
            #region 是否批次管理
            // The batch flag chooses mode "A" or "D" for the item's batch stock handling, and the
            // current user is passed along.
            if (entity.BatchMGTFlag)
            {
                ItemBiz.Proxy.BatchManagementStock("A", entity.Id, Sess.User.ID);
            }
            else
            {
                ItemBiz.Proxy.BatchManagementStock("D", entity.Id, Sess.User.ID);
            }
            #endregion
            // This runs after the row check earlier in this method, so the custom property data
            // always has a row to update.
            CustomPropertyBiz.Proxy.UpdateItemInfo(entity.Id, entity.CustomerProData);
            //调用添加商品包装的方法       
            ItemTareBiz.Proxy.SaveItemTare(entity.Id, entity.ItemTares);
            // The item's retail price is pushed to the combo-item pricing for this item Id.
            ComboItemBiz.Proxy.UpdateComboItemRetailPrice(entity.Id, entity.RetailPrice);
        }

        /// <summary>
        /// Returns whether path resolves inside folder. Both paths go through GetFullPath, so ".."
        /// segments are resolved before comparing. The trailing separator on the root stops a
        /// sibling such as "UploadX" from matching "Upload". The comparison ignores case.
        /// </summary>
        private static bool IsUnderFolder(string path, string folder)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        protected override void OnSaveAfter(Item entity)
        {
            // Tells all connected clients to reload items after a save.
            FleckServer.SendMsgToAll("GetItem");
        }

        protected override void OnDeleteAfter(string id)
        {
            // Broadcasts the reload and deletes the ItemPicture copy of the deleted item's image
            // when that file exists.
            FleckServer.SendMsgToAll("GetItem");
            string fileInfo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemPicture") + "\\" + BaseUtil.VarToStr(id) + ".jpg";
            if (File.Exists(fileInfo))
            {
                File.Delete(fileInfo);
            }
        }

        /// <summary>
        /// 取得商品条码表
        /// </summary>
        /// <param name="Itemid"></param>
        /// <returns></returns>
        [HttpGet]
        public object GetItemBarcodeList(string Itemid)
        {
            EntityParams ep = new EntityParams();
            // Single quotes in the id are doubled before it is placed inside the quoted SQL
            // filter.
            ep.SqlFilter = "ItemId='" + BaseUtil.VarToStr(Itemid).Replace("'", "''") + "'";
            return new JsonGenericResultContract<List<ItemBarcode>>(ItemBarcodeBiz.Proxy.ListByParams(ep));

        }
        /// <summary>
        /// 取得商品物流码表
        /// </summary>
        /// <param name="Itemid"></param>
        /// <returns></returns>
        [HttpGet]
        public object GetItemBarcodeUnitList(string Itemid)
        {
            EntityParams ep = new EntityParams();
            ep.SqlFilter = "ItemId='" + BaseUtil.VarToStr(Itemid).Replace("'", "''") + "'";
            var barcodeUnits = ItemBarcodeUnitBiz.Proxy.ListByParams(ep);
            // Users whose Property is "8" or "6" get each logistics code's purchase price
            // recalculated for their operating branch.
            if (Sess.User.Property == "8" || Sess.User.Property == "6")
            {

                string reqBranchId = Sess.User.OperBranchId;
                string moneyFormat;
                foreach (var barcodeUnit in barcodeUnits)
                {
                    // The code is passed as "ItemId#Barcode". A null result sets the price to 0.0,
                    // and the money format output is not used.
                    ItemProc itemProc = ItemBiz.Proxy.ItemByProc("IT", Sess.User.ID, Sess.User.OperBranchId, Sess.User.OperDCBranchId, reqBranchId, null, null, barcodeUnit.ItemId + "#" + barcodeUnit.Barcode, "0", 0.0, out moneyFormat, "", "");
                    barcodeUnit.PurchasePrice = (itemProc == null ? 0.0 : itemProc.ActualPrice);
                }

            }
            return new JsonGenericResultContract<List<ItemBarcodeUnit>>(barcodeUnits);
        }

        [HttpGet]
        public object GetGradeItemList(string Itemid)
        {
            EntityParams ep = new EntityParams();
            // Lists items whose ParentId is the given id, which are the rows the variant block
            // above creates under a parent.
            ep.SqlFilter = "a.ParentId='" + BaseUtil.VarToStr(Itemid).Replace("'", "''") + "'";
            return new JsonGenericResultContract<List<Item>>(ItemBiz.Proxy.ListByParams(ep));
        }
        /// <summary>
        /// 按商品查询各个门店差异价格表
        /// </summary>
        private List<BranchItem> GetBranchPrice(string ItemId)
        {
            // Trim is called on the id directly, so a null id throws before any query runs.
            ItemId = ItemId.Trim();
            List<BranchItem> ListItem = new List<BranchItem>();
            var ep = new EntityParams();
            // Selects branch prices for the item and its child items, limited to branches that
            // Sys_Fn_Select_OperatorBranch returns for the current user.
            var sql = " 1=1 and a.ItemId in (select Id from Item where Id=" + SqlUtil.GetSQLValue(ItemId) + " or ParentId=" + SqlUtil.GetSQLValue(ItemId) + ") and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('" + BaseUtil.VarToStr(Sess.User.ID).Replace("'", "''") + "') )";
            ep.SqlFilter = sql;
            var branchItems = BranchItemBiz.Proxy.ListByParams(ep);
            for (var i = 0; i < branchItems.Count; i++)
            {
                var branchItem = new BranchItem();
                branchItem.FlowId = branchItems[i].FlowId;
                branchItem.BranchId = branchItems[i].BranchId;
                branchItem.BranchName = branchItems[i].BranchName;
                branchItem.ItemId = branchItems[i].ItemId;
                branchItem.ItemName = branchItems[i].ItemName;
                branchItem.Barcode = branchItems[i].Barcode;
                branchItem.SalesPrice = branchItems[i].SalesPrice;
                branchItem.RetailPrice = branchItems[i].RetailPrice;
                branchItem.MinRetailPrice = branchItems[i].MinRetailPrice;
                branchItem.VipPrice = branchItems[i].VipPrice;
                branchItem.VipPrice2 = branchItems[i].VipPrice2;
                branchItem.VipPrice3 = branchItems[i].VipPrice3;
                branchItem.VipPrice4 = branchItems[i].VipPrice4;
                branchItem.VipPrice5 = branchItems[i].VipPrice5;

                ListItem.Add(branchItem);
            }

            //查询物流码的差异价格
            ep = new EntityParams();
            // A second query adds logistics-code prices for the item in the same user branches.
            ep.SqlFilter = " 1=1 and a.ItemId in (select ItemId from ItemBarcodeUnit where ItemId=" + SqlUtil.GetSQLValue(ItemId) + ") and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('" + BaseUtil.VarToStr(Sess.User.ID).Replace("'", "''") + "') )";
            var barcodeUnitBranches = ItemBarcodeUnitBranchBiz.Proxy.ListByParams(ep);
            for (var i = 0; i < barcodeUnitBranches.Count; i++)
            {
                var branchItem = new BranchItem();
                // These rows get FlowId 0 instead of a copied id, which sets them apart from the
                // branch-item rows above.
                branchItem.FlowId = 0;
                branchItem.BranchId = barcodeUnitBranches[i].BranchId;
                branchItem.BranchName = barcodeUnitBranches[i].BranchName;
                branchItem.ItemId = barcodeUnitBranches[i].ItemId;
                branchItem.ItemName = barcodeUnitBranches[i].ItemName;
                branchItem.Barcode = barcodeUnitBranches[i].Barcode;
                branchItem.SalesPrice = barcodeUnitBranches[i].SalesPrice;
                branchItem.RetailPrice = barcodeUnitBranches[i].RetailPrice;
                branchItem.MinRetailPrice = barcodeUnitBranches[i].MinRetailPrice;
                branchItem.VipPrice = barcodeUnitBranches[i].VipPrice;
                branchItem.VipPrice2 = barcodeUnitBranches[i].VipPrice2;
                branchItem.VipPrice3 = barcodeUnitBranches[i].VipPrice3;
                branchItem.VipPrice4 = barcodeUnitBranches[i].VipPrice4;
                branchItem.VipPrice5 = barcodeUnitBranches[i].VipPrice5;

                ListItem.Add(branchItem);
            }
            // Both sources are merged and ordered by branch, then item, then barcode, so the rows
            // for each branch appear together.
            ListItem = ListItem.OrderBy(i => i.BranchId).ThenBy(i => i.ItemId).ThenBy(i => i.Barcode).ToList();
            return ListItem;
        }
        /// <summary>
        ///查询商品差异价格
        /// </summary>
        /// <param name="Itemid"></param>
        /// <returns></returns>
        [HttpGet]
        public object GetItemBranchList(string Itemid)
        {
            // Returns the merged branch price list from GetBranchPrice in the JSON result
            // contract.
            return new JsonGenericResultContract<List<BranchItem>>(GetBranchPrice(Itemid));
        }

    }

}
