/*
 * Lists the category properties as enum values: Default is zero and Name is one.
 */
namespace ObneRia.Nop.Conditions.Domain;

public enum CategoryConditionProperty
{
    Default = 0,
    Name
}
