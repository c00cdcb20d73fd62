/*
 * Declares a class with no members that implements IBasenorveRiaPluginManager.
 */
namespace ObneRia.Nop.Framework.Managers
{
    public class BasenorveRiaPluginManager : IBasenorveRiaPluginManager
    {
    }
}
