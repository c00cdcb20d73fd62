// Stand-in for the older host platform: entity events, their consumers and publisher (a plugin's
// consumers get events only while the plugin is installed).
using System;
using System.Linq;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;

namespace Nop.Core.Events
{
    public class EntityInserted<T> where T : BaseEntity
    {
        public EntityInserted(T entity) { Entity = entity; }
        public T Entity { get; private set; }
    }

    public class EntityUpdated<T> where T : BaseEntity
    {
        public EntityUpdated(T entity) { Entity = entity; }
        public T Entity { get; private set; }
    }

    public class EntityDeleted<T> where T : BaseEntity
    {
        public EntityDeleted(T entity) { Entity = entity; }
        public T Entity { get; private set; }
    }
}

namespace Nop.Services.Events
{
    using Nop.Core.Events;

    public interface IConsumer<T>
    {
        void HandleEvent(T eventMessage);
    }

    public interface IEventPublisher
    {
        void Publish<T>(T eventMessage);
    }

    public class EventPublisher : IEventPublisher
    {
        public void Publish<T>(T eventMessage)
        {
            // An exception thrown by a consumer propagates and skips the remaining consumers. The
            // platform's publisher catches each consumer's exception and goes on with the next.
            foreach (var consumer in EngineContext.Current.ContainerManager.ResolveAll<IConsumer<T>>()
                .Where(c => PluginManager.IsInstalledOrNoPlugin(c.GetType().Assembly)))
                consumer.HandleEvent(eventMessage);
        }
    }

    public static class EventPublisherExtensions
    {
        public static void EntityInserted<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity
        {
            eventPublisher.Publish(new EntityInserted<T>(entity));
        }

        public static void EntityUpdated<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity
        {
            eventPublisher.Publish(new EntityUpdated<T>(entity));
        }

        public static void EntityDeleted<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity
        {
            eventPublisher.Publish(new EntityDeleted<T>(entity));
        }
    }
}
