/*
 * Returns the SMS parameters available under a template category by converting the DAO's result
 * for smsTemplateClsId into a DataTable.
 */
using System.Data;
using PelmeRa.Dal.SMS;
using PelmeRa.Model.SMS;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SMS
{
    /// <summary>
    /// 短信参数 业务逻辑
    /// </summary>
    public partial class SmsParameterBiz : EntityBiz<SmsParameterBiz, SmsParameter>
    {
        /// <summary>
        /// 模板类别下可用的参数(Id、Name、CheckFlag)
        /// </summary>
        public virtual DataTable GetSmsParamData(string smsTemplateClsId)
        {
            return DbUtil.ConvertTable(Get<SmsParameterDao>().GetSmsParamData(smsTemplateClsId));
        }
    }
}
