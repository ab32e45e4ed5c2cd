namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// ObjResult.Status of the settings save (BaseSysSettingListController.OnValidate): 0 refused,
    /// 1 saved, 2 saved with a warning in Msg (DoSaveEntity goes on for 1 and 2). Written for that
    /// caller; it had no source here.
    /// </summary>
    public enum ResultEnumType
    {
        Failed = 0,
        Success = 1,
        Content = 2
    }
}
