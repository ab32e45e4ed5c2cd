/*
 * Declares a one-method sink that receives debug trace text messages.
 */
using ZalvoRa.Core;

namespace ZalvoRa.Core
{
    /// <summary>
    /// 如果DebugTrace的程序，遇到一些难以通过调试模式判断问题，则可以通过这种输出的方式进行查看
    /// </summary>
    public interface IDebugTrace
    {
        void Out(string message);
    }
}
