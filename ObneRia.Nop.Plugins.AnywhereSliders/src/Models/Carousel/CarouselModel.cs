/*
 * Carries what a carousel view needs: the slider's images, its settings, the slider id, an id
 * string for the slider's HTML element and a theme name. Each property is a plain read/write
 * wrapper over a private field, with no validation and no default values.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel
{
    public class CarouselModel : BaseNopModel
    {
        #region Fields

        private IList<SliderImageModel> sliderImages;
        private CarouselSettingsModel settings;
        private int sliderId;
        private string sliderHtmlElementId;
        private string theme;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field at its default, so SliderImages, Settings, SliderHtmlElementId and
        /// Theme are null and SliderId is zero until a caller sets them.
        /// </summary>
        public CarouselModel()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Keeps the same list instance it is given, so later changes to that list show through the
        /// model.
        /// </summary>
        public IList<SliderImageModel> SliderImages
        {
            get
            {
                return this.sliderImages;
            }

            set
            {
                this.sliderImages = value;
            }
        }

        public CarouselSettingsModel Settings
        {
            get
            {
                return this.settings;
            }

            set
            {
                this.settings = value;
            }
        }

        public int SliderId
        {
            get
            {
                return this.sliderId;
            }

            set
            {
                this.sliderId = value;
            }
        }

        /// <summary>
        /// Stored exactly as given, with no check for uniqueness or characters valid in an HTML id.
        /// </summary>
        public string SliderHtmlElementId
        {
            get
            {
                return this.sliderHtmlElementId;
            }

            set
            {
                this.sliderHtmlElementId = value;
            }
        }

        public string Theme
        {
            get
            {
                return this.theme;
            }

            set
            {
                this.theme = value;
            }
        }

        #endregion
    }
}
