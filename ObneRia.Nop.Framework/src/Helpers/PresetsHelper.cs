/*
 * Implements IPresetsHelper, which declares no members, so it holds no code.
 */
namespace ObneRia.Nop.Framework.Helpers
{
    public class PresetsHelper : IPresetsHelper
    {
    }
}
