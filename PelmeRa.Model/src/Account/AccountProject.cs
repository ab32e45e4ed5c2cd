/*
 * Maps the counterparty table and its type table as entities; AccountProject gets its type name
 * from AccountProjectType through a left join on the type code, so AccountProType must hold an
 * AccountProjectType.ProTypeId for that name to appear.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    [DescAttribute("往来单位表")]
    [Table("AccountProject")]
    [JoinTables(" left join AccountProjectType c on c.ProTypeId = a.AccountProType ")]
    public class AccountProject : Entity
    {
        [PK]
        public int Id { set; get; }

        [DescAttribute("往来单位编码")]
        public string AccountProId { set; get; }

        [DescAttribute("往来单位名称")]
        public string  AccountProName { set; get; }

        [DescAttribute("相关编码")]
        public string  AccountProCode { set; get; }

        [DescAttribute("类型编码")]
        public string  AccountProType { set; get; }

        /// <summary>
        /// Read as c.ProTypeName from the join on AccountProType; when no type row matches, the
        /// left join yields null here.
        /// </summary>
        [DescAttribute("类型名称")]
        [Derive("c.ProTypeName")]
        public string AccountProTypeName { set; get; }

    }
  
    [DescAttribute("往来单位类型表")]
    [Table("AccountProjectType")]
    public class AccountProjectType : Entity
    {
        [PK]
        [DescAttribute("类别编码")]
        public string ProTypeId { set; get; }

        [Title]
        [DescAttribute("类别名称")]
        public string ProTypeName { set; get; }

        [DescAttribute("财务类别名称")]
        public string AccountProTypeName { set; get; }

    }

}
