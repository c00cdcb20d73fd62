namespace ObneRia.Nop.Conditions.Domain
{
    /// <summary>
    /// What a statement speaks of; stored as int.
    /// </summary>
    public enum ConditionType
    {
        Default = 0,
        Product = 1,
        Customer = 2,
        Manufacturer = 3,
        Category = 4,
        ProductSpecification = 5,
        Topic = 6,
        Vendor = 7
    }
}
