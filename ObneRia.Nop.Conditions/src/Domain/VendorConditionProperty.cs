namespace ObneRia.Nop.Conditions.Domain;

public enum VendorConditionProperty
{
    /// <summary>
    /// Zero is the unset value; Name implicitly takes 1.
    /// </summary>
    Default = 0,
    Name
}
