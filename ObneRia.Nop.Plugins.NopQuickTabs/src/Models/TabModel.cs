/*
 * Carries one tab's editable fields, plus per-language versions in Locales, between the admin tab
 * views and controllers. Posted values are checked by TabValidator, and field labels come from the
 * localized resource keys in the display-name attributes.
 */
using FluentValidation.Attributes;
using Nop.Web.Framework;
using Nop.Web.Framework.Localization;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Plugins.NopQuickTabs.Validators;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    [Validator(typeof(TabValidator))]
    public class TabModel : BaseNopEntityModel, ILocalizedModel<TabLocalizedModel>
    {
        public TabModel()
        {
            // Locales starts as an empty list, so code can add to it or loop over it on a new
            // model without a null check.
            this.Locales = new List<TabLocalizedModel>();
        }

        [NopResourceDisplayNameAttribute("ObneRia.NopQuickTabs.Admin.Tabs.Fields.SystemName")]
        public string SystemName { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.NopQuickTabs.Admin.Tabs.Fields.DisplayName")]
        [AllowHtml]
        public string DisplayName { get; set; }

        [AllowHtml]
        [NopResourceDisplayNameAttribute("ObneRia.NopQuickTabs.Admin.Tabs.Fields.Description")]
        public string Description { get; set; }

        public IList<TabLocalizedModel> Locales { get; set; }
    }
}
