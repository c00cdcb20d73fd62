/*
 * Admin container that groups the settings models of the three slider kinds: 3D carousel, 2D
 * carousel and Nivo. The constructor fills each one with a fully populated default, so a fresh
 * model already holds usable values before any stored settings are applied. The properties are
 * plain get/set over their fields, so callers can replace a whole sub-model.
 */
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel3D;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Nivo;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin
{
    public class SliderSettingsModel
    {
        private Carousel3DSettingsModel carousel3DSettingsModel;

        private CarouselSettingsModel carouselSettingsModel;

        private NivoSettingsModel nivoSettingsModel;

        /// <summary>
        /// Each sub-model starts with Id 0. Here the 3D carousel's XPosition of 270 is exactly half
        /// its Width of 540. Intervals and delays look like milliseconds (4000, 3000), while Speed
        /// is a fraction (0.05).
        /// </summary>
        public SliderSettingsModel()
        {
            this.Carousel3DSettingsModel = new Carousel3DSettingsModel
            {
                Id = 0,
                AutoRotate = true,
                AutoRotateDelay = 4000,
                Height = 280,
                Width = 540,
                MouseWheel = 0,
                PictureHeight = 140,
                PictureWidth = 160,
                Speed = 0.05,
                XPosition = 270,
                YPosition = 40,
                YRadius = 40,
            };

            // The 2D carousel defaults to a 300 by 400 size, advances every 3000, pauses on hover,
            // shows links and navigation, and hides titles.
            this.CarouselSettingsModel = new CarouselSettingsModel
            {
                Id = 0,
                AutoSlideInterval = 3000,
                Height = 300,
                Width = 400,
                HoverPause = true,
                Links = true,
                Navigation = true,
                ShowTitle = false,
            };

            // The Nivo defaults use the "sliceDown" effect with 15 slices and an 8 by 4 box grid.
            // All navigation aids are off and links are on. Caption opacity is 0.8, and the theme
            // is "default".
            this.NivoSettingsModel = new NivoSettingsModel
            {
                Id = 0,
                AutoSlideInterval = 3000,
                AnimationSpeed = 500,
                Height = 300,
				Width = 540,
                BoxCols = 8,
                BoxRows = 4,
                CaptionOpacity = 0.8,
                DirectionNavigationShowOnHoverOnly = true,
                Effect = "sliceDown",
                EnableControlNavigation = false,
                EnableControlNavigationThumbs = false,
                EnableDirectionNavigation = false,
                KeyboardNavigation = false,
                PauseOnHover = false,
                Links = true,
                ShowCaption = false,
                Slices = 15,
                ThumbsBiggerSize = 100,
                NextText = "Next",
                PrevText = "Prev",
                Theme = "default",
            };
        }

        public Carousel3DSettingsModel Carousel3DSettingsModel
        {
            get
            {
                return this.carousel3DSettingsModel;
            }
            set
            {
                this.carousel3DSettingsModel = value;
            }
        }

        public CarouselSettingsModel CarouselSettingsModel
        {
            get
            {
                return this.carouselSettingsModel;
            }

            set
            {
                this.carouselSettingsModel = value;
            }
        }

		public NivoSettingsModel NivoSettingsModel
        {
            get
            {
                return this.nivoSettingsModel;
            }

            set
            {
                this.nivoSettingsModel = value;
            }
        }
    }
}
