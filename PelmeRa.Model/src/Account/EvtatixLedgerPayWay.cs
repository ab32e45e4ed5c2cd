/*
 * Maps one payment item to a row of the EvtatixLedgerPayWay table. Each row is keyed by a numeric
 * flow id and holds a code, a name and a memo.
 */
using LanteTec.Model;
using System.Xml.Serialization;

namespace PelmeRa.Model.Account
{
    [Table("EvtatixLedgerPayWay")]
    [Desc("分账款项表")]
    public class EvtatixLedgerPayWay : Entity
    {



        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("款项编码")]
        public string PayWayCode { get; set; }

        [Desc("款项名称")]
        public string PayWayName { get; set; }

        public string Memo { get; set; }




    }

}
