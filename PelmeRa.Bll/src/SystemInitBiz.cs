/*
 * Saves the first-run setup under one transaction. Each coding rule from SystemInitParams is
 * written to its own system setting row, the System_Init flag among them. The head-office rows are
 * then deleted, and a branch built from the company id and name is inserted. Settings are loaded
 * by key and saved one at a time, so every key in the dictionary must already exist as a setting
 * row. Boolean auto-id switches are stored as the strings "1" or "0".
 */
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 软件初始化: the first-run page's coding rules go to the system settings the archive pages
    /// read (the keys of 档案设置 and the purchase/sales/vip settings), the company becomes the
    /// head-office branch, and System_Init is marked done.
    /// </summary>
    public partial class SystemInitBiz : DataBiz<SystemInitBiz>
    {
        [Transaction]
        public virtual void SaveSystemInit(SystemInitParams model)
        {
            // System_Init sits in the same dictionary as the rules, so the done flag is written in
            // the same loop as the settings it guards.
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                { "Base_BranchRegion_Levels", model.BranchRegionLevels },
                { "Base_BranchRegion_LevelLength", model.BranchRegionLength },
                { "Purchase_SupplierRegion_Levels", model.SupplierRegionLevels },
                { "Purchase_SupplierRegion_LevelLength", model.SupplierRegionLength },
                { "Sales_CustomerRegion_Levels", model.CustomerRegionLevels },
                { "Sales_CustomerRegion_LevelLength", model.CustomerRegionLength },
                { "Vip_VipRegion_Levels", model.VipRegionLevels },
                { "Vip_VipRegion_LevelLength", model.VipRegionLength },
                { "Base_ItemCls_Levels", model.ItemClsLevels },
                { "Base_ItemCls_LevelLength", model.ItemClsLength },
                { "Base_Item_AutId_Type", model.AutIdType },
                { "Base_Item_AutId_Len", model.AutIdLen },
                { "Base_Item_AutoId", model.ItemAutoId ? "1" : "0" },
                { "Base_Item_AutoId_Length", model.ItemAutoIdLength },
                { "Base_Item_Id_Prefix", model.ItemPrefix },
                { "Purchase_Supplier_AutoId", model.SupplierAutoId ? "1" : "0" },
                { "Purchase_Supplier_AutoId_Type", model.SupplierAutoIdType },
                { "Purchase_Supplier_AutoId_Length", model.SupplierAutoIdLength },
                { "Sales_Customer_AutoId", model.CustomerAutoId ? "1" : "0" },
                { "Sales_Customer_AutoId_Type", model.CustomerAutoIdType },
                { "Sales_Customer_AutoId_Length", model.CustomerAutoIdLength },
                { "System_Init", "1" }
            };
            foreach (KeyValuePair<string, string> s in settings)
            {
                SysSetting setting = SysSettingBiz.Proxy.LoadByKey(s.Key);
                // A null parameter is stored as an empty string rather than null; for example, an
                // unset ItemPrefix is saved as "".
                setting.Value = s.Value ?? "";
                SysSettingBiz.Proxy.SaveSet(setting);
            }

            // The delete runs before the insert, so the new company branch is added only after the
            // rows removed by DeleteHeadquarters are gone.
            Get<SystemInitDao>().DeleteHeadquarters();
            Branch head = new Branch();
            head.Id = model.CompanyId;
            head.Name = model.CompanyName;
            // The branch gets Property "0", its id from CompanyId and its name from CompanyName.
            head.Property = "0";
            Session.Insert(head);
        }
    }
}
