/*
 * Gives each query match operator a fixed integer value from 0 to 3.
 */
namespace Quanerel.Core
{
    /// <summary>
    /// 查询时使用的操作符。
    /// </summary>
    public enum OprMode
    {
        DoubleLike = 0,
        LeftLike = 1,
        RightLike = 2,
        EQ = 3
    }
}
