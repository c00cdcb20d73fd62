/*
 * Kinds of entity that an EntityMapping can point to by MappedEntityId.
 */
namespace ObneRia.Nop.Mappings.Domain.Enums
{
    public enum MappingType
    {
        Category = 0,
        Manufacturer = 1,
        Product = 2,
        Vendor = 3,
    }
}
