/*
 * Front-end display model for one slider image, holding the resolved picture and thumbnail paths
 * instead of a picture id. It reuses SliderImageLocalizedModel from the admin namespace for
 * per-language text. It has no validator attribute, unlike the admin model, and it has no Visible
 * or DisplayOrder fields, so filtering and ordering happen before it is built.
 */
using System.Collections.Generic;
using FluentValidation.Attributes;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.Localization;
using ObneRia.Nop.Plugins.AnywhereSliders.Validators;
using Nop.Web.Framework;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders
{
    public class SliderImageModel : BaseNopEntityModel, ILocalizedModel<SliderImageLocalizedModel>
    {
        private string url;

        private string alt;

        private string picturePath;

        private string pictureThumbPath;

        private string displayText;

        private IList<SliderImageLocalizedModel> locales;

        /// <summary>
        /// Locales starts empty so rendering code can iterate it without a null check.
        /// </summary>
        public SliderImageModel()
        {
            this.Locales = new List<SliderImageLocalizedModel>();
        }

        public string Url
        {
            get
            {
                return this.url;
            }
            set
            {
                this.url = value;
            }
        }

        public string Alt
        {
            get
            {
                return this.alt;
            }
            set
            {
                this.alt = value;
            }
        }

        /// <summary>
        /// Full-size picture path, as opposed to PictureThumbPath, which holds the thumbnail used
        /// by thumbnail navigation.
        /// </summary>
        public string PicturePath
        {
            get
            {
                return this.picturePath;
            }
            set
            {
                this.picturePath = value;
            }
        }

        public string PictureThumbPath
        {
            get
            {
                return this.pictureThumbPath;
            }
            set
            {
                this.pictureThumbPath = value;
            }
        }

        public string DisplayText
        {
            get
            {
                return this.displayText;
            }
            set
            {
                this.displayText = value;
            }
        }

        public IList<SliderImageLocalizedModel> Locales
        {
            get
            {
                return this.locales;
            }

            set
            {
                this.locales = value;
            }
        }
    }
}
