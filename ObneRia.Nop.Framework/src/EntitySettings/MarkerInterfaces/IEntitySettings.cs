namespace ObneRia.Nop.EntitySettings.MarkerInterfaces
{
    /// <summary>
    /// Settings that one entity of the suite holds for itself.
    /// </summary>
    public interface IEntitySettings
    {
    }
}
