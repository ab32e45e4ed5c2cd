/*
 * Turns an enum value into the text of the DescriptionAttribute on its matching field, falling
 * back to the value's name.
 */
namespace ZalvoRa.Core
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// 枚举工具
    /// </summary>
    public static partial class EnumUtil
    {
        /// <summary>
        /// 取枚举值的 Description 文本；没有时返回枚举名
        /// </summary>
        public static string GetDescription(Enum value)
        {
            // A value with no single named member, such as an undefined number, has a ToString
            // matching no field, so field is null and that text is returned.
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            DescriptionAttribute attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr == null ? value.ToString() : attr.Description;
        }
    }
}
