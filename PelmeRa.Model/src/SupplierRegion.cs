/*
 * Models a node in the supplier region tree. Each region names its parent through ParentId, and a
 * self-join (alias b) supplies the parent's name.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商区域对象 
    /// </summary>
    [Desc("供应商区域")]
    [Table("SupplierRegion")]
    [JoinTables(" left join SupplierRegion b on b.Id=a.ParentId")]
    public class SupplierRegion : Entity
    {
        #region property

        [PK]
        [Desc("区域编码")]
        public string Id { get; set; }

        [Desc("区域名称")]
        public string Name { get; set; }

        [Desc("上级编码")]
        public string ParentId { get; set; }

        [Desc("上级区域名称")]
        [Derive("b.Name")]
        public string PName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// Read-only mirror of PName. A region whose ParentId matches no row gets null in both.
        /// </summary>
        [Desc("上级区域名称")]
        [Calc]
        public string PName1
        {
            get { return PName; }
        }

        #endregion

    }
}
