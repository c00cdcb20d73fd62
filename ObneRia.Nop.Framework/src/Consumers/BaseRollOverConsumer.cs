/*
 * Handles model-prepared events for collections, single models and entity models, and asks the
 * roll-over service to prepare product pictures. The models it handles are product overview lists,
 * BasenorveRiaProductsModel instances, and category or search models. Each path first checks the
 * model type and then calls ShouldExecuteRollOver. That check requires both the theme check, using
 * the derived class's theme name and settings key, and the service's enabled flag. Derived classes
 * only supply the theme name. Both services are resolved from the engine container when first
 * needed and cached per consumer instance.
 */
using Nop.Core.Infrastructure;
using Nop.Services.Events;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Catalog;
using ObneRia.Nop.Framework.Models;
using ObneRia.Nop.Framework.RollOver;
using ObneRia.Nop.Framework.Theme;
using System.Collections.Generic;

namespace ObneRia.Nop.Framework.Consumers
{
    public abstract class BaseRollOverConsumer : IConsumer<ModelPreparedEvent<IEnumerable<BaseNopModel>>>,
        IConsumer<ModelPreparedEvent<BaseNopModel>>,
        IConsumer<ModelPreparedEvent<BaseNopEntityModel>>
    {
        #region Fields

        private IRollOverService _rollOverService;
        private IThemeService _themeService;

        #endregion

        #region Properties

        /// <summary>
        /// This is called again each time ThemeName or ThemeSettingsKey is read, so the value is
        /// never stored.
        /// </summary>
        protected abstract string GetThemeName();
        private string ThemeName => GetThemeName();
        /// <summary>
        /// For theme name "X" the key is "ObneRiaSettings.XThemeNames".
        /// </summary>
        private string ThemeSettingsKey => "ObneRiaSettings." + ThemeName + "ThemeNames";

        /// <summary>
        /// Resolved once on first access, then cached in _rollOverService.
        /// </summary>
        private IRollOverService RollOverService
        {
            get
            {
                if (_rollOverService == null)
                {
                    _rollOverService = EngineContext.Current.Resolve<IRollOverService>();
                }

                return _rollOverService;
            }
        }

        private IThemeService ThemeService
        {
            get
            {
                if (_themeService == null)
                {
                    _themeService = EngineContext.Current.Resolve<IThemeService>();
                }

                return _themeService;
            }
        }

        #endregion

        public void HandleEvent(ModelPreparedEvent<IEnumerable<BaseNopModel>> eventMessage)
        {
            var model = eventMessage.Model;

            // A sequence of product overview models passes this test through interface covariance
            // even though the event is typed as BaseNopModel.
            if (model is IEnumerable<ProductOverviewModel>)
            {
                // The check runs once per event and only after the type matches, so models of
                // other types never reach either service.
                if (ShouldExecuteRollOver())
                {
                    foreach (var item in model)
                    {
                        RollOverService.PrepareProductPictures(item as ProductOverviewModel);
                    }
                }
            }
            else if (model is IEnumerable<BasenorveRiaProductsModel>)
            {
                if (ShouldExecuteRollOver())
                {
                    foreach (var item in model)
                    {
                        // Each item is still typed as BaseNopModel here, and the helper checks its
                        // type again.
                        PrepareRollOverPicturesFromBasenorveRiaProductsModel(item);
                    }
                }
            }
        }

        public void HandleEvent(ModelPreparedEvent<BaseNopModel> eventMessage)
        {
            var model = eventMessage.Model;

            if (model is BasenorveRiaProductsModel)
            {
                if (ShouldExecuteRollOver())
                {
                    PrepareRollOverPicturesFromBasenorveRiaProductsModel(model);
                }
            }

            // This is a separate if rather than an else, so it is evaluated even after the block
            // above.
            if (model is CategoryModel || model is SearchModel)
            {
                if (ShouldExecuteRollOver())
                {
                    // Products is bound at run time and must hold a List<ProductOverviewModel>.
                    foreach (var product in ((dynamic)model).Products as List<ProductOverviewModel>)
                    {
                        RollOverService.PrepareProductPictures(product);
                    }
                }
            }
        }

        private void PrepareRollOverPicturesFromBasenorveRiaProductsModel(BaseNopModel model)
        {
            // Any model that is not a BasenorveRiaProductsModel returns here without preparing
            // anything.
            if (!(model is BasenorveRiaProductsModel productsModel))
            {
                return;
            }

            var rollOverModels = productsModel.GetRollOverModel();

            if (rollOverModels.Count > 0)
            {
                foreach (var item in rollOverModels)
                {
                    RollOverService.PrepareProductPictures(item);
                }
            }
        }

        private bool ShouldExecuteRollOver()
        {
            // Both values are computed before they are combined, so the roll-over service is
            // queried even when the theme check returns false.
            var themeReady = ThemeService.CheckActiveTheme(ThemeName, ThemeSettingsKey);
            var actionFilterEnabled = RollOverService.IsRollOverEnabled();

            return themeReady && actionFilterEnabled;
        }

        public void HandleEvent(ModelPreparedEvent<BaseNopEntityModel> eventMessage)
        {
            var model = eventMessage.Model;

            // For entity-model events, only category models are handled.
            if (model is CategoryModel)
            {
                if (ShouldExecuteRollOver())
                {
                    // This path reads the Products member and prepares pictures for each product.
                    foreach (var item in ((dynamic)model).Products as List<ProductOverviewModel>)
                    {
                        RollOverService.PrepareProductPictures(item);
                    }
                }
            }
        }
    }
}
