/*
 * Validates an enquiry template's code and name together and returns a status string instead of a
 * bool.
 */
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Bll.Delivery
{
    /// <summary>
    /// 要货模板 业务逻辑
    /// </summary>
    public partial class EnquiryTemplateBiz : EntityBiz<EnquiryTemplateBiz, EnquiryTemplate>
    {
        /// <summary>
        /// "1": 编码已存在; "2": 名称已被别的模板使用; "": 都未使用
        /// </summary>
        public virtual string IsExistIdName(string id, string name)
        {
            // The code is checked first, so a taken code returns "1" even when the name is also in
            // use. A blank code skips this check.
            if (!string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<EnquiryTemplate>(BaseUtil.VarToStr(id)))
            {
                return "1";
            }
            if (Session.ListBy<EnquiryTemplate>("Name", BaseUtil.VarToStr(name))
                .Any(t => BaseUtil.VarToStr(t.Id).Trim() != BaseUtil.VarToStr(id).Trim()))
            {
                return "2";
            }
            return "";
        }
    }
}
