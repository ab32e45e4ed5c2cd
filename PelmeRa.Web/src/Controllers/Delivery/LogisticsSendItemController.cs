/*
 * Turns a list query into a SQL filter, fills defaults on new sheets, and stores each sheet's
 * branch grants as a semicolon-joined string in BranchId on load and save. It checks memo,
 * logistics id and details before saving, and passes approval to LogisticsSendItemBiz.
 * OnGetDataById turns semicolon-separated delivery sheet ids into detail rows shaped by GetTable,
 * loading each one through DeliveryMasterBiz.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Mvc;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Delivery;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Delivery;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Delivery {
	/// <summary>
	///     供货商物流表
	/// </summary>
	public class LogisticsSendItemController : SheetPageController<LogisticsSendItem> {
		#region 公共方法

		protected override string GetFuncId() {
			return "0715";
		}

		protected override string OnSqlFilter(dynamic obj) {
			string id = obj.Id;
			string dcbranchId = obj.DCBranchName;
			string operId = obj.OperName;
			string beginDate = obj.OperDateFrom;
			string endDate = obj.OperDateTo;
			string approveFlag = obj.ApproveFlag;
			string logisticsId = obj.LogisticsId;

			// Starts with a condition that is always true, so the helpers below have an expression
			// to extend by reference whichever filters are filled in.
			string qs = "1 = 1";
			SqlUtil.AndQDoubleLike(ref qs, "a.Id", id.VarToStr());
			// The DCBranchName and OperName query values go through DecodeKeyAsStr and are then
			// matched against the id columns a.DCBranchId and a.OperId.
			SqlUtil.AndQSame(ref qs, "a.DCBranchId", (dcbranchId).DecodeKeyAsStr());
			SqlUtil.AndQSame(ref qs, "a.OperId", (operId).DecodeKeyAsStr());
			// A missing begin date becomes 2000-01-01 and a missing end date becomes today plus
			// ten years, so the date range always has both bounds.
			var d1 = string.IsNullOrEmpty(beginDate) ? "2000-01-01".VarToDate() : beginDate.VarToDate();
			var d2 = string.IsNullOrEmpty(endDate) ? DateTime.Today.AddYears(10) : endDate.VarToDate();
			SqlUtil.AndQSmallDate(ref qs, "a.operDate", d1.ToString("yyyy-MM-dd"), d2.ToString("yyyy-MM-dd"));
			SqlUtil.AndQSame(ref qs, "a.ApproveFlag", approveFlag.VarToStr());
			SqlUtil.AndQLike(ref qs, "a.LogisticsId", logisticsId.VarToStr());

			return qs;
		}

		protected override object OnLoadListPage() {
			// Returns the user's default query range as the starting values of the two operation
			// date query fields.
			var bgn = user.SheetQueryDaysBegin;
			var end = user.SheetQueryDaysEnd;
			return new { etextQueryOperDateFrom = bgn, etextQueryOperDateTo = end };
		}

		/// <summary>
		///     新建单据处理
		/// </summary>
		/// <param name="entity"></param>
		protected override void OnNewEntity(LogisticsSendItem entity) {
			entity.OperDate = DateTime.Now;
			entity.OperId = Sess.User.ID;
			entity.OperName = Sess.User.Name;
			entity.OperBranchId = Sess.User.OrganNo;
			// Formatting and reparsing drops the time, so SendItemDate holds today's date only,
			// while OperDate keeps the full timestamp.
			entity.SendItemDate = DateTime.Now.ToString("yyyy-MM-dd").VarToDate();
		}

		protected override void OnLoadEntity(LogisticsSendItem entity) {
			// Branch ids are joined with a trailing separator; two rows B1 and B2 give "B1;B2;".
			// OnSaveEntity splits on ';' and skips empty pieces, so the trailing ';' is harmless.
			var dt = EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>.Proxy.SelectSheetBranchGrant(entity.Id);
			var branchIdStr = "";
			if (dt.Rows.Count > 0) {
				foreach (DataRow dr in dt.Rows) {
					branchIdStr = branchIdStr + dr["BranchId"].ToString().TrimEnd() + ";";
				}
			}
			entity.BranchId = branchIdStr;
		}


		protected override dynamic OnLoadPage(LogisticsSendItem entity) {
			var branchShow = "";
			// A new entity has no stored grants, so its branch display stays empty; otherwise
			// grant names are joined the same way as the ids in OnLoadEntity.
			if (!entity.IsNewEntity) {
				var dt = EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>.Proxy.SelectSheetBranchGrant(entity.Id);
				if (dt.Rows.Count > 0) {
					foreach (DataRow dr in dt.Rows) {
						branchShow = branchShow + dr["Name"].ToString().TrimEnd() + ";";
					}
				}
			}
			return new { editBranchEdit = branchShow };
		}

		/// <summary>
		///     验证数据
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		protected override ObjResult OnValidate(LogisticsSendItem entity) {
			// Status stays 0 until every check passes, and each failed check returns at once with
			// its own message.
			var rs = new ObjResult { Status = 0, Msg = "" };
			if (!WebUI.LenValidate(entity.Memo, 100 * 2)) {
				rs.Msg = "备注长度不能超过200位字符（100个汉字）。";
				return rs;
			}
			if (!WebUI.LenValidate(entity.LogisticsId, 100 * 2)) {
				rs.Msg = "物流单号长度不能超过200位字符。";
				return rs;
			}
			if (entity.Details.Count == 0) {
				rs.Msg = "单据明细不能为空！";
				return rs;
			}
			// Only new sheets are checked for red-reversed delivery sheets; edits to a saved sheet
			// skip this loop.
			if (entity.IsNewEntity) {
				foreach (var entry in entity.Details) {
					if (SheetBiz.Proxy.Check_VoucherRedStateFlag("Delivery", entry.DSSheetId)) {
						rs.Msg = "保存失败:单据[" + entry.DSSheetId + "]已被红冲.";
						return rs;
					}
				}

			}
			rs.Status = 1;
			return rs;
		}

		/// <summary>
		///     保存单据
		/// </summary>
		/// <param name="entity"></param>
		protected override void OnSaveEntity(LogisticsSendItem entity) {
			// Id and Type are set before the grants are inserted, so the grants are keyed to the
			// new sheet number.
			if (entity.IsNewEntity) {
				entity.Id = MiscBiz.Proxy.GetSheetNo("LS", Sess.User.OrganNo);
				entity.Type = "LS";
			}
			var branchIdStrs = new List<string>();

			foreach (var strBranch in entity.BranchId.Split(';')) {
				if (!string.IsNullOrEmpty(strBranch)) {
					branchIdStrs.Add(strBranch);
				}
			}
			// Receives only the non-empty branch ids; an empty BranchId string gives an empty
			// list.
			EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>.Proxy.InsertSheetBranchGrant(entity.Id, entity.Type, branchIdStrs);
		}

		/// <summary>
		/// 审核
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		protected override ObjResult OnApprove(string id) {
			var rs = new ObjResult();
			rs.Status = 1;
			// Passes true and the current user id, and Status is set to 1 without reading any
			// result from Approve.
			LogisticsSendItemBiz.Proxy.Approve(id, true, Sess.User.ID);
			return rs;
		}

		protected override dynamic OnGetDataById(dynamic queryParam, dynamic param) {
			// Id may hold several delivery sheet ids separated by ';'.
			string id = queryParam.Id;
			string sheetType = param.SheetType;
			var dt = GetTable();
			dt = GetItemBySheetType(dt, sheetType, id, param);
			return dt;
		}

		protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param) {
			// Produces one detail row per piece, in input order; empty pieces are not filtered out
			// here.
			var arrays1 = id.Split(';');
			for (var i = 0; i < arrays1.Length; i++) {
				var drTemp = DeliveryMasterBiz.Proxy.Load(arrays1[i]);
				var dr = dt.NewRow();
				dr["DSSheetID"] = drTemp.Id;
				dr["Memo"] = "";
				dr["DSBranchId"] = drTemp.BranchId;
				// Branch, distribution-centre branch and operator are shown as "[id]name".
				dr["DSBranchName"] = string.Format("[{0}]{1}", drTemp.BranchId, drTemp.BranchName);
				dr["DSDCBranchId"] = drTemp.DCBranchId;
				dr["DSDCBranchName"] = string.Format("[{0}]{1}", drTemp.DCBranchId, drTemp.DCBranchName);
				dr["DSOperId"] = drTemp.OperId;
				dr["DSOperName"] = string.Format("[{0}]{1}", drTemp.OperId, drTemp.OperName);
				dr["DSOperDate"] = drTemp.OperDate.ToString("yyyy-MM-dd");
				dr["DSMemo"] = drTemp.Memo;
				dt.Rows.Add(dr);
			}
			return dt;
		}


		private DataTable GetTable() {
			// Columns are added without a type and so hold strings, which is why the date is
			// formatted before being stored.
			var dt = new DataTable();
			dt.Columns.Add("DSSheetID");
			dt.Columns.Add("Memo");
			dt.Columns.Add("DSBranchId");
			dt.Columns.Add("DSBranchName");
			dt.Columns.Add("DSDCBranchId");
			dt.Columns.Add("DSDCBranchName");
			dt.Columns.Add("DSOperId");
			dt.Columns.Add("DSOperName");
			dt.Columns.Add("DSOperDate");
			dt.Columns.Add("DSMemo");
			return dt;
		}

		#endregion
	}
}
