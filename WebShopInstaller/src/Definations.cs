using System;

namespace WebShopInstaller
{
    /// <summary>
    /// 向导步骤窗体接口
    /// </summary>
    interface IStep
    {
        /// <summary>
        /// 数据验证
        /// </summary>
        /// <param name="onConfirm">验证通过后的处理函数</param>
        /// <param name="onCancel">验证失败后的处理函数</param>
        void OnValidate(Action onConfirm, Action onCancel);

        /// <summary>
        /// 保存配置
        /// </summary>
        void OnSaveConfig();

        /// <summary>
        /// 状态改变事件处理
        /// </summary>
        void OnBusyStateChanged(bool busy);
    }


    /// <summary>
    /// 消息框类型
    /// </summary>
    public enum MsgType : int
    {
        /// <summary>
        /// Error is 0; Warning, Info and Question follow as 1, 2 and 3.
        /// </summary>
        Error = 0,
        Warning,
        Info,
        Question
    }
}
