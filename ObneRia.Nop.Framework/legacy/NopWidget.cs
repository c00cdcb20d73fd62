namespace ObneRia.Nop.Framework
{
    /// <summary>
    /// The action of a plugin's widget controller that renders a widget.
    /// </summary>
    public static class NopWidgetActions
    {
        public const string RenderWidget = "RenderWidget";
    }

    /// <summary>
    /// The names of the route values (the action's parameters) of a widget's display route.
    /// </summary>
    public static class NopWidgetControllerParameters
    {
        public const string WidgetName = "widgetName";
        public const string WidgetViewComponentArguments = "additionalData";
        public const string WidgetZone = "widgetZone";
        public const string WidgetAttributenorveRiaCategoryId = "categoryId";
        public const string WidgetAttributenorveRiaControllerName = "controllerName";
        public const string WidgetAttributenorveRiaManufaturerId = "manufacturerId";
    }

    /// <summary>
    /// The names of the suite's widgets.
    /// </summary>
    public static class NopWidget
    {
        public const string AjaxFilters = "AjaxFilters";
    }
}
