/*
 * Asks PosDao whether a given branch's register is covered by AI authorization.
 */
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public partial class PosBiz
    {
        /// <summary>
        /// [检查POS是否在AI授权中]
        /// </summary>
        public virtual bool IsAiAuthorization(string BranchId, string PosId)
        {
            return Get<PosDao>().IsAiAuthorization(BranchId, PosId);
        }
    }
}
