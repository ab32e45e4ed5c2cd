/*
 * Drives the purchase price adjustment sheet: it builds the list filter, seeds and normalises
 * sheet headers, validates and approves them, and assembles detail rows of items for the grid. The
 * base sheet controller calls the On* overrides. The supplier list travels between forms in two
 * shapes: ';'-separated in SupplierId and ','-separated in SupplierIdArray, and OnLoadEntity and
 * OnSaveEntity convert between them. Detail rows always come from GetTable's schema and are filled
 * by GetItemBySheetType or GetItemBySheetTypeImport. When the system setting
 * Purchase_Manage_ItemSup is "1", both OnGetDataById and cb_InitializeDataSource restrict items to
 * the chosen suppliers.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.Purchase;
using PelmeRa.Model;
using PelmeRa.Model.Purchase;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class PurchaseAdjustController : SheetPageController<PurchasePriceAdjust>
    {
        protected override string GetFuncId()
        {
            return "0210";
        }

        /// <summary>
        /// Starts from " 1=1 " so that each SqlUtil.And* helper can append its own "and ..." clause
        /// whether or not earlier criteria applied. The approval clause and the Type='PU'
        /// restriction are appended even when obj is null, so the list never shows other sheet
        /// types.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sqlFilter = " 1=1 ";

            if (obj != null)
            {
                SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(obj.Id));
                SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(obj.OperId));

                string startDate = obj.OperDateFrom;
                string endDate = obj.OperDateTo;
                // A missing start date falls back to 2000-01-01 and a missing end date to ten
                // years after today. For example, an empty OperDateTo queried today gives an upper
                // bound ten years ahead, so the range stays closed on both ends.
                DateTime dateFrom = string.IsNullOrEmpty(startDate) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(startDate);
                DateTime dateTo = string.IsNullOrEmpty(endDate) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(endDate);
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
                SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));

            }

            sqlFilter += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(this.EntityType, Sess.User.ID, new string[0]);
            sqlFilter += " and a.Type='PU' ";
            return sqlFilter;
        }



        /// <summary>
        /// Supplies the initial filter values for the list page, taken from the user's configured
        /// query-day window. OnSqlFilter later reads them back as OperDateFrom and OperDateTo.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string queryDaysBegin = user.SheetQueryDaysBegin;
            string queryDaysEnd = user.SheetQueryDaysEnd;
            return new
            {
                OperDateFrom = queryDaysBegin,
                OperDateTo = queryDaysEnd
            };
        }


        /// <summary>
        /// EffectiveDate is today's date with the time cut to midnight, matching the day-level
        /// comparisons in OnSaveEntity and OnValidate. When the operator's branch property is
        /// anything other than "0", the flag becomes "2", and OnValidate then requires at least one
        /// supplier.
        /// </summary>
        protected override void OnNewEntity(PurchasePriceAdjust entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.EffectiveWay = "0";
            entity.EffectiveDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

            if (Sess.User.OperBranchProperty != "0")
            {
                entity.PurchasePriceFlag = "2";
            }
            else
            {
                entity.PurchasePriceFlag = "0";
            }
        }

        /// <summary>
        /// Stored sheets may hold the supplier list ','-separated, so it is turned back into the
        /// ';' form that OnLoadPage and the edit form split on.
        /// </summary>
        protected override void OnLoadEntity(PurchasePriceAdjust entity)
        {
            if (!entity.IsNewEntity && !string.IsNullOrEmpty(entity.SupplierId))
            {
                entity.SupplierId = entity.SupplierId.Replace(',', ';');
            }

        }

        protected override void OnDeleteAfter(string id)
        {
      
        }

    
        //获取商品:导入
        protected System.Data.DataTable GetItemBySheetTypeImport(DataTable dt, string sheetType, string str_item, object param)
        {
            var items = ItemBiz.Proxy.GetImportItemList("PU", Sess.User.ID, Sess.User.OperBranchId, "", "", "", "",null,0, str_item, "");
            for (int i = 0; i < items.Rows.Count; i = i + 1)
            {
                DataRow drNew = dt.NewRow();
                drNew["ItemId"] = BaseUtil.VarToStr(items.Rows[i]["Id"]);
                drNew["Barcode"] = BaseUtil.VarToStr(items.Rows[i]["Barcode"]);
                drNew["ItemName"] = BaseUtil.VarToStr(items.Rows[i]["Name"]);
                drNew["UnitId"] = BaseUtil.VarToStr(items.Rows[i]["UnitId"]);
                drNew["UnitName"] = BaseUtil.VarToStr(items.Rows[i]["UnitName"]);
                drNew["Size"] = BaseUtil.VarToStr(items.Rows[i]["Size"]);
                drNew["OldPurchasePrice"] = BaseUtil.VarToFloat(items.Rows[i]["PurchasePrice"]);
                drNew["NewPurchasePrice"] = BaseUtil.VarToFloat(items.Rows[i]["PurchasePrice"]);
                drNew["OldSalesPrice"] = DBNull.Value;
                drNew["NewSalesPrice"] = DBNull.Value;
                drNew["OldRetailPrice"] = DBNull.Value;
                drNew["NewRetailPrice"] = DBNull.Value;
                drNew["OldVipPrice"] = DBNull.Value;
                drNew["NewVipPrice"] = DBNull.Value;
                drNew["OldVipPrice2"] = DBNull.Value;
                drNew["NewVipPrice2"] = DBNull.Value;
                drNew["OldVipPrice3"] = DBNull.Value;
                drNew["NewVipPrice3"] = DBNull.Value;
                drNew["OldVipPrice4"] = DBNull.Value;
                drNew["NewVipPrice4"] = DBNull.Value;
                drNew["OldVipPrice5"] = DBNull.Value;
                drNew["NewVipPrice5"] = DBNull.Value;
                drNew["OldDeliveryPrice"] = DBNull.Value;
                drNew["NewDeliveryPrice"] = DBNull.Value;

                drNew["Memo"] = BaseUtil.VarToStr(items.Rows[i]["Memo"]);
                drNew["ValuationFlag"] = BaseUtil.VarToStr(items.Rows[i]["ValuationFlag"]);
                int flowId = BaseUtil.VarToInt(items.Rows[i]["FlowId"]);
                dt.Rows.Add(drNew);
            }
            return dt;
        }


        protected override System.Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        /// <summary>
        /// A new sheet gets its number from the per-branch "PU" sequence before anything else is
        /// set. The effective date is compared with today at midnight. Today or earlier gives
        /// EffectiveWay "0", a later day gives "1", and a value carrying a time later today also
        /// counts as later.
        /// </summary>
        protected override void OnSaveEntity(PurchasePriceAdjust entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("PU", Sess.User.OperBranchId);
                entity.Type = "PU";
            }

            DateTime nowTime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            if (entity.EffectiveDate <= nowTime)
            {
                entity.EffectiveWay = "0";
            }
            else
            {
                entity.EffectiveWay = "1";
            }
            entity.PriceType = "1";

            entity.OperBranchId = Sess.User.OrganNo;
            entity.BranchIdArray = "";

            // Null becomes "" so the Replace and EndsWith calls below cannot throw. Both forms
            // then always end in their separator. For example, "S1;S2" saves as SupplierId
            // "S1;S2;" and SupplierIdArray "S1,S2,", and an empty value saves as ";" and ",".
            entity.SupplierId = entity.SupplierId ?? "";
            entity.SupplierIdArray = entity.SupplierId.Replace(';', ',');

            if (!entity.SupplierId.EndsWith(";"))
            {
                entity.SupplierId += ";";
            }
            if (!entity.SupplierIdArray.EndsWith(","))
            {
                entity.SupplierIdArray += ",";
            }
        }

        /// <summary>
        /// Resolves the display name for each stored supplier id and returns them ';'-joined,
        /// together with the PurchasePriceFlag dictionary for the form's dropdown. Empty segments,
        /// such as the one after the trailing ';' added on save, are skipped, and ids whose Load
        /// returns null are left out of the names.
        /// </summary>
        protected override object OnLoadPage(PurchasePriceAdjust entity)
        {
            string supplierName = string.Empty;
            if (!string.IsNullOrEmpty(entity.SupplierId))
            {
                //supplierId 加了';' 截取掉

                List<string> listSupplierId = entity.SupplierId.Split(';').ToList();

                List<Supplier> listSupplier = new List<Supplier>();
                foreach (var supplierId in listSupplierId)
                {
                    if (!string.IsNullOrEmpty(supplierId))
                    {
                        Supplier supplier = PelmeRa.Bll.SupplierBiz.Proxy.Load(supplierId);
                        if (supplier != null)
                        {
                            listSupplier.Add(supplier);
                        }
                    }
                   
                }

                supplierName= string.Join(";", listSupplier.Select(o => o.Name));
            }

           var dictionaryPurchasePriceFlag= DictionaryBiz.Proxy.GetDictionary("PurchasePriceFlag");

            return new
            {
                supplierName,
                PurchasePriceFlag= dictionaryPurchasePriceFlag
            };
        }

        /// <summary>
        /// Checks run in order and the first failure returns with Status 0 and its message. Only
        /// when all of them pass is Status set to 1.
        /// </summary>
        protected override PelmeRa.Web.Models.ObjResult OnValidate(PurchasePriceAdjust entity)
        {
            var result = new ObjResult { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }

            if (entity.PurchasePriceFlag == "")
            {
                result.Msg = "调价范围不能为空";
                return result;

            }

            if (entity.PurchasePriceFlag == "2" && string.IsNullOrEmpty(entity.SupplierId))
            {
                result.Msg = "调价范围选择指定供应商时，供应商不能为空。";
                return result;
            }
            // Both sides are compared at day level, so an effective date of today passes and
            // yesterday fails. OnSaveEntity then decides between immediate ("0") and deferred
            // ("1") from the same date.
            if (Convert.ToDateTime(entity.EffectiveDate) < Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                result.Msg = "生效日期不能小于今天！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Reports success without recording anything.
        /// </summary>
        protected override ObjResult OnAddPrintCount(string Id)
        {
            return new ObjResult { Status = 1 };
        }

        /// <summary>
        /// Status is set to 1 once Approve returns; an exception from Approve propagates instead of
        /// producing a result with Status 0.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            PurchasePriceAdjustBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }

        #region 单据详情
        /// <summary>
        /// queryParam.Id carries the ';'-separated item keys to look up, and param.SupplierId
        /// carries the sheet's suppliers. The result's Msg holds the texts for keys that were not
        /// found, and its Data holds the rows that were found.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string flagDetailId = param.SheetType;
            var dt = GetTable();//获取表格的详细信息

            var result = GetItemBySheetType(dt, flagDetailId, id, param);//获取表格商品的详细信息

            string sysItemSup = SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value;

            //入库限制供应商“采购调价单”、“采购退货单”都走指定供应商的限制范围  
            if (sysItemSup == "1")
            {
                string supplierId = param.SupplierId;
                if (!string.IsNullOrWhiteSpace(supplierId))
                {
                    // Each supplier id has its single quotes doubled before being quoted into the
                    // IN list. For example, "S1;S2;" becomes 'S1','S2','' because the trailing
                    // separator yields an empty id.
                    var strSupArray = supplierId.Split(';');

                    var strSupIds = "'" + string.Join("','", strSupArray.Select(s => s.Replace("'", "''"))) + "'";
                    //指定供应商
                    EntityParams entityParams = new EntityParams
                    {
                        SqlFilter = $" a.supplierid in ({strSupIds}) "
                    };
                    List<string> itemList = ItemSupBiz.Proxy.ListByParams(entityParams).Select(a => a.ItemId).Distinct().ToList();
                    DataTable itemTable = result.Data;
                    // The rows to drop are collected with ToList before removal, because removing
                    // rows from the table while enumerating it would fail. The lowercase "itemid"
                    // still matches the "ItemId" column, because DataTable column lookup ignores
                    // case when the name is unique.
                    itemTable.AsEnumerable().Where(a => itemList.Contains(a.Field<string>("itemid")) == false).ToList().ForEach(a =>
                    {
                        itemTable.Rows.Remove(a);
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up each ';'-separated key, trimmed, one at a time through the item procedure. A
        /// non-empty dtMsg means the key was not found: its text is appended to the message and no
        /// row is added. Otherwise a row is built from the returned item.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            StringBuilder noFindItems = new StringBuilder();
            var arrStr = str_item.Split(';');
            PelmeRa.Model.ItemProc item = null;
            for (int i = 0; i < arrStr.Length; i++)
            {
                string dtMsg = null;

                item = ItemBiz.Proxy.ItemByProc("PU", Sess.User.ID, Sess.User.OperBranchId, "", "", "", "", arrStr[i].Trim(), null, 0, out dtMsg, "", "");
                //找不到商品信息时
                if (!string.IsNullOrEmpty(dtMsg) && dtMsg != "")
                {
                    noFindItems.Append(dtMsg);
                }
                else
                {
                    DataRow drNew = dt.NewRow();
                    drNew["ItemId"] = item.Id;
                    drNew["Barcode"] = item.Barcode;
                    drNew["ItemName"] = item.Name;
                    drNew["UnitId"] = item.UnitId;
                    drNew["UnitName"] = item.UnitName;
                    drNew["Size"] = item.Size;
                    // Old and new purchase prices both start at the current purchase price, so an
                    // untouched row means no change. Every other price pair is left null.
                    drNew["OldPurchasePrice"] = item.PurchasePrice;
                    drNew["NewPurchasePrice"] = item.PurchasePrice;
                    drNew["OldSalesPrice"] = DBNull.Value;
                    drNew["NewSalesPrice"] = DBNull.Value;
                    drNew["OldRetailPrice"] = DBNull.Value;
                    drNew["NewRetailPrice"] = DBNull.Value;
                    drNew["OldVipPrice"] = DBNull.Value;
                    drNew["NewVipPrice"] = DBNull.Value;
                    drNew["OldVipPrice2"] = DBNull.Value;
                    drNew["NewVipPrice2"] = DBNull.Value;
                    drNew["OldVipPrice3"] = DBNull.Value;
                    drNew["NewVipPrice3"] = DBNull.Value;
                    drNew["OldVipPrice4"] = DBNull.Value;
                    drNew["NewVipPrice4"] = DBNull.Value;
                    drNew["OldVipPrice5"] = DBNull.Value;
                    drNew["NewVipPrice5"] = DBNull.Value;
                    drNew["OldDeliveryPrice"] = DBNull.Value;
                    drNew["NewDeliveryPrice"] = DBNull.Value;

                    drNew["Memo"] = item.Memo;
                    drNew["ValuationFlag"] = item.ValuationFlag;
                    dt.Rows.Add(drNew);
                }
            }
            return new ObjResult { Msg = noFindItems.ToString(), Data = dt };
        }


        /// <summary>
        /// Resolves what the user typed into the item combobox into at most a one-row page of
        /// matching items. Supplier restriction applies only when the Purchase_Manage_ItemSup
        /// setting is "1", using the supplier list decoded from the page parameters.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string str_item = obj.Param.SupplierId;

            string supplierId = string.Empty;
            string sysItemSup = SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value;
            if (sysItemSup == "1")
            {
                supplierId = BaseUtil.DecodeKeyAsStr(str_item);
            }

            // Deserialising this empty XML document yields a default SelectItemParams whose fields
            // are then set one by one below. PageSize 1 at ActiveIndex 0 asks the item procedure
            // for only its first row.
            string jsonStr = "<?xml version='1.0' encoding='utf-16'?> \r\n                        <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                        xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParams = new EntityParams
            {
                PagerInfo = new PagerInfo
                {
                    ActiveIndex = 0,
                    PageSize = 1
                },
                SqlFilter = jsonStr
            };

            SelectItemParams param = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "PU";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            param.SupplierId = supplierId;

            string fieldValue = obj.QueryParam.FieldValue;
            var dt = ItemBiz.Proxy.GetItemIdBarcode(fieldValue, false, "", "");
            // Exactly one barcode match narrows the search to that barcode. Zero or several
            // matches fall back to the generic combobox condition built from the raw input.
            if (dt.Rows.Count == 1)
            {
                param.SQL = $" and Item.Barcode = '{dt.Rows[0]["Barcode"].ToString().Replace("'", "''")}'";
            }
            else
            {
                param.SQL = Share.GetValueToSql(fieldValue, "cb");
            }


            if (dt.Rows.Count > 0)
            {
                // A row with flag "1" overrides both choices above: the first such row pins the
                // search to its id and barcode, and the supplier restriction is cleared so that
                // the item is found regardless of supplier.
                var flaggedRows = dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (flaggedRows.Count > 0)
                {
                    param.SQL = $" and Item.Id = '{flaggedRows[0]["Id"].ToString().Replace("'", "''")}' and Item.Barcode='{flaggedRows[0]["Barcode"].ToString().Replace("'", "''")}' ";
                    param.SupplierId = null;
                }

            }

            return PelmeRa.Bll.EntityBiz<PelmeRa.Bll.ItemBiz, Item>.Proxy.ListItemByProc(entityParams.PagerInfo, param);
        }

        /// <summary>
        /// Builds the detail grid schema. Every column added by name this way has type string, so
        /// prices written into rows are stored as text. Every column name that the row builders
        /// assign must be present here, or assigning it throws.
        /// </summary>
        protected DataTable GetTable()
        {
            return new DataTable
            {
                Columns =
								{

                    "FlowId",
                    "SheetId",
                    "Sequence",
                    "ItemId",
                    "ItemName",
                    "Barcode",
                    "UnitId",
                    "UnitName",
                    "Size",
                    "OldPurchasePrice",
									"NewPurchasePrice",
                    "OldSalesPrice",
                    "NewSalesPrice",
                    "OldRetailPrice",
									"NewRetailPrice",
                    "OldVipPrice",
                    "NewVipPrice",
									"OldDeliveryPrice",
									"NewDeliveryPrice",
                    "OldVipPrice2",
                    "NewVipPrice2",
                    "OldVipPrice3",
                    "NewVipPrice3",
                    "OldVipPrice4",
                    "NewVipPrice4",
                    "OldVipPrice5",
                    "RetailPriceRate",
                    "NewVipPrice5",
                    "Memo",
                   "ValuationFlag"
                }
            };
        }

        #endregion
    }
}
