/*
 * Names three image trimming modes with fixed values 0 to 2.
 */
namespace Quanerel.Core
{
    public enum ImageTrimMode
    {
        HeightStandard = 0,
        WidthStandard = 1,
        CutMode = 2
    }
}
