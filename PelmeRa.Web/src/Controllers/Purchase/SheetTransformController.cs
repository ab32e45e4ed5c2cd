/*
 * Converts a source sheet into a sheet between an outgoing and an incoming branch, in two steps.
 * DoTransform checks both branches and the sheet type, then asks ReceivingNoteBiz which sheets
 * were already produced from this source. If there are any, it returns their ids with a prompt to
 * continue; otherwise it calls SureTransfer with the same parameters. SureTransfer performs the
 * conversion under the session user and operating branch.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Data;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class SheetTransformController : BasePageController
    {
        [HttpPost]
        public ObjResult DoTransform(dynamic param)
        {
            ObjResult result = new ObjResult { Status = 0 };
            string outBranchId = param.OutBranchId;
            string inBranchId = param.InBranchId;
            string sheetType = param.SheetType;
            string sheetId = param.SheetId;

            if (string.IsNullOrEmpty(outBranchId))
            {
                result.Msg = "出库机构不能为空。";
                return result;
            }
            if (string.IsNullOrEmpty(inBranchId))
            {
                result.Msg = "入库机构不能为空。";
                return result;
            }
            if (outBranchId == inBranchId)
            {
                result.Msg = "出库机构与入库机构不能为同一个。";
                return result;
            }
            if (string.IsNullOrEmpty(sheetType))
            {
                result.Msg = "请选择有效的单据类型。";
                return result;
            }

            // Each returned row counts as an earlier conversion, and only its first column is
            // shown to the user.
            DataTable dt = ReceivingNoteBiz.Proxy.GetTrans(sheetId, sheetType);

            if (dt.Rows.Count > 0)
            {
                string sheetIds = string.Format("已经转过{0}:<br/>", GetSheetName(sheetType));
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A line break follows every second id, so rows A, B and C give "A,B,<br/>C,".
                    sheetIds += dt.Rows[i][0] + "," + (i % 2 == 1 ? "<br/>" : "");
                }
                sheetIds += "<br/>是否继续转换?";
                result.Msg = sheetIds;
                // Here Status 1 carries a confirmation question, and nothing has been converted
                // yet.
                result.Status = 1;
            }
            else
            {
                result = SureTransfer(param);
            }

            return result;
        }

        /// <summary>
        /// Only DS and TB have display names; any other type leaves the name empty in the prompt.
        /// </summary>
        private string GetSheetName(string sheetType)
        {
            string typeName = string.Empty;
            if (sheetType == "DS")
            {
                typeName = "配送单";
            }
            else if (sheetType == "TB")
            {
                typeName = "调拨出库单";
            }
            return typeName;
        }

        [HttpPost]
        public ObjResult SureTransfer(dynamic param)
        {
            ObjResult result = new ObjResult { Status = 0 };
            string outBranchId = param.OutBranchId;
            string inBranchId = param.InBranchId;
            string sheetType = param.SheetType;
            string sheetId = param.SheetId;
            // Any result other than "0" is reported to the user as the number of the generated
            // sheet.
            string ret= ReceivingNoteBiz.Proxy.SheetTrans(sheetId, sheetType, outBranchId, inBranchId, Sess.User.ID, Sess.User.OperBranchId);
            if (ret != "0")
            {
                result.Msg = "单据" + ret + "生成成功。";
            }

            // Status is set to 1 even when ret is "0", and in that case Msg is left unset.
            result.Status = 1;
            return result;
        }
    }
}
