/*
 * Entity business class for VipGroupSetting, using only inherited EntityBiz behaviour.
 */
namespace PelmeRa.Bll
{
    using PelmeRa.Model;

    public class VipGroupSettingBiz : EntityBiz<VipGroupSettingBiz, PelmeRa.Model.VipGroupSetting>
    {
    }
}
