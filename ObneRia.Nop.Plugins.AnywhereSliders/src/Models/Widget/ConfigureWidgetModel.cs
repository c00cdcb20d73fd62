using System.Web.Mvc;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Widget
{
    /// <summary>
    /// Widget configuration model for choosing which slider a widget shows. SliderId holds the
    /// chosen slider, WidgetId identifies the widget, and Sliders supplies the dropdown options.
    /// </summary>
    public class ConfigureWidgetModel : BaseNopModel
    {
        private SelectList sliders;

        private int widgetId;

        private int sliderId;

        public ConfigureWidgetModel()
        {
        }

        public int WidgetId
        {
            get
            {
                return this.widgetId;
            }
            set
            {
                this.widgetId = value;
            }
        }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Widget.Slider")]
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
        /// Only the dropdown's options; the chosen value posts back through SliderId.
        /// </summary>
        public SelectList Sliders
        {
            get
            {
                return this.sliders;
            }

            set
            {
                this.sliders = value;
            }
        }
    }
}
