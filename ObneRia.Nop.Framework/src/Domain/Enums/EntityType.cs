namespace ObneRia.Nop.Framework.Domain.Enums
{
    /// <summary>
    /// The suite's entities that carry mappings, conditions, settings and schedules; stored as int.
    /// </summary>
    public enum EntityType
    {
        Nop_Plugins_JCarousel = 1
    }
}
