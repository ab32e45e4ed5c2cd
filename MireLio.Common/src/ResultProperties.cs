/*
 * Pairs an XML row template with the map of names that fill its placeholders, and Default supplies
 * a fresh empty instance.
 */
using System.Collections.Generic;
using MireLio.Common.Enums;

namespace MireLio.Common
{
    /// <summary>
    /// Xml序列化属性
    /// </summary>
    public class ResultProperties
    {
        /// <summary>
        /// 实体属性列表
        /// </summary>
        public IDictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Xml模板
        /// </summary>
        public string Tmeplete { get; set; }

        /// <summary>
        /// 是否具有属性
        /// </summary>
        public bool HsProperty { get; set; }

        /// <summary>
        /// 默认属性
        /// </summary>
        public static ResultProperties Default
        {
            get
            {
                // Every read creates a new object, so changing one returned default cannot affect
                // another, and Properties stays null.
                return new ResultProperties
                {
                    HsProperty = false,
                    Tmeplete = string.Empty
                };
            }
        }
    }
}
