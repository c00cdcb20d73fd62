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
            foreach (var consumer in consumers)
                await consumer.HandleEventAsync(@event);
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
