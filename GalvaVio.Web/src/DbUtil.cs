/*
 * Moves data from IDataReader into DataTable and DataRow objects and edits DataTables in memory.
 * Reader contents are copied into tables built from the reader's schema, and the wrapper methods
 * close the reader when they finish. MergeRows folds a new row into an existing row with the same
 * key values by summing chosen columns; FindRepeatedRowIndex does the key lookup. Other members
 * add columns and rows, clone a table while blanking some fields, mark all rows deleted, and write
 * a DataSet or table as XML plus XSD.
 */
using System;
using System.Collections;
using System.Data;
using ZalvoRa.Core;

namespace GalvaVio.Web
{
    /// <summary>
    /// DataExt的补充
    /// </summary>
    public class DbUtil
    {
        /// <summary>
        /// Returns the first column of every row as a string; DBNull becomes "". An empty table
        /// returns an empty array, and a table that has rows needs at least one column.
        /// </summary>
        public static object[] ConertTableToObject(DataTable table)
        {
            object[] strArray = new object[table.Rows.Count];
            for (int i = 0; i < table.Rows.Count; i++)
            {
                strArray[i] = table.Rows[i][0].ToString();
            }
            return strArray;
        }
        /// <summary>
        /// Builds columns from GetSchemaTable's ColumnName and DataType, then copies each record by
        /// ordinal. When there is no schema (a statement that returns no result set), it returns
        /// one row holding RecordsAffected. The reader is not closed here; ConvertTable closes it.
        /// </summary>
        public static DataTable ConvertTableFromReader(System.Data.IDataReader reader )
        {

            //从数据流填充DataTable
            DataTable datatable = new DataTable();
            datatable.Columns.Clear();
            DataTable schematable;
            schematable = reader.GetSchemaTable();
            if (schematable != null)
            {
                for (int i = 0; i < schematable.Rows.Count; i++)
                {
                    DataRow schemaRow = schematable.Rows[i];
                    // Duplicate column names in the result set make Columns.Add throw
                    // DuplicateNameException.
                    DataColumn datacolumn = new DataColumn(
                        (string)schemaRow["ColumnName"], (System.Type)schemaRow["DataType"]);
                    datatable.Columns.Add(datacolumn);
                }
                while (reader.Read())
                {
                    DataRow datarow = datatable.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        datarow[i] = reader.GetValue(i);
                    }
                    datatable.Rows.Add(datarow);
                }
            }
            else
            {
                DataColumn datacolumn = new DataColumn("RowsAffected");
                datatable.Columns.Add(datacolumn);
                DataRow datarow = datatable.NewRow();
                datarow[0] = reader.RecordsAffected;
                datatable.Rows.Add(datarow);
            }

            // AcceptChanges marks the loaded rows Unchanged, so they do not count as Added when
            // changes are collected later.
            datatable.AcceptChanges();
            return datatable;
        }

        /// <summary>
        /// GetRow
        /// </summary>
        public static DataRow GetRow(object source)
        {
            // Accepts a DataRowView, such as an item from a bound DataView, or a DataRow; null
            // returns null and any other type throws.
            if (source == null)
            {
                return null;
            }
            if (source is DataRowView || source is DataRow)
            {
                DataRow row;
                if (source is DataRowView)
                {
                    row = ((DataRowView)source).Row;
                }
                else
                {
                    row = (DataRow)source;
                }
                return row;
            }
            else
            {
                throw new Exception("Cannot Convert To DataRow");
            }
        }

        /// <summary>
        /// ConvertTable
        /// 将回传值作一个转换，确保IDataReader最后一定被关掉！
        /// </summary>
        public static DataTable ConvertTable(System.Data.IDataReader reader )
        {
            // The finally block closes the reader even if copying throws; the exception still
            // propagates.
            DataTable tb = new DataTable();
            try
            {
                tb = ConvertTableFromReader(reader);
            }
            finally
            {
                reader.Close();
            }
            return tb;
        }

