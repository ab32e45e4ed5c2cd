/*
 * Exposes promotion lookups for a sale as a thin layer over PromotionDao. Every method builds a
 * new PromotionDao, except GetVIPPrice, which builds an ItemDAO; each forwards its arguments and
 * returns the DAO's result unchanged. The class keeps no fields, so calls share no state here and
 * may come in any order. Item-level price methods hand values back through ref parameters as well
 * as a string result, while receipt-level promotion methods return DataTables. Several pairs of
 * overloads differ only in an isOld flag, and the shorter form always passes true.
 */
using System.Collections.Generic;
using JalnoVo;
using System.Data;
using MiraRen;

namespace DorraVik
{
    public class PromotionBLL
    {
       

        /// <summary>s
        /// 获取列表数据
        /// </summary>
        public DataTable GetList(string PromotionId, string BranchId)
        {
            // No filtering or validation happens here. PromotionId and BranchId reach
            // PromotionDao.GetList as given, so empty or null values arrive at the DAO unchanged.
            PromotionDao dao = new PromotionDao();
            return dao.GetList(PromotionId, BranchId);
        }
        /// <summary>s
        /// 获取最后截止日期
        /// </summary>
        public string GetOverAlllimitLastDate()
        {
            // Takes no branch, member or item, so the result depends only on the DAO. It comes
            // back as text, and callers must parse it themselves if they need a date value.
            PromotionDao dao = new PromotionDao();
            return dao.GetOverAlllimitLastDate();
        }


        /// <summary>
        /// 获取会员价
        /// </summary>
        public double GetVIPPrice(string BranchId,Vip mainVip, Item itemObj)
        {
            // Unlike the rest of the class, this goes to ItemDAO rather than PromotionDao. It
            // appends a fourth argument of 0 that callers cannot override, and BranchId, mainVip
            // and itemObj pass through as given.
            return new ItemDAO().GetVIPPrice(BranchId, mainVip, itemObj, 0);
        }
        /// <summary>
        /// 保留接口
        /// </summary>
        public string GetItemPC(string BranchId, Vip mainVip, Item itemObj, double itemSellPrice, ref double itemPrice, ref double vipLimitedTimes)
        {
            // itemPrice and vipLimitedTimes are passed by reference, so whatever
            // PromotionDao.GetItemPC assigns to them lands directly in the caller's variables. As
            // C# requires for ref arguments, the caller must assign both before the call.
            PromotionDao dao = new PromotionDao();
            return dao.GetItemPC(BranchId, mainVip, itemObj, itemSellPrice, ref itemPrice, ref vipLimitedTimes);
        }
        /// <summary>
        /// 获取单品打折、折扣信息
        /// </summary>
        public string GetItemPS(string BranchId, Vip mainVip, Item itemObj, double itemSellPrice, ref double Ps_Count, ref double Ps_Price, ref double VipDayLimitNum, ref double VipMonthLimitNum, ref double OverAlllimitQty, ref string PromotionIntegralFlag, ref double PromotionIntegralSet, ref bool IsCSPromotion, ref double VipStageQty, ref double vipLimitedTimes)
        {
            // All ten ref parameters travel straight through in the DAO's own order, so each value
            // written to them appears in the caller's variables on return. Most of them are
            // doubles sitting side by side, so swapping two at a call site still compiles but puts
            // the results in the wrong variables; keep the order identical to the DAO signature.
            PromotionDao dao = new PromotionDao();
            return dao.GetItemPS(BranchId, mainVip, itemObj, itemSellPrice, ref Ps_Count, ref Ps_Price, ref VipDayLimitNum, ref VipMonthLimitNum, ref OverAlllimitQty, ref PromotionIntegralFlag, ref PromotionIntegralSet, ref IsCSPromotion, ref VipStageQty, ref vipLimitedTimes);
        }

        /// <summary>
        /// 获取品牌打折
        /// </summary>
        public string GetItemPLbrandPrice(string BranchId, Vip mainVip, Item itemObj, double itemSellPrice, ref double Plprice, ref double vipLimitedTimes)
        {
            // Plprice and vipLimitedTimes are by-reference outputs alongside the string result.
            // itemSellPrice goes in by value, so this call never changes the caller's sell price.
            PromotionDao dao = new PromotionDao();
            return dao.GetItemPLbrandPrice(BranchId, mainVip, itemObj, itemSellPrice, ref Plprice, ref vipLimitedTimes);
        }

