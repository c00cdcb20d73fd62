/*
 * Lists customer properties: Default is zero and IsNotInRole ends at five.
 */
namespace ObneRia.Nop.Conditions.Domain;

public enum CustomerConditionProperty
{
    Default = 0,
    UserName,
    Email,
    IsLoggedIn,
    IsInRole,
    IsNotInRole
}
