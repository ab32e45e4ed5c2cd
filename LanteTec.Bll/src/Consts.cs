/*
 * Declares an internal class that has no members at all.
 */
namespace LanteTec.Bll
{
    internal class Consts
    {
    }
}
