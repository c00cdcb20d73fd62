using System;
using System.Collections.Generic;
using AutoMapper;
using Autofac;
using Nop.Core;
using Nop.Core.Data;
using Nop.Data;
using ObneRia.Nop.Framework.Data;
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;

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
        /// The repository of a plugin's entity (the host's: rows in memory in the stand-in).
        /// </summary>
        protected void RegisterPluginRepository<TEntity>(ContainerBuilder builder) where TEntity : BaseEntity
        {
            builder.RegisterType<MemoryRepository<TEntity>>().As<IRepository<TEntity>>().InstancePerLifetimeScope();
        }

        /// <summary>
        /// The plugin's object context, made by its constructor with the name of its connection.
        /// </summary>
        protected void RegisterPluginObjectContext<TContext>(ContainerBuilder builder, Func<string, TContext> constructor)
            where TContext : BasenorveRiaObjectContext
        {
            builder.Register(c => constructor(ObjectContextName)).AsSelf().Named<BasenorveRiaObjectContext>(ObjectContextName).InstancePerLifetimeScope();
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