        /// <summary>
        /// 获取类别打折
        /// </summary>
        public string GetItemPLcategory(string BranchId,Vip mainVip, Item itemObj, double itemSellPrice, ref double plprice, ref double LimitedTimes)
        {
            // Same shape as GetItemPLbrandPrice, only routed to the category lookup. plprice and
            // LimitedTimes come back to the caller by reference.
            PromotionDao dao = new PromotionDao();
            return dao.GetItemPLcategory(BranchId, mainVip, itemObj, itemSellPrice, ref plprice, ref LimitedTimes);
        }

        /// <summary>
        /// 获取会员专属优惠价格
        /// </summary>
        public string GetItemVipPromotion(string BranchId, Vip mainVip, Item itemObj, ref double Ps_Count, ref double Ps_Price, ref double Ps_Integral, ref int LimitedTimes, ref double VipStageQty)
        {
            // Unlike the other item-price methods, this one takes no itemSellPrice. LimitedTimes
            // is an int rather than a double, so callers need a separate int variable for it.
            // Ps_Count, Ps_Price, Ps_Integral and VipStageQty are returned by reference.
            PromotionDao dao = new PromotionDao();
            return dao.GetItemVipPromotion(BranchId ,mainVip,itemObj,ref Ps_Count, ref Ps_Price, ref Ps_Integral, ref LimitedTimes, ref VipStageQty);
        }

