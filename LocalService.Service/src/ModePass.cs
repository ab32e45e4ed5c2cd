/*
 * Names two passing modes, where ByRef implicitly takes value 2.
 */
namespace LocalService.Service
{
    public enum ModePass
    {
        ByValue = 1,
        ByRef
    }
}
