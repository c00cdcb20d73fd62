// Stand-in for the host platform: the blog's public and admin models, the blog model factory, the
// admin grid models, the pager, form helpers, validators' messages, widget zones and routing events
// the blog plugin uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Seo;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.UI.Paging;

namespace Nop.Web.Framework.UI.Paging
{
    public abstract partial record BasePageableModel : BaseNopModel
    {
        public int PageIndex { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public int TotalItems { get; set; }
        public int TotalPages { get; set; }

        public void LoadPagedList<T>(IPagedList<T> pagedList)
        {
            PageIndex = pagedList.PageIndex;
            PageNumber = pagedList.PageIndex + 1;
            PageSize = pagedList.PageSize;
            TotalItems = pagedList.TotalCount;
            TotalPages = pagedList.TotalPages;
        }
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>Sets the action's bool parameter to whether the form holds the named key.</summary>
    public class ParameterBasedOnFormNameAttribute : ActionFilterAttribute
    {
        private readonly string _formKeyName;
        private readonly string _actionParameterName;

        public ParameterBasedOnFormNameAttribute(string formKeyName, string actionParameterName)
        {
            _formKeyName = formKeyName;
            _actionParameterName = actionParameterName;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            context.ActionArguments[_actionParameterName] = context.HttpContext.Request.HasFormContentType &&
                context.HttpContext.Request.Form.Keys.Any(key => key.Equals(_formKeyName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}

namespace Nop.Web.Framework.Infrastructure
{
    public static class AdminWidgetZones
    {
        public static string BlogPostDetailsBlock => "admin_blogpost_details_block";
    }
}

namespace Nop.Web.Framework.Mvc.Routing
{
    public static class NopPathRouteDefaults
    {
        public static string ControllerFieldKey => "controller";
        public static string ActionFieldKey => "action";
        public static string SeNameFieldKey => "SeName";
    }
}

namespace Nop.Web.Framework.Events
{
    /// <summary>Published when a slug's page is routed; consumers may set the route values.</summary>
    public class GenericRoutingEvent
    {
        public GenericRoutingEvent(RouteValueDictionary values, UrlRecord urlRecord)
        {
            RouteValues = values;
            UrlRecord = urlRecord;
        }

        public RouteValueDictionary RouteValues { get; }
        public UrlRecord UrlRecord { get; }
    }
}

namespace Nop.Web.Models.Blogs
{
    public partial record BlogPostModel : BaseNopEntityModel
    {
        public string SeName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string BodyOverview { get; set; }
        public DateTime CreatedOn { get; set; }
        public IList<string> Tags { get; set; } = new List<string>();
    }

    public partial record BlogPagingFilteringModel : BasePageableModel
    {
    }

    public partial record BlogPostListModel : BaseNopModel
    {
        public int WorkingLanguageId { get; set; }
        public BlogPagingFilteringModel PagingFilteringContext { get; set; } = new();
        public IList<BlogPostModel> BlogPosts { get; set; } = new List<BlogPostModel>();
    }
}

namespace Nop.Web.Factories
{
    using Nop.Web.Models.Blogs;

    public interface IBlogModelFactory
    {
        Task PrepareBlogPostModelAsync(BlogPostModel model, BlogPost blogPost, bool prepareComments);
    }

    public class BlogModelFactory : IBlogModelFactory
    {
        private readonly IDateTimeHelper _dateTimeHelper;
        private readonly IUrlRecordService _urlRecordService;

        public BlogModelFactory(IDateTimeHelper dateTimeHelper, IUrlRecordService urlRecordService)
        {
            _dateTimeHelper = dateTimeHelper;
            _urlRecordService = urlRecordService;
        }

        /// <summary>
        /// prepareComments is ignored in this stub, and no comments are filled. nopCommerce loads
        /// the post's comments into the model when the flag is true.
        /// </summary>
        public async Task PrepareBlogPostModelAsync(BlogPostModel model, BlogPost blogPost, bool prepareComments)
        {
            ArgumentNullException.ThrowIfNull(model);
            ArgumentNullException.ThrowIfNull(blogPost);
            model.Id = blogPost.Id;
            model.SeName = await _urlRecordService.GetSeNameAsync(blogPost, blogPost.LanguageId, ensureTwoPublishedLanguages: false);
            model.Title = blogPost.Title;
            model.Body = blogPost.Body;
            model.BodyOverview = blogPost.BodyOverview;
            model.CreatedOn = await _dateTimeHelper.ConvertToUserTimeAsync(blogPost.StartDateUtc ?? blogPost.CreatedOnUtc, DateTimeKind.Utc);
            model.Tags = (blogPost.Tags ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
        }
    }
}

namespace Nop.Web.Areas.Admin.Models.Blogs
{
    public partial record BlogPostModel : BaseNopEntityModel
    {
        public int LanguageId { get; set; }
        public string LanguageName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string BodyOverview { get; set; }
        public string Tags { get; set; }
        public bool LimitedToStores { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }

    public partial record BlogPostSearchModel : BaseSearchModel
    {
    }

    public partial record BlogPostListModel : BasePagedListModel<BlogPostModel>
    {
    }
}
