/*
 * Lightweight carousel model holding only the items and a data source type string, with Items
 * starting empty.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Models
{
    using System.Collections.Generic;

    public class JCarouselSimpleModel
    {
        public JCarouselSimpleModel()
        {
            this.Items = new List<JCarouselItemModel>();
        }

        public IList<JCarouselItemModel> Items { get; set; }

        public string DataSourceType { get; set; }
    }
}
