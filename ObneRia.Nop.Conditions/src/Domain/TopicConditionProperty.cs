/*
 * Lists topic properties: Default is zero and SystemName is one.
 */
namespace ObneRia.Nop.Conditions.Domain;

public enum TopicConditionProperty
{
    Default = 0,
    SystemName
}
