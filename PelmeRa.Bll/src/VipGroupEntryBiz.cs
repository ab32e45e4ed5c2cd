/*
 * Entity business class for VipGroupEntry, using only inherited EntityBiz behaviour.
 */
namespace PelmeRa.Bll
{
    using PelmeRa.Model;

    public class VipGroupEntryBiz : EntityBiz<VipGroupEntryBiz, PelmeRa.Model.VipGroupEntry>
    {
    }
}
