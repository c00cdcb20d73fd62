/*
 * One constant: the fully qualified name of the SEO template view.
 */
namespace ObneRia.Nop.Plugins.SmartSEO.MVC
{
    public class ViewNames
    {
        public const string SmartSEOController_SEOTemplate = "ObneRia.Nop.Plugins.SmartSEO.Views.SEOTemplate";
    }
}
