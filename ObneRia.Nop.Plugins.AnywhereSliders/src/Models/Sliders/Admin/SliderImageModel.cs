/*
 * Admin edit model for one slider image, bound by the create and edit image forms and checked by
 * SliderImageValidator. It carries the owning slider's id, the caption, link, alt text,
 * visibility, ordering and a picture reference, plus per-language copies in Locales. Every
 * property is a plain get/set over a private field with no extra logic.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using FluentValidation.Attributes;
using Nop.Web.Framework;
using Nop.Web.Framework.Localization;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Plugins.AnywhereSliders.Validators;
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin
{
    /// <summary>
    /// Hooks FluentValidation into model binding; the only rule requires Url to be non-null.
    /// </summary>
    [Validator(typeof(SliderImageValidator))]
	public class SliderImageModel : BaseNopEntityModel, ILocalizedModel<SliderImageLocalizedModel>
	{
	    private int sliderId;

	    private string displayText;

		private string url;

	    private string alt;

	    private bool visible;

	    private int displayOrder;

	    private int pictureId;

	    private string pictureUrl;

	    private IList<SliderImageLocalizedModel> locales;

		/// <summary>
		/// Locales starts as an empty list so views and mapping code can add or iterate without a
		/// null check. Visible defaults to true, so a newly created image shows unless the admin
		/// clears it.
		/// </summary>
		public SliderImageModel()
		{
			this.Locales = new List<SliderImageLocalizedModel>();
		    this.Visible = true;
		}

	    /// <summary>
	    /// Id of the slider this image belongs to; it has no display resource, so it is not shown
	    /// as an edited field.
	    /// </summary>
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
		/// AllowHtml lets the caption contain markup without MVC request validation rejecting the
		/// post.
		/// </summary>
		[AllowHtml]
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.DisplayText")]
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

		[NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.Url")]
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

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.Alt")]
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

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.Visible")]
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
            }
        }

        /// <summary>
        /// Sort key for images within a slider; it defaults to 0 when not set.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.DisplayOrder")]
        public int DisplayOrder
        {
            get
            {
                return this.displayOrder;
            }
            set
            {
                this.displayOrder = value;
            }
        }

        /// <summary>
        /// UIHint selects the Picture editor template, which edits the numeric picture id rather
        /// than a URL.
        /// </summary>
        [UIHint("Picture")]
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.Picture")]
        public int PictureId
        {
            get
            {
                return this.pictureId;
            }
            set
            {
                this.pictureId = value;
            }
        }

        /// <summary>
        /// Shares its display resource with PictureId, so both are labelled the same; this holds a
        /// URL rather than an id.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.Picture")]
        public string PictureUrl
        {
            get
            {
                return this.pictureUrl;
            }
            set
            {
                this.pictureUrl = value;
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
