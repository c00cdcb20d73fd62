using Nop.Data;
using Nop.Services.Caching;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Consumers
{
    /// <summary>
    /// Represents a model cache event consumer
    /// </summary>
    public class ConditionStatementCacheEventConsumer : CacheEventConsumer<ConditionStatement>
    {

    }
}
