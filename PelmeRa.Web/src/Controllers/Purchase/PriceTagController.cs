/*
 * Serves the price-tag sheet pages by overriding members of the generic sheet page controller. A
 * list query becomes a SQL condition string, a new sheet takes its operator and branch from the
 * session user, and validation checks the branch, memo length and each line's print count before
 * saving. Saving gives only new sheets a number and the "JQ" type. Loading detail rows splits a
 * semicolon-separated code list, resolves each code through the item business layer into a row of
 * the table GetTable builds, and returns those rows with any collected error text.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Purchase;
using PelmeRa.Model;
using PelmeRa.Model.Purchase;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 价签控制器
    /// </summary>
    public class PriceTagController : SheetPageController<PriceTag>
    {
        /// <summary>
        /// 获取FuncId
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {

            return "0213";
        }

        protected override string OnSqlFilter(object obj)
        {
            dynamic query = obj;
            // The always-true seed gives each condition below something to be joined onto, so the
            // string is a valid condition even when every query field is empty.
            string filter = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(query.Id));
            SqlUtil.AndOneOrManySql(ref filter, "a.BranchId", BaseUtil.VarToStr(query.BranchId));
            SqlUtil.AndQSame(ref filter, "a.OperId", BaseUtil.VarToStr(query.OperId));
            string opDtF = BaseUtil.VarToStr(query.OperDateFrom);
            string opDtT = BaseUtil.VarToStr(query.OperDateTo);
            // Missing bounds are widened: an empty start becomes 2000-01-01 and an empty end
            // becomes today plus ten years, so leaving both blank leaves the date range
            // effectively open.
            DateTime Date_From = string.IsNullOrEmpty(opDtF) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(opDtF);
            DateTime Date_To = string.IsNullOrEmpty(opDtT) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(opDtT);
            // Both bounds are reduced to yyyy-MM-dd text, so any time of day in the query values
            // is dropped.
            SqlUtil.AndQSmallDate(ref filter, "a.operDate", Date_From.ToString("yyyy-MM-dd"), Date_To.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref filter, "a.ApproveFlag", BaseUtil.VarToStr(query.ApproveFlag));

            return filter;
        }
        /// <summary>
        /// 初始化页面对象
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // 过滤条件控制            
            string b = user.SheetQueryDaysBegin;
            // The list page receives the user's default query-day settings as fields b and e.
            string e = user.SheetQueryDaysEnd;

            return new
            {
                b,
                e
            };
        }
        /// <summary>
        /// 增加打印次数
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        protected override ObjResult OnAddPrintCount(string Id)
        {
            // 初始化返回对象  
            ObjResult objResult = new ObjResult();
            // Status is set before the call, so a failure inside AddPrintCount surfaces as an
            // exception rather than as a zero status.
            objResult.Status = 1; // 保存状态
            PriceTagBiz.Proxy.AddPrintCount(Id);
           
            return objResult;
        }
        protected override ObjResult OnApprove(string id)
        {
            // 初始化返回对象  
            ObjResult objResult = new ObjResult();
            objResult.Status = 1; // 保存状态
            PriceTagBiz.Proxy.Approve(id, true, Sess.User.ID);
            return objResult;
        }

        protected override void OnNewEntity(PriceTag entity)
        {
            // Defaults for a blank sheet come from the logged-in session user.
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperDate = DateTime.Now;
            entity.BranchId = Sess.User.OperBranchId;
            entity.BranchName = Sess.User.OperBranchName;
        }

        protected override ObjResult OnValidate(PriceTag entity)
        {
            // 初始化返回对象
            ObjResult objResult = new ObjResult
            {
                Status = 0,
                Msg = ""
            };

            // Checks run in order and stop at the first failure, returning with Status still 0 and
            // a message set.
            if (BaseUtil.IsEmpty(entity.BranchId))
            {
                objResult.Msg = "机构不能为空。";
                return objResult;
            }
            if (!WebUI.LenValidate(entity.Memo, 500))
            {
                objResult.Msg = "备注长度不能超过500位字符（250个汉字）！";
                return objResult;
            }
            foreach (PriceTagEntry detail in entity.Details)
            {
                // The text form must be digits only, so a minus sign or a decimal point fails here
                // with the positive-integer message.
                if (!(Regex.IsMatch(detail.PrintNum.ToString(), @"^[0-9]+$")))
                {
                    objResult.Msg = "打印数量必须是正整数";         
                    return objResult;
                }
                // Allowed range is 1 to 9999; for example 0 passes the digit test above but is
                // rejected here, and so is 10000.
                if (!(detail.PrintNum > 0 && detail.PrintNum < 10000))
                {
                    objResult.Msg = "打印数量必须大于0小于10000";
                    return objResult;
                }
            }        
            objResult.Status = 1; // 验证成功
            return objResult;
        }
        /// <summary>
        /// 保存实体
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(PriceTag entity)
        {
            // Existing sheets keep their number and type; only new ones get a number generated for
            // their branch under the "JQ" prefix, and the operator is set again from the session.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("JQ", entity.BranchId);
                entity.Type = "JQ";
                entity.OperId = Sess.User.ID;
            }


        }
        /// <summary>
        /// 显示明细
        /// </summary>
        /// <param name="queryParam">查询参数对象 Id</param>
        /// <param name="param">用户参数对象 SheetType BranchId</param>
        protected override object OnGetDataById(object queryParam, object param)
        {
            // The code list comes from the query parameters, while the sheet type here and the
            // branch read in GetItemBySheetType come from the user parameters.
            string ids = ((dynamic)queryParam).Id;
            string sheetType = ((dynamic)param).SheetType;

            //首先获得一个空table对象;
            var dt = GetTable();
            //获得明细对象
            return GetItemBySheetType(dt, sheetType, ids, param);
        }

        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        /// <summary>
        /// 读取某个单据类型的明细
        ///1、pos=charindex('$',@ids,0)
        ///2、if(pos>0) 不含加价率
        ///	set @id=left(@ids,pos-1)
        /// else 
        ///	set @id=@ids
        ///3、if(pos=0) set @addPrice=0
        /// else set @addPrice=right(@ids,len(@ids)-pos)
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="id">带有加价率的编号</param>
        /// <returns></returns>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, object param)
        {
            StringBuilder sbr = new StringBuilder();
            string sheetBranchId = ((dynamic)param).BranchId;
            // Each semicolon-separated entry is trimmed and looked up on its own, so "A; B" gives
            // two lookups; a trailing semicolon yields an empty entry that is still looked up.
            string[] ids = id.Split(';');
            for (int i = 0; i < ids.Length; i++)
            {
                //获得单一资料项
                string errMsg;
                ItemProc item = ItemBiz.Proxy.ItemByProc(sheetType, Sess.User.ID, Sess.User.OperBranchId, "", sheetBranchId, null, null, ids[i].Trim(), "0", 0, out errMsg, "", "");
                // A failed lookup appends its message with no separator and skips that row, while
                // the remaining codes are still processed.
                if (!string.IsNullOrEmpty(errMsg) && errMsg != "")
                {
                    sbr.Append(errMsg);

                    continue;
                }
                //生成明细表对象
                DataRow row = dt.NewRow();
                row["ItemId"] = item.Id;
                row["Barcode"] = item.Barcode;
                row["ItemName"] = item.Name;
                row["UnitId"] = item.UnitId;
                row["UnitName"] = item.UnitName;
                row["Size"] = item.Size;
                // New rows default to a print count of 1, which passes validation; FlowId is left
                // unset.
                row["PrintNum"] = 1;
                row["Memo"] = "";             
                dt.Rows.Add(row);
            }
            // Msg is empty when every lookup succeeded, and Data is the table even if no rows were
            // added.
            return new ObjResult { Msg = sbr.ToString(), Data = dt };
        }
        /// <summary>
        /// 创建一个空表
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // Adding columns by name alone makes each column a string column.
            DataTable dt = new DataTable
            {
                Columns = { "FlowId", "ItemId", "Barcode", "ItemName", "UnitId", "UnitName", "Size", "PrintNum", "Memo" }
            };

            return dt;
        }
    }
}
