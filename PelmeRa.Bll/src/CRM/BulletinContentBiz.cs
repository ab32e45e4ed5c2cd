using PelmeRa.Model.CRM;

namespace PelmeRa.Bll.CRM
{
    /// <summary>
    /// 公告信息 业务逻辑
    /// </summary>
    public partial class BulletinContentBiz : EntityBiz<BulletinContentBiz, BulletinContent>
    {
    }
}
