/*
 * View model passed to the CloudZoom view; it holds the picture models, the copied settings and
 * the product data.
 */
using System.Collections.Generic;
using ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Models;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Plugins.CloudZoom.Models
{
    public class CloudZoomModel
    {
        #region Constructors

        /// <summary>
        /// Every reference property starts non-null, so Pictures can be added to directly. The
        /// component later replaces DefaultPicture, SettingsModel and ProductDetailsModel.
        /// </summary>
        public CloudZoomModel()
        {
            DefaultPicture = new CloudZoomPictureModel();
            Pictures = new List<CloudZoomPictureModel>();
            SettingsModel = new CloudZoomSettingsModel();
            ProductDetailsModel = new ProductDetailsModel();
        }

        #endregion

        #region Properties

        public IList<CloudZoomPictureModel> Pictures { get; set; }

        public CloudZoomPictureModel DefaultPicture { get; set; }

        public CloudZoomSettingsModel SettingsModel { get; set; }

        public ProductDetailsModel ProductDetailsModel { get; set; }

        public bool EnableClickToZoom { get; set; }

        public bool IsIntegratedByWidget { get; set; }

        /// <summary>
        /// Set only when the zoom position is "element"; otherwise it stays null.
        /// </summary>
        public string ElementId { get; set; }

        public string Theme { get; set; }

        public int ProductId { get; set; }
        #endregion
    }
}
