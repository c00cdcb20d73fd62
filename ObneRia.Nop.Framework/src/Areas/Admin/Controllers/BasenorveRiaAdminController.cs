/*
 * Gives the suite's admin controllers services looked up from the engine container and two helpers
 * for an entity's store limits. PrepareStoresMappingModelAsync fills a StoreMappingModel for
 * display, and SaveStoreMappingsAsync writes the posted selection back as StoreMapping rows. Both
 * select rows by the short CLR type name of TEntity and the entity's Id, so the same entity type
 * must be used for both calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Localization;
using Nop.Services.Stores;
using Nop.Web.Framework.Controllers;
using ObneRia.Nop.Framework.Areas.Admin.Models;

namespace ObneRia.Nop.Framework.Areas.Admin.Controllers
{
    /// <summary>
    /// Base of the suite's admin controllers.
    /// </summary>
    public abstract class BasenorveRiaAdminController : BaseAdminController
    {
        /// <summary>
        /// Each property resolves its service anew on every access instead of holding it in a
        /// field.
        /// </summary>
        protected INopFileProvider NopFileProvider => EngineContext.Current.Resolve<INopFileProvider>();

        protected IStoreContext StoreContext => EngineContext.Current.Resolve<IStoreContext>();

        protected IStoreService StoreService => EngineContext.Current.Resolve<IStoreService>();

        protected ILocalizationService LocalizationService => EngineContext.Current.Resolve<ILocalizationService>();

        protected IStaticCacheManager StaticCacheManager => EngineContext.Current.Resolve<IStaticCacheManager>();

        /// <summary>
        /// An empty JSON object, the answer of a grid update or delete.
        /// </summary>
        protected JsonResult EmptyJson => Json(new { });

        /// <summary>
        /// The stores to choose from and, unless excluded, the ones the entity is limited to.
        /// </summary>
        protected async Task PrepareStoresMappingModelAsync<TEntity>(StoreMappingModel model, TEntity entity, bool excludeProperties)
            where TEntity : BaseEntity, IStoreMappingSupported
        {
            // For a new entity (null) or when excludeProperties is set, SelectedStoreIds keeps
            // what the model already holds, such as posted values shown again.
            if (entity != null && !excludeProperties)
            {
                var entityName = typeof(TEntity).Name;
                // The entity name is typeof(TEntity).Name, so an entity class named Product
                // matches rows whose EntityName is "Product".
                model.SelectedStoreIds = EngineContext.Current.Resolve<IRepository<StoreMapping>>().Table
                    .Where(sm => sm.EntityName == entityName && sm.EntityId == entity.Id)
                    .Select(sm => sm.StoreId)
                    .ToList();
            }

            // A store is marked Selected when its Id is among SelectedStoreIds, so the list
            // reflects either the saved mappings or the posted ones.
            model.AvailableStores = (await StoreService.GetAllStoresAsync())
                .Select(store => new SelectListItem
                {
                    Text = store.Name,
                    Value = store.Id.ToString(),
                    Selected = model.SelectedStoreIds.Contains(store.Id)
                })
                .ToList();
        }

        /// <summary>
        /// Maps the entity to the selected stores and unmaps it from the others.
        /// </summary>
        protected async Task SaveStoreMappingsAsync<TEntity>(TEntity entity, StoreMappingModel model)
            where TEntity : BaseEntity, IStoreMappingSupported
        {
            var repository = EngineContext.Current.Resolve<IRepository<StoreMapping>>();
            var entityName = typeof(TEntity).Name;
            // The current mappings are read once into memory and then matched per store in the
            // loop.
            var existing = repository.Table.Where(sm => sm.EntityName == entityName && sm.EntityId == entity.Id).ToList();
            // A null selection is treated as empty, so every existing mapping to a listed store is
            // removed.
            var selected = model.SelectedStoreIds ?? new List<int>();

            // Example: stores 1, 2 and 3, existing mappings {1, 2}, selection {2, 3}: store 1's
            // mapping is deleted, store 3 gets one inserted and store 2 is left as is.
            foreach (var store in await StoreService.GetAllStoresAsync())
            {
                var mapping = existing.FirstOrDefault(sm => sm.StoreId == store.Id);

                if (selected.Contains(store.Id) && mapping == null)
                {
                    await repository.InsertAsync(new StoreMapping { EntityName = entityName, EntityId = entity.Id, StoreId = store.Id });
                }
                else if (!selected.Contains(store.Id) && mapping != null)
                {
                    await repository.DeleteAsync(mapping);
                }
            }
        }
    }
}
