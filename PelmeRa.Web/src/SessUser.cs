/*
 * Holds the data of a logged-in user that Sess stores in the Redis session: identity, assigned
 * branches, stores and warehouses, permission and price-hiding flags, precision and pricing
 * limits, and system options. Role numbers are kept as one semicolon-separated string and read
 * back as a list. UserFilter returns either null or the user's ID, depending on the super-grant
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Web
{
    public class SessUser
    {

        /// <summary>
        /// String fields with an initializer read as "" on a new instance, while ID, SupplierID,
        /// RoleNO and the other uninitialised strings start as null.
        /// </summary>
        public string Name = "";	//用户名
        public string FullName = "";	//用户全称
        public string Psw = "";	//用户密码
        public string ID;//用户ID
        public string MultiVersion_Type = "";
        public string OperBranchId = "";
        public string OperBranchName = "";
        public string OperBranchProperty = "";
        public string OperBranchParentId = "";
        public string OperPOSStorageId = "";
        public string OperPOSStorageName = "";
        public string OperPOSBranchId = "";
        public string OperPOSBranchName = "";
        public string OperDCBranchId = "";
        public string OperDCBranchName = "";
        public string Property = "";
        public string SuperGrantFlag = "";
        public string GrantSupplierFlag = "";
        public string GrantItemClsFlag = "";
        public string OrganNo = "";
        public string RegionNo = "";
        public string CompanyNo = "";
        public string StoreNo = "";
        public string WarehouseNo = "";
        public string OrganFlag = "";
        public string SubordinateGrantFlag = "";
        public string ParticularGrantFlag = "";
        public string GrantStoreStr = "";
        public string GrantWareHouseStr = "";
        public string AuthorizeMode = "0";
        public bool MakerHelperFlag = true;
        public string SupplierID;//供货商
        public string LoginIP;
        public string OperType;
        public string RoleNO;
        /// <summary>
        /// Backing field for RoleNoList, rebuilt on every read and never read on its own.
        /// </summary>
        private List<string> roleNoList;
        public bool DeliveryFlag;
        public bool LeaveSeatOnWorkFlag;
        public string SheetQueryDaysBegin;
        public string SheetQueryDaysEnd;
        public int ReportQueryDays;
        public string NoveltyDays;
        public string AutoShowBulletin;
        /// <summary>
        /// Null until assigned; there is no default array.
        /// </summary>
        public string[] GrantBranch;
        public bool grant_flag = false;
        public bool HideCostPriceFlag;
        public bool HideActualPriceFlag;
        public bool HideSalesPriceFlag;
        public bool HideDeliveryPriceFlag;
        public bool HbPurchasePriceFlag;
        public string SystemSheetPrintCheck { get; set; }
        public string SystemSheetApprovePrompt { get; set; }
        public bool SystemBusinessInstead;
        public string SystemStockNegativeAlert;
        public string bossSerial_No;
        public int SystemQuantityPrecision;
        public int SystemPricePrecision;
        public int SystemAmountPrecision;
        public double DiscountAmt;
        public double SheetDiscountAmtRate;
        public bool CashierFlag;
        public bool OperatorFlag;
        public bool SalesmanFlag;
        public bool BrowserAllSaleMansFlag;
        public string GrantSaleMans;
        public string SystemSheetItemMerge;
        public string DefaultBranch;
        public bool PurchasePriceRaiseRateFlag;
        public double PurchasePriceRaiseRate;
        public bool FreshPurchasePriceRaiseRateFlag;
        public double FreshPurchasePriceRaiseRate;
        public bool SalesPriceLowerRateFlag;
        public double SalesPriceLowerRate;
        public DateTime LastModifyPwdDate;
        public string System_MultiVersion_Ident { get; set; }
        public string System_MultiVersion_Type { get; set; }
        public string RoleId;
        public string NewQueryGrant;
        public bool SystemReverseAllowed;
        public bool System_CopyItemQty;
        public bool Retail_OpenYs;
        public bool Delivery_EnquiryTemplate_Flag;
        public bool Delivery_Change_ActualPriceSubAmt;
        public bool UseOldOrder_FreshNumber;
        public string UseOldOrder_FreshNumberOrALL;
        public bool Delivery_UseOldOrder_FreshNumber;
        public bool DeliveryUnitFactor_Integral_Multiple;
        public bool SysTem_EnterToNextRow;
        public string System_Sheet_QueryItemConditions;
        public bool System_HideSupplierFlag;
        public bool BigFont_Flag;
        /// <summary>
        /// Separator used both to trim and to split RoleNO.
        /// </summary>
        public const char RoleSplitChar = ';';
        /// <summary>
        /// A null RoleNO is replaced by "" in the field itself. Trailing separators are trimmed
        /// before splitting, so "R1;R2;" gives [R1, R2], while "" gives a list holding one empty
        /// string and "R1;;R2" keeps an empty middle entry. Each read builds a new list, so editing
        /// it leaves RoleNO unchanged.
        /// </summary>
        public List<string> RoleNoList
        {
            get
            {
                if (RoleNO == null)
                {
                    RoleNO = "";
                }
                var tempList = RoleNO.TrimEnd(RoleSplitChar).Split(RoleSplitChar).ToList();
                roleNoList = (tempList).ToList();
                return roleNoList;
            }
        }

        //判断是否是管理员(超级授权为1为管理员、0为否)
        public string UserFilter()
        {
            if (SuperGrantFlag == "1")
                return null;
            return ID;
        }
    }
    
}
