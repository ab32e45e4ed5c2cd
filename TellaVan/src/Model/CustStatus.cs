using System.ComponentModel;

namespace TellaVan.Model
{
    /// <summary>
    /// 客户授权状态，数值即 SN.CustStatus 的文本（"0".."3"）。
    /// The default, 0, is the temporary licence, never Formal.
    /// </summary>
    public enum CustStatus
    {
        [Description("临时授权")]
        TempAuth = 0,
        [Description("试用")]
        Trial = 1,
        [Description("正式启用")]
        Formal = 2,
        [Description("暂时停用")]
        Stoped = 3,

        // The names other callers use for the same states.
        Tried = TempAuth,
        TryEnd = Trial,
        正式启用 = Formal,
        Stop = Stoped,
        暂时停用 = Stoped
    }
}
