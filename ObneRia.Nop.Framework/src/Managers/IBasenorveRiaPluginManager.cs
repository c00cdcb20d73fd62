/*
 * Declares an interface with no members, implemented by BasenorveRiaPluginManager.
 */
namespace ObneRia.Nop.Framework.Managers
{
    public interface IBasenorveRiaPluginManager
    {
    }
}
