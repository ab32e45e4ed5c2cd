namespace ZalvoRa.Core
{
    using System;
    using System.Data;
    using System.IO;

    /// <summary>
    /// DataTable 工具类：读取器转表、合并行、列求和。
    /// </summary>
    public class DbUtil
    {
        /// <summary>
        /// Reads every row of reader into a new table with the reader's columns. A reader with no
        /// result set gives one "RowsAffected" row.
        /// </summary>
        public static DataTable ConvertTableFromReader(IDataReader reader)
        {
            DataTable table = new DataTable();
            DataTable schema = reader.GetSchemaTable();
            if (schema != null)
            {
                foreach (DataRow col in schema.Rows)
                {
                    table.Columns.Add(new DataColumn((string)col["ColumnName"], (Type)col["DataType"]));
                }

                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i);
                    }

                    table.Rows.Add(row);
                }
            }
            else
            {
                table.Columns.Add(new DataColumn("RowsAffected"));
                DataRow row = table.NewRow();
                row[0] = reader.RecordsAffected;
                table.Rows.Add(row);
            }

            table.AcceptChanges();
            return table;
        }

        /// <summary>ConvertTableFromReader, then closes the reader whatever happens.</summary>
        public static DataTable ConvertTable(IDataReader reader)
        {
            try
            {
                return ConvertTableFromReader(reader);
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>Marks every row deleted.</summary>
        public static void DeleteAll(DataTable table)
        {
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                table.Rows[i].Delete();
            }
        }

        /// <summary>写入整个 DataSet 的 XML 和 XSD 架构到报表中心目录。</summary>
        public static void SaveSchemaAndXml(DataSet ds, string projName, string itemName)
        {
            string appDir = @"D:\ReportCenter\" + projName;
            ds.WriteXml(Path.Combine(appDir, itemName + ".xml"));
            ds.WriteXmlSchema(Path.Combine(appDir, itemName + ".xsd"));
        }

        /// <summary>MergeRows when mergeFlag is set, else newRow is simply added.</summary>
        public static DataRow MergeRowsByMergeFlag(DataTable dt, DataRow newRow, string pkColName, string cols, bool mergeFlag)
        {
            if (!mergeFlag)
            {
                dt.Rows.Add(newRow);
                return newRow;
            }

            return MergeRows(dt, newRow, pkColName, cols);
        }

        /// <summary>
        /// 合并行：a row of dt whose key columns (pkColName, comma-separated) equal newRow's takes
        /// the sum of the numeric cols (comma-separated) and newRow is dropped; with no such row
        /// newRow is added. Returns the row merged into, or null when newRow was added.
        /// </summary>
        public static DataRow MergeRows(DataTable dt, DataRow newRow, string pkColName, string cols)
        {
            if (BaseUtil.IsEmpty(pkColName))
            {
                throw new ArgumentException("主键列名pkColName不允许为空。");
            }

            DataRow found = null;
            foreach (DataRow dr in dt.Rows)
            {
                if (dr.RowState == DataRowState.Deleted || dr == newRow)
                {
                    continue;
                }

                bool same = true;
                foreach (string pk in pkColName.Split(','))
                {
                    if (BaseUtil.VarToStr(dr[pk]) != BaseUtil.VarToStr(newRow[pk]))
                    {
                        same = false;
                        break;
                    }
                }

                if (same)
                {
                    found = dr;
                    break;
                }
            }

            if (found == null)
            {
                dt.Rows.Add(newRow);
                return null;
            }

            foreach (string col in (cols ?? "").Split(','))
            {
                if (BaseUtil.IsEmpty(col))
                {
                    continue;
                }

                if (!dt.Columns.Contains(col))
                {
                    throw new ArgumentException("传入dt中未找到合并列" + col);
                }

                found[col] = BaseUtil.VarToFloat(found[col]) + BaseUtil.VarToFloat(newRow[col]);
            }

            newRow.RejectChanges();
            return found;
        }

        /// <summary>
        /// Sum over the rows of the expression format makes of colName ("{0}" is the column
        /// itself); 0 for no rows.
        /// </summary>
        public static double SumTable(DataTable dt, string format, string colName)
        {
            object sum = dt.Compute("Sum(" + string.Format(format, colName) + ")", "");
            return BaseUtil.VarToFloat(sum);
        }
    }
}
