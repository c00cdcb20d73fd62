// Stand-in for the host platform: the page's title parts and the title they give.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Seo;
using Nop.Services.Localization;
using WebOptimizer;

namespace Nop.Web.Framework.UI
{
    public partial interface INopHtmlHelper
    {
        void AddTitleParts(string part);
        void AddMetaDescriptionParts(string part);
        void AddMetaKeywordParts(string part);
        Task<IHtmlContent> GenerateTitleAsync(bool addDefaultTitle = true, string part = "");
    }

    public partial class NopHtmlHelper : INopHtmlHelper
    {
        private readonly HtmlEncoder _htmlEncoder;
        private readonly SeoSettings _seoSettings;
        private readonly List<string> _titleParts = new();

        public NopHtmlHelper(AppSettings appSettings, HtmlEncoder htmlEncoder, IActionContextAccessor actionContextAccessor,
            IAssetPipeline assetPipeline, Lazy<ILocalizationService> localizationService, IStoreContext storeContext,
            IUrlHelperFactory urlHelperFactory, IWebHostEnvironment webHostEnvironment, SeoSettings seoSettings)
        {
            _htmlEncoder = htmlEncoder;
            _seoSettings = seoSettings;
        }

        public virtual void AddMetaDescriptionParts(string part)
        {
            if (!string.IsNullOrEmpty(part))
                MetaDescriptionParts.Add(part);
        }

        public virtual void AddMetaKeywordParts(string part)
        {
            if (!string.IsNullOrEmpty(part))
                MetaKeywordParts.Add(part);
        }

        public List<string> MetaDescriptionParts { get; } = new();
        public List<string> MetaKeywordParts { get; } = new();

        public virtual void AddTitleParts(string part)
        {
            if (!string.IsNullOrEmpty(part))
                _titleParts.Add(part);
        }

        /// <summary>The last added part comes first; the store's default title leads when asked for.</summary>
        public virtual Task<IHtmlContent> GenerateTitleAsync(bool addDefaultTitle = true, string part = "")
        {
            AddTitleParts(part);
            var specificTitle = string.Join(_seoSettings.PageTitleSeparator, _titleParts.AsEnumerable().Reverse());
            // The default title here always leads and is the raw setting; the host reads it
            // localized for the store and puts it before or after the page's parts, as the SEO
            // settings' title adjustment says.
            var result = !addDefaultTitle ? specificTitle
                : string.IsNullOrEmpty(specificTitle) ? _seoSettings.DefaultTitle
                : _seoSettings.DefaultTitle + _seoSettings.PageTitleSeparator + specificTitle;
            return Task.FromResult<IHtmlContent>(new HtmlString(_htmlEncoder.Encode(result)));
        }
    }
}
