/*
 * Holds the description of one sheet column, as listed by each import class in ColHeaderList.
 */
using System;

namespace PelmeRa.Web.Import
{
    public class ImportToolExcelColumn
    {
        public string ColumnName { get; set; }

        public string ColumnNameEng { get; set; }

        public bool ColumnState { get; set; }

        public string ColumnType { get; set; }

        public int ColumnLength { get; set; }

        public bool ColumnHide { get; set; }

        /// <summary>
        /// None of the column lists shown set Min, Max or RegexExpression, so these stay null
        /// there.
        /// </summary>
        public Double? Min;

        public Double? Max;

        public string RegexExpression;
    }
}
