/*
 * Gathers what a product page's tab block needs: the product id, the tab settings, HTML for the
 * description, specifications and reviews tabs, and the list of custom tabs.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    public class TabUIModel : BaseNopModel
    {
        public TabUIModel()
        {
            // Tabs starts empty, but Settings is not set here and stays null until it is assigned.
            this.Tabs = new List<TabModel>();
        }

        public int ProductId { get; set; }

        public TabSettingsModel Settings { get; set; }

        [AllowHtml]
        public string Description { get; set; }

        [AllowHtml]
        public string Specifications { get; set; }

        [AllowHtml]
        public string Reviews { get; set; }

        public IList<TabModel> Tabs { get; set; }
    }
}
