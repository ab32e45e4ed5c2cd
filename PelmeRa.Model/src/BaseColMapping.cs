/*
 * Describes one column entry of a base mapping: the key it belongs to (MapKey), column code and
 * name, owning table code, data type, memo and an enumeration source. EnumeSql is read through
 * isnull(a.EnumeSql,''), so a NULL in the stored column comes back as an empty string. The key,
 * parent-key and ShowTotal properties carry CalcAttribute.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
	/// 基础表映射
	/// </summary>
    [TableAttribute("BaseColMapping")]
    [DescAttribute("基础表映射")]
	public class BaseColMapping : LanteTec.Model.Entity
    {
        #region Id
        /// <summary>
        /// Id
        /// </summary>
        [PKAttribute]
        [DescAttribute("Id")]
        public int Id { get; set; }
        #endregion

        #region 映射相关键值
        /// <summary>
        /// 映射相关键值
        /// </summary>
        [DescAttribute("映射键值")]
        public string MapKey { get; set; }
        #endregion

        #region 列编码
        /// <summary>
        /// 列编码
        /// </summary>
        [DescAttribute("列编码")]
        public string ColCode { get; set; }
        #endregion

        #region 列名称
        /// <summary>
        /// 列名称
        /// </summary>
        [DescAttribute("列名称")]
        public string ColName { get; set; }
        #endregion

        #region 表编码
        /// <summary>
        /// 表编码
        /// </summary>
        [DescAttribute("表编码")]
        public string TableCode { get; set; }
        #endregion
        #region 数据类型
        /// <summary>
        /// 数据类型
        /// </summary>
        [DescAttribute("数据类型")]
        public string DbType { get; set; }
        #endregion
        #region 备注
        /// <summary>
        /// 备注
        /// </summary>
        [DescAttribute("备注")]
        public string Mome { get; set; }
        #endregion
        #region 键值Id
        /// <summary>
        /// The casing here is primaryKeyId and ParentPrimaryKey, while BaseTableMapping spells its
        /// properties primaryKeyID and parentPrimaryKey, so any code that matches these by name
        /// must use each class's exact spelling.
        /// </summary>
        [CalcAttribute]
        public int primaryKeyId { get; set; }
        #endregion
        #region 键值
        /// <summary>
        /// Text key paired with primaryKeyId; like it, it has no DescAttribute, whereas
        /// BaseTableMapping's primaryKey has a DescAttribute and no CalcAttribute.
        /// </summary>
        [CalcAttribute]
        public string primaryKey { get; set; }
        #endregion
        #region 对应父级键值
        /// <summary>
        /// 对应父级键值
        /// </summary>
        [CalcAttribute]
        public string ParentPrimaryKey { get; set; }
        #endregion
        #region 枚举数据源
        /// <summary>
        /// 枚举数据源
        /// </summary>
        [DeriveAttribute("isnull(a.EnumeSql,'')")]
        [DescAttribute("枚举数据源")]
        public string EnumeSql{get;set;}
        #endregion
        #region 显示合计
        /// <summary>
        /// 显示合计
        /// </summary>
        [CalcAttribute]
        [DescAttribute("显示合计")]
        public bool ShowTotal { get; set; }
        #endregion
    }
}
