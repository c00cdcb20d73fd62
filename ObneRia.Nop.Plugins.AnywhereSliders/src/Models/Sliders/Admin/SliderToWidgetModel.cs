/*
 * Admin model for attaching a slider to a widget zone with a display order. It holds the chosen
 * zone name together with a SelectList of the zones that can be offered.
 */
using System.Web.Mvc;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin
{
    public class SliderToWidgetModel : BaseNopEntityModel
    {
        private string widgetZone;

        /// <summary>
        /// Holds the dropdown's options; only WidgetZone carries the selected value back.
        /// </summary>
        private SelectList supportedWidgetZones;

        private int displayOrder;

        public SliderToWidgetModel()
        {
        }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Widget.WidgetZone")]
        public string WidgetZone
        {
            get
            {
                return this.widgetZone;
            }
            set
            {
                this.widgetZone = value;
            }
        }

        public SelectList SupportedWidgetZones
        {
            get
            {
                return this.supportedWidgetZones;
            }
            set
            {
                this.supportedWidgetZones = value;
            }
        }

        /// <summary>
        /// Position among the items placed in the same zone.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Widget.DisplayOrder")]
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
    }
}
