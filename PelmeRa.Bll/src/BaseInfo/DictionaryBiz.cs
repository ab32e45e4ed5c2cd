namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 数据字典 业务逻辑
    /// </summary>
    public partial class DictionaryBiz : EntityBiz<DictionaryBiz, PelmeRa.Model.BaseInfo.Dictionary> { }
}
