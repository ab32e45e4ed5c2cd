/*
 * Provides the member-level checks used before saving or deleting: existence, name duplication,
 * and the in-use check. Rule edits for upgrade/downgrade, discount and consumption gifts pass
 * straight to VipClsDao.
 */
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public partial class VipClsBiz : EntityBiz<VipClsBiz, VipCls>
    {
        /// <summary>全部会员级别</summary>
        public virtual List<VipCls> ListAll()
        {
            return Session.ListAll<VipCls>();
        }

        /// <summary>是否存在该编码的会员级别</summary>
        public virtual bool IsExistId(string id)
        {
            return Session.Find<VipCls>(BaseUtil.VarToStr(id)) != null;
        }

        /// <summary>是否有别的级别(编码不同)用了这个名称</summary>
        public virtual bool IsExistName(string id, string name)
        {
            object key = Session.SearchKeyBy<VipCls>("Name", BaseUtil.VarToStr(name));
            // The comparison ignores case, so a name held by level "a1" still counts as free when
            // editing id "A1"; any other key means the name is taken.
            return key != null && BaseUtil.VarToStr(key).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>删除检测：空串可删除，否则为提示信息</summary>
        public virtual string ValiteDelete(string key)
        {
            CheckDelete chk = new CheckDelete();
            chk.Type = "VipCls";
            chk.KeyValue = key;
            Session.ExecProc(chk);
            // Only a RetParm of -1 blocks deletion; any other value returns the empty string that
            // means the level can be deleted.
            if (chk.RetParm == -1)
            {
                return "会员级别[" + key + "]已在业务中被使用，不能删除!";
            }
            return "";
        }

        /// <summary>保存级别的升降级规则</summary>
        public virtual void SetUpDownToVipcls(VipCls model)
        {
            Get<VipClsDao>().SetUpDownToVipcls(model);
        }

        /// <summary>设置级别的折扣方式</summary>
        public virtual void SetVipclsDiscount(VipCls model)
        {
            Get<VipClsDao>().SetVipclsDiscount(model);
        }

        /// <summary>重置级别折扣方式(strWhere 为附加条件)</summary>
        public virtual void ResetVipclsDiscount(string strWhere)
        {
            // strWhere reaches the DAO unchanged, and the DAO decides its form.
            Get<VipClsDao>().ResetVipclsDiscount(strWhere);
        }

        /// <summary>设置级别的消费赠送规则</summary>
        public virtual void SetGiftAmtToVipcls(VipCls model)
        {
            Get<VipClsDao>().SetGiftAmtToVipcls(model);
        }

        /// <summary>重置级别消费赠送规则(strWhere 为附加条件)</summary>
        public virtual void ResetGiftAmtToVipcls(string strWhere)
        {
            // As with ResetVipclsDiscount, strWhere is passed to the DAO unchanged.
            Get<VipClsDao>().ResetGiftAmtToVipcls(strWhere);
        }
    }
}