        #region 小票促销
        /// <summary>
        /// 搭配优惠
        /// </summary>
        public DataTable CombinationFavorable(Vip mainVip,string BranchId, string VipClsId)
        {
            // Argument order differs from most methods here: mainVip comes before BranchId, and
            // VipClsId is passed in addition to the member. All three reach
            // PromotionDao.CombinationFavorable as given.
            PromotionDao dao = new PromotionDao();
            return dao.CombinationFavorable(mainVip, BranchId, VipClsId);
        }
        /// <summary>
        /// 全场满减(金额)
        /// </summary>
        public DataTable FullDiscount(string BranchId, Vip mainVip, double money, double _money)
        {
            // Always passes true for isOld, so calling this overload is the same as calling the
            // five-argument overload with true.
            PromotionDao dao = new PromotionDao();
            return dao.FullDiscount(BranchId,mainVip, money, _money, true);
        }
        public DataTable FullDiscount(string BranchId, Vip mainVip, double money, double _money,bool isOld)
        {
            PromotionDao dao = new PromotionDao();
            // Use this overload to choose isOld explicitly. money and _money reach the DAO
            // unchanged and in the same order, and because both are doubles, the compiler will not
            // catch a swap at the call site.
            return dao.FullDiscount(BranchId, mainVip, money, _money, isOld);
        }
        /// <summary>
        /// 获取单品满减(金额)
        /// </summary>
        public DataTable ItemFullDiscount(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Takes only branch and member. No basket amounts are forwarded, unlike FullDiscount,
            // which also passes money, _money and isOld.
            return dao.ItemFullDiscount(BranchId,mainVip);
        }
        /// <summary>
        /// 获取品牌满减(金额)
        /// </summary>
        public DataTable BrandFullDiscount(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Same two arguments as ItemFullDiscount, routed to the brand-level amount query.
            return dao.BrandFullDiscount(BranchId, mainVip);
        }
        /// <summary>
        /// 获取限购范围之外的单品单头数据
        /// </summary>
        /// <param name="PromotionId"></param>
        /// <returns></returns>
        public DataTable OutSideItems(string PromotionId)
        {
            // Queries by promotion id alone. No branch is passed, unlike IsInOutsideItemsByBranch.
            PromotionDao dao = new PromotionDao();
            return dao.OutSideItems(PromotionId);
        }
        /// <summary>
        /// 获取限购范围之外的限购范围外单品
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="itemId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public bool IsInOutsideItems(string sheetId,string itemId, string barcode)
        {
            // Forwards the promotion sheetId together with both itemId and barcode. How they are
            // matched is left to PromotionDao, and its bool comes back without change.
            PromotionDao dao = new PromotionDao();
            return dao.IsInOutsideItems(sheetId,itemId, barcode);
        }
        public bool IsInOutsideItemsByBranch(string branchId, string itemId, string barcode)
        {
            PromotionDao dao = new PromotionDao();
            // Same kind of membership test as IsInOutsideItems, but keyed by branchId instead of a
            // promotion sheet id.
            return dao.IsInOutsideItemsByBranch(branchId, itemId, barcode);

        }
        /// <summary>
        /// 获取类别满减(金额)
        /// </summary>
        public DataTable ClsFullDiscount(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level amount query taking the same two arguments as the item and brand
            // variants.
            return dao.ClsFullDiscount(BranchId,mainVip);
        }
        /// <summary>
        /// 获取全场满减(金额)
        /// (限购范围内的)
        /// </summary>
        public DataTable AllDiscount(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Whole-store query with only branch and member. FullDiscount, by contrast, also
            // forwards two amounts and the isOld flag.
            return dao.AllDiscount(BranchId,mainVip);
        }
        /// <summary>
        /// 获取单品满减(件数)
        /// </summary>
        public DataTable ItemFullCountDiscount(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Count-based counterpart of ItemFullDiscount, forwarding the same branch and member.
            return dao.ItemFullCountDiscount(BranchId,mainVip);
        }
        /// <summary>
        /// 获取类别满减(件数)
        /// </summary>
        public DataTable ClsFullCounDiscount(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Count-based category query. The DAO method name is spelled ClsFullCounDiscount and
            // must be matched exactly.
            return dao.ClsFullCounDiscount(BranchId,mainVip);
        }
        /// <summary>
        /// 获取品牌满减(件数)
        /// </summary>
        public DataTable BrandFullCounDiscount(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Count-based brand query. It keeps the same Coun spelling as the DAO method it calls.
            return dao.BrandFullCounDiscount(BranchId,mainVip);
        }
        /// <summary>
        /// 获取全场满减(件数)
        /// (限购范围内的)
        /// </summary>
        public DataTable AllFullCounDiscount(string BranchId, Vip mainVip, double money, double _money)
        {
            PromotionDao dao = new PromotionDao();
            // Always passes true for isOld, matching the other whole-store overload pairs.
            return dao.AllFullCounDiscount(BranchId,mainVip,money,_money,true);
        }
        public DataTable AllFullCounDiscount(string BranchId, Vip mainVip, double money, double _money, bool isOld)
        {
            PromotionDao dao = new PromotionDao();
            // Explicit isOld variant. The two amounts reach the DAO in the order given.
            return dao.AllFullCounDiscount(BranchId, mainVip, money, _money, isOld);
        }
        /// <summary>
        /// 指定单品优惠
        /// </summary>
        public DataTable DestineItemFavorable(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Only branch and member are forwarded. No item or amount narrows this lookup here.
            return dao.DestineItemFavorable(BranchId, mainVip);
        }
        /// <summary>
        /// 品牌优惠
        /// </summary>
        public DataTable BrandFavorable(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // vipMain is the same Vip type that other methods call mainVip, and it is passed
            // through unchanged.
            return dao.BrandFavorable(BranchId, vipMain);
        }
        /// <summary>
        /// 类别优惠
        /// </summary>
        public DataTable CategoryFavorable(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Category counterpart of BrandFavorable, with the same two arguments.
            return dao.CategoryFavorable(BranchId, vipMain);
        }
        /// <summary>
        /// 全场优惠
        /// </summary>
        public DataTable AllFavorable(string BranchId, Vip vipMain, double money, double _money)
        {
            PromotionDao dao = new PromotionDao();
            // Always passes true for isOld. Use the five-argument overload to send false.
            return dao.AllFavorable(BranchId,vipMain,money,_money,true);
        }
        public DataTable AllFavorable(string BranchId, Vip vipMain, double money, double _money, bool isOld)
        {
            PromotionDao dao = new PromotionDao();
            // Explicit isOld variant of AllFavorable.
            return dao.AllFavorable(BranchId, vipMain, money, _money, isOld);
        }
        /// <summary>
        /// 单品满件优惠
        /// </summary>
        public DataTable ItemCountFavorable(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Item-level count offer query, taking branch and member only.
            return dao.ItemCountFavorable(BranchId, mainVip);
        }
        /// <summary>
        /// 品牌满件优惠
        /// </summary>
        public DataTable BrandCountFavorable(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level count offer query with the same arguments as ItemCountFavorable.
            return dao.BrandCountFavorable(BranchId, vipMain);
        }
        /// <summary>
        /// 类别满件优惠
        /// </summary>
        public DataTable ClsCountFavorable(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level count offer query with the same arguments.
            return dao.ClsCountFavorable(BranchId, vipMain);
        }
        /// <summary>
        /// 全场满件优惠
        /// </summary>
        public DataTable AllCountFavorable(string BranchId, Vip vipMain, double money, double _money)
        {
            PromotionDao dao = new PromotionDao();
            // Always passes true for isOld, like the other shorter whole-store overloads.
            return dao.AllCountFavorable(BranchId, vipMain, money, _money,true);
        }
        public DataTable AllCountFavorable(string BranchId, Vip vipMain, double money, double _money, bool isOld)
        {
            PromotionDao dao = new PromotionDao();
            // Explicit isOld variant of AllCountFavorable.
            return dao.AllCountFavorable(BranchId, vipMain, money, _money, isOld);
        }
        /// <summary>
        /// 指定单品赠送
        /// </summary>
        public DataTable DestineItemGift(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Item-level gift query, forwarding branch and member only.
            return dao.DestineItemGift(BranchId, vipMain);
        }
        /// <summary>
        /// 品牌赠送
        /// </summary>
        public DataTable BrandGift(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level gift query with the same two arguments.
            return dao.BrandGift(BranchId, vipMain);
        }
        /// <summary>
        /// 类别赠送
        /// </summary>
        public DataTable CategoryGift(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level gift query with the same two arguments.
            return dao.CategoryGift(BranchId, vipMain);
        }

