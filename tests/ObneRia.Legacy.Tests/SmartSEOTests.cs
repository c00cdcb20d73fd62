/*
 * Drives the SmartSEO plugin through the legacy host's admin pages and checks what the storefront
 * pages then render. The constructor installs the plugin and Dispose uninstalls it, so each test
 * starts from the single default template. SmartSEOData reads and writes the catalog directly
 * through the application's engine. Save posts the configure form with only the settings and
 * template fields a test names. Meta scrapes a page's title, description and keywords, so
 * expectations compare three plain strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Logging;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Plugins.SmartSEO.Services;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>SmartSEO's templates and the catalog's meta data in the web application's domain.</summary>
    public class SmartSEOData : MarshalByRefObject
    {
        public string[] Templates()
        {
            // Each template becomes Global, Active and the product description template joined by
            // spaces, and booleans print as True or False, so the default reads "True True
            // %Product.Name%: %Product.ShortDescription%".
            return EngineContext.Current.Resolve<ISEOTemplateService>().GetAllSEOTempaltes()
                .Select(t => t.Global + " " + t.Active + " " + t.ProductDescriptionSEOTemplate).ToArray();
        }

        public void SetCategoryMeta(string name, string title, string keywords)
        {
            var repository = EngineContext.Current.Resolve<IRepository<Category>>();
            // Single throws unless exactly one category has this name. Passing null for the title
            // or the keywords clears that field, which is how DontOverrideKeepsThePageOwnMetaData
            // puts the category back.
            var category = repository.Table.Single(c => c.Name == name);
            category.MetaTitle = title;
            category.MetaKeywords = keywords;
            repository.Update(category);
        }

        public string LastActivity()
        {
            // Reads the SystemKeyword of the last activity log row in the order the table returns
            // them, so a test calls it straight after the save it checks.
            return EngineContext.Current.Resolve<IRepository<ActivityLog>>().Table.Last().SystemKeyword;
        }
    }

    /// <summary>
    /// Shares the host fixture with the other tests of the "host" collection, which xUnit does not
    /// run in parallel with one another.
    /// </summary>
    [Collection("host")]
    public class SmartSEOTests : IDisposable
    {
        private const string SystemName = "ObneRia.Nop.Plugins.SmartSEO";
        private const string ConfigurePage = "Admin/SmartSEO/Configure";
        private readonly LegacyHostFixture host;
        private readonly SmartSEOData data;

        /// <summary>
        /// xUnit builds a new instance for each test, so the plugin is installed before every test
        /// and removed again in Dispose.
        /// </summary>
        public SmartSEOTests(LegacyHostFixture host)
        {
            this.host = host;
            host.Get("Admin/Plugin/List");
            data = host.InApp<SmartSEOData>();
            host.Post("Admin/Plugin/Install", "systemName", SystemName);
        }

        public void Dispose()
        {
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
        }

        /// <summary>Posts the configure page: the template's switches off and its texts empty but those given.</summary>
        private string Save(params string[] pairs)
        {
            // The template's Id is scraped from the hidden input on the current configure page, so
            // the post updates the existing template; if the input is missing, the id is an empty
            // string.
            var id = Regex.Match(host.Get(ConfigurePage), "name=\"SEOTemplateModel.Id\" type=\"hidden\" value=\"(\\d+)\"").Groups[1].Value;
            // Every save keeps the template global and active and sends its Locales[0] fields for
            // language 1.
            var form = new List<string> { "SEOTemplateModel.Id", id, "SEOTemplateModel.Global", "true", "SEOTemplateModel.Active", "true", "SEOTemplateModel.Locales[0].LanguageId", "1" };
            // pairs alternates field name and value, and an odd count throws on pairs[i + 1].
            for (int i = 0; i < pairs.Length; i += 2)
            {
                // Only these two names belong to the settings model; every other name, locale
                // paths included, gets the template prefix. For example ("EnableSmartSEO",
                // "false", "Locales[0].ManufacturerTitleSEOTemplate", "M") posts
                // SmartSEOSettingsModel.EnableSmartSEO=false and
                // SEOTemplateModel.Locales[0].ManufacturerTitleSEOTemplate=M.
                var settings = pairs[i] == "EnableSmartSEO" || pairs[i] == "DontOverrideDefaultMetaData";
                form.AddRange(new[] { (settings ? "SmartSEOSettingsModel." : "SEOTemplateModel.") + pairs[i], pairs[i + 1] });
            }
            return host.PostText(ConfigurePage, form.ToArray());
        }

        /// <summary>The page's meta title, description and keywords.</summary>
        private string[] Meta(string path)
        {
            var page = host.Get(path);
            // Each pattern is lazy and takes the first match. A missing tag yields an empty
            // string, and entities are decoded so that expectations can use plain text.
            return new[] { "<title>(.*?)</title>", "<meta name=\"description\" content=\"(.*?)\"", "<meta name=\"keywords\" content=\"(.*?)\"" }
                .Select(p => WebUtility.HtmlDecode(Regex.Match(page, p).Groups[1].Value)).ToArray();
        }

        [Fact]
        public void PluginListInstallsWithTheDefaultTemplateAndUninstallsWithTheTemplates()
        {
            // Install leaves exactly one template, global and active, and its product description
            // template is the default.
            Assert.Equal(new[] { "True True %Product.Name%: %Product.ShortDescription%" }, data.Templates());
            Assert.Contains("<a href=\"/" + ConfigurePage + "\">SEO templates</a>", host.Get("Admin"));
            Assert.Contains("value=\"%Product.Name%: %Product.ShortDescription%\"", host.Get(ConfigurePage));
            // With the default template, the product page's description is the name followed by
            // the short description, and the page has no keywords.
            Assert.Equal(new[] { "Contoso Notebook 14", "Contoso Notebook 14: A light 14 inch notebook.", "" }, Meta("contoso-notebook-14"));

            // Uninstall answers with a 302 redirect.
            Assert.Equal(HttpStatusCode.Found, host.Post("Admin/Plugin/Uninstall", "systemName", SystemName).StatusCode);
            // Only the plugin's own table row is checked, because other rows can also show False.
            Assert.Contains("<td class=\"installed\">False</td>", Regex.Match(host.Get("Admin/Plugin/List"), "<tr data-systemname=\"" + SystemName + "\".*?</tr>", RegexOptions.Singleline).Value);
            Assert.DoesNotContain(ConfigurePage, host.Get("Admin"));
            // Without the plugin the description is empty, while the title stays the product name.
            Assert.Equal(new[] { "Contoso Notebook 14", "", "" }, Meta("contoso-notebook-14"));

            host.Post("Admin/Plugin/Install", "systemName", SystemName);
            // The edited template must not survive, because after uninstall and reinstall only the
            // default remains.
            Save("ProductDescriptionSEOTemplate", "edited");
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
            host.Post("Admin/Plugin/Install", "systemName", SystemName);
            Assert.Equal(new[] { "True True %Product.Name%: %Product.ShortDescription%" }, data.Templates());
        }

        [Fact]
        public void ConfigurePageSavesTheTemplateItsLocalesAndTheSettings()
        {
            // SmartSEO is switched off, so storefront pages keep their own titles while the
            // configure page still shows the saved values.
            var saved = Save("EnableSmartSEO", "false", "DontOverrideDefaultMetaData", "true", "CategoryTitleSEOTemplate", "T %Category.Name%",
                "Locales[0].ManufacturerTitleSEOTemplate", "M %Manufacturer.Name%", "Locales[0].ManufacturerKeywordsSEOTemplateRegex", "(m)");
            Assert.Contains("<div class=\"notification\">The data has been saved.</div>", saved);
            // Saving writes an activity log entry with the EditSEOSettings keyword.
            Assert.Equal("EditSEOSettings", data.LastActivity());

            var page = host.Get(ConfigurePage);
            Assert.Contains("name=\"SEOTemplateModel.CategoryTitleSEOTemplate\" type=\"text\" value=\"T %Category.Name%\"", page);
            Assert.Contains("name=\"SEOTemplateModel.Locales[0].ManufacturerTitleSEOTemplate\" type=\"text\" value=\"M %Manufacturer.Name%\"", page);
            Assert.Contains("name=\"SEOTemplateModel.Locales[0].ManufacturerKeywordsSEOTemplateRegex\" type=\"text\" value=\"(m)\"", page);
            Assert.Contains("<input checked=\"checked\" id=\"SmartSEOSettingsModel_DontOverrideDefaultMetaData\"", page);
            // The EnableSmartSEO input begins with its id and has no checked attribute, which
            // shows that false was saved.
            Assert.Contains("<input id=\"SmartSEOSettingsModel_EnableSmartSEO\"", page);
            Assert.Equal("Notebooks", Meta("notebooks")[0]);

            var id = Regex.Match(page, "name=\"SEOTemplateModel.Id\" type=\"hidden\" value=\"(\\d+)\"").Groups[1].Value;
            // A raw post with Active false, SmartSEO on and no template texts. Titles then come
            // from the entity names for the category, the manufacturer and the product.
            host.PostText(ConfigurePage, "SEOTemplateModel.Id", id, "SEOTemplateModel.Global", "true", "SEOTemplateModel.Active", "false", "SEOTemplateModel.Locales[0].LanguageId", "1", "SmartSEOSettingsModel.EnableSmartSEO", "true");
            Assert.Equal(new[] { "Notebooks", "Contoso", "Contoso Notebook 14" }, new[] { "notebooks", "contoso", "contoso-notebook-14" }.Select(path => Meta(path)[0]));
        }

        [Fact]
        public void CategoryPageTakesTheCategoryTokensRegexKeywordsAndListedProducts()
        {
            // The keywords template's {0} is filled with the regex's first group, and the
            // resulting keywords come out lowercased, as the expected values show.
            var template = new[] { "EnableSmartSEO", "true", "CategoryTitleSEOTemplate", "%Category.Name% | %Category.PermaLink%", "CategoryDescriptionSEOTemplate", "%Category.Description%",
                "CategoryKeywordsSEOTemplate", "{0},buy {0}", "CategoryKeywordsSEOTemplateRegex", "^(\\w+)", "AppendProductsToKeywordsForCategories", "true" };
            Save(template.Concat(new[] { "PrefixProductKeywordsForCategoriesWithManufacturerName", "true" }).ToArray());
            // With both switches on, each listed product's name is appended and prefixed with the
            // manufacturer name, which gives "contoso contoso notebook 14".
            Assert.Equal(new[] { "Notebooks | notebooks", "Portable computers.", "notebooks,buy notebooks,contoso contoso notebook 14,contoso contoso notebook 16" }, Meta("notebooks"));

            // Without the prefix switch, the appended product names stay bare.
            Save(template);
            Assert.Equal("notebooks,buy notebooks,contoso notebook 14,contoso notebook 16", Meta("notebooks")[2]);

            // Take(10) keeps the first five name-value pairs, up to and including the keywords
            // regex. AppendProductsToKeywordsForCategories is dropped, so no product names are
            // appended.
            Save(template.Take(10).ToArray());
            Assert.Equal("notebooks,buy notebooks", Meta("notebooks")[2]);
        }

        [Fact]
        public void ManufacturerPageTakesTheManufacturerTokensAndSwitches()
        {
            Save("EnableSmartSEO", "true", "ManufacturerTitleSEOTemplate", "%Manufacturer.Name% brand", "ManufacturerKeywordsSEOTemplate", "%Manufacturer.Name%",
                "AppendProductsToKeywordsForManufacturers", "true", "PrefixProductKeywordsForCategoriesWithManufacturerName", "true");
            // The template part keeps its case while the appended product names are lowercased,
            // and the category prefix switch adds no manufacturer prefix here. With no description
            // template the description is empty.
            Assert.Equal(new[] { "Contoso brand", "", "Contoso,contoso notebook 14,contoso notebook 16,contoso desktop tower" }, Meta("contoso"));
        }

        [Fact]
        public void ProductPageTakesTheProductTokens()
        {
            Save("EnableSmartSEO", "true", "ProductTitleSEOTemplate", "%Product.Name% by %Product.Manufacturer% at %Product.Price%",
                "ProductDescriptionSEOTemplate", "%Product.ShortDescription%", "ProductKeywordsSEOTemplate", "%Product.PermaLink%");
            // The price is rendered in the store's currency format, and the permalink token gives
            // the same slug the page is requested by.
            Assert.Equal(new[] { "Contoso Notebook 14 by Contoso at $849.00", "A light 14 inch notebook.", "contoso-notebook-14" }, Meta("contoso-notebook-14"));
        }

        [Fact]
        public void DontOverrideKeepsThePageOwnMetaData()
        {
            var template = new[] { "EnableSmartSEO", "true", "CategoryTitleSEOTemplate", "%Category.Name% from %Category.MetaTitle%", "CategoryDescriptionSEOTemplate", "D",
                "CategoryKeywordsSEOTemplate", "k", "AppendProductsToKeywordsForCategories", "true" };
            // The category's own meta title and keywords are set first, and the finally block
            // clears them because the category is shared with the other tests.
            data.SetCategoryMeta("Notebooks", "Own title", "own");
            try
            {
                Save(template.Concat(new[] { "DontOverrideDefaultMetaData", "true" }).ToArray());
                // With DontOverrideDefaultMetaData on, the category's own title and keywords win,
                // while the template still supplies the description.
                Assert.Equal(new[] { "Own title", "D", "own" }, Meta("notebooks"));

                Save(template);
                // Without the switch, the %Category.MetaTitle% token carries the category's own
                // title into the template, and its own keywords give way to the template's "k"
                // plus the appended products.
                Assert.Equal(new[] { "Notebooks from Own title", "D", "k,contoso notebook 14,contoso notebook 16" }, Meta("notebooks"));

                data.SetCategoryMeta("Notebooks", "Sale {now}", null);
                // Braces that arrive with the meta title stay as written, and only the template's
                // {0} is filled from the regex, which yields "sale {now} sale".
                Save("EnableSmartSEO", "true", "CategoryKeywordsSEOTemplate", "%Category.MetaTitle% {0}", "CategoryKeywordsSEOTemplateRegex", "^(\\w+)");
                Assert.Equal("sale {now} sale", Meta("notebooks")[2]);
            }
            finally
            {
                data.SetCategoryMeta("Notebooks", null, null);
            }
        }
    }
}
