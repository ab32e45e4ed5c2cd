/*
 * Finds the DescriptionAttribute text of an enum value by looking through the public static fields
 * of its enum type.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace TellaVan.Model
{
    /// <summary>
    /// 枚举工具
    /// </summary>
    public static class EnumUtil
    {
        /// <summary>
        /// 取枚举值的 Description 文本；没有时返回枚举名
        /// </summary>
        public static string GetDescription(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Aliases that share a number are each tried, so CustStatus 0 returns the text on
                // TempAuth even though the alias Tried has no description.
                if (Equals(field.GetValue(null), value))
                {
                    DescriptionAttribute attr = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            // Reached when no matching field has a description, for example a number that no
            // member defines, which is returned as digits.
            return value.ToString();
        }
    }
}
