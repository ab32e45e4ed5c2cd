/*
 * Handles VIP labels: lookups by id or name through Session, listing with a caller-supplied SQL
 * filter, and the links between VIPs and labels through VipLabelDao. Saving a VIP's labels first
 * deletes all its existing links and then inserts the new ones one by one, so the given list
 * replaces what was stored. PasteVipLabel hands a group id and a label id string to a stored
 * procedure.
 */
namespace PelmeRa.Bll
{
    using LanteTec.Bll;
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using PelmeRa.Dal;
    using PelmeRa.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class VipLabelBiz : EntityBiz<VipLabelBiz, PelmeRa.Model.VipLabel>
    {
        public virtual List<PelmeRa.Model.VipLabel> GetVipLabelList(string where)
        {
            // The filter starts as " 1=1 ", so where must begin with its own connector. For
            // example, where " and Name='A'" yields " 1=1  and Name='A'", and an empty where lists
            // every label.
            ZalvoRa.Core.EntityParams param = new ZalvoRa.Core.EntityParams {
                SqlFilter = " 1=1 "
            };
            param.SqlFilter += where;
            return Session.ListByParams<PelmeRa.Model.VipLabel>(param);
        }

        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            PelmeRa.Model.VipLabel set = Session.SearchBy<PelmeRa.Model.VipLabel>("Id", new object[] { id });
            // Returns true only when a label was found and its Id is non-empty after VarToStr.
            return ((set != null) && (BaseUtil.VarToStr(set.Id) != ""));
        }

        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            PelmeRa.Model.VipLabel set = Session.SearchBy<PelmeRa.Model.VipLabel>("Name", new object[] { name });
            // A name clash counts only when the label holding that name has a different Id,
            // compared case-insensitively. Checking id "L01" gives false when the name belongs to
            // "l01", and true when it belongs to "L02".
            return ((set != null) && ((BaseUtil.VarToStr(set.Id) != "") && (BaseUtil.VarToStr(set.Id).ToLower() != BaseUtil.VarToStr(id).ToLower())));
        }

        public virtual PelmeRa.Model.VipLabel LoadByName(string name)
        {
            name = BaseUtil.VarToStr(name);
            return Session.SearchBy<PelmeRa.Model.VipLabel>("Name", new object[] { name });
        }

        public virtual DataTable GetVipLabelAll()
        {
            DataTable vipLabelAll = null;
            try
            {
                vipLabelAll = base.Get<VipLabelDao>().GetVipLabelAll();
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return vipLabelAll;
        }

        public virtual DataSet GetVipLabelAndGroupRelation(string VipId)
        {
            DataSet vipLabelAndGroupRelation = null;
            try
            {
                vipLabelAndGroupRelation = base.Get<VipLabelDao>().GetVipLabelAndGroupRelation(VipId);
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return vipLabelAndGroupRelation;
        }

        public virtual void SaveVipLabelRelation(string VipId, List<string> LabelIds)
        {
            // Old links are removed before inserting, so an empty list clears every label of the
            // VIP, and duplicates in LabelIds are inserted as given.
            base.Get<VipLabelDao>().DeleteVipLabelRelation(VipId);
            foreach (string str in LabelIds)
            {
                base.Get<VipLabelDao>().InsertVipLabelRelation(VipId, str);
            }
        }

        public virtual void SaveVipLabelRelationValue(string VipId, List<string> LabelValues)
        {
            // Uses the same delete as SaveVipLabelRelation before inserting the values one by one.
            base.Get<VipLabelDao>().DeleteVipLabelRelation(VipId);
            foreach (string str in LabelValues)
            {
                base.Get<VipLabelDao>().InsertVipLabelRelationValue(VipId, str);
            }
        }

        public virtual void DeleteVipLabelRelation(string VipId)
        {
            base.Get<VipLabelDao>().DeleteVipLabelRelation(VipId);
        }

        public virtual void PasteVipLabel(string VipGroupId, string VipLabelIdStr)
        {
            VipLabelAssignRelation sp = new VipLabelAssignRelation {
                VipGroupId = VipGroupId,
                VipLabelIdStr = VipLabelIdStr
            };
            Session.ExecProc(sp);
        }
    }
}
