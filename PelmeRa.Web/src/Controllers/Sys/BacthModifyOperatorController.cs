/*
 * Lists cashier operators and applies one set of cashier permissions to many of them at once.
 * GetListData turns the query fields into a SQL filter fragment on alias "a" and fetches one page
 * through OperatorBiz. It then fills each row's GrantBranch with that operator's role names, one
 * extra lookup per row. DoSave validates a SaveModel and packs its flag fields into a single
 * comma-separated right code in a fixed positional order. It passes that code, the joined ids and
 * the discount limits to OperatorBiz.Proxy.BacthUpdateOperator. The three model classes at the end
 * are the request bodies these actions receive.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;

using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

using ZalvoRa.Core;
using System.Text;

namespace PelmeRa.Web.Controllers.Sys
{
    public class BacthModifyOperatorController : BasePageController
    {
        #region Controller密码

        protected override string GetFuncId()
        {
            return "1221";
        }

        #endregion

        [HttpGet]
        public object GetLoadData()
        {
            // A new SaveModel has every permission flag at "2" and both discount limits at 0, so
            // the client starts with nothing selected.
            return new SaveModel();
        }

        /// <summary>
        /// Doubles each single quote so the value cannot end the '...' literal it is placed in; for
        /// example a'b becomes a''b. A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        [HttpPost]
        public PagedList<Item> GetListData(QueryRequestModel model)
        {
           

            QueryParamModel queryParam = model.QueryParam;

            // Starting from " 1 = 1 " lets every later condition begin with "and", whichever of
            // the optional filters are present.
            StringBuilder sbSql = new StringBuilder(" 1 = 1 ");

            //操作员编号
            if (!string.IsNullOrEmpty(queryParam.Id))
            {
                // Id and Name are substring matches, so "12" also finds "0123".
                sbSql.AppendFormat(" and a.Id like '%{0}%' ", EscapeSql(queryParam.Id));
            }

            //操作员名称
            if (!string.IsNullOrEmpty(queryParam.Name))
            {
                sbSql.AppendFormat(" and a.Name like '%{0}%' ", EscapeSql(queryParam.Name));
            }

            //门店ID
            if (!string.IsNullOrEmpty(queryParam.BranchId))
            {
                // Branch, role and department keys arrive encoded. They are decoded with
                // BaseUtil.DecodeKeyAsStr before escaping and then compared exactly.
                sbSql.AppendFormat(" and a.BranchId = '{0}' ", EscapeSql(BaseUtil.DecodeKeyAsStr(queryParam.BranchId)));
            }

            //角色ID
            if (!string.IsNullOrEmpty(queryParam.RoleId))
            {
                string tmpRoleId = EscapeSql(BaseUtil.DecodeKeyAsStr(queryParam.RoleId));
                // RoleId may hold a single id or a list of ids each followed by ';'. The OR
                // accepts an exact match or the id followed by ';' anywhere in the column: with id
                // 5, "5" matches through equality and "3;5;" through CHARINDEX. The string is
                // built by concatenation, so AppendFormat gets no arguments here.
                sbSql.AppendFormat(" and (a.RoleId='" + tmpRoleId + "' or CHARINDEX('" + tmpRoleId + ";',a.RoleId,0)>0) ");
            }

            //部门ID
            if (!string.IsNullOrEmpty(queryParam.DepartmentId))
            {
                sbSql.AppendFormat(" and a.DepartmentId = '{0}'", EscapeSql(BaseUtil.DecodeKeyAsStr(queryParam.DepartmentId)));
            }

            #region 只查询收银员
            // This condition is always added, so the list never includes operators whose
            // CashierFlag is '0'.
            sbSql.AppendFormat(" and a.CashierFlag <>'0' ");
            #endregion

            //页码
            EntityParams param = new EntityParams();

            // The client sends 1-based page numbers; the -1 turns page 1 into index 0 for
            // PagerInfo.
            param.PagerInfo = new PagerInfo
            {
                ActiveIndex = model.ActiveIndex - 1,
                PageSize = model.PageSize
            };

            param.SqlFilter = sbSql.ToString();

            // The same param object is read again for GetRecordCount below, so the total comes
            // from the PagerInfo this query used.
            List<Operator> ret = OperatorBiz.Proxy.ListByParams(param);

            foreach (var cashier in ret)
            {
                List<RoleOperRelation> roleRelations = RoleOperRelationBiz.Proxy.ListRoleByOper(cashier.Id);//查询授权门店
                // GrantBranch is reset and rebuilt from role names, not branch names. Roles A and
                // B give "A,B," and TrimEnd turns that into "A,B"; with no roles it stays "".
                cashier.GrantBranch = "";
                foreach (var roleRelation in roleRelations)
                {
                    cashier.GrantBranch += (roleRelation.RoleName + ",");
                }

                cashier.GrantBranch = cashier.GrantBranch.TrimEnd(',');
            }

            //返回结果
            return new PagedList<Item>
            {
                DataList = ret,
                TotalCount = param.PagerInfo.GetRecordCount()
            };
        }
        [HttpPost]
        public ObjResult  DoSave(SaveModel model)
        {
            // Status stays 0 on every early return, so the client can tell a rejection by Status
            // alone and show Msg.
            ObjResult result = new ObjResult();
            result.Status = 0;
            result.Msg = "";
            // The right code always starts with "1" at index 0, ahead of all model fields.
            string RightCode = "1";

            if (model.IdList == null || model.IdList.Count ==0)
            {
                result.Msg = "请勾选要修改的商品。";
                return result;
            }

            // If every flag is still at its default "2", nothing was chosen and the request is
            // rejected. MaxDiscoutMoney and MaxDiscoutRate play no part in this test.
            if (model.Sotcksearch == "2" && model.Trading == "2" && model.Giving == "2" && model.Return == "2" && model.AnDiscount == "2" && model.TotalDiscount == "2" && model.TotalCancel == "2" && model.Hold == "2" && model.AgainPrint == "2"
                && model.ItemQty == "2" && model.ModifyPrice == "2" && model.DeleteItem == "2" && model.FetchMoney == "2" && model.Subscription == "2" && model.ChangeMoney == "2" && model.OpenCard == "2" && model.VipRecharge == "2"
                && model.Report == "2" && model.RemoveCar == "2" && model.ChangeCard == "2" && model.ReturnCard == "2" && model.VipConsume == "2" && model.SaleFlow == "2" && model.RevampVip == "2" && model.IntegralExchange == "2"
                 && model.ChangeBack == "2" && model.Practise == "2" && model.CashierSaleSum == "2" && model.ItemSaleSum == "2" && model.Settle == "2" && model.SunSettle == "2" && model.MoneyLog == "2" && model.EnquiryRequest == "2"
                && model.DeliveryReceiving == "2" && model.DeliveryReturn == "2" && model.MelodyPrice == "2" && model.TransferOut == "2" && model.TransferIn == "2" && model.BreaKage == "2" && model.Sotckking == "2" && model.Receivable == "2"
                 && model.Inventory == "2" && model.DirectDelivery == "2" && model.DirectReturn == "2" && model.Process == "2" && model.CardFactorySetting == "2" && model.OpenCashBox == "2" && model.WholeSheetMisMoney == "2"
                  && model.HandoverMoney == "2"  && model.PrintLast == "2")
            {
                result.Msg = "请选择要修改的收银权限。";
                return result;
            }
            // The concatenation order fixes each permission's index in the right code, and moving
            // a field shifts every later one. CashierSaleSum is written before ItemSaleSum, and
            // CardFactorySetting before OpenCashBox, which is the reverse of the order in
            // SaveModel.
            RightCode += "," + model.Sotcksearch + "," + model.Trading + "," + model.Giving + "," + model.Return + "," + model.AnDiscount + "," + model.TotalDiscount + "," + model.TotalCancel + "," + model.Hold;
            RightCode += "," + model.AgainPrint + "," + model.ItemQty + "," + model.ModifyPrice + "," + model.DeleteItem + "," + model.FetchMoney + "," + model.Subscription + "," + model.ChangeMoney + "," + model.OpenCard;
            RightCode += "," + model.VipRecharge + "," + model.Report + "," + model.RemoveCar + "," + model.ChangeCard + "," + model.ReturnCard + "," + model.VipConsume + "," + model.SaleFlow + "," + model.RevampVip;
            RightCode += "," + model.IntegralExchange + "," + model.ChangeBack + "," + model.Practise + "," + model.CashierSaleSum + "," + model.ItemSaleSum + "," + model.Settle + "," + model.SunSettle + "," + model.MoneyLog;
            RightCode += "," + model.EnquiryRequest + "," + model.DeliveryReceiving + "," + model.DeliveryReturn + "," + model.MelodyPrice + "," + model.TransferOut + "," + model.TransferIn + "," + model.BreaKage + "," + model.Sotckking;
            // After OpenCashBox (index 47), indexes 48 to 61 are fixed "2" values with no form
            // field.
            RightCode += "," + model.Receivable + "," + model.Inventory + "," + model.DirectDelivery + "," + model.DirectReturn + "," + model.Process + "," + model.CardFactorySetting + "," + model.OpenCashBox + ",2";
            RightCode += ",2";
            RightCode += ",2,2,2,2,2,2,2,2,2,2";
            // HandoverMoney lands at index 62, then two fixed "2" values follow. When
            // MultiVersion_Type is "E", one more "2" is added, so PrintLast sits at index 66
            // instead of 65 and the code has 67 fields instead of 66.
            RightCode += ",2,2,"+model.HandoverMoney + ",2,2" + (Sess.User.MultiVersion_Type == "E" ? ",2" : "") + ","+model.PrintLast;
        
            // WholeSheetMisMoney is not part of the right code; it is sent separately as the
            // discount flag.
            string Discount = model.WholeSheetMisMoney;


            double MaxDiscoutMoney = BaseUtil.VarToFloat(model.MaxDiscoutMoney);
            double MaxDiscoutRate = BaseUtil.VarToFloat(model.MaxDiscoutRate);
            // When WholeSheetMisMoney is "1", at least one of the money limit and the rate limit
            // must be nonzero according to BaseUtil.Dequal.
            if (model.WholeSheetMisMoney=="1" && BaseUtil.Dequal(model.MaxDiscoutMoney, 0, 4) && BaseUtil.Dequal(model.MaxDiscoutRate, 0, 4))
            {
                result.Msg= "允许整单让价时，折让金额和折让比例必须输入一个。";
                return result;
            }
            // The rate is checked only when the money limit is zero, and it must lie strictly
            // between 0 and 1: 0.9 passes, while 0 and 1 are rejected.
            if (model.WholeSheetMisMoney == "1" && BaseUtil.Dequal(model.MaxDiscoutMoney, 0, 4))
            {
                if (MaxDiscoutRate<=0 || MaxDiscoutRate>=1)
                {
                    result.Msg = "折让比例必须在0-1之间";
                    return result;
                }
            }


                try
                {
                    // Ids are joined with ';', so ["A","B"] becomes "A;B".
                    string ids = string.Join(";", model.IdList);

                    // Status becomes 1 only when the update returns true. A false result or an
                    // exception leaves Status 0, and an exception's message is added to Msg.
                    if (OperatorBiz.Proxy.BacthUpdateOperator(ids, RightCode, Discount, MaxDiscoutMoney, MaxDiscoutRate))
                    {
                        result.Msg = "保存成功。";
                        result.Status = 1;
                        return result;
                    }
                    else
                    {
                        result.Msg = "保存失败。";
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    result.Msg = "保存失败：" + ex.Message;
                    return result;
                }
            
        }

    }

    /// <summary>
    /// Body for DoSave. A value of "2" on any flag means not selected, and DoSave copies each flag
    /// value as a string into the right code.
    /// </summary>
    public class SaveModel
    {
        public List<String> IdList {
            get;
            set;
        }

        public string Sotcksearch = "2";//查询销售
        public string Trading = "2";//交易
        public string Giving = "2";//挂单
        public string Return = "2";//退货
        public string AnDiscount = "2";//按金额折扣
        public string TotalDiscount = "2";//按比例折扣
        public string TotalCancel = "2";//取消整单
        public string Hold = "2";//挂单
        public string AgainPrint = "2";//重打小票
        public string ItemQty = "2";//修改数量
        public string ModifyPrice = "2";//修改单据价格
        public string DeleteItem = "2";//删除商品
        public string FetchMoney = "2";//取当前款
        public string Subscription = "2";//认购
        public string ChangeMoney = "2";//申请变更
        public string OpenCard = "2";//开卡
        public string VipRecharge = "2";//储值卡充值
        public string Report = "2";//销售报表
        public string RemoveCar = "2";//撤销交易
        public string ChangeCard = "2";//换卡
        public string ReturnCard = "2";//退卡
        public string VipConsume = "2";//会员消费
        public string SaleFlow = "2";//销售流水
        public string RevampVip = "2";//修改会员信息
        public string IntegralExchange = "2";//积分兑换
        public string ChangeBack = "2";//实补差价
        public string Practise = "2";//练习模式
        public string ItemSaleSum = "2";//商品销售统计
        public string CashierSaleSum = "2";//操作员销售统计
        public string Settle = "2";//日结
        public string SunSettle = "2";//月结
        public string MoneyLog = "2";//收款记录
        public string EnquiryRequest = "2";//询价单
        public string DeliveryReceiving = "2";//配货入库
        public string DeliveryReturn = "2";//配货退货
        public string MelodyPrice = "2";//调价
        public string TransferOut = "2";//转储调出
        public string TransferIn = "2";//转储调入

        public string BreaKage = "2";//报损
        public string Sotckking = "2";//库存查询
        public string Receivable = "2";//经销商往来账
        public string Inventory = "2";//盘点管理
        public string DirectDelivery = "2";//直接配货
        public string DirectReturn = "2";//直接退货

        public string Process = "2";//加工管理
        public string OpenCashBox = "2";//开钱箱
        public string CardFactorySetting = "2";//服务员管理
        public string HandoverMoney = "2";//交班金额录入
        //基本属性
        public string PrintLast = "2";//允许重打上次小票

        /// <summary>
        /// Only the value "1" triggers the discount-limit checks in DoSave; the field is sent as
        /// its own argument, not inside the right code.
        /// </summary>
        public string WholeSheetMisMoney = "2";//允许教让金额次数

        /// <summary>
        /// Both limits default to 0, which DoSave treats as not entered.
        /// </summary>
        public double MaxDiscoutMoney { get; set; }
        public double MaxDiscoutRate { get; set; }

        public QueryRequestModel RequestModel
        {
            get;
            set;
        }
    }

    /// <summary>
    /// ActiveIndex is the 1-based page number; GetListData subtracts one before paging.
    /// </summary>
    public class QueryRequestModel
    {
        public int ActiveIndex { get; set; }

        public int PageSize { get; set; }

        public QueryParamModel QueryParam { get; set; }
    }

    /// <summary>
    /// Null or empty fields add no condition to the filter. Id and Name are matched as substrings,
    /// while the other three are encoded keys compared exactly after decoding.
    /// </summary>
    public class QueryParamModel
    {
        public string Id{get;set;}

        public string Name{get;set;}

        public string BranchId{get;set;}

        public string RoleId{get;set;}

        public string DepartmentId{get;set;}
    }
}
