using ZalvoRa.Core;

namespace ZalvoRa.Core
{
    /// <summary>
    /// 报错点击后的处理过程
    /// </summary>
    public delegate void SimpleEventHandler();
}
