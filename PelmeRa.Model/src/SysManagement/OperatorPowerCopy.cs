/*
 * Groups an id, name and branch with one bool per permission area and a list of Operator rows. All
 * are plain properties with no table mapping.
 */
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    public class OperatorPowerCopy
    {
        public string IsAdd { set; get; }
        public string Id { set; get; }
        public string Name { set; get; }
        public string BranchId { set; get; }
        public bool BranchPower { set; get; }
        public bool RolePower { set; get; }
        public bool OperatorPower { set; get; }
        public bool PricePower { set; get; }
        public bool DataPower { set; get; }
        public bool ItemPower { set; get; }
        public bool CashierPower { set; get; }
        public bool DistributionPower { set; get; }

        /// <summary>
        /// Not initialized, so it stays null until a caller assigns a list.
        /// </summary>
        public List<Operator> Details { set; get; }
    }

}
