using System.Data;
using PelmeRa.Dal.Purchase;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 进货验收单: the last approved receipt of an item from a supplier at a branch (单据助手).
    /// </summary>
    public partial class ReceivingNoteBiz
    {
        public virtual DataTable GetLastTimePurChaseSheet(string itemId, string branchId, string supplierId)
        {
            return DbUtil.ConvertTableFromReader(Get<ReceivingNoteDao>().GetLastTimePurChaseSheet(itemId, branchId, supplierId));
        }
    }
}
