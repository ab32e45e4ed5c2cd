/*
 * Maps an item category to the subject codes used for it in the ItemClsSubject table. Each of the
 * four non-key fields holds one code as a string: stock items, accounts payable, sales income and
 * sales cost. There are no joins, so the entity carries only the codes and no subject names.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 商品类别科目表实体类
    /// </summary>
    [Desc("商品类别科目表")]
    [Table("ItemClsSubject")]
    public class ItemClsSubject : Entity
    {
        /// <summary>
        /// 商品类别编码PK
        /// </summary>		
        private string _itemclsid;
        /// <summary>
        /// ItemClsId is the only key, so each category has a single set of the four codes here.
        /// </summary>
        [PK]
        [Desc("商品类别编码")]
        public string ItemClsId
        {
            get { return _itemclsid; }
            set { _itemclsid = value; }
        }
        /// <summary>
        /// 库存商品编码
        /// </summary>		
        private string _stockitemid;
        [Desc("库存商品编码")]
        public string StockItemId
        {
            get { return _stockitemid; }
            set { _stockitemid = value; }
        }
        /// <summary>
        /// 应付账款
        /// </summary>		
        private string _accountpayable;
        [Desc("应付账款")]
        public string AccountPayable
        {
            get { return _accountpayable; }
            set { _accountpayable = value; }
        }
        /// <summary>
        /// 商品销售收入
        /// </summary>		
        private string _itemsaleincome;
        [Desc("商品销售收入")]
        public string ItemSaleIncome
        {
            get { return _itemsaleincome; }
            set { _itemsaleincome = value; }
        }
        /// <summary>
        /// 商品销售成本
        /// </summary>		
        private string _itemsalecost;
        [Desc("商品销售成本")]
        public string ItemSaleCost
        {
            get { return _itemsalecost; }
            set { _itemsalecost = value; }
        }
    }
}
