/*
 * Header for a customer's special prices, keyed by CustomerId, with a memo and the customer's name
 * joined from Customer; Details loads the CustomerItemPrice rows sharing that CustomerId through
 * GetChildren and has no setter.
 */
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Sales
{
    /// <summary>
    /// 客户商品价格
    /// </summary>
    [Table("CustomerItem")]
    [Desc("客户商品价格")]
    [JoinTables(" left join Customer c on c.Id =a.CustomerId")]
    public class CustomerItem : Entity
    {
        [PK]
        [Desc("客户编码")]
        public string CustomerId { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("客户名称")]
        [Derive("c.Name")]
        public string CustomerName { get; set; }

        [OneToMany("CustomerId")]
        public List<CustomerItemPrice> Details
        {
            get
            {
                return GetChildren<CustomerItemPrice>("Details");
            }
        }
    }
}
