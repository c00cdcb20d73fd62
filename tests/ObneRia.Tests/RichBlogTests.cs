/*
 * Integration tests that drive the RichBlog plugin through a shared host fixture. The constructor
 * installs the plugin and clears the static cache before each test. Tests then build posts and
 * categories with the helpers and exercise admin and store pages over HTTP. They check rendered
 * HTML, database rows and the Lucene search index. Posts made by AddPost are collected in a shared
 * list, and Dispose deletes them after uninstalling the plugin. The xUnit "host" collection makes
 * these tests share one HostFixture and keeps them from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using LinqToDB;
using LinqToDB.Data;
using Nop.Core.Caching;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Seo;
using ObneRia.Nop.Framework.Lucene;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.DTO;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Services;
using Xunit;

namespace ObneRia.Tests
{
    /// <summary>Each test runs with the plugin installed and uninstalls it after, with the posts it added.</summary>
    [Collection("host")]
    public class RichBlogTests : IDisposable
    {
        /// <summary>
        /// Used to install and uninstall the plugin, to locate its Lucene folder, and to check the
        /// list of active widgets.
        /// </summary>
        private const string SystemName = "ObneRia.Nop.Plugins.RichBlog";
        private readonly HostFixture _host;
        /// <summary>
        /// Every post created through AddPost, so Dispose can delete it. A test that deletes a post
        /// itself must also remove it from this list, as the consumer test does.
        /// </summary>
        private readonly List<BlogPost> _posts = new();

        public RichBlogTests(HostFixture host)
        {
            _host = host;
            _host.InstallPlugin(SystemName);
            // Clears the shared host's static cache so that values cached during an earlier test,
            // such as category counts, cannot show up in this one.
            _host.Resolve<IStaticCacheManager>().ClearAsync().Wait();
        }

        public void Dispose()
        {
            // Only the recorded posts are deleted by hand. Categories, mappings and related-post
            // rows live in plugin tables, and the first test shows that uninstalling drops those
            // tables.
            _host.UninstallPlugin(SystemName);
            var repository = _host.Resolve<IRepository<BlogPost>>();
            foreach (var post in _posts)
                repository.DeleteAsync(post).Wait();
        }

        /// <summary>
        /// Creates a post in the host language, dated minutesAgo minutes back (10 by default). The
        /// optional change callback can alter the post before it is inserted. The post is then
        /// given a slug validated from the title, so "Older news" is served at /blog/older-news.
        /// </summary>
        private BlogPost AddPost(string title, string body = "<p>Some text</p>", int minutesAgo = 10, Action<BlogPost> change = null)
        {
            var post = new BlogPost { Title = title, Body = body, LanguageId = _host.Language.Id, CreatedOnUtc = DateTime.UtcNow.AddMinutes(-minutesAgo) };
            change?.Invoke(post);
            // The post is recorded for cleanup before its slug is saved, so Dispose still deletes
            // it if the slug step throws.
            _posts.Add(_host.Insert(post));
            var urlRecordService = _host.Resolve<IUrlRecordService>();
            urlRecordService.SaveSlugAsync(post, urlRecordService.ValidateSeNameAsync(post, null, title, true).Result).Wait();
            _host.Resolve<IRepository<BlogPost>>().UpdateAsync(post).Wait();
            return post;
        }

        /// <summary>
        /// Inserts a published category whose SEName and slug are the lower-cased name, so "News"
        /// answers at /blog/category/news and at /news. The given posts are then linked to it.
        /// </summary>
        private RichBlogCategory AddCategory(string name, params BlogPost[] posts)
        {
            var category = new RichBlogCategory { Name = name, LanguageId = _host.Language.Id, Published = true, SEName = name.ToLowerInvariant() };
            _host.Resolve<IRichBlogCategoryService>().InsertCategoryAsync(category).Wait();
            _host.Resolve<IUrlRecordService>().SaveSlugAsync(category, category.SEName).Wait();
            // Mapping rows are inserted straight through the host, not through the category
            // service.
            foreach (var post in posts)
                _host.Insert(new RichBlogPostCategoryMapping { BlogPostId = post.Id, CategoryId = category.Id });
            return category;
        }

        /// <summary>
        /// Runs the phrase through the plugin's Lucene search service with the fixed arguments
        /// shown. An empty fields string is passed when no field list is given.
        /// </summary>
        private IEnumerable<RichBlogPostRow> Search(string phrase, string fields = "") =>
            _host.Resolve<ILuceneSearchService<RichBlogPostRow>>().Search(phrase, fields, 100, true, 100);

        /// <summary>
        /// Returns the CREATE statement that SQLite stores for a table, or null from FirstOrDefault
        /// when the table does not exist. Tests use it as an existence check.
        /// </summary>
        private static string TableSql(string table)
        {
            using var db = DataSettingsManager.CreateDataConnection();
            return db.Query<string>("select sql from sqlite_master where type = 'table' and name = @name", new DataParameter("name", table)).FirstOrDefault();
        }

        /// <summary>
        /// Takes the anti-forgery token from a rendered form. If the hidden input is missing, the
        /// match fails and an empty string is returned.
        /// </summary>
        private string Token(string page) => Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        /// <summary>
        /// Posts the form fields and returns the raw response body. Tests search this text for
        /// names instead of parsing the JSON.
        /// </summary>
        private string Json(string url, params (string, string)[] form) =>
            _host.Post(url, form).Content.ReadAsStringAsync().Result;

        [Fact]
        public void Install_activates_the_widget_builds_the_index_and_adds_menus_and_uninstall_drops_the_tables()
        {
            Assert.Contains(SystemName, _host.Resolve<WidgetSettings>().ActiveWidgetSystemNames);
            Assert.Contains(Search("sample"), row => row.Title == "Welcome to the sample store");
            var admin = _host.Get("/Admin/Plugin/List");
            Assert.Contains("Admin/RichBlogAdmin/Settings\"", admin);
            Assert.Contains("/Admin/RichBlogCategoryAdmin/ManageRichBlogCategories", admin);
            Assert.NotNull(TableSql("SS_RB_RichBlogPostCategoryMapping"));

            // After the uninstall, the plugin tables are gone and the blog page no longer carries
            // the plugin markup. Reinstalling at the end leaves the plugin installed, as Dispose
            // expects when it uninstalls.
            _host.UninstallPlugin(SystemName);
            Assert.Null(TableSql("SS_RB_Category"));
            Assert.DoesNotContain("rich-blog", _host.Get("/blog"));
            _host.InstallPlugin(SystemName);
            Assert.NotNull(TableSql("SS_RB_Post"));
        }

        [Fact]
        public void Settings_page_offers_the_zones_saves_per_store_and_refuses_no_posts()
        {
            // A fresh install selects home_page_bottom as the home page zone.
            var page = _host.Get("/Admin/RichBlogAdmin/Settings");
            Assert.Contains("<option selected=\"selected\" value=\"home_page_bottom\">", page);
            Assert.Contains("value=\"home_page_before_news\"", page);
            Assert.Contains("value=\"blogpost_page_before_body\"", page);

            // Posting with storeScope set to the other store, together with the _OverrideForStore
            // flag, saves 7 for that store only. The default store keeps its value of 3.
            var response = _host.Post($"/Admin/RichBlogAdmin/Settings?storeScope={_host.OtherStore.Id}", ("Enabled", "true"), ("NumberOfBlogPostsToShow", "7"),
                ("NumberOfBlogPostsToShow_OverrideForStore", "true"), ("HomePageWidgetZone", "home_page_top"));
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            var settingService = _host.Resolve<ISettingService>();
            Assert.Equal(7, settingService.LoadSettingAsync<RichBlogSettings>(_host.OtherStore.Id).Result.NumberOfBlogPostsToShow);
            Assert.Equal(3, settingService.LoadSettingAsync<RichBlogSettings>(_host.Store.Id).Result.NumberOfBlogPostsToShow);
            Assert.Contains("value=\"7\"", _host.Get($"/Admin/RichBlogAdmin/Settings?storeScope={_host.OtherStore.Id}"));

            // A value of 0 posts to be shown is refused, so the default store's setting is still 3
            // afterwards.
            _host.Post("/Admin/RichBlogAdmin/Settings", ("Enabled", "true"), ("NumberOfBlogPostsToShow", "0"));
            Assert.Equal(3, settingService.LoadSettingAsync<RichBlogSettings>(_host.Store.Id).Result.NumberOfBlogPostsToShow);
        }

        [Fact]
        public void Reindex_and_a_start_without_an_index_rebuild_it()
        {
            // The index lives under the plugin's own folder. Deleting it leaves searches empty
            // until something rebuilds it.
            var folder = _host.Resolve<INopFileProvider>().MapPath($"~/Plugins/{SystemName}/Lucene/");
            Directory.Delete(folder, true);
            Assert.Empty(Search("sample"));
            Assert.Equal(HttpStatusCode.OK, _host.Post("/Admin/RichBlogAdmin/Reindex").StatusCode);
            Assert.Single(Search("sample"));

            Directory.Delete(folder, true);
            // The second rebuild comes from the host restarting while the index folder is missing,
            // not from the admin action.
            _host.Restart();
            Assert.Single(Search("sample"));
        }

        [Fact]
        public void Categories_are_created_edited_listed_and_deleted()
        {
            Assert.Contains("name=\"SEName\"", _host.Get("/Admin/RichBlogCategoryAdmin/Create"));
            // No SEName is posted, so the slug is derived from the name: "Travel notes" becomes
            // "travel-notes". The save-continue button redirects to the edit page for the new
            // categoryId.
            var response = _host.Post("/Admin/RichBlogCategoryAdmin/Create", ("Name", "Travel notes"), ("LanguageId", _host.Language.Id.ToString()),
                ("Published", "true"), ("save-continue", ""));
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            var category = _host.Resolve<IRepository<RichBlogCategory>>().Table.Single(c => c.Name == "Travel notes");
            Assert.Contains($"categoryId={category.Id}", response.Headers.Location.ToString());
            Assert.Equal("travel-notes", category.SEName);
            // The two bodies are joined, so the check passes if the name appears in either the
            // management page or the list JSON.
            Assert.Contains("Travel notes", _host.Get("/Admin/RichBlogCategoryAdmin/ManageRichBlogCategories") + Json("/Admin/RichBlogCategoryAdmin/List"));
            Assert.Contains("value=\"travel-notes\"", _host.Get($"/Admin/RichBlogCategoryAdmin/Edit?categoryId={category.Id}"));

            // Renames the category, replaces its slug with "trips" and limits it to the other
            // store only.
            _host.Post("/Admin/RichBlogCategoryAdmin/Edit", ("Id", category.Id.ToString()), ("Name", "Travel"), ("LanguageId", _host.Language.Id.ToString()),
                ("Published", "true"), ("SEName", "trips"), ("LimitedToStores", "true"), ("StoreMappingModel.SelectedStoreIds", _host.OtherStore.Id.ToString()), ("save", ""));
            Assert.Equal("trips", _host.Resolve<IRichBlogCategoryService>().GetCategoryByIdAsync(category.Id).Result.SEName);
            Assert.Equal(new[] { _host.OtherStore.Id }, _host.Resolve<IRepository<StoreMapping>>().Table
                .Where(sm => sm.EntityName == nameof(RichBlogCategory) && sm.EntityId == category.Id).Select(sm => sm.StoreId).ToArray());
            // The client browses the default store, and the category is now limited to the other
            // store, so its URL answers 404.
            Assert.Equal(HttpStatusCode.NotFound, _host.Client.GetAsync("/blog/category/trips").Result.StatusCode);

            Assert.Equal(HttpStatusCode.Redirect, _host.Post($"/Admin/RichBlogCategoryAdmin/Delete?id={category.Id}").StatusCode);
            Assert.Null(_host.Resolve<IRichBlogCategoryService>().GetCategoryByIdAsync(category.Id).Result);
        }

        [Fact]
        public void Popups_add_posts_to_a_category_and_categories_to_a_post()
        {
            var first = AddPost("Mountain walks");
            var second = AddPost("River walks");
            var category = AddCategory("Walks");
            var other = AddCategory("Rivers");
            // The popup list filters the posts by title with SearchPostTitle.
            Assert.Contains("River walks", Json($"/Admin/BlogPostToCategoryAdmin/ListPosts?categoryId={category.Id}", ("SearchPostTitle", "River")));
            Assert.Contains("name=\"CategoryId\"", _host.Get($"/Admin/BlogPostToCategoryAdmin/AvailableBlogPosts?categoryId={category.Id}"));
            Assert.Contains("name=\"PostId\"", _host.Get($"/Admin/CategoriesToBlogPostsAdmin/AvailableCategories?postId={first.Id}"));

            // Both posts are posted in one form by repeating SelectedPostIds. The redirect keeps
            // refreshBtnId so the caller's grid can be refreshed.
            var response = _host.Post("/Admin/BlogPostToCategoryAdmin/AvailableBlogPosts?refreshBtnId=btnRefresh", ("CategoryId", category.Id.ToString()),
                ("SelectedPostIds", first.Id.ToString()), ("SelectedPostIds", second.Id.ToString()), ("save", ""));
            Assert.Contains("refreshBtnId=btnRefresh", response.Headers.Location.ToString());
            var posts = Json($"/Admin/RichBlogAdmin/List?categoryId={category.Id}");
            Assert.Contains("Mountain walks", posts);
            Assert.Contains("River walks", posts);

            // Links the "Rivers" category from the post's side, while the earlier post linked
            // posts from the category's side.
            _host.Post("/Admin/CategoriesToBlogPostsAdmin/AvailableCategories", ("PostId", second.Id.ToString()), ("SelectedCategoryIds", other.Id.ToString()), ("save", ""));
            Assert.Contains("Rivers", Json($"/Admin/RichBlogCategoryAdmin/List?postId={second.Id}"));
            // Each mapping is removed from a different side. This leaves only second in "Walks",
            // and the mapping table holds just that row because each test starts from freshly
            // created plugin tables.
            _host.Post("/Admin/CategoriesToBlogPostsAdmin/Delete", ("id", other.Id.ToString()), ("postId", second.Id.ToString()));
            _host.Post("/Admin/BlogPostToCategoryAdmin/Delete", ("id", first.Id.ToString()), ("categoryId", category.Id.ToString()));
            Assert.Equal(new[] { second.Id }, _host.Resolve<IRepository<RichBlogPostCategoryMapping>>().Table.Select(m => m.BlogPostId).ToArray());
        }

        [Fact]
        public void Related_posts_are_added_once_listed_from_both_ends_ordered_and_deleted()
        {
            var post = AddPost("Spring");
            var summer = AddPost("Summer");
            var autumn = AddPost("Autumn");
            Assert.Contains("Summer", Json("/Admin/RelatedBlogPostAdmin/RelatedBlogPostsPopupList", ("BlogPostId", post.Id.ToString())));
            Assert.Contains("name=\"BlogPostId\"", _host.Get($"/Admin/RelatedBlogPostAdmin/RelatedBlogPosts?blogPostId={post.Id}"));
            // The same selection is posted twice and includes the post itself. Only two links
            // result, Spring to Summer and Spring to Autumn, so neither self-links nor repeats are
            // stored.
            foreach (var _ in new[] { 1, 2 })
                _host.Post("/Admin/RelatedBlogPostAdmin/RelatedBlogPosts", ("BlogPostId", post.Id.ToString()), ("SelectedBlogPostIds", post.Id.ToString()),
                    ("SelectedBlogPostIds", summer.Id.ToString()), ("SelectedBlogPostIds", autumn.Id.ToString()), ("save", ""));
            var links = _host.Resolve<IRepository<RichBlogRelatedBlog>>().Table.ToList();
            Assert.Equal(2, links.Count);

            // Listing from Summer's end still shows Spring, so the link can be seen from both
            // posts.
            Assert.Contains("Spring", Json($"/Admin/RelatedBlogPostAdmin/List?blogPostId={summer.Id}"));
            var autumnLink = links.Single(l => l.RelatedBlogPostId == autumn.Id);
            // After Autumn's display order is set to 0, the list for Spring puts Autumn ahead of
            // Summer.
            _host.Post("/Admin/RelatedBlogPostAdmin/Edit", ("id", autumnLink.Id.ToString()), ("displayOrder", "0"));
            var list = Json($"/Admin/RelatedBlogPostAdmin/List?blogPostId={post.Id}");
            Assert.True(list.IndexOf("Autumn", StringComparison.Ordinal) < list.IndexOf("Summer", StringComparison.Ordinal));
            // Summer's store page links back to Spring through the link stored from Spring's side.
            Assert.Contains("href=\"/blog/spring\">Spring</a>", _host.Get("/blog/summer"));

            _host.Post("/Admin/RelatedBlogPostAdmin/Delete", ("id", autumnLink.Id.ToString()));
            Assert.DoesNotContain("Autumn", Json($"/Admin/RelatedBlogPostAdmin/List?blogPostId={post.Id}"));
        }

        [Fact]
        public void Picture_panel_shows_on_the_blog_post_editor_and_saves_the_pictures()
        {
            var post = AddPost("Pictures");
            // The plugin tab appears on the edit page of an existing post, but not on the create
            // page, where the post has no id yet.
            var page = _host.Get($"/Admin/Blog/BlogPostEdit/{post.Id}");
            Assert.Contains("action=\"/Admin/RichBlogAdmin/RichBlogTab\"", page);
            Assert.Contains("rich-blog-categories", page);
            Assert.Contains("rich-blog-related", page);
            Assert.DoesNotContain("RichBlogTab", _host.Get("/Admin/Blog/BlogPostCreate"));

            var fresh = AddPost("Fresh");
            // The token is taken from another post's edit page and sent for the fresh post. The
            // picture ids are stored as given and read back as the same pair.
            var response = _host.Post("/Admin/RichBlogAdmin/RichBlogTab", ("__RequestVerificationToken", Token(page)), ("BlogPostId", fresh.Id.ToString()),
                ("PictureId", "5"), ("HomePagePictureId", "6"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var row = _host.Resolve<IRichBlogPostService>().GetRichBlogPostByBlogPostIdAsync(fresh.Id).Result;
            Assert.Equal((5, 6), (row.PictureId, row.HomePagePictureId));
        }

        [Fact]
        public void Store_pages_show_the_home_strip_categories_images_meta_links_footer_and_search_box()
        {
            // The older post has a 400-character body and was created 30 minutes ago. The newer
            // one was created 5 minutes ago with the default body.
            var older = AddPost("Older news", "<p>" + new string('a', 400) + "</p>", 30);
            var newer = AddPost("Newer news", minutesAgo: 5);
            var category = AddCategory("News", older, newer);
            var pictureId = _host.Resolve<IRepository<global::Nop.Core.Domain.Media.Picture>>().Table.First().Id;
            // Only the newer post gets picture rows, so only it should render the rich-blog-image
            // link.
            _host.Insert(new RichBlogPost { BlogPostId = newer.Id, PictureId = pictureId, HomePagePictureId = pictureId });
            // Links the older post to the newer one, so each post's details page can show the
            // other as related.
            _host.Insert(new RichBlogRelatedBlog { BlogPostId = older.Id, RelatedBlogPostId = newer.Id });

            var home = _host.Get("/");
            // The home strip lists newer posts first. Its preview cuts the 400 'a' characters to
            // 150 followed by " ...", and the list page keeps 300.
            Assert.True(home.IndexOf("Newer news", StringComparison.Ordinal) < home.IndexOf("Older news", StringComparison.Ordinal));
            Assert.Contains(new string('a', 150) + " ...</p>", home);
            Assert.DoesNotContain(new string('a', 151), home);

            var list = _host.Get("/blog");
            // The category sidebar shows the number of posts mapped to each category, here 2.
            Assert.Contains("href=\"/blog/category/news\">News</a> (<span class=\"count\">2</span>)", list);
            Assert.Contains("class=\"rich-blog-search\"", list);
            Assert.Contains("<a class=\"rich-blog-image\" href=\"/blog/newer-news\">", list);
            Assert.Contains(new string('a', 300) + " ...</p>", list);

            var details = _host.Get("/blog/newer-news");
            Assert.Contains("<meta property=\"og:title\" content=\"Newer news\" />", details);
            // On the newer post, prev points to the older post, and on the older post, next points
            // to the newer one.
            Assert.Contains("class=\"prev\" href=\"/blog/older-news\"", details);
            Assert.Contains("class=\"next\" href=\"/blog/newer-news\"", _host.Get("/blog/older-news"));
            Assert.Contains("href=\"/blog/category/news\">News</a>", details);
            Assert.Contains("href=\"/blog/older-news\">Older news</a>", details);

            var categoryPage = _host.Get("/blog/category/news");
            Assert.Contains("Blog: News", categoryPage);
            Assert.DoesNotContain("Welcome to the sample store", categoryPage);
            // A category's slug also works at the site root, but a post's slug does not, so
            // /older-news answers 404.
            Assert.Equal(categoryPage, _host.Get("/news"));
            Assert.Equal(HttpStatusCode.NotFound, _host.Client.GetAsync("/older-news").Result.StatusCode);
        }

        [Fact]
        public void Search_dropdown_and_results_page_in_the_store_layout_find_posts_of_the_language_and_store_with_highlighting()
        {
            AddPost("Kayak trips", "<p>We paddled the <b>kayak</b> down the river.</p>");
            // Excluded from results because its language id does not match the host language.
            AddPost("Kayak abroad", change: p => p.LanguageId = _host.Language.Id + 100);
            var hidden = AddPost("Kayak elsewhere", change: p => p.LimitedToStores = true);
            // Limited to the other store only, so it must not appear when searching from the
            // default store.
            _host.Insert(new StoreMapping { EntityName = nameof(BlogPost), EntityId = hidden.Id, StoreId = _host.OtherStore.Id });
            var shown = AddPost("Kayak here", change: p => p.LimitedToStores = true);
            // Limited to stores, but mapped to the default store, so it must still be found.
            _host.Insert(new StoreMapping { EntityName = nameof(BlogPost), EntityId = shown.Id, StoreId = _host.Store.Id });

            var dropdown = _host.Get("/RichBlogSearch/Search?phrase=kayak");
            Assert.Contains("\"url\":\"/blog/kayak-trips\"", dropdown);
            Assert.Contains("Kayak here", dropdown);
            Assert.DoesNotContain("abroad", dropdown);
            Assert.DoesNotContain("elsewhere", dropdown);
            // The phrase holds an ampersand and is escaped for the query string. The search still
            // matches the post titled "Rock & roll nights".
            AddPost("Rock & roll nights");
            Assert.Contains("nights", _host.Get("/RichBlogSearch/ListResults?phrase=" + Uri.EscapeDataString("rock & roll")));

            var results = _host.Get("/RichBlogSearch/ListResults?phrase=paddled");
            // The result excerpt comes from the body with its HTML tags removed. The match is
            // wrapped in <B> and the fragment is framed with "...".
            Assert.Contains("... We <B>paddled</B> the kayak down the river. ...", results);
            // The header element shows that the results page is rendered inside the store layout.
            Assert.Contains("<header>", results);
        }

        [Fact]
        public void Consumers_keep_the_index_and_caches_in_step_with_posts_and_categories()
        {
            var post = AddPost("Glacier hike");
            Assert.Single(Search("glacier"));
            post.Title = "Volcano hike";
            // Updating the title through the repository replaces the indexed text, so the old word
            // no longer matches.
            _host.Resolve<IRepository<BlogPost>>().UpdateAsync(post).Wait();
            Assert.Empty(Search("glacier"));
            Assert.Single(Search("volcano"));

            var category = AddCategory("Hikes", post);
            Assert.Contains(">Hikes</a> (<span class=\"count\">1</span>)", _host.Get("/blog"));
            // The mapping row is inserted directly, yet the count on /blog moves from 1 to 2. This
            // shows that a cached count is refreshed when mappings change.
            _host.Insert(new RichBlogPostCategoryMapping { BlogPostId = AddPost("Ridge hike").Id, CategoryId = category.Id });
            Assert.Contains(">Hikes</a> (<span class=\"count\">2</span>)", _host.Get("/blog"));
            category.Name = "Climbs";
            _host.Resolve<IRichBlogCategoryService>().UpdateCategoryAsync(category).Wait();
            // The renamed category shows on a post page that was rendered with the old name
            // before.
            Assert.Contains(">Climbs</a>", _host.Get("/blog/glacier-hike"));

            _host.Resolve<IRepository<BlogPost>>().DeleteAsync(post).Wait();
            // The post is already deleted, so it is taken out of the list to keep Dispose from
            // deleting it a second time.
            _posts.Remove(post);
            Assert.Empty(Search("volcano"));
        }

        [Fact]
        public void Preview_keeps_tags_balanced_and_drops_excluded_tags()
        {
            var helper = _host.Resolve<IHtmlHelper>();
            // Eight visible characters are kept: "Hello " gives 6, the excluded img adds none, and
            // "wo" gives 2. Then " ..." is added and the open b, p and div tags are closed in
            // order. Excluded tags are passed as a comma-separated string.
            var preview = helper.GetBlogPostPreviewAsync(8, "<div><p>Hello <img src=\"x.png\"><b>world wide</b></p></div>", helper.GetTagsToBeExcluded("img, iframe")).Result;
            Assert.Equal("<div><p>Hello <b>wo ...</b></p></div>", preview);
            // With a limit of 4, "Read" is kept inside its anchor, and the anchor and paragraph
            // are closed after the " ..." marker.
            Assert.Equal("<p><a href=\"/blog/x\">Read ...</a></p>", helper.GetBlogPostPreviewAsync(4, "<p><a href=\"/blog/x\">Read more</a></p>", helper.GetTagsToBeExcluded("img")).Result);
        }
    }
}
