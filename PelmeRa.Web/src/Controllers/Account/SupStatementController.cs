/*
 * Handles supplier statement sheets on top of the generic sheet page controller. New statements
 * are prefilled from a source sheet whose id comes from the request, and the id's two-letter
 * prefix picks the business object that does the filling. Saving checks each detail line and
 * compares the header supplier amount with the rounded detail total. It then requires that total
 * to stay within a tolerance of the system total, where the tolerance is read from the
 * "Account_Dzwc_Value" setting. Only after these checks does it store the balance and give a new
 * sheet its "SD" number.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;

using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using System.Data;
using LanteTec.Bll;
using MireLio.BLL;
using VellaVio.Web;
using GalvaVio.Web;
using PelmeRa.Bll.DictTable;
using PelmeRa.Bll.Promotion;

namespace PelmeRa.Web.Controllers.Account
{
    public class SupStatementController : SheetPageController<SupStatement>
    {
        protected override PowerItem GetLoadPower()
        {
            PowerItem item = base.GetLoadPower();
            item.CanDelete = false;
            item.CanApprove = false;
            // Insert is granted whenever update is; without update the base class's insert flag is
            // kept.
            if (item.CanUpdate) { item.CanInsert = true; }
            return item;
        }

        protected override string GetFuncId()
        {
            return "0905";
        }

        protected override object OnLoadPage(SupStatement entity)
        {
            // Math.Abs affects only the value sent to the page; OnSaveEntity reads the same
            // setting without it.
            double dzwcValue = Math.Abs(BaseUtil.VarToFloat(MiscBiz.Proxy.GetSystemValue("Account_Dzwc_Value", "")));
            DataTable dt = DictTableBiz.Proxy.GetDict("InOutType", "1=1");
            return new { DzwcValue = dzwcValue, InOutTypes = dt };
        }

        protected override void OnNewEntity(SupStatement entity)
        {
            string id = ExtSessions.Request(this).SheetId;
            entity.IsNewEntity = true;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            string s = id;
            // The prefix chooses the filler: "PI" uses the receiving note, "PM" uses the promotion
            // margin, and anything else, including an empty id, uses the returning sheet. For
            // example, "pi0001" becomes "PI".
            string sheettype = BaseUtil.VarToStr(s) != "" ? BaseUtil.VarToStr(s).Substring(0, 2).ToUpper() : "";
            switch (sheettype)
            {
                case "PI":
                    ReceivingNoteBiz.Proxy.SetSupStatementBySheetId(entity, id);
                    break;
                case "PM":
                    var supSheetInfo = SupSheetStatusBiz.Proxy.Load(id);
                    // For "PM" sources the branch comes from the sheet status record before the
                    // margin object fills the rest.
                    entity.BranchId = supSheetInfo.BranchId;
                    PromotionMarginBiz.Proxy.SetSupStatementBySheetId(entity, id);
                    break;

                default:
                    ReturningBiz.Proxy.SetSupStatementBySheetId(entity, id);
                    break;
            }
        }

        protected override void OnLoadEntity(SupStatement entity)
        {
            // Saved statements take SheetType from the first two characters of VoucherId; new ones
            // keep what OnNewEntity set.
            if (entity.IsNewEntity == false)
            { entity.SheetType = entity.VoucherId.Substring(0, 2); }

        }

        protected override void OnSaveEntity(SupStatement entity)
        {
            double sumZmB = 0d;//对账单明细供应商对账金额之和
            double sumZmC = 0d;//对账单明细实收数量（系统审核数*单据转换比例）与供应商单价的乘积的汇总金额
            // An empty Id marks the sheet as new, overriding the flag set in OnNewEntity.
            if (string.IsNullOrEmpty(entity.Id))
            { entity.IsNewEntity = true; }
            else { entity.IsNewEntity = false; }
            foreach (SupStatementEntry entry in entity.Details)
            {
                if (entry.SupplierQty < 0)
                {
                    throw new Exception("供应商数量不能小于0。");
                }
                if (entry.SupplierPrice < 0)
                {
                    throw new Exception("供应商单价不能小于0。");
                }

                sumZmB += entry.SupplierAmt;
                sumZmC += entry.SystemAmt;
            }
            // Both totals are rounded to two decimals through string formatting before comparison;
            // for example 10.004 + 5.003 = 15.007 becomes 15.01.
            sumZmB = BaseUtil.VarToFloat(sumZmB.ToString("f2"));
            sumZmC = BaseUtil.VarToFloat(sumZmC.ToString("f2"));
            if (!BaseUtil.Dequal(BaseUtil.VarToFloat(entity.SupplierAmt), sumZmB))//供应商对账金额 != 对账单明细供应商对账金额汇总  
            {
                throw new Exception("单据头录入的对账金额[" + BaseUtil.VarToFloat(entity.SupplierAmt).ToString() + "]与单据明细汇总金额[" + sumZmB.ToString() + "]有误差，需手工调整，重新保存！");
            }
            #region 对账误差过大只保存对账单
            double dzwcValue = BaseUtil.VarToFloat(MiscBiz.Proxy.GetSystemValue("Account_Dzwc_Value", ""));
            // The bounds are inclusive. For example, with a tolerance of 1, supplier 100.50 and
            // system 100.00 give a difference of 0.50, which passes and becomes BalanceAmt.
            if ((sumZmB - sumZmC) <= dzwcValue && (sumZmB - sumZmC) >= -dzwcValue)
            {
                double  BalanceAmt = 0.00; //结账金额，=供应商对帐总金额-系统对帐汇总
                BalanceAmt = sumZmB - sumZmC;
                entity.BalanceAmt = BalanceAmt;//结账金额
                if (entity.IsNewEntity)
                {
                    // Numbering happens only after every check above has passed.
                    entity.Id = MiscBiz.Proxy.GetSheetNo("SD", entity.BranchId);
                    entity.SheetType = "SD";
                }
            }
            else
            {
                throw new Exception("[供应商对账单]中的供应商对账金额[" + entity.SupplierAmt.ToString() + "]与供应商明细汇总的金额[" + sumZmC.ToString() + "]的差异超过指定范围[±" + dzwcValue.ToString() + "]，需要您手工调整对账单明细中供应商数量和单价！");
            }
            #endregion
        }

        protected override ObjResult OnValidate(SupStatement entity)
        {
            ObjResult res = new ObjResult() { Status = 0, Msg = "" };
            // On failure Status stays 0 and only the message is set.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                res.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return res;
            }

            res.Status = 1;
            return res;
        }
    }
}
