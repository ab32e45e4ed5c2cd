namespace GalvaVio.Web
{
    /// <summary>
    /// 快捷键配置（WebSoftGlobal.hotKeyConfigs 的元素类型；调用方只存放列表，未读取成员）
    /// </summary>
    public class ShortCutKeyConfig
    {
    }
}
