/*
 * Converts between ADO.NET data and entities or XML text. The template-driven paths fetch a
 * ResultProperties from TempleteProvider and fill its #name# placeholders once per row or entity
 * with XML-escaped values. They then concatenate the results into the REP_RESULT element of a DATA
 * document. The entity paths create a TEntity per row and set its properties through reflection,
 * passing each value through TranslateValue so database nulls become type defaults and a column
 * named isdel is inverted. ToDataSet and the params overload of ToEntity instead produce
 * plain-text dumps of tables or objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MireLio.Common.Enums;
using MireLio.Common.Providers;
using Quanerel.Core;

namespace MireLio.Common
{
    /// <summary>
    /// [静态对象]将数据实体输出为Xml文本
    /// </summary>
    public static class XmlSendResult
    {
        /// <summary>
        /// A fixed response document: the XML declaration, a DATA root and a REP_RESULT element
        /// whose only content is the #Content# placeholder, matching the values in XmlKeys.
        /// </summary>
        private static string _XmlStringTemplete = string.Format("{0}<{1}><{2}>{3}</{2}></{1}>", "<?xml version=\"1.0\" encoding=\"utf-8\" ?>", "DATA", "REP_RESULT", "#Content#");

        /// <summary>
        /// 将Xml字符串输出
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private static string ToXmlString(string content)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_XmlStringTemplete);
            // The content goes in unescaped, since it is already XML built from escaped values. An
            // empty string yields an empty REP_RESULT element.
            builder.Replace("#Content#", content);

            return builder.ToString();
        }

        /// <summary>
        /// 按序列化类型将数据表输出为Xml文本
        /// </summary>
        /// <param name="type">序列化类型</param>
        /// <param name="data">数据表</param>
        /// <returns>Xml文本</returns>
        public static string ToXmlString(SerializableType type, DataTable data)
        {
            // One template is fetched per call and reused for every row, so each row becomes one
            // copy of the template element, in table order.
            ResultProperties property = TempleteProvider.GetTmpleteByType(type);

            StringBuilder builder = new StringBuilder();

            foreach (DataRow row in data.Rows)
            {
                builder.Append(SerializableToXML(property, row));
            }

            // The concatenated row elements become the REP_RESULT content of the single response
            // document.
            return ToXmlString(builder.ToString());
        }

        /// <summary>
        /// 按序列化类型将数据集的第一个数据表转为实体列表
        /// </summary>
        /// <param name="type">序列化类型</param>
        /// <param name="dsData">数据集</param>
        /// <returns>实体列表</returns>
        public static List<TEntity> ToEntityList<TEntity>(SerializableType type, DataSet dsData) where TEntity : class
        {
            List<TEntity> list = new List<TEntity>();

            // A null set, or one with no tables, gives an empty list rather than an error.
            if (dsData == null
               || dsData.Tables == null
               || dsData.Tables.Count <= 0
               )
            {
                return list;
            }

            // Only the first table is converted; any further tables in the set are ignored.
            DataTable data = dsData.Tables[0];

            ResultProperties property = TempleteProvider.GetTmpleteByType(type);

            foreach (DataRow row in data.Rows)
            {
                list.Add(ToEntity<TEntity>(property, row));
            }

            return list;
        }

        /// <summary>
        /// 按序列化类型将数据表转为实体列表
        /// </summary>
        /// <param name="type">序列化类型</param>
        /// <param name="dtData">数据表</param>
        /// <returns>实体列表</returns>
        public static List<TEntity> ToEntityList<TEntity>(SerializableType type, DataTable dtData) where TEntity : class
        {
            List<TEntity> list = new List<TEntity>();

            // A null table, or one without rows, gives an empty list.
            if (dtData == null
               || dtData.Rows == null
               || dtData.Rows.Count <= 0
               )
            {
                return list;
            }

            DataTable data = dtData;

            ResultProperties property = TempleteProvider.GetTmpleteByType(type);

            foreach (DataRow row in data.Rows)
            {
                list.Add(ToEntity<TEntity>(property, row));
            }

            return list;
        }

        /// <summary>
        /// 按列名将数据表转为实体列表
        /// </summary>
        /// <param name="dtMaster">数据表</param>
        /// <returns>实体列表</returns>
        public static List<TEntity> ToEntityList<TEntity>(DataTable dtMaster) where TEntity : class
        {
            List<TEntity> list = new List<TEntity>();

            if (dtMaster == null
               || dtMaster.Rows == null
               || dtMaster.Rows.Count <= 0
               )
            {
                return list;
            }

            DataTable data = dtMaster;
            // Unlike the template overloads, properties are matched to this table's own column
            // names, so no SerializableType is needed.
            foreach (DataRow row in data.Rows)
            {
                list.Add(ToEntity<TEntity>(row));
            }

            return list;
        }

        /// <summary>
        /// 按序列化类型将实体列表输出为Xml文本
        /// </summary>
        /// <param name="type">序列化类型</param>
        /// <param name="list">实体列表</param>
        /// <returns>Xml文本</returns>
        public static string ToXmlString<TEntity>(SerializableType type, List<TEntity> list) where TEntity : class
        {
            // Gives the same output shape as the DataTable overload, but values come from the
            // entity properties named by the template's Properties values.
            ResultProperties property = TempleteProvider.GetTmpleteByType(type);

            StringBuilder builder = new StringBuilder();

            foreach (TEntity item in list)
            {
                builder.Append(SerializableToXML<TEntity>(property, item));
            }

            return ToXmlString(builder.ToString());
        }

        /// <summary>
        /// 数据行序列化为Xml
        /// </summary>
        /// <param name="property"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private static string SerializableToXML(ResultProperties property, DataRow row)
        {
            // Each pass replaces the key's #key# placeholder in this row's copy of the template
            // with the escaped text of the column named by the key's value. A DBNull cell becomes
            // an empty string through its ToString. For Name holding A&B, #Name# becomes A&amp;B.
            StringBuilder builder = new StringBuilder(property.Tmeplete);

            foreach (string key in property.Properties.Keys)
            {
                string value = (row[property.Properties[key]] == null ? string.Empty : row[property.Properties[key]].ToString());
                builder.Replace(string.Format("#{0}#", key), System.Security.SecurityElement.Escape(value));
            }
            return builder.ToString();
        }

        /// <summary>
        /// 输出数据表信息
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string ToDataSet(DataSet ds)
        {
            // Builds a readable dump: a dashed header per table, then each row between two lines
            // of asterisks with one column=value line per column. A null set gives an empty
            // string.
            StringBuilder builder = new StringBuilder();

            if (ds != null)
            {
                foreach (DataTable table in ds.Tables)
                {
                    builder.Append(string.Format("----------------# {0} #----------------\r\n", table.TableName));

                    foreach (DataRow row in table.Rows)
                    {
                        builder.Append(string.Format("**********************************************\r\n"));

                        foreach (DataColumn column in table.Columns)
                        {
                            builder.Append(string.Format("{0}={1}\r\n", column.ColumnName, BaseUtil.VarToStr(row[column.ColumnName])));
                        }

                        builder.Append(string.Format("**********************************************\r\n"));
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// 实体序列化为XML
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="property"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private static string SerializableToXML<TEntity>(ResultProperties property, TEntity item) where TEntity : class
        {
            // Here the dictionary value names a public property of TEntity. A null property value
            // fills the placeholder with an empty string; any other value is escaped from its
            // ToString text.
            Type type = typeof(TEntity);
            StringBuilder builder = new StringBuilder(property.Tmeplete);

            foreach (string key in property.Properties.Keys)
            {
                System.Reflection.PropertyInfo info = type.GetProperty(property.Properties[key]);
                object value = info.GetValue(item, null);
                builder.Replace(string.Format("#{0}#", key), value == null ? string.Empty : System.Security.SecurityElement.Escape(value.ToString()));
            }

            return builder.ToString();
        }

        /// <summary>
        /// 数据行转型为实体
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="property"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private static TEntity ToEntity<TEntity>(ResultProperties property, DataRow row) where TEntity : class
        {
            Type type = typeof(TEntity);
            // Activator.CreateInstance<TEntity> needs a public parameterless constructor on
            // TEntity.
            TEntity item = Activator.CreateInstance<TEntity>();

            foreach (string key in property.Properties.Keys)
            {
                // The key names the entity property to set and the dictionary value names the
                // column to read, so the two may differ.
                System.Reflection.PropertyInfo info = type.GetProperty(key);
                object value = TranslateValue(info.PropertyType, row[property.Properties[key]]);
                // A property named isdel, in any letter case, is stored inverted. A converted
                // value whose VarToStr text is 1 becomes 0, and anything else becomes 1, each
                // converted again to the property type. So a column value of 1 gives 0, and 0
                // gives 1.
                if (BaseUtil.VarToStr(key).ToLower() == "isdel")
                {
                    if (BaseUtil.VarToStr(value) == "1")
                        value = TranslateValue(info.PropertyType, 0);

                    else value = TranslateValue(info.PropertyType, 1);
                }

                info.SetValue(item, value, null);
            }

            return item;
        }

        /// <summary>
        /// 数据行转型为实体
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="row"></param>
        /// <returns></returns>
        private static TEntity ToEntity<TEntity>(DataRow row) where TEntity : class
        {
            Type type = typeof(TEntity);
            TEntity item = Activator.CreateInstance<TEntity>();

            // Every column is tried against a public property of the same name. Columns with no
            // such property are skipped, so extra columns are harmless.
            foreach (DataColumn column in row.Table.Columns)
            {
                System.Reflection.PropertyInfo info = type.GetProperty(column.ColumnName);

                if (info == null)
                    continue;

                // Byte array columns bypass TranslateValue: a DBNull cell sets the property to
                // null, and any other cell is cast straight to a byte array.
                if (column.DataType != typeof(Byte[]))
                {
                    object value = TranslateValue(info.PropertyType, row[column.ColumnName]);

                    // Applies the same isdel inversion as the template overload, matched here on
                    // the column name.
                    if (BaseUtil.VarToStr(column.ColumnName).ToLower() == "isdel")
                    {
                        if (BaseUtil.VarToStr(value) == "1")
                            value = TranslateValue(info.PropertyType, 0);

                        else value = TranslateValue(info.PropertyType, 1);
                    }
                    info.SetValue(item, value, null);
                }
                else
                {
                    Byte[] bytes = null;
                    if (!(row[column.ColumnName] is System.DBNull))
                        bytes = TranslateValue(row[column.ColumnName]);
                    info.SetValue(item, bytes, null);
                }
            }

            return item;
        }

        /// <summary>
        /// 实体属性输出为文本
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string ToEntity<TEntity>(params TEntity[] items) where TEntity : class
        {
            // Writes the type's full name once as a header, then each item between lines of
            // asterisks with one name=value line per public property. Values pass through
            // TranslateValue, so a null string property prints as an empty value. A null items
            // array gives an empty string, while an empty array still gives the header.
            Type type = typeof(TEntity);
            StringBuilder builder = new StringBuilder();

            if (items != null)
            {
                builder.Append(string.Format("----------------# {0} #----------------\r\n", type.FullName));
                foreach (TEntity item in items)
                {
                    builder.Append(string.Format("**********************************************\r\n"));
                    foreach (System.Reflection.PropertyInfo info in type.GetProperties())
                    {
                        object value = TranslateValue(info.PropertyType, info.GetValue(item, null));
                        builder.Append(string.Format("{0}={1}\r\n", info.Name, value));
                    }
                    builder.Append(string.Format("**********************************************\r\n"));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// 值转型
        /// </summary>
        /// <param name="valueType">值类型</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        private static object TranslateValue(Type valueType, object value)
        {
            // Chooses a conversion by the exact target type. DBNull and null become an empty
            // string, 0, or 1 January 1900 for the non-nullable types, and null for the nullable
            // ones. Other values go through the matching Convert method, which throws on text it
            // cannot parse. Booleans read VarToStr text N and 0 as false and Y and 1 as true, and
            // pass anything else to Convert.ToBoolean, so True parses but abc throws.
            if (valueType == typeof(string))
                return value == DBNull.Value || value == null ? string.Empty : Convert.ToString(value);

            else if (valueType == typeof(Double))
                return value == DBNull.Value || value == null ? 0D : Convert.ToDouble(value);

            else if (valueType == typeof(Decimal))
                return value == DBNull.Value || value == null ? 0 : Convert.ToDecimal(value);

            else if (valueType == typeof(int))
                return value == DBNull.Value || value == null ? 0 : Convert.ToInt32(value);

            else if (valueType == typeof(bool))
                return value != DBNull.Value 
                    && value != null
                    && BaseUtil.VarToStr(value) != "N"
                    && (BaseUtil.VarToStr(value) == "Y" 
                    || (BaseUtil.VarToStr(value) != "0" 
                    && (BaseUtil.VarToStr(value) == "1" 
                    || Convert.ToBoolean(value))));

            else if (valueType == typeof(DateTime))
                return value == DBNull.Value || value == null ? new DateTime(1900, 1, 1, 0, 0, 0) : Convert.ToDateTime(value);

            else if (valueType == typeof(Byte))
                return value == DBNull.Value || value == null ? (byte)0 : Convert.ToByte(value);

            else if (valueType == typeof(double?))
                return value == DBNull.Value || value == null ? (double?)null : Convert.ToDouble(value);

            else if (valueType == typeof(Decimal?))
                return value == DBNull.Value || value == null ? (Decimal?)null : Convert.ToDecimal(value);

            else if (valueType == typeof(int?))
                return value == DBNull.Value || value == null ? (int?)null : Convert.ToInt32(value);

            else if (valueType == typeof(bool?))
                return value == DBNull.Value || value == null ? (bool?)null
                    : BaseUtil.VarToStr(value) != "N"
                    && (BaseUtil.VarToStr(value) == "Y"
                    || (BaseUtil.VarToStr(value) != "0"
                    && (BaseUtil.VarToStr(value) == "1"
                    || Convert.ToBoolean(value))));

            else if (valueType == typeof(DateTime?))
                return value == DBNull.Value || value == null ? (DateTime?)null : Convert.ToDateTime(value);

            else if (valueType == typeof(Byte?))
                return value == DBNull.Value || value == null ? (Byte?)null : Convert.ToByte(value);

            // Any other target type, such as long or Guid, receives the value unchanged, including
            // a DBNull.
            return value;
        }

        /// <summary>
        /// Var转为Bytes
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static Byte[] TranslateValue(object value)
        {
            // This is a plain cast: a byte array passes through, and any other value throws
            // InvalidCastException.
            return (Byte[])value;
        }
    }
}
