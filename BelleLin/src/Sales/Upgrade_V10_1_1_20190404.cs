/*
 * Makes no schema change of its own and only runs the base upgrade step.
 */
using MiraRen;
using System.Data.SQLite;


namespace BelleLin.Sales
{
    class Upgrade_V10_1_1_20190404 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            base.UpgradePos(version);
        }    
    }
}
