/*
 * Base event consumer that lets a theme feature post-process product box models after they are
 * prepared. The three HandleEventAsync overloads pick product lists out of the prepared model and
 * pass each product to the derived class's PrepareProductModelAsync. They cover plain overview
 * collections, BasenorveRiaProductsModel instances, and category, search and catalog product
 * models. Before any of this work, ShouldExecuteAsync builds a setting key by formatting the
 * derived template with the current desktop theme name. It then reads a per-store boolean.
 * Services and the theme name are cached in fields on first use.
 */
using Nop.Services.Configuration;
using Nop.Services.Events;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Catalog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework.Models;
using ObneRia.Nop.Framework.Theme;

namespace ObneRia.Nop.Framework.Consumers;

public abstract class BaseProductOverviewModelConsumer :
    IConsumer<ModelPreparedEvent<IEnumerable<BaseNopModel>>>,
    IConsumer<ModelPreparedEvent<BaseNopModel>>,
    IConsumer<ModelPreparedEvent<BaseNopEntityModel>>
{
    private ISettingService _settingService;
    private IStoreContext _storeContext;
    /// <summary>
    /// Filled on the first setting lookup and never reloaded by this class, so one consumer
    /// instance keeps the theme name it first saw.
    /// </summary>
    private string _activeThemeName;

    protected abstract string GetSettingKeyTemplate();
    protected abstract Task PrepareProductModelAsync(ProductOverviewModel model);

    private ISettingService SettingService =>
        _settingService ??= EngineContext.Current.Resolve<ISettingService>();

    private IStoreContext StoreContext =>
        _storeContext ??= EngineContext.Current.Resolve<IStoreContext>();

    private async Task<string> GetActiveThemeNameAsync() =>
        _activeThemeName ??= await ThemeHelper.GetCurrentDesktopThemeAsync();

    protected virtual async Task<string> GetSettingKeyAsync()
    {
        var settingKeyTemplate = GetSettingKeyTemplate();
        var activeThemeName = await GetActiveThemeNameAsync();

        // For example, the template "{0}themesettings.rolloverenabled" with a theme named Alpha
        // gives the key "Alphathemesettings.rolloverenabled".
        return string.Format(settingKeyTemplate, activeThemeName);

    }

    protected virtual async Task<bool> ShouldExecuteAsync()
    {
        var settingKey = await GetSettingKeyAsync();
        
        // A missing setting means the feature is off. When the current store has no value of its
        // own, the value shared across all stores is used instead.
        return await SettingService.GetSettingByKeyAsync(
            settingKey,
            defaultValue: false,
            storeId: (await StoreContext.GetCurrentStoreAsync()).Id,
            loadSharedValueIfNotFound: true);
    }

    /// <summary>
    /// Passed to GetProductOverviewModels to choose which product lists a BasenorveRiaProductsModel
    /// hands over. Derived consumers override it with their feature name.
    /// </summary>
    protected virtual string Name => string.Empty;

    #region Roll Over functionality

    protected async Task PrepareRollOverPicturesFromBasenorveRiaProductsModelAsync(BaseNopModel model)
    {
        if (model is not BasenorveRiaProductsModel additionalProductDataModel)
        {
            return;
        }

        var productModels = additionalProductDataModel.GetProductOverviewModels(Name);

        if (productModels.Count <= 0)
        {
            return;
        }

        foreach (var productModel in productModels)
        {
            await PrepareProductModelAsync(productModel);
        }
    }

    #endregion

    public async Task HandleEventAsync(ModelPreparedEvent<IEnumerable<BaseNopModel>> eventMessage)
    {
        var modelsCollection = eventMessage.Model;

        switch (modelsCollection)
        {
            // The setting is read only after the element type matches. Collections of any other
            // model type fall through without a settings query.
            case IEnumerable<ProductOverviewModel> overviewModels:
            {
                if (!await ShouldExecuteAsync())
                {
                    return;
                }

                foreach (var productModel in overviewModels)
                {
                    await PrepareProductModelAsync(productModel);
                }

                break;
            }
            case IEnumerable<BasenorveRiaProductsModel> productsModels:
            {
                if (!await ShouldExecuteAsync())
                {
                    return;
                }

                foreach (var productsModelItems in productsModels)
                {
                    await PrepareRollOverPicturesFromBasenorveRiaProductsModelAsync(productsModelItems);
                }

                break;
            }
        }
    }

    public async Task HandleEventAsync(ModelPreparedEvent<BaseNopModel> eventMessage)
    {
        var model = eventMessage.Model;

        if (model is BasenorveRiaProductsModel)
        {
            if (!await ShouldExecuteAsync())
            {
                return;
            }

            await PrepareRollOverPicturesFromBasenorveRiaProductsModelAsync(model);
        }

        // Execution continues past the branch above, so a model that is both a
        // BasenorveRiaProductsModel and one of these types is handled twice.
        if (model is not (CategoryModel or SearchModel or CatalogProductsModel))
        {
            return;
        }

        if (!await ShouldExecuteAsync())
        {
            return;
        }

        // dynamic lets one path read Products directly from a CatalogProductsModel, or through the
        // CatalogProductsModel property of a category or search model. Member lookup happens at
        // runtime.
        dynamic categoryModel = model;
        var productModels = model is CatalogProductsModel
            ? categoryModel.Products as List<ProductOverviewModel>
            : categoryModel.CatalogProductsModel.Products as List<ProductOverviewModel>;

        foreach (var productModel in productModels)
        {
            await PrepareProductModelAsync(productModel);
        }
    }

    public async Task HandleEventAsync(ModelPreparedEvent<BaseNopEntityModel> eventMessage)
    {
        var model = eventMessage.Model;

        // Of the entity models, only categories are handled here. Their products sit under
        // CatalogProductsModel.
        if (model is CategoryModel)
        {
            if (!await ShouldExecuteAsync())
            {
                return;
            }

            dynamic categoryModel = model;
            var productModels = categoryModel.CatalogProductsModel.Products as List<ProductOverviewModel>;

            foreach (var productModel in productModels)
            {
                await PrepareProductModelAsync(productModel);
            }
        }
    }
}
