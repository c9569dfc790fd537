/*
 * Parameterless, void delegate type for passing a callback with no arguments.
 */
namespace Zalverex.JalteVio.UI
{
    public delegate void Invoker();
}
