/*
 * Exercises the categories header menu plugin through the shared in-process host. The constructor
 * installs the plugin and Dispose uninstalls it, and xUnit makes a new instance for each test, so
 * every test starts from a fresh install with default settings. Tests post admin forms and then
 * cut the rendered menu out of storefront HTML with regular expressions. CatalogChanges is created
 * inside the web application's domain through InApp, so its renames and mappings use the host's
 * own services and repositories. This lets the tests check whether the menu cache notices those
 * changes.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>Catalog changes made in the web application's domain through the host's services.</summary>
    public class CatalogChanges : MarshalByRefObject
    {
        /// <summary>
        /// Loads the category by its exact name from the repository but saves it through
        /// ICategoryService. Single throws when no category, or more than one, has that name.
        /// </summary>
        public void RenameCategory(string from, string to)
        {
            var service = EngineContext.Current.Resolve<ICategoryService>();
            var category = EngineContext.Current.Resolve<IRepository<Category>>().Table.Single(c => c.Name == from);
            category.Name = to;
            service.UpdateCategory(category);
        }

        /// <summary>Renames a manufacturer in its table (no event).</summary>
        public void RenameManufacturer(string from, string to)
        {
            var repository = EngineContext.Current.Resolve<IRepository<Manufacturer>>();
            var manufacturer = repository.Table.Single(m => m.Name == from);
            manufacturer.Name = to;
            repository.Update(manufacturer);
        }

        /// <summary>
        /// Links product 1 to the named manufacturer through the manufacturer service rather than
        /// the bare repository. Product 1 must therefore exist in the sample data.
        /// </summary>
        public void MapProductToManufacturer(string name)
        {
            var manufacturer = EngineContext.Current.Resolve<IRepository<Manufacturer>>().Table.Single(m => m.Name == name);
            EngineContext.Current.Resolve<IManufacturerService>().InsertProductManufacturer(new ProductManufacturer { ProductId = 1, ManufacturerId = manufacturer.Id });
        }
    }

    /// <summary>
    /// Joining the "host" collection gives the constructor the one LegacyHostFixture shared by
    /// every class in that collection, and those tests run one after another.
    /// </summary>
    [Collection("host")]
    public class CategoriesHeaderMenuTests : IDisposable
    {
        private const string SystemName = "ObneRia.Nop.Plugins.CategoriesHeaderMenu";
        private const string SettingsPage = "Admin/CategoriesHeaderMenuAdmin/Settings";
        /// <summary>
        /// The widget configuration page takes the plugin's system name as a query argument.
        /// </summary>
        private const string WidgetsPage = "Admin/Widget/ConfigureWidget?systemName=" + SystemName;
        private readonly LegacyHostFixture host;

        public CategoriesHeaderMenuTests(LegacyHostFixture host)
        {
            this.host = host;
            host.Post("Admin/Plugin/Install", "systemName", SystemName);
        }

        public void Dispose()
        {
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", and all three fields are always posted together.
        /// </summary>
        private void Save(bool enabled, bool topLevelOnly, bool manufacturers)
        {
            host.Post(SettingsPage, "Enabled", enabled.ToString(), "ShowHomePageTopLevelCategoriesOnly", topLevelOnly.ToString(), "ShowManufacturers", manufacturers.ToString());
        }

        /// <summary>
        /// The lazy ".*?" with Singleline stops at the first "&lt;/div&gt;" that starts a line,
        /// which is taken as the end of the menu block. Returns null when the page has no menu, and
        /// the tests read null as "menu not rendered".
        /// </summary>
        private static string Menu(string page)
        {
            var match = Regex.Match(page, "<div class=\"categories-header-menu.*?\n</div>", RegexOptions.Singleline);
            return match.Success ? match.Value : null;
        }

        /// <summary>
        /// Matches only when checked is the first attribute before the id, so an unchecked box
        /// gives false.
        /// </summary>
        private static bool Checked(string page, string name)
        {
            return Regex.IsMatch(page, "<input checked=\"checked\" id=\"" + name + "\"");
        }

        [Fact]
        public void PluginListInstallsAndUninstalls()
        {
            // Cuts the plugin's own table row out of the list before looking for the installed
            // cell, so another plugin's row cannot satisfy the check.
            Assert.Contains("<td class=\"installed\">True</td>", Regex.Match(host.Get("Admin/Plugin/List"), "<tr data-systemname=\"" + SystemName + "\".*?</tr>", RegexOptions.Singleline).Value);
            Assert.Contains("<a href=\"/" + SettingsPage + "\">", host.Get("Admin"));

            // The client does not follow redirects, so the 302 of a successful uninstall is
            // visible here. Dispose posts the uninstall again afterwards.
            Assert.Equal(HttpStatusCode.Found, host.Post("Admin/Plugin/Uninstall", "systemName", SystemName).StatusCode);

            Assert.Contains("<td class=\"installed\">False</td>", Regex.Match(host.Get("Admin/Plugin/List"), "<tr data-systemname=\"" + SystemName + "\".*?</tr>", RegexOptions.Singleline).Value);
            Assert.DoesNotContain(SettingsPage, host.Get("Admin"));
        }

        [Fact]
        public void SettingsPageSavesTheSettingsAndSwitchesTheWidget()
        {
            // PostText returns the body of the save response itself, and the admin navigation in
            // it shows the page was rendered again rather than redirected.
            var saved = host.PostText(SettingsPage, "Enabled", "true", "ShowHomePageTopLevelCategoriesOnly", "true", "ShowManufacturers", "false");
            Assert.Contains("<nav class=\"admin-menu\">", saved);

            var page = host.Get(SettingsPage);
            Assert.True(Checked(page, "Enabled") && Checked(page, "ShowHomePageTopLevelCategoriesOnly") && !Checked(page, "ShowManufacturers"));
            Assert.NotNull(Menu(host.Get("computers")));

            Save(false, false, true);
            page = host.Get(SettingsPage);
            Assert.True(!Checked(page, "Enabled") && !Checked(page, "ShowHomePageTopLevelCategoriesOnly") && Checked(page, "ShowManufacturers"));
            // With Enabled false, the computers category page has no menu block at all.
            Assert.Null(Menu(host.Get("computers")));
        }

        [Fact]
        public void WidgetsPageShowsTheSettingsAsPartialAndSavesThem()
        {
            var page = host.Get(WidgetsPage);
            Assert.Single(Regex.Matches(page, "<html>").Cast<Match>());
            Assert.Contains("<form action=\"/" + WidgetsPage + "\" method=\"post\">", page);

            page = host.PostText(WidgetsPage, "Enabled", "true", "ShowHomePageTopLevelCategoriesOnly", "false", "ShowManufacturers", "true");
            Assert.Single(Regex.Matches(page, "<html>").Cast<Match>());
            Assert.Contains("<td class=\"active\">True</td>", host.Get("Admin/Widget/List"));
        }

        [Fact]
        public void HeaderMenuShowsTheCategoryTreeWithTheActiveCategory()
        {
            Save(true, false, true);

            var menu = Menu(host.Get("notebooks"));
            // The category being viewed is marked active both in the top list and in its nested
            // level_1 list.
            Assert.Contains("<li class=\"active has-sub\"><a href=\"/notebooks\"", menu);
            Assert.Contains("<ul class=\"level_1\"><li class=\"active has-sub\"><a href=\"/notebooks\"", menu);
            Assert.Contains("<a href=\"/fabrikam\" title=\"Fabrikam\">", menu);
            // A product page marks its category active too, while the home page marks nothing.
            Assert.Contains("<li class=\"active has-sub\"><a href=\"/notebooks\"", Menu(host.Get("contoso-notebook-16")));
            Assert.DoesNotContain("class=\"active", Menu(host.Get("")));

            // With top-level-only on and manufacturers off, the notebooks page lists only
            // Computers at top level, with no Electronics and no Fabrikam link.
            Save(true, true, false);
            menu = Menu(host.Get("notebooks"));
            Assert.DoesNotContain("title=\"Fabrikam\"", menu);
            Assert.Contains("<ul class=\"top-level-categories\"><li class=\"has-sub\"><a href=\"/computers\" title=\"Computers\"><span>Computers</span></a></li></ul>", menu);
            Assert.DoesNotContain("Electronics", menu);
        }

        [Fact]
        public void MenuCacheIsClearedOnCategoryAndProductManufacturerChanges()
        {
            Save(true, false, true);
            var changes = host.InApp<CatalogChanges>();
            Assert.Contains("title=\"Desktops\"", Menu(host.Get("computers")));
            try
            {
                changes.RenameCategory("Desktops", "Towers");
                // A rename through the category service shows up at once, so the cached menu was
                // dropped.
                Assert.Contains("title=\"Towers\"", Menu(host.Get("computers")));

                // This rename touches only the repository, so the menu still shows the old name,
                // which proves it comes from the cache. The mapping inserted next clears the cache
                // and the new name appears.
                changes.RenameManufacturer("Fabrikam", "Northwind");
                Assert.Contains("title=\"Fabrikam\"", Menu(host.Get("computers")));
                changes.MapProductToManufacturer("Northwind");
                Assert.Contains("title=\"Northwind\"", Menu(host.Get("computers")));
                changes.RenameCategory("Towers", "Desks & towers");
                try
                {
                    // The ampersand must come out HTML-encoded in both the title attribute and the
                    // link text.
                    Assert.Contains("title=\"Desks &amp; towers\"><span>Desks &amp; towers</span>", Menu(host.Get("computers")));
                }
                finally
                {
                    // Restores "Towers" first because the outer finally looks the category up by
                    // that exact name.
                    changes.RenameCategory("Desks & towers", "Towers");
                }
            }
            finally
            {
                changes.RenameCategory("Towers", "Desktops");
                changes.RenameManufacturer("Northwind", "Fabrikam");
            }
        }

        [Fact]
        public void MenuSaysModuleNotInstalledWhenThePluginIsNot()
        {
            const string display = "CategoriesHeaderMenu/CategoriesHeaderMenu";
            Assert.NotNull(Menu(host.Get(display)));
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
            // After uninstall the display route answers with this bare text instead of a menu.
            Assert.Equal("Module not installed", host.Get(display));
        }

        [Fact]
        public void UninstallRemovesTheSettingsSoReinstallStartsFromTheDefaultsAndAnEmptiedCache()
        {
            Save(true, true, false);
            Assert.DoesNotContain("title=\"Fabrikam\"", Menu(host.Get("computers")));
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
            host.Post("Admin/Plugin/Install", "systemName", SystemName);

            var page = host.Get(SettingsPage);
            // Reinstalling brings back the defaults: top-level-only off and manufacturers on.
            // Fabrikam reappearing shows the menu cached under the earlier settings was not
            // reused.
            Assert.True(!Checked(page, "ShowHomePageTopLevelCategoriesOnly") && Checked(page, "ShowManufacturers"));
            Assert.Contains("title=\"Fabrikam\"", Menu(host.Get("computers")));
        }
    }
}
