/*
 * Per-language values for a tab's display name and description. It implements
 * ILocalizedModelLocal, so it can be one entry per LanguageId in a localized tab model.
 */
using System.Web.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Localization;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    public class TabLocalizedModel : ILocalizedModelLocal
    {
        private int languageId;
        private string displayName;
        private string description;

        public TabLocalizedModel()
        {
        }

        /// <summary>
        /// Identifies the language these texts belong to; 0 is the unset default.
        /// </summary>
        public int LanguageId
        {
            get
            {
                return this.languageId;
            }
            set
            {
                this.languageId = value;
            }
        }

        /// <summary>
        /// Both text properties carry AllowHtml, so posted markup passes request validation and is
        /// bound as entered.
        /// </summary>
        [AllowHtml]
        [NopResourceDisplayName("ObneRia.NopQuickTabs.Admin.Tabs.Fields.DisplayName")]
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            set
            {
                this.displayName = value;
            }
        }

        [NopResourceDisplayName("ObneRia.NopQuickTabs.Admin.Tabs.Fields.Description")]
        [AllowHtml]
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }
    }
}
