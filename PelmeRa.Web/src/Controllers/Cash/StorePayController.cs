/*
 * Handles store payment sheets of type SP: builds the list query filter, supplies list and edit
 * page data, fills defaults for a new sheet, validates it, sets its number on save, and approves
 * it. The protected members override hooks of the base sheet page controller, which decides when
 * each one runs. On a save, OnValidate gates the entity, and OnSaveEntity derives Amount and, for
 * a new sheet, Id and Type. GetBankBranch is a separate GET action that returns the bank branches
 * of one branch.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;
using ElleRio;
using PelmeRa.Bll;
using PelmeRa.Bll.Cash;
using PelmeRa.Web.Models;
using PelmeRa.Model;
using GalvaVio.Web;
using System.Web.Http;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Cash
{
    public class StorePayController : PelmeRa.Web.Controllers.Page.SheetPageController<StorePay>
    {

        protected override string GetFuncId()
        {
            return "0468";
        }
        /// <summary>
        /// OnSaveEntity uses this value both to request the sheet number and as the sheet's Type.
        /// </summary>
        public static string SheetType = "SP";

        protected override string OnSqlFilter(dynamic obj)
        {
            // The " 1=1 " start lets each SqlUtil helper append its own condition; a null obj
            // returns it unchanged, so every row matches.
            string filter = " 1=1 ";
            if (obj != null)
            {
                string beginDate = "";
                string endDate = "";
                beginDate = BaseUtil.VarToStr(obj.OperDateFrom);
                endDate = BaseUtil.VarToStr(obj.OperDateTo);
                SqlUtil.AndOneOrManySql(ref filter, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));
                SqlUtil.AndQSame(ref filter, "a.OperId", BaseUtil.VarToStr(obj.OperId));
                SqlUtil.AndQSame(ref filter, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
                SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(obj.Id));
                // Missing bounds are widened rather than skipped, so the date condition is always
                // added: the lower bound becomes 2000-01-01 and the upper bound is today plus ten
                // years.
                DateTime OperDateFrom = string.IsNullOrEmpty(beginDate) ? BaseUtil.VarToDate("2000-01-01")
                                                                         : BaseUtil.VarToDate(beginDate);
                DateTime OperDateTo = string.IsNullOrEmpty(endDate) ? DateTime.Today.AddYears(10)
                                                                    : BaseUtil.VarToDate(endDate);
                // Both bounds are passed as yyyy-MM-dd strings, so any time of day in the input is
                // dropped.
                SqlUtil.AndQSmallDate(ref filter, "a.operDate", OperDateFrom.ToString("yyyy-MM-dd"), OperDateTo.ToString("yyyy-MM-dd"));
              }
            return filter;
        }

        //加载页面
        protected override object OnLoadListPage()
        {
            //操作时间起始结束
            string operateTimeBeg = user.SheetQueryDaysBegin;
            string operateTimeEnd = user.SheetQueryDaysEnd;
           
            return new
            {
                operateTimeBeg = operateTimeBeg,
                operateTimeEnd = operateTimeEnd

            };
        }

        
        //打开编辑页面
        protected override object OnLoadPage(StorePay entity)
        {
            // The edit page receives deposit items and the bank branch list along with the entity.
            return new { 
                depositItem = EntityBiz<DepositItemBiz,DepositItem>.Proxy.ListByParams(new EntityParams()),
                bankBranch = EntityBiz<BankBranchBiz,BankBranch>.Proxy.GetBankBranch()
                
            };
        }
     
        //执行 查询 操作（根据门店父ID查子集 机构表）
        [System.Web.Http.HttpGet]
        public Object GetBankBranch(String BranchId)
        {
            ObjResult result = new ObjResult();
            DataTable dt = EntityBiz<BankBranchBiz, BankBranch>.Proxy.ListAllByBranchId(BranchId);
            // An empty table yields null Data. A null table skips this branch and also ends as
            // null Data, so callers see null whenever there are no rows. Status is not set on
            // either path.
            if (null != dt && dt.Rows.Count <= 0)
            {
                result.Data = null;
                return result;
            }
            result.Data = dt;
            return result;
        }      

         //加载新实体
        protected override void OnNewEntity(StorePay entity)
        {
            //操作员、操作机构
            entity.OperDate = System.DateTime.Now;
            // Operator fields come from the session user.
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            //机构、门店
            DataTable dt;

            // A non-empty DefaultBranch is split by BaseUtil into a key and a name. Otherwise the
            // user's operating branch is used.
            string defaultBranch = Sess.User.DefaultBranch;
            if (!string.IsNullOrEmpty(defaultBranch))
            {
                entity.BranchId = BaseUtil.DecodeKeyAsStr(defaultBranch);
                entity.BranchName = BaseUtil.DecodeValueAsStr(defaultBranch);
            }
            else
            {
                entity.BranchId = Sess.User.OperBranchId;
                entity.BranchName = Sess.User.OperBranchName;
            }

            // The payment account is prefilled only when the branch has exactly one bank row. Zero
            // or several rows leave empty strings. A null table leaves the fields unchanged.
            dt = EntityBiz<BankBranchBiz, BankBranch>.Proxy.ListAllByBranchId(entity.BranchId);
            if (null != dt)
            {
                if (dt.Rows.Count == 1)
                {
                    entity.PaymentBank = dt.Rows[0]["BankName"].ToString();
                    entity.PaymentAccountNo = dt.Rows[0]["BankId"].ToString();
                }
                else
                {
                    entity.PaymentBank = string.Empty;
                    entity.PaymentAccountNo = string.Empty;
                }
            }

        }
        protected override ObjResult OnValidate(StorePay entity)
        {
            // Status 0 marks failure. The first failing check returns with its message, so only
            // one message is reported at a time.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }

            // A sheet with no detail lines is rejected.
            if (entity.Details.Count <= 0)
            {
                result.Msg = "单据明细不能为空。";
                return result;
            }

            result.Status = 1;

            return result;
        }

        //保存到数据库
        protected override void OnSaveEntity(StorePay entity)
        {

            //新增/修改单据主表合计汇总金额
            entity.Amount = entity.Details.Sum(p => p.PayAmt);

            // Id and Type are set only for a new sheet, so an edited sheet keeps its number. The
            // number comes from MiscBiz and is keyed by SheetType and the sheet's branch.
            if (entity.IsNewEntity)
            {
                //编号
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo(StorePayController.SheetType, entity.BranchId);
                entity.Type = StorePayController.SheetType;
            }

        }

        //审核
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            // Status is set to 1 once Approve returns; an exception from Approve passes to the
            // caller instead.
            EntityBiz<StorePayBiz, StorePay>.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }

    }
}
