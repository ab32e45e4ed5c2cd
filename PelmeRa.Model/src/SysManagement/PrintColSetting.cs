/*
 * Declares an empty internal class with no members, visible only inside this assembly.
 */
namespace PelmeRa.Model.SysManagement
{
    class PrintColSetting
    {
    }
}
