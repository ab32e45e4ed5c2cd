/*
 * SMS template category logic. Tree and child listings come from SmsTemplateClsDao as DataTables,
 * existence is checked by code through the session, and deletion is vetted by the CheckDelete
 * procedure. New child codes are generated by the DAO.
 */
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal.SMS;
using PelmeRa.Model.SMS;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SMS
{
    /// <summary>
    /// 短信模板类别 业务逻辑
    /// </summary>
    public partial class SmsTemplateClsBiz : EntityBiz<SmsTemplateClsBiz, SmsTemplateCls>
    {
        /// <summary>
        /// 类别树(where 为附加过滤)
        /// </summary>
        public virtual DataTable ListForTree(string where)
        {
            return DbUtil.ConvertTable(Get<SmsTemplateClsDao>().ListForTree(where));
        }

        /// <summary>
        /// 指定上级类别的下级类别
        /// </summary>
        public virtual DataTable ListModule(string id)
        {
            return DbUtil.ConvertTable(Get<SmsTemplateClsDao>().ListModule(id));
        }

        /// <summary>
        /// 是否存在该编码的类别
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // Exists means Find returns a non-null entity for the code after VarToStr.
            return Session.Find<SmsTemplateCls>(BaseUtil.VarToStr(id)) != null;
        }

        /// <summary>
        /// 删除检测：空串可删除，否则为提示信息
        /// </summary>
        public virtual string ValiteDelete(string key)
        {
            CheckDelete chk = new CheckDelete();
            chk.Type = "SmsTemplateCls";
            chk.KeyValue = key;
            Session.ExecProc(chk);
            // RetParm -1 means the category is in use, and a message naming the key is returned;
            // any other value returns an empty string, which means it may be deleted.
            if (chk.RetParm == -1)
            {
                return "短信模板类别[" + key + "]已被使用，不能删除!";
            }
            return "";
        }

        /// <summary>
        /// 自动生成下级类别编码
        /// </summary>
        public virtual string GetMaxId(string parentId, int levelLength)
        {
            return Get<SmsTemplateClsDao>().GetMaxId(parentId, levelLength);
        }
    }
}