        /// <summary>
        /// Here isOld is an optional parameter defaulting to true rather than a separate overload,
        /// so a four-argument call behaves the same as one passing true.
        /// </summary>
        public DataTable AllCountGift(string BranchId, Vip vipMain, double money, double _money, bool isOld = true)
        {
            PromotionDao dao = new PromotionDao();
            return dao.AllCountGift(BranchId, vipMain, money, _money, isOld);
        }

        public DataTable ItemFullGift(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Item-level full-purchase gift query, taking branch and member only.
            return dao.ItemFullGift(BranchId, vipMain);
        }

        public DataTable BrandFullGift(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level counterpart of ItemFullGift.
            return dao.BrandFullGift(BranchId, vipMain);
        }
        public DataTable ClsFullGift(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level counterpart of ItemFullGift.
            return dao.ClsFullGift(BranchId, vipMain);
        }
        public DataTable AllGift(string BranchId, Vip vipMain, double money, double _money)
        {
            PromotionDao dao = new PromotionDao();
            // Always passes true for isOld.
            return dao.AllGift(BranchId, vipMain, money, _money, true);
        }
        public DataTable AllGift(string BranchId, Vip vipMain, double money, double _money, bool isOld)
        {
            PromotionDao dao = new PromotionDao();
            // Explicit isOld variant of AllGift.
            return dao.AllGift(BranchId, vipMain, money, _money, isOld);
        }

        #endregion
        #region 以货易货
        public DataTable DestineItemtrade(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Item-level trade query, forwarding branch and member only.
            return dao.DestineItemtrade(BranchId,vipMain);
        }

        public DataTable Brandtrade(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level trade query with the same arguments.
            return dao.Brandtrade(BranchId,vipMain);
        }

        public DataTable Categorytrade(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level trade query with the same arguments.
            return dao.Categorytrade(BranchId,vipMain);
        }

        public DataTable AllCounttrade(string BranchId, Vip vipMain, double money, double _money)
        {
            PromotionDao dao = new PromotionDao();
            // Unlike the whole-store discount and gift methods, AllCounttrade and Alltrade take no
            // isOld flag and forward only the two amounts.
            return dao.AllCounttrade(BranchId,vipMain,money,_money);
        }

        public DataTable ItemFulltrade(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Item-level full-purchase trade query with branch and member only.
            return dao.ItemFulltrade(BranchId,vipMain);
        }

        public DataTable BrandFulltrade(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level counterpart of ItemFulltrade.
            return dao.BrandFulltrade(BranchId,vipMain);
        }
        public DataTable ClsFulltrade(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level counterpart of ItemFulltrade.
            return dao.ClsFulltrade(BranchId,vipMain);
        }
        public DataTable Alltrade(string BranchId, Vip vipMain, double money, double _money)
        {
            PromotionDao dao = new PromotionDao();
            // Has no isOld overload, so callers cannot choose that flag for this query.
            return dao.Alltrade(BranchId,vipMain,money,_money);
        }


        #endregion
        #region 商品数量折扣
        /// <summary>
        /// Overloads the ref-based GetItemPS by parameter list. This one takes an item id string
        /// and a price and returns a double directly, with no member and no ref outputs.
        /// </summary>
        public double GetItemPS(string BranchId,string itemID, double itemPrice)
        {
            PromotionDao dao = new PromotionDao();
            return dao.GetItemPS(BranchId,itemID, itemPrice);
        }
        #endregion
        #region 满送券
        public DataTable CountItemCertificate(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Item-level coupon query with branch and member only.
            return dao.CountItemCertificate(BranchId, mainVip);
        }

