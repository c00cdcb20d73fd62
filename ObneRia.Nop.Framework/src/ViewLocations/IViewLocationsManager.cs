using System.Collections.Generic;

namespace ObneRia.Nop.Framework.ViewLocations
{
    public interface IViewLocationsManager
    {
        void AddDuplicateControllers(IList<DuplicateControllerInfo> duplicateControllerInfos);

        /// <summary>
        /// The controller the named one copies; null when it copies none.
        /// </summary>
        string GetDuplicateOfControllerName(string controllerName);
    }
}
