/*
 * Lists all VIP class discount rows through Session.ListAll and empties them with
 * VipClsDiscountDao.TrunCate, with no other logic.
 */
namespace PelmeRa.Bll.Vip{
	using System.Collections.Generic;
	using PelmeRa.Model.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
	using PelmeRa.Dal.Vip;

    public class VipDiscountSettingBiz : EntityBiz<VipDiscountSettingBiz, VipClsDiscount>
    {
        public virtual List<VipClsDiscount> ListAll() {
            return Session.ListAll<VipClsDiscount>();
        }

        public virtual void TrunCate() {
             Get<VipClsDiscountDao>().TrunCate();
        }
    }
}
