namespace PelmeRa.Web.Models
{
    /// <summary>
    /// Property names are lowercase and width is a string, so renaming one changes the name
    /// serializers see.
    /// </summary>
    public class EditCols
    {
        /// <summary>
        /// 列标题文本
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 列主键值
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// 列宽
        /// </summary>
        public string width { get; set; }

        /// <summary>
        /// 是否计算金额
        /// </summary>
        public bool calc { get; set; }

        public string type { get; set; }
    }
}
