/*
 * Contract for a view engine whose full and partial view location lists, and controller-name
 * fallbacks for partial views, can be changed while the application runs.
 * AutomaticIntegrationHelper finds the engine through this interface.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Framework.ViewEngines
{
    public interface IViewEnginenorveRia
    {
        void AddViewLocationFormats(IList<string> viewLocationFormats);

        void RemoveViewLocationFormats(IList<string> viewLocationFormats);

        bool ContainsViewLocationFormat(string viewLocationFormat);

        void AddPartialViewLocationFormats(IList<string> partialViewLocationFormats);

        void RemovePartialViewLocationFormats(IList<string> partialViewLocationFormats);

        bool ContainsPartialViewLocationFromat(string partialViewLocationFormat);

        void AddDuplicateControllers(IList<DuplicateControllerInfo> duplicateControllerInfos);

        void RemoveDuplicateControllers(IList<DuplicateControllerInfo> duplicateControllerInfos);
    }
}
