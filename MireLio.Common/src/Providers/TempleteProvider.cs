/*
 * Builds the XML row templates used for serialization. Each SerializableType maps to a
 * ResultProperties whose template holds one element per mapped name around a #name# placeholder,
 * and whose Properties dictionary tells the serializer which source value fills each placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MireLio.Common.Enums;

namespace MireLio.Common.Providers
{
    /// <summary>
    /// Xml序列化参数提供者
    /// </summary>
    public static class TempleteProvider
    {
        /// <summary>
        /// 根据序列化类型获取具体模板
        /// </summary>
        /// <param name="type">序列化类型编号</param>
        /// <returns></returns>
        public static ResultProperties GetTmpleteByType(SerializableType type)
        {
            switch (type)
            {
                case SerializableType.ItemBrandEntity:
                    {
                        return ConfigItemBrandEntityTemplete();
                    }

                // Types without a template get an instance with neither Properties nor Tmeplete
                // set.
                default:
                    {
                        return new ResultProperties();
                    }
            }
        }

        /// <summary>
        /// 根据特殊属性名称集合输出模板信息
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        private static string GetTemplete(ICollection<string> properties, string begin, string end)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(begin);

            foreach (string name in properties)
            {
                // Each name becomes an element holding its own placeholder. With begin <X>, end
                // </X> and names Id, Name, the result is <X><Id>#Id#</Id><Name>#Name#</Name></X>,
                // in the collection's enumeration order.
                builder.Append(string.Format("<{0}>#{0}#</{0}>", name));
            }

            builder.Append(end);

            return builder.ToString();
        }

        /// <summary>
        /// 商品品牌查询结果模板
        /// </summary>
        /// <returns></returns>
        public static ResultProperties ConfigItemBrandEntityTemplete()
        {
            ResultProperties result = new ResultProperties();

            IDictionary<string, string> properties = new Dictionary<string, string>();
            // Keys name the placeholders and entity properties; values name the data columns or
            // entity properties that are read. Here each name maps to itself.
            properties["Id"] = "Id";
            properties["Name"] = "Name";
            properties["CommType"] = "CommType";


            string begin = "<ItemBrand_INFO>";
            string end = "</ItemBrand_INFO>";

            result.Properties = properties;
            result.Tmeplete = GetTemplete(properties.Keys, begin, end);

            return result;
        }
    }
}
