/*
 * Names a table, its text and value columns, and a where clause string for
 * Rpt_Pr_Query_Dict_DataSource, all held as plain strings.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Rpt_Pr_Query_Dict_DataSource")]
    public class GetRptDictDataSource : StoredProc
    {
        public string TableName;
        public string TextFieldName;
        public string ValueFieldName;
        public string WhereSql;
    }
}
