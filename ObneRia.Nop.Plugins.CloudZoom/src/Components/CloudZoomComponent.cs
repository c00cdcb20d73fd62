/*
 * Renders the CloudZoom view for a product page widget, or empty content when the feature is off,
 * when the theme-roller cookie check matches, when no product can be resolved, or when any picture
 * lacks a small image URL. InvokeAsync resolves a ProductDetailsModel, either from its argument or
 * from the route's product id. PopulateCloudZoomModelAsync then builds one CloudZoomPictureModel
 * per product picture through GetCloudZoomPictureModelForPictureAsync. Each picture carries two
 * option strings from GetRelation, which joins fragments taken from the shared CloudZoomSettings
 * into a comma-separated list of name: value pairs.
 */
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Media;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Web.Models.Catalog;
using ObneRia.Nop.Framework.Theme;
using ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.CloudZoom.Domain;
using ObneRia.Nop.Plugins.CloudZoom.Models;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.CloudZoom.Components;

[ViewComponent(Name = "CloudZoom")]
public class CloudZoomComponent : ViewComponent
{
    #region Fields

    private readonly IPictureService _pictureService;
    private readonly ILocalizationService _localizationService;
    private readonly IProductService _productService;
    private readonly IWebHelper _webHelper;

    private readonly MediaSettings _mediaSettings;
    private readonly CloudZoomSettings _cloudZoomSettings;

    #endregion
    
    #region Properties

    /// <summary>
    /// Options used when ZoomPosition is "inside": a fixed zero X offset and a bottom caption, with
    /// AdjustX and AdjustY ignored.
    /// </summary>
    private string ZoomPositionInside
    {
        get { return "appendSelector: '.picture-wrapper', zoomPosition: 'inside', zoomOffsetX: 0, captionPosition: 'bottom'"; }
    }

    /// <summary>
    /// Options for every ZoomPosition other than "inside". The integers are inserted unquoted, so
    /// AdjustX 10, AdjustY 0 and ZoomAutoInside 768 give "zoomOffsetX: 10, zoomOffsetY: 0,
    /// autoInside: 768".
    /// </summary>
    private string ZoomPositionOutside
    {
        get
        {
            return $"appendSelector: '.picture-wrapper', zoomOffsetX: {_cloudZoomSettings.AdjustX}, zoomOffsetY: {_cloudZoomSettings.AdjustY}, autoInside: {_cloudZoomSettings.ZoomAutoInside}";
        }
    }

    private string TintEnabled
    {
        // Invariant culture keeps a dot as the decimal point, so 0.5 stays "0.5" rather than "0,5"
        // under a comma-decimal culture. TintColor is inserted between single quotes exactly as
        // stored.
        get { return $"tintColor: '{_cloudZoomSettings.TintColor}', tintOpacity: {_cloudZoomSettings.TintOpacity.ToString(CultureInfo.InvariantCulture)}"; }
    }

    #endregion

    #region Ctor

    public CloudZoomComponent(IProductService productService, IPictureService pictureService, ILocalizationService localizationService, IWebHelper webHelper,
        MediaSettings mediaSettings, CloudZoomSettings cloudZoomSettings)
    {
        this._cloudZoomSettings = cloudZoomSettings;
        this._pictureService = pictureService;
        this._localizationService = localizationService;
        this._webHelper = webHelper;
        this._mediaSettings = mediaSettings;
        this._productService = productService;
    }
    #endregion

    #region Methods

