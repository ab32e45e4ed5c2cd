/*
 * Serves the pages for opening a new branch. It loads branch details and operators, checks what a
 * source or target branch already holds, and copies promotions, item branch prices and stock
 * targets from a source branch to target branches. The check actions only read data and return
 * flags or warning text, which the page can show before the user calls a copy action. The copy
 * actions delete what the target already holds and then insert fresh copies. They share no state
 * beyond the session user and the static business proxies.
 */
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.SysManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// Property bag pairing supplier, unit, brand and class ids with their display names; every
    /// member is a string except PoolRateDis.
    /// </summary>
    public class supplierModel
    {
        public string SupplierId {get;set;}        
        public string SellWay {get;set;}
        public string Sell_Way { get; set;  }
        public string StockFlag {get;set;}        
        public string UnitId {get;set;}
        public string PurchaseUnit {get;set;}
        public string SalesUnit {get;set;}
        public string DeliveryUnit {get;set;}
        public string ItemBrandId {get;set;}
        public string ItemClsId {get;set;}
        public string PoolRate { get; set; }
        public bool PoolRateDis { get; set; }
        public string SellWayInfo { get; set; }
        public string UnitName { get; set; }
        public string PurchaseUnitName { get; set; }
        public string DeliveryUnitName { get; set; }
        public string SalesUnitName { get; set; }
        public string SupplierName { get; set; }
        public string ClsName { get; set; }
        public string BrandName { get; set; }
    }
    public class OpenNewBranchController : BasePageController
    {
        /// <summary>
        /// 获取功能号
        /// </summary>
        protected override string GetFuncId()
        {
            return "0120";
        }

        [HttpPost]
        public object OnLoadPage()
        {
            // The two permission items are returned under crossed names: feeItem goes out as
            // PowerItem1 and powerItem as PowerItem2.
            var powerItem = GetPowerItemByFuncId("0102");
            var feeItem = GetPowerItemByFuncId("1204");

            return new
            {
               PowerItem2 = powerItem,
               PowerItem1 = feeItem
            };
        }

        [HttpPost]
        public object SetBranchValue(string branchId)
        {
            var entityBranch = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId);
            // Each lookup field is shown as "[id]name" when its id is not the empty string, so a
            // delivery branch "01" named "North" gives "[01]North"; the fields from
            // OperAccessRange onward are fixed defaults and are not read from the branch.
            return new
            {
                Id = entityBranch.Id,
                Name = entityBranch.Name,
                EncodedTitle = entityBranch.EncodedTitle,
                PropertyName = entityBranch.PropertyName,
                PName = entityBranch.PName,
                DeliveryBranchName = entityBranch.DeliveryBranchId != "" ? "[" + entityBranch.DeliveryBranchId + "]" + entityBranch.DeliveryBranchName : string.Empty,
                BranchRegionName = entityBranch.BranchRegion != "" ? "[" + entityBranch.BranchRegion + "]" + entityBranch.BranchRegionName : string.Empty,
                BranchClsType = entityBranch.BranchClsId != "" ? "[" + entityBranch.BranchClsId + "]" + entityBranch.BranchClsName : string.Empty,
                DefPosStorage = entityBranch.DefaultPOSStorage != "" ? "[" + entityBranch.DefaultPOSStorage + "]" + entityBranch.DefaultPOSStorageName : string.Empty,
                POSFlag = entityBranch.POSFlag,
                DeliveryFlag = entityBranch.DeliveryFlag,
                InOutStockFlag = entityBranch.InOutStockFlag,
                OperAccessRange = string.Empty,
                IsDeleted = false,
                WYNoCash = false,
                BalanceManage = false,
                IsDisableSyncData = false,
                SelectedSendObd = string.Empty,
                WarehouseKeeper = string.Empty,
                OnlyDay = string.Empty,
                WarehouseNum = string.Empty,
                AttachedInfo = string.Empty


            };
        }
        [HttpPost]
        public List<Operator> GetOperatorList(string branchId)
        {
            EntityParams entityParams = new EntityParams();
            // The branch id is passed through SqlUtil.GetSQLValue before it is joined into the
            // filter text.
            entityParams.SqlFilter = " a.BranchId=" + SqlUtil.GetSQLValue(branchId);
            return EntityBiz<OperatorBiz, PelmeRa.Model.Operator>.Proxy.ListByParams(entityParams);
        }


        [HttpPost]
        public object CheckBranch(string branchId)
        {
            var value1 = false;
            var value2 = false;
            List<PromotionM> promotions = EntityBiz<OpenNewBranchBiz, PromotionM>.Proxy.GetValues(branchId);
            int sign = EntityBiz<OpenNewBranchBiz, PromotionM>.Proxy.IsExistBranchPrice(branchId);
            // The four branches reduce to Value1 = (sign != 0), meaning branch prices exist, and
            // Value2 = (promotions not empty); for example sign 0 with two promotions gives Value1
            // false and Value2 true.
            if (sign == 0 && promotions.Count() != 0)
            {
                value1 = false;
                value2 = true;
            }
            else if (promotions.Count() == 0 && sign != 0)
            {
                value1 = true;
                value2 = false;
            }
            else if (promotions.Count() == 0 && sign == 0)
            {
                value1 = false;
                value2 = false;
            }
            else 
            {
                value1 = true;
                value2 = true;
            }
            return new { Value1 = value1 , Value2 = value2 }; 
        }

        [HttpGet]
        public object ChangePriceSystem(bool price,bool promotion,string newBranchId)
        {
            var messString = string.Empty;
            string newBrandName = EntityBiz<BranchBiz, Branch>.Proxy.Load(newBranchId).EncodedTitle;
            int sign1 = EntityBiz<OpenNewBranchBiz, PromotionM>.Proxy.IsCopyPriceToTargetBranch(newBranchId);
            int sign2 = EntityBiz<OpenNewBranchBiz, PromotionM>.Proxy.IsExistBranchPrice(newBranchId);
            // sign1 flags existing promotions and sign2 existing retail prices, each tested
            // against exactly 1; a warning is built only for data the caller chose to copy, so
            // sign1 = 1, sign2 = 0 and promotion = false returns an empty string.
            if (sign1 == 1 && sign2 != 1)
            {
                if (promotion)
                {
                    messString = newBrandName + "已经存在促销单，点击下一步后将会被覆盖。";
                }
            }
            else if (sign2 ==1 && sign1 != 1)
            {
                if (price)
                {
                    messString = newBrandName + "已经存在零售价，点击下一步后将会被覆盖。";
                }
            }
            else if (sign2 == 1 && sign1 ==1)
            {
                // When both kinds exist, the combined message takes precedence; otherwise only the
                // selected kind is named.
                if (promotion && price)
                {
                    messString = newBrandName + "已经存在促销单、零售价，点击下一步后将会被覆盖。";
                }
                else if(promotion) 
                {
                    messString = newBrandName + "已经存在促销单，点击下一步后将会被覆盖。";
                }
                else if(price)
                {
                    messString = newBrandName + "已经存在零售价，点击下一步后将会被覆盖。";
                }
            }
            return messString;
        }
        
        [HttpGet]
        public void AddProPm(string branchSource, string branchTarget)
        {
            // Promotions are copied before the item branch price table, so a failure in the
            // promotion copy stops the price copy from running.
            CopyPromotion(branchSource, branchTarget);
            //复制货品价格表的数据
            EntityBiz<OpenNewBranchBiz, PromotionM>.Proxy.CopyItemBranchFromPrimaryBranch(branchSource, branchTarget);
        }

        private void CopyPromotion(string branchSource, string branchTarget)
        {
            List<PromotionM> soruceL = EntityBiz<OpenNewBranchBiz, PromotionM>.Proxy.GetValues(branchSource);
            // When the source has no promotions, the method returns before any delete, so the
            // target's existing promotions stay in place.
            if (soruceL.Count == 0)
                return;
            int sign = EntityBiz<OpenNewBranchBiz, PromotionM>.Proxy.IsCopyPriceToTargetBranch(branchTarget);
        
            if (sign == 1)
            {
                // Existing target promotions are removed only when this check returns exactly 1;
                // any other value leaves them, and the copies are added beside them.
                EntityBiz<OpenNewBranchBiz, PromotionM>.Proxy.DeleteAll(branchTarget);
            }
            
            foreach (PromotionM item in soruceL)
            {
                // Each sheet is reloaded by id and modified in place, and that loaded object is
                // inserted as the copy.
                PromotionM entityTarget = EntityBiz<PromotionMBiz, PromotionM>.Proxy.Load(item.Id);
                // A new sheet number is drawn per sheet from its type and the user's organ, and it
                // must be set before the detail loops below, which copy it into each child's
                // SheetId.
                entityTarget.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo(item.Type, Sess.User.OrganNo);
                // The branch list is stored with surrounding commas, so target "B02" is written as
                // ",B02,".
                entityTarget.BranchId = "," + branchTarget + ",";
                entityTarget.OperId = Sess.User.ID;
                // The current user and time are recorded as both operator and approver of the
                // copy.
                entityTarget.OperDate = DateTime.Now;
                entityTarget.ApproveOper = Sess.User.ID;
                entityTarget.ApproveDate = DateTime.Now;

                entityTarget.Details.ForEach(p =>
                {
                    // Every detail, rule and member-class row gets FlowId 0 and is re-pointed to
                    // the new sheet id before insertion.
                    p.FlowId = 0;
                    p.SheetId = entityTarget.Id;
                });
                entityTarget.RuleDetails.ForEach(p =>
                {
                    p.FlowId = 0;
                    p.SheetId = entityTarget.Id;
                });

                entityTarget.VipClsDetails.ForEach(p =>
                {
                    p.FlowId = 0;
                    p.SheetId = entityTarget.Id;
                });

                EntityBiz<PromotionMBiz, PromotionM>.Proxy.Insert(entityTarget);
            }
           
        }

        [HttpGet]
        public string  CheckFromBranch(string fromBranchId)
        {
            string str = string.Empty;
            EntityParams entityParams = new EntityParams();
            // fromBranchId is decoded first, as CopyStockTargetFromPrimaryBranch does.
            entityParams.SqlFilter = "a.BranchId =" + SqlUtil.GetSQLValue(BaseUtil.DecodeKeyAsStr(fromBranchId));
            List<StockTarget> targetStock = EntityBiz<StockTargetBiz, StockTarget>.Proxy.ListByParams(entityParams);
            if (targetStock.Count == 0)
            {
                str = "此仓库无库存指标!";
            }
            return str;
        }

        [HttpGet]
        public string CheckStockBranch(string toStockBranchId)
        {
            // toStockBranchId holds ';'-separated encoded branch ids, and each one is decoded
            // before it is queried.
            string[]  targetStock = toStockBranchId.Split(';');
            StringBuilder str = new StringBuilder();
            str.Append("");
            for (int i = 0; i < targetStock.Length; i++)
            {
                EntityParams entityParams = new EntityParams();
                entityParams.SqlFilter = "a.BranchId =" + SqlUtil.GetSQLValue(BaseUtil.DecodeKeyAsStr(targetStock[i]));
                List<StockTarget> toStocks = EntityBiz<StockTargetBiz, StockTarget>.Proxy.ListByParams(entityParams);
                if (toStocks.Count > 0)
                {
                    // The id is appended as received, not decoded; for "A;B" where only B has
                    // targets, the text becomes " B" followed by the overwrite warning.
                    str.Append(" " + targetStock[i]);
                }
            }
            // Text is returned only when at least one target branch already has stock targets;
            // otherwise the result is empty.
            if (str.ToString() != "")
            {
                str.Append("已有库存指标，将会被覆盖。");
            }
            return str.ToString();
        }

        [HttpGet]
        public void CopyStockTargetFromPrimaryBranch(string fromBranchId, string toStockBranchId)
        {
            string[] targetStock = toStockBranchId.Split(';');

            EntityParams entityParamsfrom = new EntityParams();
            entityParamsfrom.SqlFilter = "a.BranchId =" + SqlUtil.GetSQLValue(BaseUtil.DecodeKeyAsStr(fromBranchId));
            List<StockTarget> fromStocks = EntityBiz<StockTargetBiz, StockTarget>.Proxy.ListByParams(entityParamsfrom);
            // With no source targets the method returns before deleting anything, so the target
            // branches keep their stock targets.
            if (fromStocks.Count == 0)
            {
                return;
            }

            // All existing targets of every listed branch are deleted by FlowId before any insert,
            // so each target ends up holding only the source's rows.
            for (int i = 0; i < targetStock.Length; i++)
            {
                EntityParams entityParams = new EntityParams();
                entityParams.SqlFilter = "a.BranchId =" + SqlUtil.GetSQLValue(BaseUtil.DecodeKeyAsStr(targetStock[i]));
                List<StockTarget> toStocks = EntityBiz<StockTargetBiz, StockTarget>.Proxy.ListByParams(entityParams);
                if (toStocks.Count > 0)
                {
                    for (int j = 0; j < toStocks.Count; j++)
                    {
                        EntityBiz<StockTargetBiz, StockTarget>.Proxy.Delete(toStocks[j].FlowId.ToString());
                    }
                }      
            }
           
            // Every source row is inserted once per listed target branch, so 3 source rows and 2
            // targets give 6 inserts; a branch listed twice receives each row twice.
            foreach (StockTarget entry in fromStocks)
            {
                for (int i = 0; i < targetStock.Length; i++)
                {
                    // Only BranchId, ItemId, MaxQty, MinQty and OrderPoint are copied into the new
                    // row.
                    StockTarget entryTarget = new StockTarget();
                    entryTarget.BranchId =  BaseUtil.DecodeKeyAsStr(targetStock[i]);
                    entryTarget.ItemId = entry.ItemId;
                    entryTarget.MaxQty = entry.MaxQty;
                    entryTarget.MinQty = entry.MinQty;
                    entryTarget.OrderPoint = entry.OrderPoint;
                    EntityBiz<StockTargetBiz, StockTarget>.Proxy.Insert(entryTarget);

                }


            }
        }
    }
}
