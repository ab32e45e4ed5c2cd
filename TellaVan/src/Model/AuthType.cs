using System.ComponentModel;

namespace TellaVan.Model
{
    /// <summary>
    /// 授权方式。0 names no type: an auth list that could not be read is neither None nor Free, so
    /// the seat-count checks that skip those two still run; 2 is the type a new local SN carries
    /// (LoginController.ResetSn).
    /// </summary>
    public enum AuthType
    {
        [Description("不限")]
        None = 1,
        [Description("免费")]
        Free = 3
    }
}
