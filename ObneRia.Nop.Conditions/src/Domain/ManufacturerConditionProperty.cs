/*
 * Lists manufacturer properties: Default is zero and Name is one.
 */
namespace ObneRia.Nop.Conditions.Domain;

public enum ManufacturerConditionProperty
{
    Default = 0,
    Name
}
