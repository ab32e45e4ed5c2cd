/*
 * Maps packaging units to the Unit table as an Id, a Name and a Memo, and exposes their field
 * metadata by name through fld. RetailEntry joins this table to name an item's base unit and
 * barcode unit.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 包装单位表
    /// </summary>
    [DescAttribute("包装单位表")]
    [TableAttribute("Unit")]
    public class Unit : Entity
    {
        [PK]
        [DescAttribute("单位编码")]
        public string Id { get; set; }

        [DescAttribute("单位名称")]
        public string Name { get; set; }

        [DescAttribute("备注")] 
        public string Memo { get; set; }

        /// <summary>
        /// The fields looked up by name, as in SearchBy(Unit.fld.Id.Name, ...).
        /// </summary>
        public static class fld
        {
            /// <summary>
            /// Each get looks up the Unit entity info again through EntityGlobal.Instance. The
            /// texts "Id" and "Name" must equal the property names, since nothing else ties them
            /// together.
            /// </summary>
            public static EntityFieldInfo Id { get { return EntityGlobal.Instance.GetEntityInfo(typeof(Unit)).GetField("Id"); } }
            public static EntityFieldInfo Name { get { return EntityGlobal.Instance.GetEntityInfo(typeof(Unit)).GetField("Name"); } }
        }
    }
}
