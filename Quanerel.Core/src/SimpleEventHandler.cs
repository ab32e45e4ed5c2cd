/*
 * Declares a delegate type for callbacks that take no arguments and return nothing.
 */
namespace Quanerel.Core
{
    public delegate void SimpleEventHandler();
}
