/*
 * Business logic for account projects (往来单位). It reads the data set of types and projects through
 * AccountProjectDao and answers list and duplicate checks on AccountProject through Session. Each
 * method passes its arguments on in a single call; the two Exist checks report whether a code or a
 * name is already taken.
 */
using System.Collections.Generic;
using System.Data;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 系统往来单位 业务逻辑
    /// </summary>
    public partial class AccountProjectBiz : EntityBiz<AccountProjectBiz, AccountProject>
    {
        /// <summary>
        /// Tables[0]：往来单位类型(ProTypeId、ProTypeName、CNT 单位数)；Tables[1]：往来单位
        /// </summary>
        public virtual DataSet GetAccountProjectTypeAndAccountProjectInfo()
        {
            return Get<AccountProjectDao>().GetAccountProjectTypeAndAccountProjectInfo();
        }

        /// <summary>
        /// 某类型下的往来单位
        /// </summary>
        public virtual List<AccountProject> ListEntityBy(string proTypeId)
        {
            // The type id goes through BaseUtil.VarToStr before the lookup on the AccountProType
            // property.
            return Session.ListBy<AccountProject>("AccountProType", BaseUtil.VarToStr(proTypeId));
        }

        /// <summary>
        /// 该类型下是否已有这个往来单位编码
        /// </summary>
        public virtual bool IsExistId(string accountProId, string proTypeId)
        {
            // The two property names are joined by a semicolon and matched in order with
            // accountProId and proTypeId, so a code counts as taken only within the same type.
            return Session.SearchKeyBy<AccountProject>("AccountProId;AccountProType", accountProId, proTypeId) != null;
        }

        /// <summary>
        /// 是否有别的往来单位(编码不同)用了这个名称
        /// </summary>
        public virtual bool IsExistName(string accountProId, string name)
        {
            AccountProject p = Session.SearchBy<AccountProject>("AccountProName", BaseUtil.VarToStr(name));
            // A match under the same code is the record itself and is not a clash: with name "A"
            // held by code 01, IsExistName("01","A") is false and IsExistName("02","A") is true.
            return p != null && BaseUtil.VarToStr(p.AccountProId) != BaseUtil.VarToStr(accountProId);
        }
    }
}
