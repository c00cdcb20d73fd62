/*
 * View model for one carousel, carrying its settings, general settings, items and display strings,
 * and handing the items' product overviews to the base products-model logic.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Models
{
    using System.Collections.Generic;

    using global::Nop.Web.Models.Catalog;

    using ObneRia.Nop.Framework.Models;
    using ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models;

    public record JCarouselModel : BasenorveRiaProductsModel
    {
        /// <summary>
        /// Settings and Items start non-null, so a freshly built model can be read without null
        /// checks.
        /// </summary>
        public JCarouselModel()
        {
            this.Settings = new JCarouselSettingsModel();
            this.GeneralSettings = new JCarouselGeneralSettingsModel();
            this.Items = new List<JCarouselItemModel>();
        }

        public JCarouselSettingsModel Settings { get; set; }   

        public JCarouselGeneralSettingsModel GeneralSettings { get; set; }

        public IList<JCarouselItemModel> Items { get; set; }        

        public string DataSourceTypeClass { get; set; }

        public string Theme { get; set; }

        public string ResponsiveBreakpoints { get; set; }

        public string NavigationArrowsSelector { get; set; }

        /// <summary>
        /// The consumer named "ProductBoxPicturesCarousel" gets an empty list. Any other consumer
        /// gets one overview per item, in item order, so three items give three overviews.
        /// </summary>
        public override IList<ProductOverviewModel> GetProductOverviewModels(string consumerName)
        {
            var productOverviewModels = new List<ProductOverviewModel>();

            if (consumerName.Equals("ProductBoxPicturesCarousel"))
            {
                return productOverviewModels;
            }

            foreach (var jCarouselItemModel in this.Items)
            {
                productOverviewModels.Add(jCarouselItemModel.ProductOverviewModel);
            }

            return productOverviewModels;
        }
    }
}
