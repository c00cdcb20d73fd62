/*
 * A contract with no members, implemented by PresetsHelper.
 */
namespace ObneRia.Nop.Framework.Helpers
{
    public interface IPresetsHelper
    {
    }
}
