/*
 * Keeps, for the life of the instance, a map from a duplicate controller's name to the controller
 * it copies. Reads and writes can run at the same time without locking.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ObneRia.Nop.Framework.ViewLocations
{
    public class ViewLocationsManager : IViewLocationsManager
    {
        /// <summary>
        /// The OrdinalIgnoreCase comparer makes "Home" and "home" the same key.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _duplicateControllers = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void AddDuplicateControllers(IList<DuplicateControllerInfo> duplicateControllerInfos)
        {
            foreach (var info in duplicateControllerInfos)
            {
                // A later entry with the same name, in any case, overwrites the earlier one.
                _duplicateControllers[info.DuplicateControllerName] = info.DuplicateOfControllerName;
            }
        }

        public string GetDuplicateOfControllerName(string controllerName)
        {
            return controllerName != null && _duplicateControllers.TryGetValue(controllerName, out var original) ? original : null;
        }
    }
}
