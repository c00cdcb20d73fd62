/*
 * Gives two states; Include is zero, so an unset value means Include.
 */
namespace ObneRia.Nop.Conditions.Domain;

public enum OverrideState
{
    Include = 0,
    Exclude
}
