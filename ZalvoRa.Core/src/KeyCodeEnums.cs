namespace ZalvoRa.Core
{
    /// <summary>
    /// 图片剪辑的模式。
    /// HeightStandard、WidthStandard、Auth、CutMode
    /// </summary>
    public enum ImageTrimMode
    {
        /// <summary> 以高度为准，按原图的比例，大图剪去左右，小图加白填充左右 </summary>
        HeightStandard,  //HS

        /// <summary> 以宽度为准，按原图的比例，大图剪去上下，小图加白填充上下 </summary>
        WidthStandard,  //WS

        /// <summary> 指定宽度与指定高度，不保持原图比例 </summary>
        Auth,  //HW

        /// <summary> 原大小剪切，没有指定宽高时不剪 </summary>
        CutMode,  //DI

        /// <summary> 保持原图比例缩放：宽高都指定时缩入其内，只指定一边(另一边为0)时另一边按比例 </summary>
        MaintainImageAspectRatio,

        /// <summary> 按指定宽高缩放；为0的一边按原图比例由另一边算出 </summary>
        Custom,
    }

    /// <summary>模糊匹配的运算方式</summary>
    public enum OprMode
    {
        /// <summary>双边模糊“like ％s％”</summary>
        DoubleLike,
        /// <summary>左边模糊"like ％s"</summary>
        LeftLike,
        /// <summary>右边模糊"like s％"</summary>
        RightLike,
        /// <summary>等于"=s"</summary>
        EQ
    }

    /// <summary>
    /// Values are implicit ordinals. Add new keys at the end so numbers already stored or mapped
    /// keep their meaning.
    /// </summary>
    public enum ShortCutKeys
    {
        PickConfirm,
        PickClose,
        ListSearch,
        ListAdd,
        ListUpdate,
        ListDelete,
        ListExport,
        ListPrint,
        ListSettingCol,
        ListSyncPos,
        ListBatchModify,
        ListObsolete,
        ListGenerateInventoryDiff,
        ListCopy,

        InfoSave,
        InfoAdd,
        InfoClose,
        InfoDelete,
        InfoNullify,
        InfoApprove,
        InfoSelect,
        InfoLoad,
        InfoStop,
        InfoEditDate,
        InfoViewLog,
        InfoPrint,
        InfoExport,
        InfoDQ2DR,
        InfoSheetHelp,
        InfoSms,
        InfoImport,
        InfoAttachment,
        ColSettingRestore,
        QuickInputItem,
        ListDCopy,
        ListDPaste,
    }
}