        /// <summary>
        /// 转换datareader成DataRow
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        internal static DataRow ConvertRow(IDataReader reader)
        {
            // Reads to the end and builds a fresh table for each record, so it returns the row for
            // the last record, or null when there are no records. The variable row briefly holds
            // schema rows before the data row replaces it.
            DataRow row = null;
            try
            {
                while (reader.Read())
                {

                    DataTable dt = new DataTable();
                    DataTable schematable = reader.GetSchemaTable();
                    for (int i = 0; i < schematable.Rows.Count; i++)
                    {
                        row = schematable.Rows[i];
                        DataColumn datacolumn = new DataColumn(
                            (string)row["ColumnName"], (System.Type)row["DataType"]);
                        dt.Columns.Add(datacolumn);
                    }

                    row = dt.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i);
                    }
                    dt.Rows.Add(row);
                }
            }
            finally
            {
                reader.Close();
            }
            return row;
        }
        /// <summary>
        /// 转换datareader成DataRow数组
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        internal static System.Data.DataRow[] ConvertRows(System.Data.IDataReader reader)
        {
            // GetSchemaTable is used here without a null check, so the reader must return a result
            // set. All returned rows belong to the one table dt.
            ArrayList d = new ArrayList();
            DataRow row = null;
            DataRow[] r = new DataRow[0];
            DataRow datarow = null;
            DataTable dt = new DataTable();
            try
            {
                DataTable schematable = reader.GetSchemaTable();
                for (int i = 0; i < schematable.Rows.Count; i++)
                {
                    row = schematable.Rows[i];
                    DataColumn datacolumn = new DataColumn(
                        (string)row["ColumnName"], (System.Type)row["DataType"]);
                    dt.Columns.Add(datacolumn);
                }

                while (reader.Read())
                {
                    datarow = dt.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        datarow[i] = reader.GetValue(i);
                    }
                    dt.Rows.Add(datarow);
                    d.Add(datarow);
                }
                // AcceptChanges leaves the returned rows in the Unchanged state.
                dt.AcceptChanges();
                // The ArrayList is copied into a typed array; a reader with no records gives a
                // zero-length array, not null.
                r = new DataRow[d.Count];
                for (int i = 0; i < d.Count; i++)
                {
                    r[i] = (DataRow)d[i];
                }
            }
            finally
            {
                reader.Close();
            }
            return r;
        }

        public static void AddColumn(DataTable dt, string columnName, Type columnType)
        {
            DataColumn datacolumn = new DataColumn(columnName, columnType);
            dt.Columns.Add(datacolumn);
        }
        /// <summary>
        /// expr is a DataColumn expression that the table evaluates, for example "Price * Qty"; the
        /// column's value is computed rather than stored.
        /// </summary>
        public static void AddCalcColumn(DataTable dt, string columnName, Type columnType, string expr)
        {
            DataColumn datacolumn = new DataColumn(columnName, columnType);
            datacolumn.Expression = expr;
            dt.Columns.Add(datacolumn);
        }

        /// <summary>
        /// The row is added before it is returned, so values the caller sets change a row that is
        /// already in the table.
        /// </summary>
        public static DataRow AddRow(DataTable dt)
        {
            DataRow datarow = dt.NewRow();
            dt.Rows.Add(datarow);
            return datarow;
        }

        /* 返回克隆的新表，但是部分字段会被清空 */
        public static DataTable CopyTable(DataTable dtSrc, string[] clearFields)
        {
            // Clone copies only the schema. Each row is then rebuilt, writing DBNull into every
            // column for which Common.InStrs returns true against clearFields.
            DataTable dtDest = dtSrc.Clone();
            foreach (DataRow row in dtSrc.Rows)
            {
                DataRow newRow = dtDest.NewRow();
                foreach (DataColumn column in dtSrc.Columns)
                {
                    if (Common.InStrs(column.ColumnName, clearFields))
                    {
                        newRow[column.ColumnName] = DBNull.Value;
                    }
                    else
                    {
                        newRow[column.ColumnName] = row[column.ColumnName];
                    }
                }

                // The new rows are in the Added state.
                dtDest.Rows.Add(newRow);
            }

            return dtDest;
        }

        public static void DeleteAll(DataTable table)
        {
            // Iterates backwards because Delete removes Added rows from the collection at once,
            // which would shift later indexes; other rows are only marked Deleted until
            // AcceptChanges.
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                table.Rows[i].Delete();
            }
        }

        /// <summary>
        /// 写入整个 DataSet 的 XML 和 XSD 架构.
        /// </summary>
        public static void SaveSchemaAndXml(DataSet ds, string projName, string itemName)
        {
            // The files go under a fixed folder on drive D named after projName, as itemName.xml
            // and itemName.xsd; the folder must already exist or the writes throw.
            string appDir = @"D:\ReportCenter\" + projName;
            string xsdPath = System.IO.Path.Combine(appDir, itemName + ".xsd");
            string xmlPath = System.IO.Path.Combine(appDir, itemName + ".xml");
            ds.WriteXml(xmlPath);
            ds.WriteXmlSchema(xsdPath);
        }
        public static void SaveSchemaAndXml(System.Data.DataTable dt, string projName, string itemName)
        {
            // The table is renamed "detail" before writing, and the caller's table keeps that name
            // afterwards.
            dt.TableName = "detail";
            string appDir = @"D:\ReportCenter\" + projName;
            string xsdPath = System.IO.Path.Combine(appDir, itemName + ".xsd");
            string xmlPath = System.IO.Path.Combine(appDir, itemName + ".xml");
            dt.WriteXml(xmlPath);
            dt.WriteXmlSchema(xsdPath);
        }

        /// <summary>
        ///合并dt行数据到dt。因水印/消耗材料等原因，可以选择合并相同用料
        ///需要指定主键列以便判断是否为相同行，根据cols确定哪些列是需要求和的
        /// </summary>
        /// <remarks>
        /// 如果要插入的dt是新建的dt，其Column==null，则需要先制作好dt结构
        /// </remarks>
        /// <param name="dt">待插入的表（如果已有相同行，则会将某些列数据相加并覆盖到旧行）</param>
        /// <param name="newRow">新建行</param>
        /// <param name="pkColName">主键（可以取多个列名）</param>
        /// <param name="cols">需要合并的列（数字类型列）</param>
        /// <returns>如果原有重复行将原始行返回，否则返回null</returns>
        public static DataRow MergeRowsByMergeFlag
            (DataTable dt, DataRow newRow, string pkColName, string cols, bool MergeFlag)
        {
            // With MergeFlag false, the row is always appended and returned itself; with true,
            // MergeRows returns the existing row or null.
            if (MergeFlag)
            {
                return MergeRows(dt, newRow, pkColName, cols);
            }
            else
            {
                dt.Rows.Add(newRow);
                return newRow;
            }
        }
        public static DataRow MergeRows(DataTable dt, DataRow newRow, string pkColName, string cols)
        {
            // When no other non-deleted row has equal key values, newRow is appended and null is
            // returned; otherwise the existing row is updated and returned.
            int repeatedRowIndex = -1;
            if (Common.IsEmpty(pkColName))
            {
                throw new ArgumentException("主键列名pkColName不允许为空。");
            }
            repeatedRowIndex = FindRepeatedRowIndex(dt, pkColName, newRow);

            if (repeatedRowIndex < 0)
            {
                dt.Rows.Add(newRow);
            }
            else
            {
                // cols is comma-separated; empty names are skipped and unknown names throw.
                // Columns summed before a throw keep their new values.
                string[] colArr = cols.Split(new char[] { ',' });
                foreach (string colName in colArr)
                {
                    if (Common.IsEmpty(colName))
                    {
                        continue;
                    }
                    if (!dt.Columns.Contains(colName))
                    {
                        throw new ArgumentException("传入dt中未找到合并列" + colName);
                    }
                    double? result = null;
                    // Both values go through Common.VarToFloat, and their sum overwrites the
                    // existing row's value.
                    result = Common.VarToFloat(dt.Rows[repeatedRowIndex][colName])
                       + Common.VarToFloat(newRow[colName]);

                    dt.Rows[repeatedRowIndex][colName] = result;
                }
                // In this branch newRow is never added to dt; only its values are folded into the
                // existing row.
                newRow.RejectChanges();
            }

            if (repeatedRowIndex >= 0)
            {
                return dt.Rows[repeatedRowIndex];
            }
            return null;
        }
        /// <summary>
        /// 找到与activeRow具有相同主键列（可多个）的行
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="pkColName"></param>
        /// <param name="activeRow"></param>
        /// <returns></returns>
        private static int FindRepeatedRowIndex(DataTable dt, string pkColName, DataRow activeRow)
        {
            // rowIndex counts every row, deleted ones included, so it stays a valid index into
            // dt.Rows. Deleted rows and activeRow itself are skipped.
            bool foundRow = false;
            int rowIndex = -1;
            foreach (DataRow dr in dt.Rows)
            {
                rowIndex++;
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                if (activeRow == dr)
                {
                    continue;
                }

                bool foundPkCols = true;
                // Each comma-separated key column is compared as a string: pkColName "Code,Color"
                // needs both columns to match.
                foreach (string pkName in pkColName.Split(new char[] { ',' }))
                {
                    if (Common.VarToStr(dr[pkName]) != Common.VarToStr(Common.VarToStr(activeRow[pkName])))
                    {
                        foundPkCols = false;
                        break;
                    }
                }

                if (foundPkCols)
                {
                    foundRow = true;
                    break;
                }
            }

            if (!foundRow)
            {
                return -1;
            }
            else
            {
                return rowIndex;
            }
        }
    }
}
