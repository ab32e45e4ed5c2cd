/*
 * Loads and saves the settings for the wholesale (批发) page. GetLoadData returns dictionary tables,
 * the price types this user may see, and the stored settings. DoSaveEntity validates a posted
 * ViewSalesSetting and writes back only the keys whose values changed. It first calls
 * GetBaseSysSetting for a snapshot, so each log entry can record the prior value. Custom
 * properties of SalesProInfo are kept in step with report column mappings: missing ones are
 * removed through deleteCustomProperty, new ones get a row, a mapping and a column, and existing
 * ones have their mappings renamed and retyped.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel.Sales;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Bll.NewReport;

namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// Settings here are read with LoadByKey using the current user's OrganNo. The Sess.User flags
    /// decide which price types are hidden.
    /// </summary>
    public class SalesSettingController : BasePageController
    {
        /// <summary>
        /// 加载菜单权限ID
        /// </summary>
        protected override string GetFuncId()
        {
            // Constant id with no per-user or per-organization variation.
            return "0504";
        }

        /// <summary>
        /// 获取加载数据
        /// </summary>
        [HttpGet]
        public object GetLoadData()
        {
            // The condition "1=1" holds for every row, so each dictionary comes back unfiltered.
            DataTable RegionLevels = DictTableBiz.Proxy.GetDict("RegionLevels", "1=1");
            DataTable RegionLength = DictTableBiz.Proxy.GetDict("RegionLength", "1=1");
            DataTable Sales_Customer_AutoId_Type = DictTableBiz.Proxy.GetDict("Sales_Customer_AutoId_Type", "1=1");
            //价格类型
            List<LeaguePriceType> priceList = DictBiz.Proxy.ListLeaguePriceType();
            //隐藏进货价
            if (Sess.User.HideCostPriceFlag)
            {
                // Price type id 3 is taken out when the user has cost prices hidden; only the
                // first matching entry is removed.
                List<LeaguePriceType> costPriceList = priceList.Where(t => t.Id == "3").ToList();
                if (priceList.Count > 0)
                    priceList.Remove(costPriceList[0]);
            }
            //隐藏配送价
            if (Sess.User.HideDeliveryPriceFlag)
            {
                // Same step for price type id 1 when delivery prices are hidden. These are the ids
                // that GetBaseSysSetting also blanks for Customer_GradePrice_Type.
                List<LeaguePriceType> deliveryPriceList = priceList.Where(t => t.Id == "1").ToList();
                if (priceList.Count > 0)
                    priceList.Remove(deliveryPriceList[0]);
            }
            //批发设置 报价单客户商品价的价格默认隐藏“供应商配送价”
            List<LeaguePriceType> supplyPriceList = priceList.Where(t => t.Id == "9").ToList();
            // Id 9 is removed for every user, whatever the flags, so it never reaches the page's
            // price list.
            priceList.Remove(supplyPriceList[0]);

            // The custom properties are attached to the same settings object the page edits, so
            // DoSaveEntity receives them back in CustomPropertySetting.
            ViewSalesSetting salesSetting = GetBaseSysSetting();
            salesSetting.CustomPropertySetting = CustomPropertyBiz.Proxy.GetCustomProperty(" and a.TableName = 'SalesProInfo'");
            // All five parts are bundled into one anonymous object, so a single request returns
            // everything the page needs.
            var jsonData = new
            {
                RegionLevels = RegionLevels,
                RegionLength = RegionLength,
                Sales_Customer_AutoId_Type = Sales_Customer_AutoId_Type,
                priceList = priceList,
                salesSetting = salesSetting
            };
            return jsonData;
        }
        /// <summary>
        /// Builds a ViewSalesSetting from stored SysSetting rows, reading each key separately with
        /// LoadByKey. A null result leaves that property at its default. Flag keys turn the stored
        /// text into 1 or 0, while text keys are copied as stored. DoSaveEntity calls this before
        /// any write, so the values here act as the "old" side of its comparisons and logs.
        /// </summary>
        public ViewSalesSetting GetBaseSysSetting()
        {
            ViewSalesSetting salesSetting = new ViewSalesSetting();
            // A positive InCustomerRegion count gives 0 (disabled) and a count of 0 gives 1. For
            // example, 5 gives 0, so the region levels are marked not editable.
            if (SysSettingBiz.Proxy.InCustomerRegion() > 0)
                salesSetting.Sales_CustomerRegion_Levels_Enabled = 0;
            else
                salesSetting.Sales_CustomerRegion_Levels_Enabled = 1;

            // Same rule with InCustomer for the automatic customer code switch.
            if(SysSettingBiz.Proxy.InCustomer() > 0)
                salesSetting.Sales_Customer_AutoId_Enabled = 0;
            else
                salesSetting.Sales_Customer_AutoId_Enabled = 1;
            
            //批发参数设置
            SysSetting ent = SysSettingBiz.Proxy.LoadByKey("Sales_CustomerRegion_Levels", user.OrganNo);//客户区域级数
            if (ent != null)
            {
                salesSetting.Sales_CustomerRegion_Levels = ent.Value;//客户区域级数
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_CustomerRegion_LevelLength", user.OrganNo);
            if (ent != null)
            {
                salesSetting.Sales_CustomerRegion_LevelLength = ent.Value;//客户区域每级编码位数
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_AutoId", user.OrganNo);
            if (ent != null)
            {
                // Only the exact text "1" turns a flag on; "0", "", "true" or any other stored
                // value gives 0.
                salesSetting.Sales_Customer_AutoId = (ent.Value == "1") ? 1 : 0;//客户编码自动生成 1开 0关
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_AutoId_Type", user.OrganNo);
            if (ent != null)
            {
                salesSetting.Sales_Customer_AutoId_Type = ent.Value;//客户编码自动生成规则-前缀类别
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_AutoId_Length", user.OrganNo);
            if (ent != null)
            {
                salesSetting.Sales_Customer_AutoId_Length = ent.Value;//客户编码自动生成规则-流水号位数
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_NameDuplicated", user.OrganNo);
            //客户名称允许重复
            if (ent != null)
            {
                salesSetting.Sales_Customer_NameDuplicated = (ent.Value == "1") ? 1 : 0;//客户名称允许重复
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sale_Customer_Phone", user.OrganNo);
            //客户手机号码允许重复
            if (ent != null)
            {
                salesSetting.Sale_Customer_Phone = (ent.Value == "1") ? 1 : 0;//客户手机号码允许重复
            }

            ent = SysSettingBiz.Proxy.LoadByKey("Customer_BrowseCustomer_CurrentBranch", user.OrganNo);
            //仅查看本机构和下级机构的客户档案
            if (ent != null)
            {
                salesSetting.Customer_BrowseCustomer_CurrentBranch = (ent.Value == "1") ? 1 : 0;
            }

            ent = SysSettingBiz.Proxy.LoadByKey("Sales_Order_ValidDays", user.OrganNo);//销售订单有效期缺省天数
            if (ent != null)
            {
                // Kept as text, not parsed, so DoSaveEntity later compares it as a string.
                salesSetting.Sales_Order_ValidDays = Convert.ToString(ent.Value);//销售订单有效期缺省天数
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_SalesTicket_PayDateFlag", user.OrganNo);//销售单付款日期默认当天
            if (ent != null)
            {
                salesSetting.Sales_SalesTicket_PayDateFlag = (ent.Value == "1") ? 1 : 0;//销售单付款日期默认当天
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_SalesTicket_CheckOrder", user.OrganNo);//销售单必选原单
            if (ent != null)
            {
                // Copied as raw text instead of being reduced to 0/1, so values other than "0" and
                // "1" survive a load and save round trip.
                salesSetting.Sales_SalesTicket_CheckOrder = ent.Value;//销售单必选原单
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_SalesReturning_CheckVoucher", user.OrganNo);//销售退货单必选原单
            if (ent != null)
            {
                salesSetting.Sales_SalesReturning_CheckVoucher = (ent.Value == "1") ? 1 : 0;//销售退货单必选原单
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_Forbid_Modify_ItemPrice", user.OrganNo);//批发设置销售单允许修改单价/金额
            if (ent != null)
            {
                salesSetting.Sales_Forbid_Modify_ItemPrice = (ent.Value == "1") ? 1 : 0;//批发设置销售单允许修改单价/金额
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_CalcPriceByAmt", user.OrganNo);//批发设置销售单金额反推单价
            if (ent != null)
            {
                salesSetting.Sales_CalcPriceByAmt = (ent.Value == "1") ? 1 : 0;//批发设置销售单金额反推单价
            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_Update_CustomerItemPrice", user.OrganNo);//批发设置报价单审核后自动更新客户商品价格
            if (ent != null)
            {
                salesSetting.Sales_Update_CustomerItemPrice = (ent.Value == "1") ? 1 : 0;//批发设置报价单审核后自动更新客户商品价格
             
            }
            ent = SysSettingBiz.Proxy.LoadByKey("SalesTicket_Update_CustomerItemPrice", user.OrganNo);//批发设置销售单审核后自动更新客户商品价格
            if (ent != null)
            {
                salesSetting.SalesTicket_Update_CustomerItemPrice = (ent.Value == "1") ? 1 : 0;//批发设置销售单审核后自动更新客户商品价格

            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_CreditLine_Manage", user.OrganNo);//批发设置 客户信用额度控制
            if (ent != null)
            {
                salesSetting.Sales_Customer_CreditLine_Manage = (ent.Value == "1") ? 1 : 0;//批发设置 客户信用额度控制

            }
            ent = SysSettingBiz.Proxy.LoadByKey("Sales_BigItem_To_SmallItem", user.OrganNo);//批发设置 多包装商品始终最小包装开
            if (ent != null)
            {
                salesSetting.Sales_BigItem_To_SmallItem = (ent.Value == "1") ? 1 : 0;//批发设置多包装商品始终最小包装设置

            }
            ent = SysSettingBiz.Proxy.LoadByKey("Customer_GradePrice_Type", user.OrganNo);//客户等级优惠基准价
            if (ent != null)
            {
                salesSetting.Customer_GradePrice_Type = ent.Value;//客户等级优惠基准价
                // A grade price base that points at a price type the user may not see is blanked.
                // Example: HideCostPriceFlag is true and "3" is stored, so the property becomes
                // "". Because DoSaveEntity compares against this blanked value, a blank posted
                // back by that user matches and the stored "3" stays.
                if ((Sess.User.HideCostPriceFlag && salesSetting.Customer_GradePrice_Type == "3")
                    || (Sess.User.HideDeliveryPriceFlag && salesSetting.Customer_GradePrice_Type == "1"))
                {
                    salesSetting.Customer_GradePrice_Type = string.Empty;
                }
            }
            return salesSetting;
        }
        /// <summary>
        /// 保存实体时需要做的验证工作
        /// </summary>
        protected ObjResult OnValidate(ViewSalesSetting entity)
        {
            // Status starts at 0, so every early return reports failure with its Msg; only
            // reaching the end sets 1.
            ObjResult objResult = new ObjResult();
            objResult.Status = 0;

            if (entity.Sales_Customer_AutoId == 1)
            {
                // These three strings are parsed only when automatic customer codes are on;
                // int.Parse throws on empty or non-numeric text.
                int Sales_CustomerRegion_Levels = int.Parse(entity.Sales_CustomerRegion_Levels);
                int Sales_CustomerRegion_LevelLength = int.Parse(entity.Sales_CustomerRegion_LevelLength);
                int Sales_Customer_AutoId_Length = int.Parse(entity.Sales_Customer_AutoId_Length);
                // The code budget is 20 characters, minus levels × digits per level for the region
                // part. Example: 3 levels of 2 digits leave 20 − 6 = 14, so a serial length of 15
                // fails with a message naming 14.
                int canInputLength = (20 - Sales_CustomerRegion_Levels * Sales_CustomerRegion_LevelLength);
                if (Sales_Customer_AutoId_Length > canInputLength)
                {
                    objResult.Msg = "客户编码流水号不能大于" + canInputLength + "。";
                    return objResult;
                }
            }
            //自定义属性设置
            if (entity.CustomPropertySetting != null && entity.CustomPropertySetting.Count > 0)
            {
                // Checks run in order and the first failure returns: blank name, then MaxLength of
                // 0 or less, then repeated names.
                if (entity.CustomPropertySetting.Exists(p => string.IsNullOrEmpty(p.Name)))
                {
                    objResult.Msg = "自定义属性名称不能为空。";
                    return objResult;
                }
                if (entity.CustomPropertySetting.Exists(p => p.MaxLength <= 0))
                {
                    objResult.Msg = "自定义属性长度不能为空且必须大于0。";
                    return objResult;
                }
                // Projecting to an anonymous type lets Distinct compare names by value,
                // case-sensitively. Example: names A, B, A give 3 entries against 2 distinct, so
                // the repeat is reported; "Size" and "size" would count as different.
                if (entity.CustomPropertySetting.Count > entity.CustomPropertySetting.Select(x => new { V = x.Name }).Distinct().Count())
                {
                    objResult.Msg = "自定义属性名称不能重复设置。";
                    return objResult;
                }
            }
            objResult.Status = 1;
            return objResult;
        }

        /// <summary>
        /// 保存修改实体信息
        /// </summary>
        [HttpPost]
        public ObjResult DoSaveEntity(ViewSalesSetting entity)
        {
            // Nothing is written unless validation passes; on failure OnValidate's result is
            // returned with its message as is.
            ObjResult objResult = OnValidate(entity);
            if (objResult.Status != 1)
            {
                return objResult;
            }
            // Reset to 0 so the code-length check below can return a failure.
            objResult.Status = 0;
            #region 验证客户编码自动生成
            // Same 20-character budget and parsing as in OnValidate.
            if (entity.Sales_Customer_AutoId == 1)
            {
                int Sales_CustomerRegion_Levels = int.Parse(entity.Sales_CustomerRegion_Levels);
                int Sales_CustomerRegion_LevelLength = int.Parse(entity.Sales_CustomerRegion_LevelLength);
                int Sales_Customer_AutoId_Length = int.Parse(entity.Sales_Customer_AutoId_Length);
                int canInputLength = (20 - Sales_CustomerRegion_Levels * Sales_CustomerRegion_LevelLength);
                if (Sales_Customer_AutoId_Length > canInputLength)
                {
                    objResult.Msg = "客户编码流水号不能大于" + canInputLength + "。";
                    return objResult;
                }
            }
            #endregion
            // Set to 1 before saving starts. Errors thrown by the saves below are not caught in
            // this method, so it either returns 1 or throws.
            objResult.Status = 1;
            //保存操作

            //需要记录日志
            string funcName = "批发设置";
            //先保存原始值，用于判断是否需要记录日志
            var old = GetBaseSysSetting();

            // One SysSetting instance is reused for every key. Each block must set Id, Name and
            // Value before SaveSet, or it would save the previous key's leftovers.
            SysSetting sysSetting = new SysSetting();
            //批发参数设置
            sysSetting.Id = "Sales_CustomerRegion_Levels";//客户区域级数
            sysSetting.Name = "客户区域级数";
            sysSetting.Value = entity.Sales_CustomerRegion_Levels;//客户区域级数
            // The first five keys compare a fresh LoadByKey read of the stored value with the
            // posted one. A key is saved and logged only when they differ, and InsertLog gets the
            // value from the snapshot taken before any save.
            if (SysSettingBiz.Proxy.LoadByKey("Sales_CustomerRegion_Levels", user.OrganNo).Value != sysSetting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, old.Sales_CustomerRegion_Levels, funcName);
            }

            sysSetting.Id = "Sales_CustomerRegion_LevelLength";
            sysSetting.Name = "客户区域每级编码位数";
            sysSetting.Value = entity.Sales_CustomerRegion_LevelLength;//客户区域每级编码位数
            if (SysSettingBiz.Proxy.LoadByKey("Sales_CustomerRegion_LevelLength", user.OrganNo).Value != sysSetting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, old.Sales_CustomerRegion_LevelLength, funcName);
            }

            sysSetting.Id = "Sales_Customer_AutoId";
            sysSetting.Name = "客户编码自动生成";
            // The posted int is turned back into "1"/"0" to compare with the stored text; any
            // value other than 1 is saved as "0".
            sysSetting.Value = (entity.Sales_Customer_AutoId == 1) ? "1" : "0";//客户编码自动生成 1开 0关
            if (SysSettingBiz.Proxy.LoadByKey("Sales_Customer_AutoId", Sess.User.OrganNo).Value != sysSetting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                // The old flag is logged in the same "1"/"0" form as the new value.
                Share.InsertLog(sysSetting, (old.Sales_Customer_AutoId == 1) ? "1" : "0", funcName);
            }

            sysSetting.Id = "Sales_Customer_AutoId_Type";
            sysSetting.Name = "客户编码自动生成规则-前缀类别";
            sysSetting.Value = entity.Sales_Customer_AutoId_Type;//客户编码自动生成规则-前缀类别
            if (SysSettingBiz.Proxy.LoadByKey("Sales_Customer_AutoId_Type", user.OrganNo).Value != sysSetting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, old.Sales_Customer_AutoId_Type, funcName);
            }

            sysSetting.Id = "Sales_Customer_AutoId_Length";
            sysSetting.Name = "客户编码自动生成规则-流水号位数";
            sysSetting.Value = entity.Sales_Customer_AutoId_Length;//客户编码自动生成规则-流水号位数
            if (SysSettingBiz.Proxy.LoadByKey("Sales_Customer_AutoId_Length", user.OrganNo).Value != sysSetting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, old.Sales_Customer_AutoId_Length, funcName);
            }

            sysSetting.Id = "Sales_Customer_NameDuplicated";
            sysSetting.Name = "客户名称允许重复";
            sysSetting.Value = (entity.Sales_Customer_NameDuplicated == 1) ? "1" : "0";//客户名称允许重复
            // From here on the check compares typed properties of old and entity, so an unchanged
            // value skips both SaveSet and InsertLog.
            if (old.Sales_Customer_NameDuplicated != entity.Sales_Customer_NameDuplicated)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sales_Customer_NameDuplicated == 1) ? "1" : "0", funcName);
            }

            sysSetting.Id = "Sale_Customer_Phone";
            sysSetting.Name = "客户手机号码允许重复";
            sysSetting.Value = (entity.Sale_Customer_Phone == 1) ? "1" : "0";//客户手机号码允许重复
            if (old.Sale_Customer_Phone != entity.Sale_Customer_Phone)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sale_Customer_Phone == 1) ? "1" : "0", funcName);
            }

            sysSetting.Id = "Customer_BrowseCustomer_CurrentBranch";
            sysSetting.Name = "仅查看本机构和下级机构的客户档案";
            sysSetting.Value = (entity.Customer_BrowseCustomer_CurrentBranch == 1) ? "1" : "0";
            if (old.Customer_BrowseCustomer_CurrentBranch != entity.Customer_BrowseCustomer_CurrentBranch)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Customer_BrowseCustomer_CurrentBranch == 1) ? "1" : "0", funcName);
            }

            sysSetting.Id = "Sales_Order_ValidDays";//销售订单有效期缺省天数
            sysSetting.Name = "销售订单有效期缺省天数";
            sysSetting.Value = entity.Sales_Order_ValidDays.ToString();
            // Compared as strings, so "7" and "07" count as a change and are saved.
            if (old.Sales_Order_ValidDays != entity.Sales_Order_ValidDays)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, old.Sales_Order_ValidDays.ToString(), funcName);
            }
            sysSetting.Id = "Sales_SalesTicket_PayDateFlag";//销售单付款日期默认当天
            sysSetting.Name = "销售单付款日期默认当天";
            sysSetting.Value = (entity.Sales_SalesTicket_PayDateFlag == 1) ? "1" : "0";//销售单付款日期默认当天
            if (old.Sales_SalesTicket_PayDateFlag != entity.Sales_SalesTicket_PayDateFlag)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sales_SalesTicket_PayDateFlag == 1) ? "1" : "0", funcName);
            }
            sysSetting.Id = "Sales_SalesTicket_CheckOrder";//销售单必选原单
            sysSetting.Name = "销售单必选原单";
            // Text is saved as posted, with no 0/1 conversion, matching how GetBaseSysSetting
            // reads this key.
            sysSetting.Value = entity.Sales_SalesTicket_CheckOrder;//销售单必选原单
            if (old.Sales_SalesTicket_CheckOrder != entity.Sales_SalesTicket_CheckOrder)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, old.Sales_SalesTicket_CheckOrder, funcName);
            }

            sysSetting.Id = "Sales_SalesReturning_CheckVoucher";//销售退货单必选原单
            sysSetting.Name = "销售退货单必选原单";
            sysSetting.Value = (entity.Sales_SalesReturning_CheckVoucher == 1) ? "1" : "0";//销售退货单必选原单
            if (old.Sales_SalesReturning_CheckVoucher != entity.Sales_SalesReturning_CheckVoucher)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sales_SalesReturning_CheckVoucher == 1) ? "1" : "0", funcName);
            }

            sysSetting.Id = "Sales_Forbid_Modify_ItemPrice";//批发设置销售单允许修改单价/金额
            sysSetting.Name = "销售单允许修改单价/金额";
            // The saved value follows the posted int, whatever the key's display name says about
            // allowing or forbidding.
            sysSetting.Value = (entity.Sales_Forbid_Modify_ItemPrice == 1) ? "1" : "0";//批发设置销售单允许修改单价/金额
            if (old.Sales_Forbid_Modify_ItemPrice != entity.Sales_Forbid_Modify_ItemPrice)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sales_Forbid_Modify_ItemPrice == 1) ? "1" : "0", funcName);
            }
            sysSetting.Id = "Sales_CalcPriceByAmt";//批发设置销售单金额反推单价
            sysSetting.Name = "销售单金额反推单价";
            sysSetting.Value = (entity.Sales_CalcPriceByAmt == 1) ? "1" : "0";//批发设置销售单金额反推单价
            if (old.Sales_CalcPriceByAmt != entity.Sales_CalcPriceByAmt)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sales_CalcPriceByAmt == 1) ? "1" : "0", funcName);
            }

            sysSetting.Id = "Sales_Update_CustomerItemPrice";//批发设置报价单审核后自动更新客户商品价格
            sysSetting.Name = "报价单审核后自动更新客户商品价格";
            sysSetting.Value = (entity.Sales_Update_CustomerItemPrice == 1) ? "1" : "0";//批发设置报价单审核后自动更新客户商品价格
            if (old.Sales_Update_CustomerItemPrice != entity.Sales_Update_CustomerItemPrice)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sales_Update_CustomerItemPrice == 1) ? "1" : "0", funcName);
            }

            sysSetting.Id = "SalesTicket_Update_CustomerItemPrice";//批发设置销售单审核后自动更新客户商品价格
            sysSetting.Name = "销售单审核后自动更新客户商品价格";
            sysSetting.Value = (entity.SalesTicket_Update_CustomerItemPrice == 1) ? "1" : "0";//批发设置销售单审核后自动更新客户商品价格
            if (old.SalesTicket_Update_CustomerItemPrice != entity.SalesTicket_Update_CustomerItemPrice)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.SalesTicket_Update_CustomerItemPrice == 1) ? "1" : "0", funcName);
            }
            //批发设置 客户信用额度控制
            sysSetting.Id = "Sales_Customer_CreditLine_Manage";
            sysSetting.Name = "客户信用额度控制";
            sysSetting.Value = (entity.Sales_Customer_CreditLine_Manage == 1) ? "1" : "0";//批发设置 客户信用额度控制
            if (old.Sales_Customer_CreditLine_Manage != entity.Sales_Customer_CreditLine_Manage)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sales_Customer_CreditLine_Manage == 1) ? "1" : "0", funcName);
            }
            //批发设置 多包装商品始终最小包装设置
            sysSetting.Id = "Sales_BigItem_To_SmallItem";
            sysSetting.Name = "多包装商品始终最小包装";
            sysSetting.Value = (entity.Sales_BigItem_To_SmallItem == 1) ? "1" : "0";//批发设置多包装商品始终最小包装设置
            if (old.Sales_BigItem_To_SmallItem != entity.Sales_BigItem_To_SmallItem)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, (old.Sales_BigItem_To_SmallItem == 1) ? "1" : "0", funcName);
            }
            //客户等级优惠基准价
            sysSetting.Id = "Customer_GradePrice_Type";
            sysSetting.Name = "客户等级基准价";
            sysSetting.Value = entity.Customer_GradePrice_Type;
            // For a user who cannot see the stored price type, old holds "" (see
            // GetBaseSysSetting), so posting "" leaves the stored type untouched.
            if (old.Customer_GradePrice_Type != entity.Customer_GradePrice_Type)
            {
                SysSettingBiz.Proxy.SaveSet(sysSetting);
                Share.InsertLog(sysSetting, old.Customer_GradePrice_Type, funcName);
            }
            // Stored custom properties are loaded after the settings are saved and before any
            // inserts, so the deletion pass only sees rows that existed before this request.
            List<CustomProperty> orgOlds = CustomPropertyBiz.Proxy.GetCustomProperty(" and a.TableName = 'SalesProInfo'");
            #region 自定义属性更新，删除数据
            // Each stored property whose Id is missing from the posted list is deleted. If the
            // posted list is null or empty, every stored property is deleted.
            if (orgOlds != null && orgOlds.Count > 0)
            {
                for (int i = 0; i < orgOlds.Count; i++)
                {
                    CustomProperty old_item = orgOlds[i];
                    if (entity.CustomPropertySetting != null && entity.CustomPropertySetting.Count > 0)
                    {
                        if (!entity.CustomPropertySetting.Exists(c => c.Id == old_item.Id))
                        {
                            deleteCustomProperty(old_item.Id);
                        }
                    }
                    else
                    {
                        deleteCustomProperty(old_item.Id);
                    }
                }
            }
            #endregion
            if (entity.CustomPropertySetting != null && entity.CustomPropertySetting.Count > 0)
            {
                #region 新增或编辑

                // Mappings for SalesProInfo are loaded once; the update branch edits matching
                // entries in memory and writes each one back.
                var mapLitsts = ReportBaseColMappingBiz.Proxy.ListByParams(new EntityParams { OrderBy = "Id", SqlFilter = @"a.TableCode='SalesProInfo'" });

                string tablename = "SalesProInfo";
                // TMax is the highest numeric id suffix seen so far in the posted list, and each
                // new entry takes TMax + 1. Example: posted [SalesProInfo2, new, SalesProInfo5,
                // new] gives the new entries 3 and 6.
                int TMax = 0;
                for (int i = 0; i < entity.CustomPropertySetting.Count; i++)
                {
                    CustomProperty property = entity.CustomPropertySetting[i];
                    // A null Id marks a property added on the page; saved properties come back
                    // with their Id.
                    if (property.Id == null)
                    {
                        TMax += 1;
                        property.TableName = tablename;
                        property.OrderNum = TMax;
                        // The Id is the table name plus the sequence number, for example
                        // SalesProInfo3, and OrderNum is the same number.
                        property.Id = tablename + TMax.ToString();
                        // IsNullAble is forced to 0 in both the insert and the update branch.
                        property.IsNullAble = 0;
                        CustomPropertyBiz.Proxy.Insert(property);

                        string type = "";
                        // Page data types map to column types: 日期 to datetime, 数字 to decimal, and
                        // anything else, null included, to string.
                        if (property.DataType == "日期")
                            type = "datetime";
                        else if (property.DataType == "数字")
                            type = "decimal";
                        else
                            type = "string";
                        // MapKey joins the table name and the Id, so Id SalesProInfo3 gives
                        // SalesProInfoSalesProInfo3. deleteCustomProperty later passes this MapKey
                        // to ReportTableStrSqlBiz.
                        BaseColMapping bcm = new BaseColMapping() { ColCode = property.Id, ColName = property.Name, MapKey = tablename + property.Id, TableCode = tablename, DbType = type };
                        ReportBaseColMappingBiz.Proxy.Insert(bcm);

                        // AddColumn runs last, after both the property row and its mapping have
                        // been inserted.
                        CustomPropertyBiz.Proxy.AddColumn(property);
                    }
                    else
                    {
                        // For example, "SalesProInfo3" becomes "3", so idNumber is 3 and that becomes
                        // the entry's OrderNum.
                        int idNumber = BaseUtil.VarToInt(property.Id.Replace(tablename, ""));
                        // Raising TMax here makes later new entries number above this existing id.
                        if (idNumber > TMax)
                            TMax = idNumber;
                        property.OrderNum = idNumber;
                        property.IsNullAble = 0;
                        CustomPropertyBiz.Proxy.UpdateInfo(property);

                        // Each mapping whose ColCode equals this Id is renamed and retyped, using
                        // the same data type rules as the insert branch.
                        foreach (var info in mapLitsts)
                        {
                            if (property.Id == info.ColCode)
                            {
                                info.ColName = property.Name;
                                if (property.DataType == "日期")
                                    info.DbType = "datetime";
                                else if (property.DataType == "数字")
                                    info.DbType = "decimal";
                                else
                                    info.DbType = "string";
                                ReportBaseColMappingBiz.Proxy.Update(info);
                            }
                        }
                    }

                }
                #endregion
            }


            // The returned entity carries the Ids, OrderNum and IsNullAble just given to new
            // properties, because those objects were changed in place in the list.
            objResult.Data = entity;//可将entity到前台返回的数据中
            return objResult;
        }
        /// <summary>
        /// Removes one custom property and everything tied to it: its report column mappings, the
        /// report SQL for each mapping's MapKey, and report setups whose SqlExpr mentions the Id.
        /// The mappings are looked up before DelRow, while the property row still exists to supply
        /// TableName.
        /// </summary>
        private void deleteCustomProperty(string Id)
        {
            //映射关系
            CustomProperty old_item = CustomPropertyBiz.Proxy.Load(Id);
            ReportBaseColMappingBiz mapLitst = ReportBaseColMappingBiz.Proxy;
            // Single quotes are doubled before the values go into the SQL filter, and a null
            // TableName or Id becomes an empty string.
            List<BaseColMapping> MapInfo = mapLitst.ListByParams(new EntityParams { OrderBy = "Id", SqlFilter = @"a.TableCode='" + (old_item.TableName ?? string.Empty).Replace("'", "''") + "' and  a.ColCode='" + (old_item.Id ?? string.Empty).Replace("'", "''") + "'" });

            // Mappings and report SQL are removed only when DelRow reports success.
            if (CustomPropertyBiz.Proxy.DelRow(Id))
            {
                //删除报表属性映射
                foreach (var mapping in MapInfo)
                {
                    // Each mapping is deleted by its Id, then the report SQL is deleted by its
                    // MapKey.
                    ReportBaseColMappingBiz.Proxy.Delete(mapping.Id.ToString());
                    //删除报表SQL
                    ReportTableStrSqlBiz.Proxy.DeleteCustomProperty(mapping.MapKey);
                }
            }

            //删除财务报表
            EntityParams searchparams = new EntityParams();
            // Report setups whose SqlExpr contains the property id, not followed by a further
            // digit, are deleted. This step runs whether or not DelRow succeeded.
            string sqlId = (Id ?? string.Empty).Replace("'", "''");
            // For Id SalesProInfo1, the first pattern matches it followed by a non-digit and the
            // second matches it at the very end. So "SalesProInfo1," matches, while SalesProInfo12
            // does not.
            searchparams.SqlFilter = " (SqlExpr like '%" + sqlId + "[^0-9]%' or SqlExpr like '%" + sqlId + "')";
            var reportlist = SysReportSetupBiz.Proxy.ListByParams(searchparams);
            // A null or empty list skips deletion; otherwise each matching setup is deleted by its
            // Id.
            if (reportlist != null && reportlist.Count > 0)
            {
                SysReportSetupBiz reportbiz = SysReportSetupBiz.Proxy;
                foreach (var report in reportlist)
                {
                    reportbiz.Delete(report.Id.ToString());
                }
            }
        }


    }

}
