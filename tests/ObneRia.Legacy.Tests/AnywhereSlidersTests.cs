/*
 * Tests the AnywhereSliders widget plugin through the running store. It covers installing and
 * uninstalling it with its admin menu, and the admin pages that create, edit and delete sliders,
 * their images, settings and category links. It also checks how placed sliders show in widget
 * zones, on category pages and in the working language. The constructor installs the plugin before
 * each test and Dispose uninstalls it. The helpers post the admin forms, and Sliders reads the
 * rendered sliders back out of a page's HTML. SecondLanguage, made through the fixture's InApp,
 * adds and removes a language in the application's data.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Nop.Core.Data;
using Nop.Core.Domain.Localization;
using Nop.Core.Infrastructure;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>A second published language in the web application's domain, while a test needs it.</summary>
    public class SecondLanguage : MarshalByRefObject
    {
        /// <summary>
        /// Inserts a published language with display order 2; ImageTextsShowInTheWorkingLanguage
        /// removes it in its finally block.
        /// </summary>
        public void Add()
        {
            EngineContext.Current.Resolve<IRepository<Language>>().Insert(new Language { Name = "Deutsch", LanguageCulture = "de-DE", Published = true, DisplayOrder = 2 });
        }

        public void Remove()
        {
            var repository = EngineContext.Current.Resolve<IRepository<Language>>();
            // Single throws when no language, or more than one, is named Deutsch, so each Remove
            // must follow exactly one Add.
            repository.Delete(repository.Table.Single(l => l.Name == "Deutsch"));
        }
    }

    [Collection("host")]
    public class AnywhereSlidersTests : IDisposable
    {
        private const string SystemName = "ObneRia.Nop.Plugins.AnywhereSliders";
        private const string Admin = "Admin/AnywhereSliders/";
        /// <summary>
        /// The first three are values posted as SliderType. Notebooks is the category id posted for
        /// the notebooks page, and a test also asks CategorySlider for categoryId=2 literally.
        /// </summary>
        private const int Carousel2D = 0, Carousel3D = 5, Nivo = 10, Notebooks = 2;
        private readonly LegacyHostFixture host;

        public AnywhereSlidersTests(LegacyHostFixture host)
        {
            this.host = host;
            host.Post("Admin/Plugin/Install", "systemName", SystemName);
        }

        public void Dispose()
        {
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
        }

        private int CreateSlider(string name, int type)
        {
            var response = host.Post(Admin + "Create", "SystemName", name, "SliderType", type.ToString());
            // The create action redirects to Edit/{id}, and the id is parsed from the end of the
            // Location header. Without that redirect, parsing fails with an exception.
            return int.Parse(Regex.Match(response.Headers.Location.ToString(), "Edit/(\\d+)$").Groups[1].Value);
        }

        private HttpResponseMessage AddImage(int sliderId, string url, string text, bool visible = true, int order = 0)
        {
            // Alt and DisplayText get the same text; visible and order default to true and 0.
            return host.Post(Admin + "CreateSliderImage", "SliderId", sliderId.ToString(), "Url", url, "Alt", text, "DisplayText", text,
                "Visible", visible.ToString(), "DisplayOrder", order.ToString());
        }

        private void Place(int sliderId, string zone)
        {
            // The slider id goes in the query string, and the zone and display order 0 go in the
            // form.
            host.Post(Admin + "AddSliderWidget?sliderId=" + sliderId, "WidgetZone", zone, "DisplayOrder", "0");
        }

        /// <summary>The sliders of a page: its view (its class) and image links in order.</summary>
        private static string[] Sliders(string page)
        {
            // Each match starts at an element whose class begins with anywhere-slider and stops
            // lazily at the first </div>; Singleline lets it cross lines. The next class word and
            // the hrefs of the anchors inside the match are joined, for example "carousel-slider
            // /first /second". Anchors after a nested closing div are left out.
            return Regex.Matches(page, "class=\"anywhere-slider (\\S+).*?</div>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => m.Groups[1].Value + string.Concat(Regex.Matches(m.Value, "<a href=\"([^\"]+)\"").Cast<Match>().Select(a => " " + a.Groups[1].Value)))
                .ToArray();
        }

        [Fact]
        public void PluginListInstallsAndUninstallsTheWidgetAndItsMenu()
        {
            Assert.Contains("<a href=\"/" + Admin + "List\">Sliders</a>", host.Get("Admin"));
            // The regex cuts out this plugin's row of the widget list, so only its active cell is
            // checked.
            Assert.Contains("<td class=\"active\">True</td>", Regex.Match(host.Get("Admin/Widget/List"), "<tr data-systemname=\"" + SystemName + "\".*?</tr>", RegexOptions.Singleline).Value);
            var slider = CreateSlider("top", Nivo);
            AddImage(slider, "/computers", "Computers");
            Place(slider, "home_page_top");
            // One placed slider with an image gives exactly one slider on the home page.
            Assert.Single(Sliders(host.Get("")));

            // The plugin is uninstalled inside the test, and Dispose posts Uninstall again
            // afterwards.
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
            Assert.Contains("<td class=\"installed\">False</td>", Regex.Match(host.Get("Admin/Plugin/List"), "<tr data-systemname=\"" + SystemName + "\".*?</tr>", RegexOptions.Singleline).Value);
            Assert.DoesNotContain(Admin + "List", host.Get("Admin"));
            Assert.Empty(Sliders(host.Get("")));
            // The direct slider action renders no slider either, for a slider created before the
            // uninstall.
            Assert.Empty(Sliders(host.Get("AnywhereSliders/Slider?systemName=top")));
        }

        [Fact]
        public void AdminPagesKeepTheSliderItsImagesAndItsTypesSettings()
        {
            // An empty system name brings back the form with the validation message, its
            // apostrophe HTML-encoded.
            Assert.Contains("Please enter the slider&#39;s system name.", host.PostText(Admin + "Create", "SystemName", "", "SliderType", "0"));
            var slider = CreateSlider("promo", Carousel2D);
            // Changes both the name and the type; the list then shows the new type's name.
            host.Post(Admin + "Edit/" + slider, "SystemName", "promo-2", "SliderType", Carousel3D.ToString());
            Assert.Contains("<td>promo-2</td><td>Carousel3D</td>", host.Get(Admin + "List"));

            var settings = host.Get(Admin + "SliderSettings/" + slider);
            Assert.Contains("name=\"Carousel3DSettingsModel.Width\" type=\"text\" value=\"540\"", settings);
            // Only Width, Speed and AutoRotate are posted; Height, not posted, reads 280
            // afterwards.
            host.Post(Admin + "SliderSettings/" + slider, "Carousel3DSettingsModel.Width", "700", "Carousel3DSettingsModel.Speed", "0.2", "Carousel3DSettingsModel.AutoRotate", "false");
            settings = host.Get(Admin + "SliderSettings/" + slider);
            Assert.Contains("name=\"Carousel3DSettingsModel.Width\" type=\"text\" value=\"700\"", settings);
            Assert.Contains("name=\"Carousel3DSettingsModel.Height\" type=\"text\" value=\"280\"", settings);

            // An image with an empty URL is refused with a validation message.
            Assert.Contains("Please enter the image&#39;s URL.", AddImage(slider, "", "No link").Content.ReadAsStringAsync().Result);
            // The picture is sent as multipart form data, in a file part named picture of type
            // image/png. A Found redirect means it was accepted.
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGPQCFgARwzEcQC/wxGBfpfKIQAAAABJRU5ErkJggg==");
            var form = new MultipartFormDataContent { { new StringContent(slider.ToString()), "SliderId" }, { new StringContent("/notebooks"), "Url" },
                { new StringContent("<b>Sale</b>"), "DisplayText" }, { new StringContent("true"), "Visible" } };
            var file = new ByteArrayContent(png);
            file.Headers.ContentType = new MediaTypeHeaderValue("image/png");
            form.Add(file, "picture", "sale.png");
            Assert.Equal(HttpStatusCode.Found, host.Post(Admin + "CreateSliderImage", form).StatusCode);
            // The edit page's row gives the image id and the picture's path. The display text
            // shows HTML-encoded.
            var image = Regex.Match(host.Get(Admin + "Edit/" + slider), "<tr data-id=\"(\\d+)\"><td><img src=\"/([^\"]+)\" alt=\"\" /></td><td>&lt;b&gt;Sale&lt;/b&gt;</td><td>/notebooks</td>");
            Assert.True(image.Success);
            // Fetching the picture path returns as many characters as bytes were uploaded.
            Assert.Equal(png.Length, host.Get(image.Groups[2].Value).Length);

            // PictureId is the last segment of the picture path. The locale for language 1 gets
            // its own display text.
            host.Post(Admin + "EditSliderImage/" + image.Groups[1].Value, "Id", image.Groups[1].Value, "PictureId", image.Groups[2].Value.Split('/').Last(), "Url", "/cameras", "DisplayText", "Cameras",
                "Visible", "false", "Locales[0].LanguageId", "1", "Locales[0].DisplayText", "Kameras");
            var edit = host.Get(Admin + "EditSliderImage/" + image.Groups[1].Value);
            Assert.Contains("value=\"/cameras\"", edit);
            Assert.Contains("Kameras</textarea>", edit);
            // The edit page shows the picture through /Picture/Show/.
            Assert.Contains("src=\"/Picture/Show/", edit);

            // Deleting the image, then the slider, removes them from the edit page and from the
            // list.
            host.Post(Admin + "DeleteSliderImage/" + image.Groups[1].Value);
            Assert.DoesNotContain("/cameras", host.Get(Admin + "Edit/" + slider));
            host.Post(Admin + "Delete/" + slider);
            Assert.DoesNotContain("promo-2", host.Get(Admin + "List"));
        }

        [Fact]
        public void EachSliderShowsInItsZonesByItsTypeWithItsVisibleImagesInOrder()
        {
            var carousel = CreateSlider("carousel", Carousel2D);
            var carousel3D = CreateSlider("carousel-3d", Carousel3D);
            var nivo = CreateSlider("nivo", Nivo);
            // The hidden image shares order 1 with /first but is left out. /first comes before
            // /second by display order, although it is added later.
            AddImage(carousel, "/second", "Second", order: 2);
            AddImage(carousel, "/hidden", "Hidden", visible: false, order: 1);
            AddImage(carousel, "/first", "First", order: 1);
            AddImage(carousel3D, "/three", "Three");
            AddImage(nivo, "/nivo", "Nivo");
            Place(carousel, "home_page_top");
            Place(carousel3D, "home_page_bottom");
            // The product detail zone gets two sliders, both at order 0; nivo is placed first and
            // shows first.
            Place(nivo, "productdetails_top");
            Place(carousel, "productdetails_top");

            var home = host.Get("");
            // The home page shows the top zone's slider, then the bottom zone's, each with its
            // type's class word.
            Assert.Equal(new[] { "carousel-slider /first /second", "carousel3d-slider /three" }, Sliders(home));
            // A slider's element id ends with a number and then the slider's id.
            Assert.Matches("<div id=\"widget-slider-\\d+-" + carousel + "\" class=\"anywhere-slider carousel-slider", home);
            Assert.Equal(new[] { "nivo-slider /nivo", "carousel-slider /first /second" }, Sliders(host.Get("contoso-notebook-16")));
            // The notebooks category page shows none of these sliders.
            Assert.Empty(Sliders(host.Get("notebooks")));
        }

        [Fact]
        public void SliderWithCategoriesShowsOnlyOnTheirPages()
        {
            var slider = CreateSlider("notebooks", Carousel2D);
            AddImage(slider, "/notebooks", "Notebooks");
            Place(slider, "content_before");
            // Linking the slider to category 2 limits it to that category's page.
            host.Post(Admin + "AddSliderCategory", "SliderId", slider.ToString(), "CategoryId", Notebooks.ToString());

            Assert.Single(Sliders(host.Get("notebooks")));
            Assert.Empty(Sliders(host.Get("computers")));
            // A product page does not show it either.
            Assert.Empty(Sliders(host.Get("contoso-notebook-16")));
            // The CategorySlider action renders it with an id built from the category id and the
            // slider id.
            Assert.Contains("id=\"category-slider-2-" + slider + "\"", host.Get("AnywhereSliders/CategorySlider?categoryId=2"));

            // The link's id comes from its row on the edit page. Once the link is deleted, the
            // slider has no category and shows on the computers page too.
            var sliderCategory = Regex.Match(host.Get(Admin + "Edit/" + slider), "<tr data-id=\"(\\d+)\"><td>Notebooks</td>").Groups[1].Value;
            host.Post(Admin + "DeleteSliderCategory/" + sliderCategory);
            Assert.Single(Sliders(host.Get("computers")));
        }

        [Fact]
        public void ImageTextsShowInTheWorkingLanguage()
        {
            var slider = CreateSlider("texts", Carousel2D);
            // With ShowTitle and Links on, the page renders the title span and the image link
            // checked below.
            host.Post(Admin + "SliderSettings/" + slider, "CarouselSettingsModel.ShowTitle", "true", "CarouselSettingsModel.Links", "true");
            // The image has default texts, plus a locale for language 1 with its own text and URL.
            host.Post(Admin + "CreateSliderImage", "SliderId", slider.ToString(), "Url", "/sale", "DisplayText", "<b>Sale</b>", "Visible", "true",
                "Locales[0].LanguageId", "1", "Locales[0].DisplayText", "<b>Sale today</b>", "Locales[0].Url", "/sale-today");
            Place(slider, "home_page_top");
            // With one language, the page shows the default URL.
            Assert.Contains("<a href=\"/sale\">", host.Get(""));

            var language = host.InApp<SecondLanguage>();
            // Once a second published language exists, the page shows the locale of language 1,
            // with its HTML title not encoded.
            language.Add();
            try
            {
                var page = host.Get("");
                Assert.Contains("<a href=\"/sale-today\">", page);
                Assert.Contains("<span class=\"title\"><b>Sale today</b></span>", page);
            }
            finally
            {
                // Removes the language even when an assertion fails.
                language.Remove();
            }
        }
    }
}
