/*
 * Makes no changes of its own and only calls the base UpgradePos with the given version.
 */
using MiraRen;

namespace BelleLin.Base
{
    public class Upgrade_V10_1_6_20190422 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            base.UpgradePos(version);
        }
    }
}
