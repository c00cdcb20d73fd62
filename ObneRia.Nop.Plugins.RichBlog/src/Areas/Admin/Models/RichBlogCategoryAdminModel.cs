/*
 * Holds the admin form data for one rich blog category: its language, name, display order, publish
 * flag, SEO fields and store mapping. Each labelled property takes its display label from a
 * localized resource key through NopResourceDisplayName.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using ObneRia.Nop.Framework.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;

public record RichBlogCategoryAdminModel
    : BaseNopEntityModel
{
    public RichBlogCategoryAdminModel()
    {
        // Created in the constructor so a new model starts with a store mapping object, though the
        // public setter can still replace it later.
        this.StoreMappingModel = new StoreMappingModel();
    }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.LanguageId")]
    public int LanguageId { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.LanguageId")]
    public string LanguageName { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.Name")]
    public string Name { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.DisplayOrder")]
    public int DisplayOrder { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.Published")]
    public bool Published { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.SEOTitle")]
    public string SEOTitle { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.SEODescription")]
    public string SEODescription { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.SEOKeywords")]
    public string SEOKeywords { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.SEName")]
    public string SEName { get; set; }

    public StoreMappingModel StoreMappingModel { get; set; }

    /// <summary>
    /// This flag and LimitedToStores have no display attribute, so no localized label is attached
    /// to them.
    /// </summary>
    public bool IsTrialVersion { get; set; }

    public bool LimitedToStores { get; set; }
}
