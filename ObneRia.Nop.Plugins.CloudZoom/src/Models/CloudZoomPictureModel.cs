/*
 * Holds one picture's three URL sizes, its title and alt text, and the default and gallery zoom
 * option strings built by the component's GetRelation.
 */
namespace ObneRia.Nop.Plugins.CloudZoom.Models
{
    public class CloudZoomPictureModel
    {
        #region Properties

        public string TinyImageUrl { get; set; }

        public string SmallImageUrl { get; set; }

        public string FullSizeImageUrl { get; set; }

        public string Title { get; set; }

        public string AlternateText { get; set; }

        public string DefaultRelation { get; set; }

        public string GalleryRelation { get; set; }

        #endregion
    }
}
