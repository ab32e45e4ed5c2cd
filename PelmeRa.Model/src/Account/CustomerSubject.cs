/*
 * Maps a customer to a subject code in the CustomerSubject table. CustomerId is the only key, so
 * this entity allows one SubjectId per customer.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 客户科目表实体类
    /// </summary>
    [Desc("客户科目表")]
    [Table("CustomerSubject")]
    public class CustomerSubject : Entity
    {
        /// <summary>
        /// 客户编码PK
        /// </summary>		
        private string _customerid;
        [PK]
        [Desc("客户编码")]
        public string CustomerId
        {
            get { return _customerid; }
            set { _customerid = value; }
        }
        /// <summary>
        /// 科目编码
        /// </summary>		
        private string _subjectid;
        [Desc("科目编码")]
        public string SubjectId
        {
            get { return _subjectid; }
            set { _subjectid = value; }
        }
    }
}
