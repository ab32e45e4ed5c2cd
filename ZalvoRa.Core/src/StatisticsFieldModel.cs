namespace ZalvoRa.Core
{
    /// <summary>
    /// 统计字段：a list column to total (Key is the entity field, summed as Key).
    /// </summary>
    public class StatisticsFieldModel
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public string AggrMode { get; set; }
    }
}
