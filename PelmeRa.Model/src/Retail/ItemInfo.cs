/*
 * Two result wrappers, each pairing a success flag and message with a member id and a list of
 * lines: ItemInfo carries held retail lines plus a memo, ReturnItemInfo carries retail lines.
 */
using System.Collections.Generic;

namespace PelmeRa.Model.Retail
{
    public class ItemInfo
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public string VipId { get; set; }
        
        public string Memo { get; set; }

        public List<HoldedRetailEntry> Data { get; set; }
    }

    public class ReturnItemInfo
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public string VipId { get; set; }

        public List<RetailEntry> Data { get; set; }
    }
}