    /// <param name="widgetZone">Widget zone name</param>
    /// <param name="additionalData">Additional data</param>
    /// <returns>
    /// A task that represents the asynchronous operation
    /// The task result contains the view component result
    /// </returns>
    public async Task<IViewComponentResult> InvokeAsync(string widgetZone, ProductDetailsModel additionalData)
    {
        // A disabled plugin returns empty content, so no view is rendered.
        if (!_cloudZoomSettings.Enable) 
        {
            return Content(string.Empty);
        }

        // When the theme roller cookie holds a value and the referrer's host equals this request's
        // host, the widget is suppressed. The referrer is null-checked first because constructing
        // a Uri from null would throw.
        if (!string.IsNullOrWhiteSpace(Request.Cookies["cookie_theme_roller_iframe"]) 
            && _webHelper.GetUrlReferrer() != null && Request.GetDisplayUrl() != null)
        {
            if (Request.Host.Host == new System.Uri(_webHelper.GetUrlReferrer()).Host)
            {
                return Content(string.Empty);
            }
        }
        
        // additionalData is null when the widget zone supplies no product model; in that case the
        // product is looked up from route data.
        var productModel = additionalData;

        if (productModel == null)
        {
            var productId = 0;

            // The key's existence is checked case-insensitively and its value is parsed with
            // Convert.ToInt32. A missing key leaves productId at zero, which ends rendering.
            if (RouteData.Values.Keys.Any(x => x.Equals("productid", System.StringComparison.OrdinalIgnoreCase)))
            {
                productId = System.Convert.ToInt32(RouteData.Values["productid"].ToString());
            }

            if (productId == 0)
            {
                return Content(string.Empty);
            }

            var product = await _productService.GetProductByIdAsync(productId);
            if (product == null)
            {
                return Content(string.Empty);
            }
            // Only Id and the localized Name are filled, because picture lookup and the alt and
            // title text use only these.
            productModel = new ProductDetailsModel
            {
                Id = product.Id,
                Name = await _localizationService.GetLocalizedAsync(product, x => x.Name)
            };
        }

        var cloudZoomModel = new CloudZoomModel();

        await PopulateCloudZoomModelAsync(productModel, cloudZoomModel);

        // One picture without a small image URL hides the whole widget.
        if (!this.CheckForCorruptedPictures(cloudZoomModel))
        {
            return Content(string.Empty);
        }

        cloudZoomModel.SettingsModel = _cloudZoomSettings.ToModel();

        // Only the "element" position uses ElementId. For every other position, the parent-element
        // selector copied from the settings is emptied.
        if (this._cloudZoomSettings.ZoomPosition != "element")
        {
            cloudZoomModel.SettingsModel.SelectorOfTheParentElementOfTheCloudZoomWindow = "";
        }
        else
        {
            cloudZoomModel.ElementId = this._cloudZoomSettings.ElementId;
        }

        cloudZoomModel.IsIntegratedByWidget = true;

        return View("CloudZoom", cloudZoomModel);
    }


    /// <summary>
    /// Fills in the default picture, the theme, the click-to-zoom flag, the picture list and the
    /// product identity. When pictures exist, DefaultPicture is built from the first one, and that
    /// same picture is also the first entry of Pictures. When there are none, DefaultPicture comes
    /// from the product model's DefaultPictureModel and Pictures stays empty. Pictures are
    /// processed one after another, in the order the picture service returns them.
    /// </summary>
    private async Task PopulateCloudZoomModelAsync(ProductDetailsModel productModel, CloudZoomModel cloudZoomModel)
    {
        var domainPictures = await _pictureService.GetPicturesByProductIdAsync(productModel.Id);

        if (domainPictures.Count == 0)
        {
            cloudZoomModel.DefaultPicture = new CloudZoomPictureModel
            {
                AlternateText = productModel.DefaultPictureModel.AlternateText,
                FullSizeImageUrl = productModel.DefaultPictureModel.FullSizeImageUrl,
                SmallImageUrl = productModel.DefaultPictureModel.ImageUrl,
                TinyImageUrl = productModel.DefaultPictureModel.ThumbImageUrl,
                Title = productModel.DefaultPictureModel.Title,
                // There are no additional pictures for that product so Carousel will not be necessary and the default picture will be displayed
                DefaultRelation = GetRelation("default", productModel.DefaultPictureModel.ImageUrl),
                GalleryRelation = GetRelation("gallery", productModel.DefaultPictureModel.ImageUrl, productModel.DefaultPictureModel.FullSizeImageUrl),
            };
        }
        else
        {
            cloudZoomModel.DefaultPicture = await GetCloudZoomPictureModelAsync(productModel, _mediaSettings, domainPictures[0]);
        }

        cloudZoomModel.Theme = await ThemeHelper.GetPluginThemeAsync("ObneRia.Nop.Plugins.CloudZoom");

        cloudZoomModel.EnableClickToZoom = _cloudZoomSettings.EnableClickToZoom;

        foreach (var picture in domainPictures)
        {
            cloudZoomModel.Pictures.Add(await GetCloudZoomPictureModelAsync(productModel, _mediaSettings, picture));
        }

        cloudZoomModel.ProductId = productModel.Id;
        cloudZoomModel.ProductDetailsModel = productModel;
    }

