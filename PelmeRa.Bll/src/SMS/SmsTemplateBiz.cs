using PelmeRa.Model.SMS;

namespace PelmeRa.Bll.SMS
{
    /// <summary>
    /// 短信模板 业务逻辑
    /// </summary>
    public partial class SmsTemplateBiz : EntityBiz<SmsTemplateBiz, SmsTemplate>
    {
    }
}
