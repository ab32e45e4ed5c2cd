/*
 * Holds summary member figures as public string fields. The counts and amounts default to "0" and
 * UpdateTime to an empty string; the class is not an Entity and carries no table mapping.
 */
namespace PelmeRa.Model.Vip
{
    public class VipPrimaryData
    {
        public string UpdateTime = "";
        public string VipSumCount = "0";
        public string vipOnlineCount = "0";
        public string vipStoreCount = "0";
        public string ActualSumAmt = "0";
        public string PaySumAmt = "0";
        public string PresentSumAmt = "0";
    }
}
