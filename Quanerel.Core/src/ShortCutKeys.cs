/*
 * Gives every shortcut action a distinct integer from 0 to 32, grouped by comments into picker,
 * list, info page and column setting actions. InfoExport comes after the column setting entries
 * and takes the next free value, 32, instead of sitting with the other Info members. This keeps
 * the values unique and in sequence, and because every value is explicit, reordering members never
 * changes a number.
 */
namespace Quanerel.Core
{
    public enum ShortCutKeys
    {
        /* 列表选择中使用的快捷键。 */
        PickConfirm = 0,
        PickClose = 1,

        /* 清单中使用的快捷键。 */
        ListSearch = 2,
        ListAdd = 3,
        ListUpdate = 4,
        ListDelete = 5,
        ListExport = 6,
        ListPrint = 7,
        ListSettingCol = 8,
        ListSyncPos = 9,
        ListBatchModify = 10,
        ListObsolete = 11,
        ListGenerateInventoryDiff = 12,
        ListCopy = 13,

        /* 信息页中使用的快捷键。 */
        InfoSave = 14,
        InfoAdd = 15,
        InfoClose = 16,
        InfoDelete = 17,
        InfoNullify = 18,
        InfoApprove = 19,
        InfoSelect = 20,
        InfoLoad = 21,
        InfoStop = 22,
        InfoEditDate = 23,
        InfoViewLog = 24,
        InfoPrint = 25,
        InfoDQ2DR = 26,
        InfoSms = 27,
        InfoImport = 28,
        InfoAttachment = 29,

        /* 列配置使用的快捷键。 */
        ColSettingRestore = 30,   /* 恢复默认设置。 */
        QuickInputItem = 31,   /* 快速输入品名的事件 */

        InfoExport = 32
    }
}
