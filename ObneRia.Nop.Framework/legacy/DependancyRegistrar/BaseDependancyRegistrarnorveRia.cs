using System;
using System.Collections.Generic;
using AutoMapper;
using Autofac;
using Autofac.Integration.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Data;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Data;
using ObneRia.Nop.Framework.Data;

namespace ObneRia.Nop.Framework.DependancyRegistrar
{
    /// <summary>
    /// Registers the suite's static cache, makes a plugin's model maps and registers its object
    /// context, repositories and services.
    /// </summary>
    public abstract class BaseDependancyRegistrarnorveRia : IDependencyRegistrar
    {
        /// <summary>
        /// The name under which the suite resolves its static cache.
        /// </summary>
        public const string StaticCacheManagerName = "ObneRia_cache_static";

        private static readonly object MapsLock = new object();
        private static readonly Dictionary<Tuple<Type, Type>, Action<IMapperConfigurationExpression>> Maps =
            new Dictionary<Tuple<Type, Type>, Action<IMapperConfigurationExpression>>();

        protected BaseDependancyRegistrarnorveRia(string objectContextName)
        {
            ObjectContextName = objectContextName;
        }

        protected string ObjectContextName { get; private set; }

        public virtual int Order
        {
            get { return 1; }
        }

        public virtual void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            builder.RegisterType<MemoryCacheManager>().Named<ICacheManager>(StaticCacheManagerName).SingleInstance();

            CreateModelMappings();

            if (!string.IsNullOrEmpty(ObjectContextName))
            {
                RegisterPluginObjectContext(builder);
                RegisterPluginRepositories(builder);
            }

            RegisterPluginServices(builder);
        }

        protected virtual void CreateModelMappings()
        {
        }

        protected virtual void RegisterPluginObjectContext(ContainerBuilder builder)
        {
        }

        protected virtual void RegisterPluginRepositories(ContainerBuilder builder)
        {
        }

        protected virtual void RegisterPluginServices(ContainerBuilder builder)
        {
        }

        /// <summary>
        /// The plugin's object context, one per request, made over the connection string of the
        /// registrar's context name; also resolved by that name.
        /// </summary>
        protected void RegisterPluginObjectContext<TContext>(ContainerBuilder builder, Func<string, TContext> createContext)
            where TContext : BasenorveRiaObjectContext
        {
            builder.Register(c => createContext(ObjectContextName)).As<TContext>()
                .Named<BasenorveRiaObjectContext>(ObjectContextName).InstancePerHttpRequest();
        }

        /// <summary>
        /// The repository of the plugin's entity: its rows are kept with the host's (in memory, the
        /// stand-in host has no database).
        /// </summary>
        protected void RegisterPluginRepository<TEntity>(ContainerBuilder builder) where TEntity : BaseEntity
        {
            builder.RegisterType<MemoryRepository<TEntity>>().As<IRepository<TEntity>>().InstancePerHttpRequest();
        }

        /// <summary>
        /// Maps the model to the entity and back (AutoMapper's static mapper, made again with every
        /// map known so far).
        /// </summary>
        protected void CreateMvcModelMap<TModel, TEntity>()
        {
            lock (MapsLock)
            {
                Maps[Tuple.Create(typeof(TModel), typeof(TEntity))] = cfg =>
                {
                    cfg.CreateMap<TModel, TEntity>();
                    cfg.CreateMap<TEntity, TModel>();
                };

                Mapper.Reset();
                Mapper.Initialize(cfg =>
                {
                    foreach (var map in Maps.Values)
                    {
                        map(cfg);
                    }
                });
            }
        }
    }
}
