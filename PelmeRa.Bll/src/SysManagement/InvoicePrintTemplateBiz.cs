/*
 * Business rules for invoice print templates. Two existence checks look a template up by Id or by
 * Name through the session. Delete first runs the CheckDelete procedure to see whether the
 * template is still in use. Saving, removal, row-height lookup and switching the default template
 * are handed straight to InvoicePrintTemplateDao.
 */
using System;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model.SysManagement;
using PelmeRa.Dal;
using PelmeRa.Dal.SysManagement;

namespace PelmeRa.Bll.SysManagement
{
    public class InvoicePrintTemplateBiz : EntityBiz<InvoicePrintTemplateBiz, InvoicePrintTemplate> 
    {
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            InvoicePrintTemplate model = Session.SearchBy<InvoicePrintTemplate>("Id", id);
            // A hit counts only when the found record has a non-empty Id after VarToStr, so a null
            // model and a blank Id both give false.
            if (model != null && BaseUtil.VarToStr(model.Id) != "")
            {
                return true;
            }
            return false;
        }

        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            InvoicePrintTemplate model = Session.SearchBy<InvoicePrintTemplate>("Name", name);
            // Ids are compared case-insensitively so that a record does not clash with itself. If
            // name "A" is found on Id "T01", passing id "t01" gives false and passing id "T02"
            // gives true.
            if (model != null && BaseUtil.VarToStr(model.Id) != "" && BaseUtil.VarToStr(model.Id).ToLower() != BaseUtil.VarToStr(id).ToLower())
            {
                return true;
            }
            return false;
        }

        public override void Delete(string key)
        {
            CheckDelete proc = new CheckDelete();
            proc.Type = "InvoicePrintTemplate";
            proc.KeyValue = key;
            Session.ExecProc(proc);
            int execResult = proc.RetParm;
            // A RetParm of -1 throws with the key in the message, and 1 deletes through the
            // session. Any other value returns without deleting or throwing.
            if (execResult == -1)
            {
                throw new Exception("模板编码[" + key + "]已在业务中被使用，不能删除!");
            }
            else if (execResult == 1)
            {
                Session.Delete<InvoicePrintTemplate>(key);
            }
        }

        public virtual void Save(bool insertFlag, string id, string name, string context, string branchGrantFlag, string defaultFlag, decimal DetailItemRowHeight)
        {
            Get<InvoicePrintTemplateDao>().Save(insertFlag, id, name, context, branchGrantFlag, defaultFlag, DetailItemRowHeight);
        }

        public virtual void DeleteTemplate(string id)
        {
            Get<InvoicePrintTemplateDao>().Delete(id);
        }

        public virtual decimal GetRowHeight(string id)
        {
            return Get<InvoicePrintTemplateDao>().GetRowHeight(id);
        }

        public virtual void UpdateDefaultTemplate(string id)
        {
            Get<InvoicePrintTemplateDao>().UpdateDefaultTemplate(id);
        }
    }
}
