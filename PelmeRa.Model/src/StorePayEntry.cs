/*
 * One line of a cash deposit sheet, tied to its header by SheetId and numbered by Sequence,
 * holding a deposit item, its amount and an exchange rate. The item name is read from DepositItem,
 * joined as alias b.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("项目存款单表")]
	[Table("StorePayEntry")]
    [JoinTables(" left join DepositItem b on a.DepositItemId= b.Id")]
	public class StorePayEntry : Entity 
    {
        [Desc("流水号")]
        [PK]
		public double FlowId { get; set; }
        
		[Desc("单据编码")]
		public string SheetId { get; set; }
        
		[Desc("序号")]
		public int Sequence { get; set; }

        /// <summary>
        /// ExchangeRate is the only member here marked OnlyUpdate.
        /// </summary>
        [Desc("汇率"),OnlyUpdate]
        public double ExchangeRate { get; set; }

        [Desc("存款项目")]
        public string DepositItemId { get; set; }
        
		[Desc("存款金额")]
		public double PayAmt { get; set; }

        [Desc("存款项目")]
        [Derive("b.Name")]
        public string DepositItemName { get; set; }
	
    }
}
