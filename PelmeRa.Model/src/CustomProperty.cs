/*
 * Describes a user-defined field kept in table CustomProperty: its name, target table, type,
 * length, nullability and default. Rows load in OrderNum order, and Value is filled from a
 * constant SQL expression, not from a stored column.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("CustomProperty")]
    [Desc("自定义属性")]
    [OrderBy(" a.OrderNum ")]
    public class CustomProperty : Entity
    {
        [PK]
        [Desc("Id")]
        public string Id { get; set; }
        [Desc("名称")]
        public string Name { get; set; }
        [Desc("表名")]
        public string TableName { get; set; }
        [Desc("长度")]
        public int MaxLength { get; set; }
        /// <summary>
        /// IsNullAble is an int, not a CharBool bool.
        /// </summary>
        [Desc("是否为空")]
        public int IsNullAble { get; set; }
        [Desc("类型")]
        public string DataType { get; set; }
        [Desc("默认值")]
        public string DefaultValue { get; set; }
        [Desc("排序")]
        public int OrderNum { get; set; }
        /// <summary>
        /// Derive takes a SQL literal, so every loaded row starts with the same constant in Value
        /// until code sets it.
        /// </summary>
        [Desc("值")]
        [Derive(" '' ")]
        public string Value { get; set; }
    }
}