    /// <summary>
    /// A thin wrapper that passes its arguments straight through to
    /// GetCloudZoomPictureModelForPictureAsync.
    /// </summary>
    private async Task<CloudZoomPictureModel> GetCloudZoomPictureModelAsync(ProductDetailsModel productModel, MediaSettings mediaSettings, Picture picture)
    {
        return await GetCloudZoomPictureModelForPictureAsync(productModel, mediaSettings, picture);
    }

    private async Task<CloudZoomPictureModel> GetCloudZoomPictureModelForPictureAsync(ProductDetailsModel productModel, MediaSettings mediaSettings, Picture picture)
    {
        // The product-details size becomes SmallImageUrl and feeds both relation strings. The URL
        // with no target size becomes FullSizeImageUrl, and the details-page thumbnail size
        // becomes TinyImageUrl.
        var imageSizeThemeModel = await _pictureService.GetPictureUrlAsync(
            pictureId: picture.Id,
            targetSize: mediaSettings.ProductDetailsPictureSize);

        var smallImageUrl = imageSizeThemeModel;

        var pictureModel = new CloudZoomPictureModel();
        string alternateText;
        // The picture's own alt attribute wins. Otherwise the localized format resource is filled
        // with the product name as {0}.
        if (!string.IsNullOrEmpty(picture.AltAttribute))
        {
            alternateText = picture.AltAttribute;
        }
        else
        {
            alternateText = string.Format(await _localizationService.GetResourceAsync("Media.Product.ImageAlternateTextFormat.Details"), productModel.Name);
        }
        pictureModel.AlternateText = alternateText;
        pictureModel.FullSizeImageUrl = await _pictureService.GetPictureUrlAsync(picture.Id);
        pictureModel.SmallImageUrl = smallImageUrl;
        pictureModel.TinyImageUrl = await _pictureService.GetPictureUrlAsync(picture.Id, mediaSettings.ProductThumbPictureSizeOnProductDetailsPage);

        string title;

        if (!string.IsNullOrEmpty(picture.TitleAttribute))
        {
            title = picture.TitleAttribute;
        }
        else
        {
            title = string.Format(await _localizationService.GetResourceAsync("Media.Product.ImageLinkTitleFormat.Details"), productModel.Name);
        }

        pictureModel.Title = title;

        pictureModel.DefaultRelation = GetRelation("default", smallImageUrl);
        // The full-size URL is requested again with the same arguments used for FullSizeImageUrl,
        // so the gallery string carries both the small URL and the full URL.
        pictureModel.GalleryRelation = GetRelation("gallery", smallImageUrl, await _pictureService.GetPictureUrlAsync(picture.Id));
        return pictureModel;
    }

