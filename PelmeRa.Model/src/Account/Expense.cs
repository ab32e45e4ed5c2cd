/*
 * Maps an expense item's code, name and memo to the Expense table. CustExpenseOrderEntry joins
 * this table as b on its ExpenseId to show ExpenseName.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 费用信息实体类
    /// </summary>
    [Desc("费用信息")]
    [Table("Expense")]
    public class Expense : Entity
    {
        /// <summary>
        /// 费用编码PK
        /// </summary>		
        private string _Id;
        /// <summary>
        /// Id is the key that expense lines store in ExpenseId, so renaming an Id breaks that name
        /// lookup for existing lines.
        /// </summary>
        [PK]
        [Desc("费用编码")]
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        /// <summary>
        /// 费用名称
        /// </summary>		
        private string _Name;
        [Desc("费用名称")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>		
        private string _Memo;
        [Desc("备注")]
        public string Memo
        {
            get { return _Memo; }
            set { _Memo = value; }
        }
    }
}
