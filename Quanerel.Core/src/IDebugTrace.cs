namespace Quanerel.Core
{
    /// <summary>
    /// 调试输出提供程序接口。
    /// </summary>
    public interface IDebugTrace
    {
        /// <summary>
        /// Receives one line of debug trace text.
        /// </summary>
        void Out(string message);
    }
}
