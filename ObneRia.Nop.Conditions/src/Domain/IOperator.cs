/*
 * Declares one Match method that compares two strings and returns a bool.
 */
namespace ObneRia.Nop.Conditions.Domain;

public interface IOperator
{
    bool Match(string value, string attrValue);
}
