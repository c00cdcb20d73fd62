/*
 * Builds the product-page zoom gallery. The CloudZoom action reloads the product's pictures and
 * turns each one into a picture model with its URLs, its original pixel size and two option
 * strings for the zoom script, then renders the zoom partial view; when the plugin is disabled or
 * the product model has no pictures, it renders the plain component view instead. GetRelation
 * builds each option string from the current CloudZoomSettings: a position fragment chosen by
 * ZoomPosition, a title fragment, a soft-focus or tint fragment, a zoom frame capped at the
 * picture size and, for the gallery variant, a fallback image URL. Pictures with no stored bytes,
 * and products whose reloaded picture list is empty, fall back to the store's default picture with
 * a size of 0 by 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using Nop.Core.Domain.Media;
using Nop.Services.Media;
using Nop.Services.Localization;
using Nop.Web.Framework.Controllers;
using Nop.Web.Models.Catalog;
using ObneRia.Nop.Framework.Theme;
using ObneRia.Nop.Plugins.CloudZoom.Domain;
using ObneRia.Nop.Plugins.CloudZoom.Infrastructure;
using ObneRia.Nop.Plugins.CloudZoom.Models;
using ObneRia.Nop.Plugins.CloudZoom.ModelMapping;

namespace ObneRia.Nop.Plugins.CloudZoom.Controllers
{
	public class CloudZoomController : Nop.Web.Controllers.BaseNopController
    {
	    private readonly CloudZoomSettings cloudZoomSettings;
        private readonly IPictureService pictureService;
        private readonly ILocalizationService localizationService;
        private readonly MediaSettings mediaSettings;

        public CloudZoomController(CloudZoomSettings cloudZoomSettings, IPictureService pictureService, ILocalizationService localizationService, MediaSettings mediaSettings)
        {
            this.cloudZoomSettings = cloudZoomSettings;
            this.pictureService = pictureService;
            this.localizationService = localizationService;
            this.mediaSettings = mediaSettings;
        }

        #region Utilities

        /// <summary>
        /// Fills the position template with only the zoom position and the smooth-move value; the
        /// INSIDE position uses it because it takes no offsets or lens opacity.
        /// </summary>
        private string GetDefaultZoomPositionParameters()
        {
            return String.Format(TemplateParameterValues.DefaultZoomPosition,
                this.cloudZoomSettings.ZoomPosition,
                this.cloudZoomSettings.SmoothMove);
        }

        /// <summary>
        /// Opacity is formatted with the invariant culture, so 0.5 is written as "0.5" and not
        /// "0,5" under a culture that uses a comma as the decimal separator.
        /// </summary>
        private string GetDefaultPostionWithZoomParameters()
        {
            return string.Format(TemplateParameterValues.ZoomPositionWithPosition,
                this.cloudZoomSettings.ZoomPosition,
                this.cloudZoomSettings.AdjustX,
                this.cloudZoomSettings.AdjustY,
                this.cloudZoomSettings.LensOpacity.ToString(System.Globalization.CultureInfo.InvariantCulture),
                this.cloudZoomSettings.SmoothMove);
        }

        /// <summary>
        /// Uses the same template as the default variant, but puts ElementId where the zoom
        /// position would go.
        /// </summary>
        private string GetAlternativeZoomPositionWithZoomParameters()
        {
            return string.Format(TemplateParameterValues.ZoomPositionWithPosition,
                this.cloudZoomSettings.ElementId,
                this.cloudZoomSettings.AdjustX,
                this.cloudZoomSettings.AdjustY,
                this.cloudZoomSettings.LensOpacity.ToString(System.Globalization.CultureInfo.InvariantCulture),
                this.cloudZoomSettings.SmoothMove);
        }

        private string GetTitleOpacityParameters()
        {
            return string.Format(TemplateParameterValues.TitleOpacity,
                this.cloudZoomSettings.ShowTitle,
                this.cloudZoomSettings.TitleOpacity.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Uses the same template as GetTitleOpacityParameters with the opacity forced to 0, and
        /// serves when titles are switched off.
        /// </summary>
        private string GetZeroTitleOpacityParameters()
        {
            return string.Format(TemplateParameterValues.TitleOpacity,
                this.cloudZoomSettings.ShowTitle,
                0);
        }

        private string GetSoftFocusParameters()
        {
            return string.Format(TemplateParameterValues.SoftFocus, this.cloudZoomSettings.SoftFocus);
        }

        private string GetTintParameters()
        {
            return string.Format(TemplateParameterValues.Tint,
                this.cloudZoomSettings.TintColor,
                this.cloudZoomSettings.TintOpacity.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        #endregion

        /// <summary>
        /// The enabled flag and the picture count are both checked on the incoming product model;
        /// the picture service is queried only after this check passes.
        /// </summary>
        public ActionResult CloudZoom(ProductDetailsModel productModel)
        {
            CloudZoomModel model = new CloudZoomModel();

	        var settings = this.cloudZoomSettings.ToModel();

            if (!settings.Enable || productModel.PictureModels.Count <= 0)
            {
                return PartialView("~/Plugins/ObneRia.Nop.Plugins.CloudZoom/Views/CloudZoomComponent.cshtml", productModel);
            }

            // Pictures are fetched again by product id. When this list is empty, the store's
            // default picture is used as the default picture.
            IList<Picture> pictures = this.pictureService.GetPicturesByProductId(productModel.Id);

            // The first picture is prepared twice, once here as the default and again in the loop
            // below, so its binary is loaded twice.
            model.DefaultPicture = pictures.Count > 0
                ? this.PreparePicture(productModel, this.mediaSettings, pictures[0])
                : this.PrepareAlternatePictures(this.mediaSettings, productModel);

            // Fallback theme name handed to ThemeHelper.GetPluginTheme.
            const string defaultThemeName = "Black-Orange";

            model.Theme = ThemeHelper.GetPluginTheme(defaultThemeName);

            foreach (Picture picture in pictures)
            {
                model.Pictures.Add(this.PreparePicture(productModel, this.mediaSettings, picture));
            }

            return PartialView("~/Plugins/ObneRia.Nop.Plugins.CloudZoom/Views/CloudZoom/CloudZoom.cshtml", model);
        }

        #region Utilities

        /// <summary>
        /// Loads the stored bytes only to measure the original image. An empty result sends the
        /// picture down the default-picture path, so the page still gets usable URLs.
        /// </summary>
        private CloudZoomPictureModel PreparePicture(ProductDetailsModel productModel, MediaSettings mediaSettings, Picture picture)
        {
            // Find original image size which will be used for the zoom lens
            using (var result = new MemoryStream(this.pictureService.LoadPictureBinary(picture)))
            {
                if (result.Length == 0)
                {
                    return this.PrepareAlternatePictures(mediaSettings, productModel);
                }

                return PrepareCloudZoomPicture(productModel, mediaSettings, picture, result);
            }
        }

        /// <summary>
        /// The caller owns the stream and disposes of it after this method returns; the Bitmap
        /// reads from that stream and is disposed first, inside the caller's using block.
        /// </summary>
        private CloudZoomPictureModel PrepareCloudZoomPicture(ProductDetailsModel productModel, MediaSettings mediaSettings, Picture picture, MemoryStream memoryStream)
        {
            // The product-details-size URL serves as the visible image and also goes to
            // GetRelation, which uses it as the gallery fallback image.
            string smallPictureUrl = this.pictureService.GetPictureUrl(picture, mediaSettings.ProductDetailsPictureSize, true);

            int pictureWidth;
            int pictureHeight;

            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(memoryStream))
            {
                pictureWidth = bitmap.Size.Width;
                pictureHeight = bitmap.Size.Height;
            }

            // Fixed base options for the two relations. GetRelation does not copy them into its
            // output and uses the gallery one only to recognise a gallery call.
            const string defaultRelation = "useZoom: 'lens', zoomWidth: 'auto', zoomHeight:'auto', tintOpacity: 0, lensOpacity: 0, autoInside: false";
            const string galleryRelation = "useZoom: 'lens', zoomWidth: 'auto', zoomHeight:'auto', tintOpacity: 0, lensOpacity: 0, autoInside: false, galleryId: 'pictures-gallery'";

            // The product name is formatted into localized format strings, so those resources need
            // a {0} placeholder for the name to appear.
            string pictureAlternateText = String.Format(this.localizationService.GetResource("Media.Product.ImageAlternateTextFormat"), productModel.Name);
            string pictureTitle = String.Format(this.localizationService.GetResource("Media.Product.ImageTitleFormat"), productModel.Name);

            CloudZoomPictureModel pictureModel = new CloudZoomPictureModel();
            pictureModel.AlternateText = pictureAlternateText;
            pictureModel.FullSizeImageUrl = this.pictureService.GetPictureUrl(picture);
            pictureModel.SmallImageUrl = smallPictureUrl;
            pictureModel.TinyImageUrl = this.pictureService.GetPictureUrl(picture, mediaSettings.ProductThumbPictureSizeOnProductDetailsPage, true);
            pictureModel.Title = pictureTitle;

            pictureModel.PictureWidth = pictureWidth;
            pictureModel.PictureHeight = pictureHeight;

            pictureModel.DefaultRelation = this.GetRelation(pictureWidth, pictureHeight, defaultRelation, smallPictureUrl);
            pictureModel.GalleryRelation = this.GetRelation(pictureWidth, pictureHeight, galleryRelation, smallPictureUrl);

            return pictureModel;
        }

        /// <summary>
        /// Builds a placeholder entirely from the store's default picture URLs, at full,
        /// product-details and thumbnail sizes.
        /// </summary>
        private CloudZoomPictureModel PrepareAlternatePictures(MediaSettings mediaSettings, ProductDetailsModel productModel)
        {
            string defaultPictureModelImageUrl = this.pictureService.GetDefaultPictureUrl(mediaSettings.ProductDetailsPictureSize);

            const string defaultRelation = "useZoom: 'lens', zoomWidth: 'auto', zoomHeight:'auto', tintOpacity: 0, lensOpacity: 0, autoInside: false";
            const string galleryRelation = "useZoom: 'lens', zoomWidth: 'auto', zoomHeight:'auto', tintOpacity: 0, lensOpacity: 0, autoInside: false, galleryId: 'pictures-gallery'";

            string pictureAlternateText = string.Format(this.localizationService.GetResource("Media.Product.ImageAlternateTextFormat"), productModel.Name);
            string pictureTitle = string.Format(this.localizationService.GetResource("Media.Product.ImageTitleFormat"),
                                                productModel.Name);

            CloudZoomPictureModel pictureModel = new CloudZoomPictureModel();
            pictureModel.AlternateText = pictureAlternateText;
            pictureModel.FullSizeImageUrl = this.pictureService.GetDefaultPictureUrl();
            pictureModel.SmallImageUrl = defaultPictureModelImageUrl;
            pictureModel.TinyImageUrl = this.pictureService.GetDefaultPictureUrl(mediaSettings.ProductThumbPictureSizeOnProductDetailsPage);
            pictureModel.Title = pictureTitle;

            // When product does not have picture assigned, PictureWidth and PictureHeight will be 0
            pictureModel.PictureWidth = 0;
            pictureModel.PictureHeight = 0;

            // Passing 0 by 0 makes GetZoomFrameAndAdjust return 0 for each dimension whenever the
            // configured zoom sizes are 0 or more, because it takes the smaller value.
            pictureModel.DefaultRelation = this.GetRelation(0, 0, defaultRelation, defaultPictureModelImageUrl);
            pictureModel.GalleryRelation = this.GetRelation(0, 0, galleryRelation, defaultPictureModelImageUrl);

            return pictureModel;
        }

        /// <summary>
        /// Joins the non-empty option fragments in a fixed order: position, title, focus or tint,
        /// zoom frame, fallback image. Fragments that come out empty, such as the position fragment
        /// for a ZoomPosition that matches no case, are dropped before the join.
        /// </summary>
        private string GetRelation(int pictureWidth, int pictureHeight, string additionalContent, string defaultPictureModelImageUrl)
        {
            string zoomFrameAndAdjust = this.GetZoomFrameAndAdjust(pictureWidth, pictureHeight);

            string positionContent = string.Empty;

            string titleContent;
            string focusContent = string.Empty;

            List<string> allParameters;

            // A null or unrecognised ZoomPosition matches no case and leaves positionContent
            // empty, so no position options are written.
            switch (this.cloudZoomSettings.ZoomPosition)
            {
                case ZoomPositionType.INSIDE:
                    {
                        positionContent = this.GetDefaultZoomPositionParameters();

                        break;
                    }
                case ZoomPositionType.LENSINSIDE:
                case ZoomPositionType.RIGHT:
                case ZoomPositionType.FOLLOWMOUSE:
                case ZoomPositionType.INSIDEADJUSTED:
                    {
                        positionContent = GetDefaultPostionWithZoomParameters();

                        break;
                    }
                case ZoomPositionType.RIGHTALTERNATIVE:
                    {
                        positionContent = GetAlternativeZoomPositionWithZoomParameters();

                        break;
                    }
            }

            if (this.cloudZoomSettings.ShowTitle)
            {
                titleContent = GetTitleOpacityParameters();
            }
            else
            {
                titleContent = GetZeroTitleOpacityParameters();
            }

            // Soft focus takes priority over tint: when both are enabled, only the soft-focus
            // fragment is written.
            if (this.cloudZoomSettings.SoftFocus)
            {
                focusContent = GetSoftFocusParameters();
            }
            else if (this.cloudZoomSettings.EnableTint)
            {
                focusContent = GetTintParameters();
            }

            string imageFallBack = string.Empty;

            // The gallery relation is recognised by an exact text comparison. A change to the
            // gallery literal in either preparing method must be made here too, or the fallback
            // URL stops being added.
            if (additionalContent == "useZoom: 'lens', zoomWidth: 'auto', zoomHeight:'auto', tintOpacity: 0, lensOpacity: 0, autoInside: false, galleryId: 'pictures-gallery'")
            {
                imageFallBack = "imageFallbackUrl: '" + defaultPictureModelImageUrl + "'";
            }

            allParameters = new List<string>();
            allParameters.Add(positionContent);
            allParameters.Add(titleContent);
            allParameters.Add(focusContent);
            allParameters.Add(zoomFrameAndAdjust);
	        allParameters.Add(imageFallBack);

            StringBuilder options = new StringBuilder();

            // Empty strings are filtered out, so an unused fragment does not leave a doubled
            // separator.
            IEnumerable<string> options1 = allParameters.Where(p => !string.IsNullOrEmpty(p));

            foreach (string opt in options1)
            {
                options.Append(opt).Append(TemplateParameterValues.RelationsSeparateParameters);
            }

            // Trailing commas and spaces are stripped, which removes the separator after the last
            // fragment when that separator is made of those characters.
            return options.ToString().TrimEnd(',', ' ');
        }

        /// <summary>
        /// Caps each zoom dimension at the original picture's size. With settings of 500 by 500 and
        /// a picture of 300 by 800, the frame is 300 by 500.
        /// </summary>
        private string GetZoomFrameAndAdjust(int PictureWidth, int PictureHeight)
        {
            int zoomWidth = PictureWidth < this.cloudZoomSettings.ZoomWidth ? PictureWidth : this.cloudZoomSettings.ZoomWidth;
            int zoomHeight = PictureHeight < this.cloudZoomSettings.ZoomHeight ? PictureHeight : this.cloudZoomSettings.ZoomHeight;

            return string.Format(TemplateParameterValues.ZoomFrameAndAdjust, zoomWidth, zoomHeight);
        }

        #endregion
    }
}
