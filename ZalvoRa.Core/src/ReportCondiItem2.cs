namespace ZalvoRa.Core
{
    /// <summary>
    /// 列过滤条件：one column filter sent by a list page. FilterKey (else ParamName) names the
    /// entity field; GetSqlColumnFilter puts the field's SQL expression into ParamName.
    /// </summary>
    public class ReportCondiItem2
    {
        public string FilterKey { get; set; }

        public string ParamName { get; set; }

        public string ParamType { get; set; }

        public string DefaultValue { get; set; }

        public bool IsFilterField { get; set; }

        public object Operator { get; set; }
    }
}
