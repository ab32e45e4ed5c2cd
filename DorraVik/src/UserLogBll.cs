/*
 * Builds operator audit entries for till actions and stores them through UserLogDao. Log queries,
 * upload marking and history cleanup are passed straight to the same DAO. Each Insert method fills
 * a UserLogModel with FunId, operator, duty time and a readable LogInfo line built from its
 * arguments, and sets Sum where an amount applies. No state is kept between calls, and every
 * method creates its own DAO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JalnoVo;
using MiraRen;
using Newtonsoft.Json;
using Quanerel.Core;

namespace DorraVik
{
    public class UserLogBll
    {
        /// <summary>
        /// 删除商品
        /// </summary>
        /// <param name="ItemName">商品名称</param>
        /// <param name="ItemSellprice">售价</param>
        /// <param name="ItemQty">数量</param>
        /// <param name="ItemPriceSum">小计</param>
        /// <param name="FunId">单号</param>
        /// <returns></returns>
        public bool InsertdeleteItem(string ItemName, Double ItemSellprice, Double ItemQty, Double ItemPriceSum, string FunId, string OperId, string DutyTime)
        {
            // The numbers are joined in with Double.ToString, so their format follows the current
            // culture. For example, quantity 2 and price 3.5 give 数量：2，售价：3.5. Sum holds the line
            // subtotal.
            UserLogModel model = new UserLogModel { FunId = FunId, operId = OperId, LogInfo = "删除" + ItemName + "，数量：" + ItemQty.ToString() + "，售价：" + ItemSellprice.ToString() + "，小计：" + ItemPriceSum.ToString() + "元", Sum = ItemPriceSum, DutyTime = DutyTime };
            return new UserLogDao().Insert(model);
        }

        public bool InsertUpdateVip(string FunId, string UpdateInfo, string OperId, string DutyTime)
        {
            // The caller supplies the whole log text, and Sum is left at the model's default.
            UserLogModel model = new UserLogModel { FunId = FunId, operId = OperId, LogInfo = UpdateInfo, DutyTime = DutyTime };
            return new UserLogDao().Insert(model);
        }

        public bool InsertItemHold(Double ItemSum, string FunId, string OperId, string DutyTime, string memo)
        {
            // memo is appended as given, so the line lists the held items after the amount.
            UserLogModel model = new UserLogModel { FunId = FunId, operId = OperId, LogInfo = "（未取）挂单金额：" + ItemSum.ToString() + "元," +
             "商品信息：" + memo, Sum = ItemSum, DutyTime = DutyTime };
            return new UserLogDao().Insert(model);
        }

        public bool InsertCouzhenTimes(Double AddSum, string FunId, string OperId, string DutyTime)
        {
            UserLogModel model = new UserLogModel { FunId = FunId, operId = OperId, LogInfo = " 取消凑整的单据金额：" + AddSum.ToString() + "元", Sum = AddSum, DutyTime = DutyTime };
            return new UserLogDao().Insert(model);
        }
        public bool InsertAuthRetailReturn(string FunId, string AuthInfo, string OperId, string DutyTime)
        {
            UserLogModel model = new UserLogModel { FunId = FunId, operId = OperId, LogInfo = AuthInfo, DutyTime = DutyTime };
            return new UserLogDao().Insert(model);
        }

        /// <summary>
        /// UpdateByGet and UpdateByDelete both change existing entries matched by FunId, and
        /// UserLogDao decides what changes.
        /// </summary>
        public bool UpdateByGet(string FunId)
        {
            return new UserLogDao().UpdateByGet(FunId);
        }

        public bool UpdateByDelete(string FunId)
        {
            return new UserLogDao().UpdateByDelete(FunId);
        }

        public bool InsertItemOpenBox(string FunId, string OperId, string DutyTime)
        {

            // Cash-drawer openings log a fixed text with Sum set to 0, so they carry no amount.
            UserLogModel model = new UserLogModel { FunId = FunId, operId = OperId, LogInfo = "开启钱箱", Sum = 0, DutyTime = DutyTime };
            return new UserLogDao().Insert(model);

        }

        public bool InsertItemRetailCancel(Double ItemSum, string FunId, string OperId, string DutyTime)
        {

            // ItemSum is the whole ticket's amount and is stored both in the text and in Sum.
            UserLogModel model = new UserLogModel { FunId = FunId, operId = OperId, LogInfo = "整单删除金额:" + ItemSum.ToString() + "元", Sum = ItemSum, DutyTime = DutyTime };
            return new UserLogDao().Insert(model);
        }

        /// <summary>
        /// 商品改价日志
        /// </summary>
        /// <param name="ItemSum">改价金额</param>
        /// <param name="FunId">网点Id</param>
        /// <param name="OperId">操作员Id</param>
        /// <param name="Item">商品名</param>
        /// <param name="ItemQuantity">数量</param>
        /// <param name="OldPrice">原价</param>
        /// <param name="NewPrice">新价</param>
        /// <param name="DutyTime">当班时间</param>
        /// <returns></returns>
        public bool InsertItemChangePrice(Double ItemSum, string FunId, string OperId, string Item, Double ItemQuantity, double OldPrice, double NewPrice, string DutyTime)
        {
            // The line records the item, quantity, old price, new price and subtotal. Sum is the
            // subtotal ItemSum, not the difference between the prices.
            UserLogModel model =
                new UserLogModel
                {
                    FunId = FunId,
                    operId = OperId,
                    LogInfo = "改价" + Item + "，数量：" + ItemQuantity.ToString() + "，原价：" + OldPrice.ToString() + "，新价：" + NewPrice.ToString() + "，小计：" + ItemSum.ToString() + "元",
                    Sum = ItemSum,
                    DutyTime = DutyTime
                };
            return new UserLogDao().Insert(model);

        }

        public bool InsertRemovePi(Double weight, string FunId, string OperId, string DutyTime)
        {
            // Here Sum holds the tare weight in kilograms, not a money amount.
            UserLogModel model = new UserLogModel { FunId = FunId, operId = OperId, LogInfo = "去皮重量:" + weight.ToString() + "kg", Sum = weight, DutyTime = DutyTime };
            return new UserLogDao().Insert(model);
        }

        public DataTable SearchUploadInfo()
        {
            return new UserLogDao().SearchUploadInfo();
        }

        /// <summary>
        /// Flags a single entry by its FlowId and returns what the DAO reports.
        /// </summary>
        public bool markUpload(string FlowId)
        {
            return new UserLogDao().markUpload(FlowId);
        }

        public List<UserLogModel> search(string data, string operId, List<string> searchTypeList)
        {
            return new UserLogDao().search(data, operId, searchTypeList);
        }
        public List<UserLogModel> searchTimes(List<string> searchTypeList)
        {
            return new UserLogDao().searchTimes(searchTypeList);
        }

        /// <summary>
        /// The old and new brand codes are always logged, and the store codes are added only when
        /// at least one of them is not blank. Example: codes A1 and B2 with no store ids give only
        /// 原品牌编码'A1',新品牌编码'B2'.
        /// </summary>
        public bool InsertUpdateEvtatixLog(string funcId, string operId, string dutyTime, string oldEvtatixCustId, string newEvtatixCustId,
            string oldEvtatixBranchId = "", string evtatixBranchId = "")
        {
            UserLogModel model = new UserLogModel
            {
                FunId = funcId,
                operId = operId,
                LogInfo = string.Format("原品牌编码'{0}',新品牌编码'{1}'", oldEvtatixCustId, newEvtatixCustId),
                DutyTime = dutyTime
            };
            if (!string.IsNullOrWhiteSpace(oldEvtatixBranchId) || !string.IsNullOrWhiteSpace(evtatixBranchId))
            {
                model.LogInfo = string.Format("{0},原门店编码'{1}',新门店编码'{2}'", model.LogInfo, oldEvtatixBranchId ?? "", evtatixBranchId ?? "");
            }
            return new UserLogDao().Insert(model);
        }
        /// <summary>
        /// Entries are removed by cutoff date only, and the DAO handles the boundary.
        /// </summary>
        public bool DelHistory(DateTime endDate)
        {
            return new UserLogDao().DelHistory(endDate);
        }
    }
}
