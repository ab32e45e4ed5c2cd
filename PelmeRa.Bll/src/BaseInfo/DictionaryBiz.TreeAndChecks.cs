using System.Data;
using PelmeRa.Dal.BaseInfo;
using PelmeRa.Model.BaseInfo;
using ZalvoRa.Core;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 数据字典: the dictionary page's tree and checks.
    /// </summary>
    public partial class DictionaryBiz
    {
        /// <summary>
        /// 字典树: parentId "" the types, "ALL" every entry, else the entries of that type
        /// </summary>
        public virtual DataTable ListForTree(string multiVersionType, string parentId)
        {
            return DbUtil.ConvertTable(Get<DictionaryDao>().ListForTree(multiVersionType, parentId));
        }

        /// <summary>
        /// 1 when the type already holds the option code
        /// </summary>
        public virtual int Check(string dictType, string optionId)
        {
            return Get<DictionaryDao>().Check(dictType, optionId);
        }

        /// <summary>
        /// 同类型下其他选项是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string dictType, string optionId, string optionName)
        {
            foreach (Dictionary d in Session.ListBy<Dictionary>("DictType;OptionName", BaseUtil.VarToStr(dictType), BaseUtil.VarToStr(optionName)))
            {
                if (BaseUtil.VarToStr(d.OptionId).Trim().ToLower() != BaseUtil.VarToStr(optionId).Trim().ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "DictTable";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            if (cd.RetParm == -1)
            {
                msg = string.IsNullOrEmpty(cd.RetMsg) ? "字典[" + key + "]已在业务中被使用，不能删除!" : cd.RetMsg;
                return false;
            }
            return true;
        }
    }
}
