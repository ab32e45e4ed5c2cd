/*
 * Keyed sheet row holding the sheet type, the maker and approver codes with their names, and the
 * approval date; it has no table or join attributes, so its names are plain fields.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.StockManage
{
    public class PrintSheetLis : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("制单人")]
        public String OperId { get; set; }

        [Desc("制单人姓名")]
        public String OperName { get; set; }

        [Desc("审核人")]
        public String ApproveOper { get; set; }

        [Desc("审核人姓名")]
        public String ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
    }
}
