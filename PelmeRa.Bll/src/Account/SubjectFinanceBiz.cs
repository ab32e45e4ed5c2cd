/*
 * Finance subject logic. ListAll returns every subject by calling ListByParams with an empty
 * EntityParams.
 */
using System.Collections.Generic;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 财务科目 业务逻辑
    /// </summary>
    public partial class SubjectFinanceBiz : EntityBiz<SubjectFinanceBiz, SubjectFinance>
    {
        /// <summary>
        /// 全部科目（科目树）
        /// </summary>
        public virtual List<SubjectFinance> ListAll()
        {
            return ListByParams(new EntityParams());
        }
    }
}
