/*
 * Stores one row per voucher sheet number. Each row records the voucher date as a string, plus who
 * created it and when.
 */
using System;
using LanteTec.Model;
using System.Xml.Serialization;

namespace PelmeRa.Model.Account
{
    /// <summary>
    ///  财务凭证-单据表
    /// </summary>
    [Table("VoucherSheetNo")]
    [Desc("财务凭证-单据表")]
    public class VoucherSheetNo : Entity
    {


        [PK]
        [Desc("凭证单据编码")]
        public string SheetNo { get; set; }

        [Desc("凭证日期")]
        public string VoucherDate { get; set; }

        [Desc("创建人Id")]
        public string CreateById { get; set; }

        [Desc("创建时间")]
        public DateTime CreateDate { get; set; }





    }
}
