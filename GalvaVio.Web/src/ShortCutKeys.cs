/*
 * Numbers the keyboard shortcut actions for pick dialogs, list pages, info forms, column-setting
 * restore and quick item input.
 */
namespace GalvaVio.Web
{
    /// <summary>
    /// Values are explicit and contiguous from 0 through 34, so any integer in that range casts to
    /// a named member.
    /// </summary>
    public enum ShortCutKeys
    {
        PickConfirm = 0,
        PickClose = 1,
        ListSearch = 2,
        ListAdd = 3,
        ListUpdate = 4,
        ListDelete = 5,
        ListExport = 6,
        ListQuickExport = 7,
        ListPrint = 8,
        ListSettingCol = 9,
        CondiSetting = 10,
        ListSyncPos = 11,
        ListBatchModify = 12,
        ListObsolete = 13,
        ListGenerateInventoryDiff = 14,
        ListCopy = 15,
        InfoSave = 16,
        InfoAdd = 17,
        InfoClose = 18,
        InfoDelete = 19,
        InfoNullify = 20,
        InfoApprove = 21,
        InfoSelect = 22,
        InfoLoad = 23,
        InfoStop = 24,
        InfoEditDate = 25,
        InfoViewLog = 26,
        InfoPrint = 27,
        InfoDQ2DR = 28,
        InfoSms = 29,
        InfoImport = 30,
        InfoAttachment = 31,
        ColSettingRestore = 32,
        QuickInputItem = 33,
        /// <summary>
        /// InfoExport takes the next free value rather than sitting among the other Info members.
        /// </summary>
        InfoExport = 34,
    }
}
