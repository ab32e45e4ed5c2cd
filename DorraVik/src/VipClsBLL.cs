/*
 * Supplies member-class records. Load either reads the class from VipClsDao or, when Retail_OpenYs
 * is set, builds a VipCls in memory from the YsVipModel on the given Vip, filling in fixed
 * defaults for everything that model does not carry. The other methods pass branch and class
 * queries straight to VipClsDao.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JalnoVo;
using MiraRen;
using Quanerel.Core;

namespace DorraVik
{
    public class VipClsBLL
    {
        public VipCls Load(string VipId, bool Retail_OpenYs = false, Vip ysVip = null)
        {
            // VipId is used only on the DAO path. On the other path the class id comes from the
            // erpCode of ysVip.
            if (!Retail_OpenYs)
            {
                VipClsDao clsDao = new VipClsDao();
                return clsDao.Load(VipId);
            }
            else
            {
                // When the flag is set but no ysVip is given, the method returns null without
                // reading the database.
                var model = default(VipCls);
                if (ysVip != null)
                {
                    model = new VipCls()
                    {
                        Id = ysVip.YsVipModel.erpCode,
                        Name = ysVip.YsVipModel.gradeName,
                        IntegralFlag = "1",
                        VipClsCardFlag = "0",
                        VipClsCardFlags = (VelleVel.Vip.VipClsCardFlag)Enum.Parse(typeof(VelleVel.Vip.VipClsCardFlag), "0"),//0：实体会员
                        Deposit = 0,
                        SavingFlag = "1",
                        VipClsCardSavingFlag = (VelleVel.Vip.VipClsCardSavingFlag)Enum.Parse(typeof(VelleVel.Vip.VipClsCardSavingFlag), "1"),//1：记储值账户
                    };
                    //5级特价
                    if (ysVip.YsVipModel.preferentialType == "1")
                    {
                        // preferentialType 1 means a rate discount: the discount text is converted
                        // with BaseUtil.VarToFloat and divided by 100, so a discount of 85 gives
                        // 0.85.
                        model.PreferentialFlag = "1";
                        model.PreferentialType = "1";
                        model.Discount = (BaseUtil.VarToFloat(BaseUtil.VarToStr(ysVip.YsVipModel.discount, "0"), 2)) / 100.0;
                        model.PriceType = "";
                    }
                    //6/7/8/9级
                    else if (ysVip.YsVipModel.preferentialType == "2")
                    {
                        // Type 2 uses a price level instead. The discount field is copied as the
                        // PriceType code, and the rate stays at 1.
                        model.PreferentialFlag = "1";
                        model.PreferentialType = "0";
                        model.Discount = 1;
                        model.PriceType = ysVip.YsVipModel.discount;
                    }
                    else//无折扣
                    {
                        // Any other type, null included, turns preferential pricing off.
                        model.PreferentialFlag = "0";
                        model.PreferentialType = "";
                        model.Discount = 1;
                        model.PriceType = "";
                    }
                    //其他默认
                    model.DiscountType = "0";
                    model.SuperBranchGrantFlag = "1";
                    model.Integralcondition = 0;
                    model.ReturnCardFlag = "0";
                    model.IsPosOpenCard = "1";
                    model.PaidFlag = "0";
                    model.VipFee = 0;
                    // These fixed limits and flags apply to every class built this way, and none
                    // of them come from ysVip.
                    model.MaxConsAmt = 10000;
                    model.Validity = 10000;
                    model.ShoppingRebateFlag = "0";
                    model.ShoppingRebateAmt = 10000;
                    model.SuperItemClsGrantFlag = "1";
                    // The validity window is worked out again on each call as 365 days either side
                    // of the current date, in yyyy-MM-dd form.
                    model.BeginTime = DateTime.Now.AddDays(-365).ToString("yyyy-MM-dd");
                    model.EndTime = DateTime.Now.AddDays(365).ToString("yyyy-MM-dd");
                }
                return model;
            }
        }

        public DataTable VipClsList(string posBranchId)
        {
            VipClsDao vipClsDao = new VipClsDao();
            return vipClsDao.GetVipClsList(posBranchId);
        }

        public DataTable VipClsListByPaidFlag(string posBranchId)
        {
            VipClsDao vipClsDao = new VipClsDao();
            return vipClsDao.GetVipClsListByPaidFlag(posBranchId);
        }
        /// <summary>
        /// 获取零售可选择的会员信息
        /// </summary>
        /// <param name="posBranchId">当前网点Id</param>
        /// <returns></returns>
        /// <remarks>增加phd计费及过期的</remarks>
        public DataTable GetNoneMatterCardBranchVip(string posBranchId)
        {
            VipClsDao vipClsDao = new VipClsDao();
            return vipClsDao.GetNoneMatterCardBranchVip(posBranchId);
        }

        public List<ItemCls> GetVipClsItemClsGrantBy(string vipClsId)
        {
            VipClsDao vipClsDao = new VipClsDao();
            return vipClsDao.GetVipClsItemClsGrantBy(vipClsId);
        }
    }
}
