/*
 * An implementation of IGenericAttributeHelper with no members of its own.
 */
namespace ObneRia.Nop.Framework.Helpers
{
    public class GenericAttributeHelper : IGenericAttributeHelper
    {
    }
}
