/*
 * Integration tests against the shared host that switch theme and common settings on, fetch
 * storefront pages over HTTP, and check the markup each setting adds. They cover the rollover
 * second picture, the picture carousel list, lazily loaded images, and the active-theme check.
 * Each boolean setting is switched on through WithSettingAsync, which writes it back to false
 * afterwards, so later tests in the "host" collection render default pages.
 */
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Services.Configuration;
using ObneRia.Nop.Framework.Theme;
using Xunit;

namespace ObneRia.Tests
{
    /// <summary>
    /// Shares one HostFixture with the other classes in the "host" collection. The assembly
    /// disables test parallelization, so setting changes made here do not overlap with another
    /// test.
    /// </summary>
    [Collection("host")]
    public class FrameworkTests
    {
        private readonly HostFixture _host;

        public FrameworkTests(HostFixture host) => _host = host;

        /// <summary>
        /// Sets the setting, runs the synchronous check, and in finally writes false rather than
        /// the earlier value. Each setting used here is therefore assumed to start as false. The
        /// reset also runs when an assertion inside check throws.
        /// </summary>
        private async Task WithSettingAsync(string key, bool value, System.Action check)
        {
            var settingService = _host.Resolve<ISettingService>();
            await settingService.SetSettingAsync(key, value);
            try
            {
                check();
            }
            finally
            {
                await settingService.SetSettingAsync(key, false);
            }
        }

        /// <summary>
        /// Cuts the page from the box's data-productid attribute up to the first following
        /// "&lt;/div&gt;", so assertions see only that product's opening markup. When the id is
        /// absent, start is -1 and the second IndexOf throws, which fails the test.
        /// </summary>
        private static string ProductBox(string page, int productId)
        {
            var start = page.IndexOf($"data-productid=\"{productId}\"", System.StringComparison.Ordinal);
            return page.Substring(start, page.IndexOf("</div>", start, System.StringComparison.Ordinal) - start);
        }

        [Fact]
        public async Task Roll_over_adds_the_second_picture_to_each_product_box_when_the_theme_setting_is_on()
        {
            const string secondPicture = "data-name=\"SecondImageUrlForRollover\">/images/thumbs/0000002_contoso-notebook-14-side_415.png";
            // A baseline with the setting off, so the later Contains shows that the setting
            // produced the markup.
            Assert.DoesNotContain("SecondImageUrlForRollover", _host.Get("/"));

            await WithSettingAsync("defaultcleanthemesettings.rolloverenabled", true, () =>
            {
                Assert.Contains(secondPicture, ProductBox(_host.Get("/"), 1));
                Assert.Contains(secondPicture, ProductBox(_host.Get("/search?q=Notebook"), 1));
                // The rollover value is per product, not page-wide: product 2's box must stay
                // without it.
                Assert.DoesNotContain("SecondImageUrlForRollover", ProductBox(_host.Get("/"), 2));
            });
        }

        [Fact]
        public async Task Picture_carousel_adds_every_picture_url_to_boxes_with_two_pictures()
        {
            // The Notebooks category is found by name, and its id builds the category page URL.
            var notebooks = _host.Resolve<IRepository<Category>>().Table.First(c => c.Name == "Notebooks");
            Assert.DoesNotContain("ProductCarouselImages", _host.Get($"/category/{notebooks.Id}"));

            await WithSettingAsync("defaultcleanthemesettings.productboxesimagescarouselenabled", true, () =>
            {
                var page = _host.Get($"/category/{notebooks.Id}");
                // The carousel value lists each picture URL, separated by one space, in picture
                // order.
                Assert.Contains("data-name=\"ProductCarouselImages\">/images/thumbs/0000001_contoso-notebook-14_415.png /images/thumbs/0000002_contoso-notebook-14-side_415.png", ProductBox(page, 1));
                Assert.DoesNotContain("ProductCarouselImages", ProductBox(page, 2));
            });
        }

        [Fact]
        public async Task Lazy_load_image_component_renders_the_image_lazy_or_not_by_the_common_setting()
        {
            // With lazy loading off, the image carries a plain src.
            Assert.Contains("<img src=\"/images/thumbs/0000001_contoso-notebook-14_415.png\" alt=\"Contoso Notebook 14\" />", _host.Get("/"));

            await WithSettingAsync("obneriacommonsettings.lazyloadimages", true, () =>
            {
                var page = _host.Get("/");
                // With it on, the URL moves to data-src, and exactly one IntersectionObserver
                // script must be on the page. That script copies dataset.src into src.
                Assert.Contains("<img data-src=\"/images/thumbs/0000001_contoso-notebook-14_415.png\" alt=\"Contoso Notebook 14\" loading=\"lazy\" class=\"lazy\" />", page);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(page, "new IntersectionObserver"));
                Assert.Contains("e.target.src = e.target.dataset.src;", page);
            });
        }

        [Fact]
        public async Task Theme_check_matches_the_working_theme_by_name_or_by_the_listed_variants()
        {
            var themeService = _host.Resolve<IThemeService>();
            // Written without a reset, so later tests also see the variant list
            // "Electronics;defaultclean".
            await _host.Resolve<ISettingService>().SetSettingAsync("obneriasettings.electronicsthemenames", "Electronics;defaultclean");

            // The test expects the working theme to match regardless of letter case.
            Assert.True(await themeService.CheckActiveThemeAsync("DEFAULTCLEAN", null));
            // "Electronics" matches only through the variants read from the given setting key. An
            // unknown key gives no variants, so the result is false, and a null name counts as a
            // match.
            Assert.True(await themeService.CheckActiveThemeAsync("Electronics", "obneriasettings.electronicsthemenames"));
            Assert.False(await themeService.CheckActiveThemeAsync("Electronics", "obneriasettings.unknownthemenames"));
            Assert.True(await themeService.CheckActiveThemeAsync(null, null));
        }
    }
}
