/*
 * Records member stored-value flows. It finds a member's latest flow id, and, under one
 * transaction, adds a flow's actual amount to the member balance and inserts the flow with the new
 * balance.
 */
using System;
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public partial class VipCashFlowBiz
    {
        /// <summary>会员最近一笔储值流水号(一行一列)</summary>
        public virtual DataTable SelectFlowIdByVipId(string vipId)
        {
            return DbUtil.ConvertTable(Get<VipCashFlowDao>().SelectFlowIdByVipId(vipId));
        }

        /// <summary>
        /// 记一笔储值流水并把实收金额加到会员余额上(余额以加密副本为准，与储值一样经 StreamUtil 解密、加密)
        /// </summary>
        [Transaction]
        public virtual void InsertAndUpdateVipInfo(VipCashFlow flow)
        {
            VipM vip = Session.Load<VipM>(flow.VipId);
            // The starting value is the encrypted copy, not the Balance field. For example, a
            // decrypted 100 plus an AcqtualAmt of 50 stores 150 in both Balance and
            // EncryptBalance.
            double balance = BaseUtil.VarToFloat(StreamUtil.Decrypt(vip.EncryptBalance, "12345679"));
            vip.Balance = balance + flow.AcqtualAmt;
            vip.EncryptBalance = StreamUtil.Encrypt(BaseUtil.VarToStr(vip.Balance), "12345679");
            Session.Update(vip);

            // The flow records the balance after this deposit, so it matches the member row
            // updated above.
            flow.BalanceAmt = vip.Balance;
            flow.OperDate = DateTime.Now;
            Session.Insert(flow);
        }
    }
}
