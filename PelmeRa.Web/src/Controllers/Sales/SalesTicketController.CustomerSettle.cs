/*
 * Generates a customer settlement sheet and approves it in one SQL batch, after an earlier check
 * that the customer has no settlement still awaiting approval. SaveApproveSettle reads the
 * customer's sheet rows and keeps only the row whose SheetId is obj.SheetId and the row whose
 * SheetId the voucher maps to. A comparison of amounts decides how those entry rows split the
 * payment. The header insert, the entry inserts, the approval update and the stored procedure call
 * are then joined in that order and passed to InsertCustSettle. Its boolean result sets Status and
 * Msg.
 */
using System;
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Web;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Sales 
{
    /// <summary>
    /// 销售单
    /// </summary>
    public partial class SalesTicketController : SheetPageController<SalesTicket>
    {
        /// <summary>
        /// 生成客户结算单保存
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public object SaveApproveSettle(dynamic obj)
        {
            ObjResult result = new ObjResult();
            // Names run against their sources: sheetid holds obj.CustomId and only filters
            // existing settlements, while custid holds obj.BranchId and fills every BranchId
            // column written below.
            string sheetid = obj.CustomId; //客户ID
            string custid = obj.BranchId;  //机构ID

            EntityParams p = new EntityParams();
            // Any settlement of this customer with ApproveFlag '0' stops the method here with
            // Status 0, and nothing is written.
            p.SqlFilter = " 1=1 and ApproveFlag='0' and CustomerId='" + EscapeSqlText(sheetid) + "' ";
            if (EntityBiz<CustSettleBiz, CustSettle>.Proxy.ListByParams(p).Count > 0)
            {
                result.Status = 0;
                result.Msg = "客户有未审核的结算单，不进行自动结算！";
            }
            else
            {
                CustSettle model = new CustSettle();
                // A non-empty CustSettleSheetId from the caller is kept; otherwise a new number
                // with prefix "CS" is drawn for the user's organ.
                model.Id = string.IsNullOrEmpty(obj.CustSettleSheetId)? DataBiz<MiscBiz>.Proxy.GetSheetNo("CS", Sess.User.OrganNo): obj.CustSettleSheetId;
                model.Type = "CS";
                model.CustomerId = obj.CustomId;
                model.PayWay = obj.PayWay;
                model.SheetAmt = 0;
                model.SheetPayAmt = 0;
                model.OperId = Sess.User.ID;
                model.OperBranchId = Sess.User.OrganNo;
                string strCustSettleSheet = "";
                DataTable dt = EntityBiz<CustSheetStatusBiz, CustSheetStatus>.Proxy.ListByCustomerId(model.CustomerId, Sess.User.ID, "");
                // curId is the sheet the voucher maps to; together with obj.SheetId it picks the
                // only rows of dt that are used.
                string curId = EntityBiz<CustSheetStatusBiz, CustSheetStatus>.Proxy.GetCYId(obj.VoucherId.ToString());
                double curAmt = 0; //当前式销售单剩余额度
                double curAmtPlus = 0; //当前式退货单剩余额度
                bool was = false;
                // If several rows share an id, the last one wins. If an id has no row, its amount
                // stays 0.
                foreach (DataRow row in dt.Rows)
                {
                    if (BaseUtil.VarToStr(row["SheetId"]) == curId) 
                    {
                        curAmt = BaseUtil.VarToFloat(row["SheetAmt"]) - BaseUtil.VarToFloat(row["PaidAmt"]);
                    }

                    if (BaseUtil.VarToStr(row["SheetId"]) == BaseUtil.VarToStr(obj.SheetId))
                    {
                        curAmtPlus = BaseUtil.VarToFloat(row["SheetAmt"], 2);
                    }
                }
                // was is true when the negated open amount of curId plus PayAmt covers the
                // SheetAmt of obj.SheetId. For example, with curAmt -50, PayAmt 100 and curAmtPlus
                // 150, 50 + 100 = 150 >= 150, so was is true.
                if (BaseUtil.VarToFloat(curAmt, 2) * -1 + BaseUtil.VarToFloat(obj.PayAmt, 2) >= BaseUtil.VarToFloat(curAmtPlus, 2))
                {
                    was = true;
                }

                int i = 1;
                // i grows only for rows that pass the filter, so the Sequence values written are 1
                // and 2 when both sheets are found.
                foreach (DataRow row in dt.Rows) //生成明细
                {
                    if (!(BaseUtil.VarToStr(row["SheetId"]) == BaseUtil.VarToStr(obj.SheetId) || BaseUtil.VarToStr(row["SheetId"]) == curId))
                    {
                        continue;
                    }

                    // Each selected row is paid its full open amount. For rows of type SI,
                    // SmallAmt is moved out of PayAmt into its own column.
                    if (was)
                    {
                        strCustSettleSheet += string.Format(@"insert into CustSettleEntry (SheetId,Sequence,RPFlag,VoucherId,SheetAmt,PaidAmt,PayAmt,SmallAmt,PayDate,Discount,BranchId) 
                                   values ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}',getdate(),0,'{8}');",
                                                           EscapeSqlText(model.Id), i, row["RPFlag"], row["SheetId"], row["SheetAmt"], row["PaidAmt"], (BaseUtil.VarToFloat(row["SheetAmt"]) - BaseUtil.VarToFloat(row["PaidAmt"])) - (BaseUtil.VarToStr(row["SheetType"]) == "SI" ? BaseUtil.VarToFloat(obj.SmallAmt) : 0), (BaseUtil.VarToStr(row["SheetType"]) == "SI" ? BaseUtil.VarToFloat(obj.SmallAmt) : 0), EscapeSqlText(custid));
                    }
                    else 
                    {
                         // An SI row takes what remains of PayAmt after SmallAmt, plus the negated
                         // curAmt. With PayAmt 100, SmallAmt 5 and curAmt -30, that is 100 - 5 +
                         // 30 = 125. Other rows still get their open amount.
                         strCustSettleSheet += string.Format(@"insert into CustSettleEntry (SheetId,Sequence,RPFlag,VoucherId,SheetAmt,PaidAmt,PayAmt,SmallAmt,PayDate,Discount,BranchId) 
                                   values ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}',getdate(),0,'{8}');",
                                                          EscapeSqlText(model.Id), i, row["RPFlag"], row["SheetId"], row["SheetAmt"], row["PaidAmt"], (BaseUtil.VarToStr(row["SheetType"]) == "SI" ? BaseUtil.VarToFloat(obj.PayAmt, 2) - BaseUtil.VarToFloat(obj.SmallAmt, 2) + BaseUtil.VarToFloat(curAmt, 2) * -1 : BaseUtil.VarToFloat(row["SheetAmt"]) - BaseUtil.VarToFloat(row["PaidAmt"])), (BaseUtil.VarToStr(row["SheetType"]) == "SI" ? BaseUtil.VarToFloat(obj.SmallAmt) : 0), EscapeSqlText(custid));
                   
                    }

                    i++;
                }
               
                // SheetAmt is the whole payment. SheetPayAmt leaves out SmallAmt, so 100 and 5
                // give 95.
                model.SheetAmt = BaseUtil.VarToFloat(obj.PayAmt, 2);
                model.SheetPayAmt = BaseUtil.VarToFloat(obj.PayAmt, 2) - BaseUtil.VarToFloat(obj.SmallAmt, 2);
                // The header insert is put in front so it runs before its entry rows within the
                // batch.
                strCustSettleSheet = string.Format(@"insert into CustSettle (Id,Type,CustomerId,PayWay,SheetAmt,OperId,OperBranchId,OperDate,ApproveFlag,BranchId,SheetPayAmt) 
                                         values ('{0}','CS','{1}','{2}',{3},'{4}','{5}',getdate(),0,'{6}',{7});", EscapeSqlText(model.Id), EscapeSqlText(model.CustomerId), EscapeSqlText(model.PayWay), model.SheetAmt, model.OperId, model.OperBranchId, EscapeSqlText(custid), model.SheetPayAmt) + strCustSettleSheet;
                // The update changes only a sheet not yet at flag 1, then runs the approval
                // procedure for the same id.
                strCustSettleSheet += string.Format(@" Update CustSettle set ApproveFlag=1,ApproveOper='{1}',ApproveDate=getDate() where Id='{0}' and IsNull(ApproveFlag,0)<>1;
                                        exec Ac_Pr_Approve_CustSettle @SheetId='{0}'", EscapeSqlText(model.Id), model.OperId);
                if ( EntityBiz<CustSheetStatusBiz, CustSheetStatus>.Proxy.InsertCustSettle(strCustSettleSheet) )
                {
                    result.Status = 1;
                    result.Msg = "结算单生成成功，单号：" + model.Id;
                }
                else
                {
                    result.Status = 0;
                    result.Msg = "结算单生成失败！";
                }
            }

            return result;
        }

        private static string EscapeSqlText(string value)
        {
            // A null value stays null. Each single quote is doubled, so O'Neil becomes O''Neil
            // within the quoted literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
