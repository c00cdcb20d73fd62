// Stand-in for the host platform: events and their publisher.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Events;

namespace Nop.Core.Events
{
    public class EntityInsertedEvent<T> where T : BaseEntity
    {
        public EntityInsertedEvent(T entity) { Entity = entity; }
        public T Entity { get; }
    }

    public class EntityUpdatedEvent<T> where T : BaseEntity
    {
        public EntityUpdatedEvent(T entity) { Entity = entity; }
        public T Entity { get; }
    }

    public class EntityDeletedEvent<T> where T : BaseEntity
    {
        public EntityDeletedEvent(T entity) { Entity = entity; }
        public T Entity { get; }
    }

    public interface IEventPublisher
    {
        Task PublishAsync<TEvent>(TEvent @event);
        void Publish<TEvent>(TEvent @event);
    }

    public static class EventPublisherExtensions
    {
        public static Task EntityInsertedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
            eventPublisher.PublishAsync(new EntityInsertedEvent<T>(entity));

        public static Task EntityUpdatedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
            eventPublisher.PublishAsync(new EntityUpdatedEvent<T>(entity));

        public static Task EntityDeletedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
            eventPublisher.PublishAsync(new EntityDeletedEvent<T>(entity));
    }

    /// <summary>Hands an event to every registered consumer of its type.</summary>
    public class EventPublisher : IEventPublisher
    {
        public async Task PublishAsync<TEvent>(TEvent @event)
        {
            var consumers = (EngineContext.Current.Resolve(typeof(IEnumerable<IConsumer<TEvent>>)) as IEnumerable<IConsumer<TEvent>>)?.ToList()
                            ?? new List<IConsumer<TEvent>>();
            // The consumers of a plugin run only while it is installed, as the host loads no other plugin's code.
            var pluginService = consumers.Count == 0 ? null : EngineContext.Current.Resolve<Nop.Services.Plugins.IPluginService>();
            // An exception thrown by a consumer leaves this loop, so the remaining consumers are
            // skipped and the caller gets the exception. nopCommerce's publisher catches and logs
            // each consumer's exception and goes on to the next consumer.
            foreach (var consumer in consumers)
            {
                var descriptor = pluginService?.GetPluginDescriptors().FirstOrDefault(d => d.PluginType?.Assembly == consumer.GetType().Assembly);
                if (descriptor == null || await pluginService.GetPluginDescriptorBySystemNameAsync<Nop.Services.Plugins.IPlugin>(descriptor.SystemName) != null)
                    await consumer.HandleEventAsync(@event);
            }
        }

        public void Publish<TEvent>(TEvent @event) => PublishAsync(@event).GetAwaiter().GetResult();
    }
}

namespace Nop.Services.Events
{
    public interface IConsumer<T>
    {
        Task HandleEventAsync(T eventMessage);
    }
}