    /// <summary>
    /// Builds one option string from these fragments: the position block, the tint, the zoom size,
    /// an image/zoomImage pair for "gallery", easing when SmoothMove is above 0, touchStartDelay
    /// only when it is true, and the zoomFlyOut and disableZoom fragments that are always present.
    /// Empty fragments are dropped. For example, "default" with inside position, tint off, 300x200
    /// and SmoothMove 3 gives "appendSelector: '.picture-wrapper', zoomPosition: 'inside',
    /// zoomOffsetX: 0, captionPosition: 'bottom', tintOpacity: 0, zoomWidth: 300, zoomHeight: 200,
    /// easing: 3, zoomFlyOut: false, disableZoom: 'auto'".
    /// </summary>
    private string GetRelation(string relationType, string smallImageUrl, string fullImageUrl = "")
    {
        var zoomWindowDimensions = GetZoomWindowDimensions();
        
        var zoomPosition = "";
        var enableTint = "";
        var useSmallImage = "";
        var smoothMove = "";
        var touchStartDelay = "";
        var zoomFlyOut = "";
        var disableZoom = "disableZoom: 'auto'";

        if (_cloudZoomSettings.ZoomPosition == "inside")
        {
            zoomPosition = ZoomPositionInside;
        }
        else
        {
            zoomPosition = ZoomPositionOutside;
        }

        if (_cloudZoomSettings.EnableTint)
        {
            enableTint = TintEnabled;
        }
        else
        {
            // With tint off, the opacity is sent as 0 rather than left out.
            enableTint = "tintOpacity: 0";
        }

        if (relationType == "gallery")
        {
            useSmallImage = string.Format("useZoom: '.cloudzoom', image: '{0}', zoomImage: '{1}'", smallImageUrl, fullImageUrl);
        }

        if (_cloudZoomSettings.SmoothMove > 0)
        {
            smoothMove = string.Format("easing: {0}", _cloudZoomSettings.SmoothMove);
        }

        if (_cloudZoomSettings.TouchStartDelay)
        {
            // This is reached only when the flag is true, so the fragment is "touchStartDelay:
            // true". bool.ToString gives "True", which is lowered to "true".
            touchStartDelay = string.Format("touchStartDelay: {0}", _cloudZoomSettings.TouchStartDelay.ToString().ToLower());
        }

        zoomFlyOut = "zoomFlyOut: false";

        var resultRelation = new List<string>
        {
            zoomPosition,
            enableTint,
            zoomWindowDimensions,
            useSmallImage,
            smoothMove,
            touchStartDelay,
            zoomFlyOut,
            disableZoom
        };

        var relationBuilder = new System.Text.StringBuilder();

        foreach (var relation in resultRelation.Where(relation => !string.IsNullOrEmpty(relation)))
        {
            relationBuilder.Append(relation).Append(", ");
        }

        // Each kept fragment is followed by ", ", and TrimEnd removes the final separator. Because
        // disableZoom is always last and ends with a quote, only that separator is trimmed.
        return relationBuilder.ToString().TrimEnd(',', ' ');
    }

    /// <summary>
    /// Always emits both values; for example, 400 and 300 give "zoomWidth: 400, zoomHeight: 300".
    /// Zero or negative settings pass through unchanged.
    /// </summary>
    private string GetZoomWindowDimensions()
    {
        var zoomWindowWidth = _cloudZoomSettings.ZoomWidth;
        var zoomWindowHeight = _cloudZoomSettings.ZoomHeight;
        const string result = "zoomWidth: {0}, zoomHeight: {1}";

        return string.Format(result, zoomWindowWidth, zoomWindowHeight);
    }

    /// <summary>
    /// Returns false when the default picture, or any picture in the list, has a null or empty
    /// SmallImageUrl. An empty Pictures list passes as long as the default picture has a URL.
    /// </summary>
    private bool CheckForCorruptedPictures(CloudZoomModel model)
    {
        if (string.IsNullOrEmpty(model.DefaultPicture.SmallImageUrl))
        {
            return false;
        }

        foreach (var picture in model.Pictures)
        {
            if (string.IsNullOrEmpty(picture.SmallImageUrl))
            {
                return false;
            }
        }

        return true;
    }

    #endregion
}
