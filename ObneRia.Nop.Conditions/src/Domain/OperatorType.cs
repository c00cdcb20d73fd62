/*
 * Lists eight operators; EqualTo is zero, so an unset value means EqualTo.
 */
namespace ObneRia.Nop.Conditions.Domain;

public enum OperatorType
{
    EqualTo = 0,
    NotEqualTo,
    Contains,
    DoesNotContain,
    LessThan,
    GreaterThan,
    LessThanOrEqualTo,
    GreaterThanOrEqualTo,
}
