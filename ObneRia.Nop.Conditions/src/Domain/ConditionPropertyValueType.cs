/*
 * Lists five value types: Default is zero, then ComboBox through Textbox take 1 to 4.
 */
namespace ObneRia.Nop.Conditions.Domain;

public enum ConditionPropertyValueType
{
    Default = 0,
    ComboBox,
    Dropdown,
    NumericTextbox,
    Textbox
}