        public DataTable CountBrandCertificate(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level counterpart of CountItemCertificate.
            return dao.CountBrandCertificate(BranchId, vipMain);
        }

        /// <summary>
        /// 类别满送券
        /// </summary>
        public DataTable CountClsCertificate(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Only branch and member are forwarded here.
            return dao.CountClsCertificate(BranchId, vipMain);
        }

        public DataTable CountAllCounttrade(string BranchId, Vip vipMain, double money, double _money)
        {
            PromotionDao dao = new PromotionDao();
            // Always passes true for isOld, even though the name reads like the trade methods,
            // which have no such flag.
            return dao.CountAllCounttrade(BranchId, vipMain, money, _money,true);
        }
        public DataTable CountAllCounttrade(string BranchId, Vip vipMain, double money, double _money,bool isOld)
        {
            PromotionDao dao = new PromotionDao();
            // Explicit isOld variant of CountAllCounttrade.
            return dao.CountAllCounttrade(BranchId, vipMain, money, _money, isOld);
        }
        #endregion

        #region 最低一件免单

        public DataTable MinPriceFree(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Whole-store query in this group, taking only branch and member and no amounts.
            return dao.MinPriceFree(BranchId, mainVip);
        }

        public DataTable BrandByMinPriceFree(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level counterpart of MinPriceFree.
            return dao.BrandByMinPriceFree(BranchId, mainVip);
        }

        public DataTable ClsByMinPriceFree(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level counterpart of MinPriceFree.
            return dao.ClsByMinPriceFree(BranchId, mainVip);
        }

        public DataTable ItemByGroup(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Item-level group query, forwarding branch and member.
            return dao.ItemByGroup(BranchId, mainVip);
        }

        public DataTable ClsByGroup(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level counterpart of ItemByGroup.
            return dao.ClsByGroup(BranchId, mainVip);
        }

        public DataTable BrandByGroup(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level counterpart of ItemByGroup.
            return dao.BrandByGroup(BranchId, mainVip);
        }

        #endregion

        public DataTable GetStepRulesById(string SheetId)
        {
            PromotionDao dao = new PromotionDao();
            // Takes only a sheet id, with no branch or member, unlike most lookups in this class.
            return dao.GetStepRulesById(SheetId);
        }
        public DataTable ItemByStep(string BranchId, Vip mainVip,string PromotionFun)
        {
            PromotionDao dao = new PromotionDao();
            // PromotionFun is forwarded as a plain string. Its accepted values are not checked in
            // this layer.
            return dao.ItemByStep(BranchId,mainVip,PromotionFun);
        }

        public DataTable ItemFullCertificate(string BranchId, Vip mainVip)
        {
            PromotionDao dao = new PromotionDao();
            // Item-level full-purchase coupon query, taking branch and member only.
            return dao.ItemFullCertificate(BranchId, mainVip);
        }

        public DataTable BrandFullCertificate(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Brand-level counterpart of ItemFullCertificate.
            return dao.BrandFullCertificate(BranchId, vipMain);
        }

        public DataTable ClsFullCertificate(string BranchId, Vip vipMain)
        {
            PromotionDao dao = new PromotionDao();
            // Category-level counterpart of ItemFullCertificate.
            return dao.ClsFullCertificate(BranchId, vipMain);
        }

        public DataTable AllGiftCertificate(string BranchId, Vip mainVip, double money, double _money)
        {
            PromotionDao dao = new PromotionDao();
            // Always passes true for isOld.
            return dao.AllGiftCertificate(BranchId, mainVip, money, _money, true);
        }
        public DataTable AllGiftCertificate(string BranchId, Vip mainVip, double money, double _money, bool isOld)
        {
            PromotionDao dao = new PromotionDao();
            // Explicit isOld variant of AllGiftCertificate.
            return dao.AllGiftCertificate(BranchId, mainVip, money, _money, isOld);
        }
        // 多件特价
        public DataTable multipleSpecial(string BranchId, Vip mainVip, Item itemObj)
        {
            // Besides branch and member, it forwards itemObj like the item-price methods, but it
            // returns a DataTable instead of filling ref outputs.
            PromotionDao dao = new PromotionDao();
            return dao.multipleSpecial(BranchId, mainVip, itemObj);
        }
        /// <summary>
        /// 获取促销积分信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetPromotionIntegralInfo(List<string> sheetIds)
        {
            PromotionDao dao = new PromotionDao();
            // The caller's List instance itself is handed to the DAO, since List is a reference
            // type. An empty or null list is passed on without any check here.
            return dao.GetPromotionIntegralInfo(sheetIds);
        }
    }
}
