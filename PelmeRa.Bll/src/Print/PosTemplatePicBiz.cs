/*
 * Returns the pictures of one print template as entities by feeding the PosTemplatePicDao query to
 * Session.ListFrom.
 */
using System.Collections.Generic;
using PelmeRa.Dal.Print;
using PelmeRa.Model.Print;

namespace PelmeRa.Bll.Print
{
    /// <summary>
    /// 小票打印模板图片 业务逻辑
    /// </summary>
    public partial class PosTemplatePicBiz : EntityBiz<PosTemplatePicBiz, PosTemplatePic>
    {
        public virtual List<PosTemplatePic> GetPicsByTemplate(string templateId)
        {
            return Session.ListFrom<PosTemplatePic>(Get<PosTemplatePicDao>().GetPicsByTemplate(templateId));
        }
    }
}
