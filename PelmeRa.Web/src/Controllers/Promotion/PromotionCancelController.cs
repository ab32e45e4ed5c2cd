/*
 * Serves the promotion-cancel sheet pages by overriding the hooks of SheetPageController: it
 * builds the list filter, loads a referenced promotion with the detail rows that can be cancelled,
 * validates, stamps and saves the sheet, and approves it. UpdateEntity reshapes a loaded
 * PromotionM for display (ids to names, times, month days) and is called once per load by
 * OnLoadPage and PromotionNext. For a partial cancel, OnSaveEntity rebuilds the entry rows from
 * the raw posted form through loadDis_ps. When the cancel is time-driven, validation and approval
 * return a non-blocking warning from GetOpenSerMsg.
 */
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using LanteTec.Model;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Bll;
using System.Web.Http;
using System.Data.SqlClient;
using PelmeRa.Bll.BaseInfo;
using System.Linq;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Web.Controllers.Promotion
{
    public class PromotionCancelController : SheetPageController<PromotionCancel>
    {
        protected override string GetFuncId()
        {
            return "0308";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The filter starts as "1 = 1" so each helper and the branch clause can simply append
            // an " and ..." condition.
            string strSqlFilter = "1 = 1";
            SqlUtil.AndQDoubleLike(ref strSqlFilter, "a.Id", BaseUtil.VarToStr(obj.Id));
            SqlUtil.AndQDoubleLike(ref strSqlFilter, "a.VoucherId", BaseUtil.VarToStr(obj.VoucherId));
            SqlUtil.AndQSame(ref strSqlFilter, "a.OperId", BaseUtil.VarToStr(obj.OperId));
            // Restricts operDate to the range given by OperDateFrom and OperDateTo.
            SqlUtil.AndQSmallDate(ref strSqlFilter, "a.operDate", BaseUtil.VarToStr(obj.OperDateFrom), BaseUtil.VarToStr(obj.OperDateTo));
            SqlUtil.AndQSame(ref strSqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
            var loc = "";
            if (BaseUtil.VarToStr(obj.BranchId) != "")
            {
                loc = (string)obj.BranchId.ToString();
                 // Wraps the branch id in commas and searches b.BranchId for it, so a stored value
                 // like ",01,02," matches branch 01 but not 1. A NULL BranchId also matches.
                 // Single quotes are doubled because the value is pasted into an SQL literal.
                 strSqlFilter += string.Format(" and  (charindex(','+rtrim(ltrim('{0}'))+',',b.BranchId) > 0  or b.BranchId is NULL)", loc.Replace("'", "''"));
            }
            return strSqlFilter;
        }

        protected override object OnLoadListPage()
        {
            // Hands the user's sheet query day settings to the list page as its default query
            // range.
            string dte = user.SheetQueryDaysBegin;
            string dts = user.SheetQueryDaysEnd;
            return new { dte, dts };
        }

        protected override object OnLoadPage(PromotionCancel entity)
        {
            // With a promotion voucher, the promotion is loaded and normalized, and the cancel
            // sheet's Memo is copied onto it. Without one, an empty promotion is returned.
            if (entity.VoucherId != null)
            {
                var promotionEntry = new List<PromotionEntry>();
                var promotionM = EntityBiz<PromotionMBiz, PromotionM>.Proxy.Load(entity.VoucherId);
                UpdateEntity(promotionM);
                promotionM.Memo = entity.Memo;
                var Fun = promotionM.PromotionModel + "-" + promotionM.PromotionFun;
                // For model-function pairs "4-16" and "5-20", only rows with Flag "1" are offered.
                // A partial cancel (CancelFlag false) also requires EffectFlag. Other promotions
                // offer every row whose EffectFlag is set.
                if (Fun == "4-16" || Fun == "5-20")
                {
                    if (entity.CancelFlag)
                    {
                        promotionEntry = promotionM.Details.Where(w => w.Flag == "1").ToList();
                    }
                    else
                    {
                        promotionEntry = promotionM.Details.Where(w => w.Flag == "1" && w.EffectFlag.ToString()=="True").ToList();
                    }
                }
                else
                {
                    promotionEntry = promotionM.Details.Where(w => w.EffectFlag).ToList();
                }
                return new { promotionEntrys = promotionEntry, promotionM, boolFlag = entity.CancelTimeFlag };
            }
            else {
                // A blank promotion with null model and function, an empty string for the entries
                // and boolFlag false lets the page render with no voucher chosen.
                PromotionM p = new PromotionM();

                p.PromotionFun = null;
                p.PromotionModel = null;
                return new { promotionEntrys = "", promotionM = p, boolFlag = false };
            }
        }


        /// <summary>
        /// 获取到打开SqlServer代理消息
        /// </summary>
        /// <returns>信息提示</returns>
        private string GetOpenSerMsg()
        {
            string Msg = string.Empty;
            try
            {
                // An empty result from IsOpenService, or any exception while asking, yields the
                // same warning: start the SQL Server Agent service or the automatic
                // promotion-termination job cannot run. Otherwise the message is empty.
                if (EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.IsOpenService().ToString().Length < 1)
                {
                    Msg = "请打开服务器数据库SQL Server代理服务,否则无法自动执行促销终止任务。<br>";
                }
            }
            catch
            {
                Msg = "请打开服务器数据库SQL Server代理服务,否则无法自动执行促销终止任务。<br>";
            }

            return Msg;
        }

        protected override ObjResult OnValidate(PromotionCancel entity)
        {

            //判断没有自定义的时候部分终止不能为空
            var result = new ObjResult { Status = 0, Msg = "" };
            // A partial cancel (CancelFlag false) needs at least one detail row. Failures return
            // with Status still 0.
            if (!entity.CancelFlag && entity.Details.Count < 1)
            {
                result.Msg = "部分终止详情不能为空";
                return result;
            }

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "活动名称长度不能超过50个汉字。";
                return result;
            }

            // The agent warning only fills Msg. Status is still set to 1 below, so saving
            // continues.
            if (entity.CancelTimeFlag)
            {
                string OpenSerMsg = this.GetOpenSerMsg();
                result.Msg = OpenSerMsg;
            }

            result.Status = 1; //1表示成功
            return result;
        }

        protected override void OnNewEntity(PromotionCancel entity)
        {
            // New sheets are stamped with the current time and the session user. Type "PP" is the
            // same prefix used to number the sheet on save.
            entity.OperDate = System.DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.Type = "PP";
           
        }

        protected override void OnSaveEntity(PromotionCancel entity)
        {
            // Resets every detail's FlowId to 0 before saving.
            foreach (var item in entity.Details)
                item.FlowId = 0;           
            // Only new sheets get a number, generated from "PP" and the user's organ number.
            // Existing sheets keep their Id.
            if (entity.IsNewEntity)
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PP", Sess.User.OrganNo);

            // A partial cancel stores entry rows rebuilt from the posted form under the sheet Id.
            // A full cancel deletes that sheet's entries instead.
            if (!entity.CancelFlag)
            {
                List<PromotionCancelEntry> Details = loadDis_ps(entity.Id);
                EntityBiz<PromotionCancelBiz, PromotionCancel>.Proxy.AddEntry(Details);
            }
            else { EntityBiz<PromotionCancelBiz, PromotionCancel>.Proxy.DeleteEntry(entity.Id);}
            
        }

        /// <summary>
        /// Reads posted fields item[i][...] for i = 0, 1, 2... and stops at the first index whose
        /// KEY is empty or missing. If item[0] and item[1] are posted and item[2][KEY] is absent,
        /// two entries result with Sequence 0 and 1. A gap in the indices ends the scan. Any
        /// exception is logged and the rows read so far are returned.
        /// </summary>
        public List<PromotionCancelEntry> loadDis_ps(string SheetId)
        {
            List<PromotionCancelEntry> Details = new List<PromotionCancelEntry>();
            try
            {
                var request = HttpContext.Current.Request;
                for (int i = 0; i < int.MaxValue; i++)
                {
                    if (String.IsNullOrEmpty(request["item[" + i.ToString() + "][KEY]"]))
                    {
                        break;
                    }
                    Details.Add(new PromotionCancelEntry
                    {
                        SheetId = SheetId,
                        Sequence = i,
                        ItemId = request["item[" + i.ToString() + "][ItemId]"],
                        BrandId = request["item[" + i.ToString() + "][BrandId]"],
                        ItemClsId = request["item[" + i.ToString() + "][ItemClsId]"],
                        Barcode = request["item[" + i.ToString() + "][Barcode]"],
                    });
                }
            }
            catch (Exception e)
            {
                SysUtil.ExecLog("获取促销详细", e.Message);
            }

            return Details;
        }

        [AcceptVerbs("Get", "Post")]
        public ObjResult DoApproves(dynamic obj)
        {
            // Takes the sheet id and the entity's CancelTimeFlag from the posted object and passes
            // them to OnApprove.
            string id = obj.id;
            bool CancelTimeFlag = obj.entity.CancelTimeFlag;
            return OnApprove(id, CancelTimeFlag);
        }

        protected ObjResult OnApprove(string id, bool CancelTimeFlag)
        {
            var result = new ObjResult { Msg = "" };

            // As in OnValidate, the agent warning is informational only. Approval is recorded
            // under the session user and Status becomes 1.
            if (CancelTimeFlag)
            {
                string OpenSerMsg = this.GetOpenSerMsg();
                result.Msg = OpenSerMsg;
            }

            EntityBiz<PromotionCancelBiz, PromotionCancel>.Proxy.UpdateApprove(id, Sess.User.ID);
            result.Status = 1; //1表示成功
            return result;
        }

        /// <summary>
        /// 下一条单据
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public dynamic PromotionNext(dynamic obj)
        {
            var result = new ObjResult { Status = 0, Msg = "" };
            string strVoucherId = obj.VoucherId;

            // The voucher id is trimmed before loading. Unlike OnLoadPage, both branches here
            // always require EffectFlag, whatever the cancel mode.
            var promotionM = EntityBiz<PromotionMBiz, PromotionM>.Proxy.Load(strVoucherId.Trim());
            UpdateEntity(promotionM);

         
            var promotionEntry = new List<PromotionEntry>();
            var Fun = promotionM.PromotionModel + "-" + promotionM.PromotionFun;
            if (Fun == "4-16" || Fun == "5-20")
            {
                promotionEntry = promotionM.Details.Where(w => w.Flag == "1" && w.EffectFlag.ToString() == "True").ToList();

            }
            else
            {
                promotionEntry = promotionM.Details.Where(w => w.EffectFlag.ToString() == "True").ToList();
            }

          
            result.Status = 1;
            return new { result, promotionM, promotionEntrys = promotionEntry};
        }

        /// <summary>
        /// 根据促销单号获取终止单号
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string StopPromotion(string id)
        {
            // Looks up the cancel sheet number for the given promotion voucher id.
            return EntityBiz<PromotionCancelBiz, PromotionCancel>.Proxy.GetPromotionCalcelIdByVoucherId(id);
        }

        private void UpdateEntity(PromotionM po)
        {
            // A null promotion is left untouched.
            if (po == null)
                return;

            //重新规整机构
            if (!string.IsNullOrEmpty(po.BranchId) && po.BranchFlag != "0")
            {
                // Commas become semicolons and a trailing separator is dropped, so "01,02,"
                // becomes "01;02" before branch names are looked up. When BranchFlag is "0" the
                // ids are left as stored.
                po.BranchId = po.BranchId.Replace(",", ";").TrimEnd(';');
                po.BranchName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Branch", "Name",
                    po.BranchId.Trim(';').Split(';'));
            }
            if (!string.IsNullOrEmpty(po.VipClsId))
            {
                //重新规整会员
                if (po.PromotionFlag == "1")
                {
                    po.VipClsId = po.VipClsId.Replace(",", ";");
                    po.VipClsName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("VipCls", "Name",
                        po.VipClsId.Trim(';').Split(';'));
                }
                else if (po.PromotionFlag == "4")
                {
                    po.VipClsId = po.VipClsId.Replace(",", ";");
                    po.VipClsName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("VipGroup", "Name",
                        po.VipClsId.Trim(';').Split(';'));
                }
            }
            //修改时间显示格式
            if (!string.IsNullOrEmpty(po.BeginTime))
            {
                // Inserts a colon after the second character, so "0830" becomes "08:30". A second
                // call on the same object would add another colon, so each loaded promotion must
                // pass through here only once.
                po.BeginTime = po.BeginTime.Insert(2, ":");
            }
            if (!string.IsNullOrEmpty(po.EndTime))
            {
                po.EndTime = po.EndTime.Insert(2, ":");
            }

            //显示促销名称
            po.ActivityName = EntityBiz<DictionaryBiz, Dictionary>.Proxy.GetPromotionName(po.PromotionFun);
            //重新规整月日
            po.MonthDays = GetMonthDays(po.Id, po.PromotionDayFlag);
        }

        /// <summary>
        /// 重新规整月日数据
        /// </summary>
        /// <param name="id">促销单号</param>
        /// <param name="promotionDayFlag">促销日标志</param>
        private string GetMonthDays(string id, string promotionDayFlag)
        {
            string monthDays = string.Empty;
            // Days are read only when promotionDayFlag is "1". Rows with Day 1 and 15 give "1,15".
            // Otherwise, or when no table comes back, the result is empty.
            if ("1" == promotionDayFlag)
            {
                var dt = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionDaysById(id);
                if (dt != null)
                {
                    monthDays = String.Join(",", dt.AsEnumerable().Select(o => o.Field<Int32>("Day")).ToList());
                }
            }
            return monthDays;
        }


        /// <summary>
        /// 一次性促销活动-获取促销单据
        /// </summary>
        /// <param name="VoucherId"></param>
        /// <returns></returns>
        [AcceptVerbs("Get")]
        public dynamic PromotionDateTimeData(string VoucherId)
        {
            //返回对象
            var result = new ObjResult { Status = 0, Msg = "" };

            //查询促销调整单,并转换为实体类
            var promotionM = EntityBiz<PromotionMBiz, PromotionM>.Proxy.Load(VoucherId.Trim());

            result.Status = 1;
            return new { result, promotionM};
        }

        /// <summary>
        ///修改列
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // Builds an empty table with the price-adjustment column layout. The columns are
            // untyped, so each defaults to string, and no rows are added.
            DataTable sheetDt = new DataTable();
            sheetDt.Columns.AddRange(new[]
            {
                new DataColumn("FlowId"),
                new DataColumn("SheetId"),
                new DataColumn("Sequence"),
                new DataColumn("ItemId"),
                new DataColumn("ItemName"),
                new DataColumn("Barcode"),
                new DataColumn("UnitId"),
                new DataColumn("UnitName"),
                new DataColumn("Size"),
                new DataColumn("OldPurchasePrice"),
                new DataColumn("NewPurchasePrice"),
                new DataColumn("OldSalesPrice"),
                new DataColumn("NewSalesPrice"),
                new DataColumn("OldRetailPrice"),
                new DataColumn("NewRetailPrice"),
                new DataColumn("OldVipPrice"),
                new DataColumn("NewVipPrice"),
                new DataColumn("OldDeliveryPrice"),
                new DataColumn("NewDeliveryPrice"),
                new DataColumn("OldVipPrice2"),
                new DataColumn("NewVipPrice2"),
                new DataColumn("OldVipPrice3"),
                new DataColumn("NewVipPrice3"),
                new DataColumn("OldVipPrice4"),
                new DataColumn("NewVipPrice4"),
                new DataColumn("OldVipPrice5"),
                new DataColumn("RetailPriceRate"),
                new DataColumn("NewVipPrice5"),
            });

            return sheetDt;
        }
    }
}
