/*
 * Gathers what a post footer shows: the post's slug, image and title, its categories and its
 * related posts.
 */
using AutoMapper;
using Nop.Web.Framework.Models;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.RichBlog.Models;

public partial record RichBlogPostFooterModel : BaseNopModel
{
    /// <summary>
    /// Both lists start empty, so callers can add to them or enumerate them without null checks.
    /// </summary>
    public RichBlogPostFooterModel()
    {
        Categories = new List<RichBlogCategoryModel>();
        RelatedBlogPosts = new List<RelatedBlogPostModel>();
    }

    public string? BlogPostSEName { get; set; }
    public string? BlogPostImgUrl { get; set; }
    public string? BlogPostTitle { get; set; }
    public IList<RichBlogCategoryModel> Categories { get; set; }
    public IList<RelatedBlogPostModel> RelatedBlogPosts { get; set; }
}
