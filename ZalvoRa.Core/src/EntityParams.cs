namespace ZalvoRa.Core
{
    /// <summary>
    /// 动态查询参数：what a list page asks of EntitySession.ListByParams / SearchByParams.
    /// FieldName (several joined by ';') is matched against FieldValue by OprMode; SqlFilter and
    /// UserFilter (the operator whose branch grants limit the rows) are added to the condition.
    /// </summary>
    public class EntityParams
    {
        public string SqlFilter { get; set; }

        public PagerInfo PagerInfo { get; set; }

        public string FieldName { get; set; }

        public string FieldValue { get; set; }

        public OprMode OprMode { get; set; }

        public string OrderBy { get; set; }

        public string UserFilter { get; set; }

        /// <summary>The page's own query object (JSON), read by the pick pages.</summary>
        public dynamic Param { get; set; }
    }
}
