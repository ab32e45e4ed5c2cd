/*
 * Business layer for operator monthly sales plans, passing operator, month and date-range
 * arguments through to OperatorMonthSalesPlanDao. Row results come back in two forms:
 * Session.ListFromFree maps them into OperatorMonthSalesPlan entities, and ConvertTableFromReader
 * copies a data reader into a DataTable. IsExistPlan checks for a clash before a plan is saved for
 * an operator and month.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;

using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Model.Analysis;
using PelmeRa.Dal.Analysis;
using PelmeRa.Bll.SysManagement;
using System.Data;
using System.Data.Common;

namespace PelmeRa.Bll.Analysis
{
    public class OperatorMonthSalesPlanBiz : EntityBiz<OperatorMonthSalesPlanBiz, OperatorMonthSalesPlan>
    {
        public virtual List<OperatorMonthSalesPlan> ListKeyMonth(string Month)
        {
            return Session.ListFromFree<OperatorMonthSalesPlan>(Get<OperatorMonthSalesPlanDao>().ListKeyMonth(Month));
        }

        public virtual void DeleteOperatorMonthSalesPlan(string OperatorId, string MonthYear)
        {
            Get<OperatorMonthSalesPlanDao>().Delete(OperatorId, MonthYear);
        }
        public virtual void DeleteOperatorMonthSalesPlans(string MonthYear)
        {
            Get<OperatorMonthSalesPlanDao>().Deletes(MonthYear); 
        }

        /// <summary>
        /// The range arrives as separate year and month strings and goes to the DAO unchanged;
        /// ListFromFree maps the returned rows to entities.
        /// </summary>
        public virtual List<OperatorMonthSalesPlan> ListBySqlParams(string ddl_FromYear, string ddl_FromMonth, string ddl_ToYear, string ddl_ToMonth)
        {
            return Session.ListFromFree<OperatorMonthSalesPlan>(Get<OperatorMonthSalesPlanDao>().listByParamsD(ddl_FromYear, ddl_FromMonth, ddl_ToYear, ddl_ToMonth));
        }

        /// <summary>
        /// True when a different plan already exists for this operator and month. FlowIds are
        /// compared as numbers to 4 decimals, so the record being edited (matching id) does not
        /// count. A plan with FlowId 0 or less is ignored.
        /// </summary>
        public virtual bool IsExistPlan(int id, string OperatorId, string monthYear)
        {
            OperatorId = BaseUtil.VarToStr(OperatorId);
            monthYear = BaseUtil.VarToStr(monthYear);
            // SearchBy takes field names joined by ';' and the values in the same order, so
            // OperatorId matches the first name and monthYear the second.
            OperatorMonthSalesPlan plan = Session.SearchBy<OperatorMonthSalesPlan>(OperatorMonthSalesPlan.fld.OperatorId.Name + ";" + OperatorMonthSalesPlan.fld.MonthYear.Name, OperatorId, monthYear);
            // Example: an existing plan with FlowId 15 checked against id 15 gives false, since it
            // is the same record; checked against id 0 for a new plan, it gives true.
            return (plan != null)
                && BaseUtil.VarToFloat(plan.FlowId) > 0
                && !BaseUtil.Dequal(BaseUtil.VarToFloat(plan.FlowId), BaseUtil.VarToFloat(id), 4);
        }

        public virtual DataTable ListForTree(string where = "")
        {
            // The reader is disposed by this using block, so ConvertTableFromReader must finish
            // reading every row before it returns.
            using (IDataReader reader = Get<OperatorMonthSalesPlanDao>().ListForTree(where))
            {
                return ConvertTableFromReader(reader);
            }
        }

        /// <summary>
        /// Copies the reader's columns and rows into a DataTable. A reader with no schema, meaning
        /// no result set, gives a single "RowsAffected" row instead. AcceptChanges marks all rows
        /// unchanged. The reader is not closed here.
        /// </summary>
        public static DataTable ConvertTableFromReader(IDataReader reader)
        {
            DataTable table = new DataTable();
            table.Columns.Clear();
            DataTable schemaTable = reader.GetSchemaTable();
            if (schemaTable != null)
            {
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    DataRow row = schemaTable.Rows[i];
                    // Each schema row describes one result column, so table columns are added in
                    // reader ordinal order and index j below fills the matching column.
                    DataColumn column = new DataColumn((string)row["ColumnName"], (Type)row["DataType"]);
                    table.Columns.Add(column);
                }
                while (reader.Read())
                {
                    DataRow row2 = table.NewRow();
                    for (int j = 0; j < reader.FieldCount; j++)
                    {
                        // GetValue returns DBNull for SQL nulls, and the DataRow stores that as a
                        // null cell.
                        row2[j] = reader.GetValue(j);
                    }
                    table.Rows.Add(row2);
                }
            }
            else
            {
                DataColumn column2 = new DataColumn("RowsAffected");
                table.Columns.Add(column2);
                DataRow row3 = table.NewRow();
                // When there is no result set, RecordsAffected is the only information the reader
                // has left to give.
                row3[0] = reader.RecordsAffected;
                table.Rows.Add(row3);
            }
            table.AcceptChanges();
            return table;
        }

        public virtual DataTable ListAllBySqlParams(IPagerInfo Pager, string BranchId, string SaleMan, string Month, string BengDate, string EenDate, DataTableRef tableRef = null)
        {
            // Pager and tableRef are handed to the DAO unchanged, and the reader it returns is
            // converted the same way as in ListForTree.
            using (IDataReader reader = Get<OperatorMonthSalesPlanDao>().ListAllBySqlParams(Pager, BranchId, SaleMan, Month, BengDate, EenDate, tableRef))
            {
                return ConvertTableFromReader(reader);
            }
        }

        public virtual void UpdateSalesPlan(OperatorMonthSalesPlan OperatorMonth, string FlowId)
        {
            // Only OperatorId, MonthYear and SalesTarget are read from the entity. FlowId is
            // supplied separately by the caller.
            Get<OperatorMonthSalesPlanDao>().UpdateSalesPlan(OperatorMonth.OperatorId, OperatorMonth.MonthYear, OperatorMonth.SalesTarget, FlowId);
        }

        /// <summary>
        /// 判断是否存在该营业员的月销售计划
        /// </summary>
        /// <param name="operatorId">营业员编码</param>
        /// <param name="yearMonth">年月</param>
        /// <returns></returns>
        public virtual bool SelectOperatorMonthSalesPlan(string operatorId,string yearMonth)
        {
            // The DAO's answer is returned as is, with no trimming of the inputs, unlike
            // IsExistPlan.
            return Get<OperatorMonthSalesPlanDao>().SelectOperatorMonthSalesPlan(operatorId, yearMonth);
            
        }
    }
}
