/*
 * Extends the theme-aware Razor view engine so that its view location lists can be edited while
 * the application runs, and adds a fallback for partial views. A DuplicateControllerInfo maps one
 * controller name to another. When a partial view is not found for a mapped controller, the lookup
 * is retried under the target controller's name. The location list methods rebuild the inherited
 * arrays, so added formats are searched before the built-in ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Nop.Web.Framework.Themes;

namespace ObneRia.Nop.Framework.ViewEngines
{
    /// <summary>
    /// Two instances are equal when their DuplicateControllerName values match;
    /// DuplicateOfControllerName is ignored.
    /// </summary>
    public class DuplicateControllerInfo : IEquatable<DuplicateControllerInfo>
    {
        public string DuplicateControllerName { get; set; }

        public string DuplicateOfControllerName { get; set; }

        #region IEquatable

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="other">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public bool Equals(DuplicateControllerInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static object.Equals treats two null names as equal and one null name as
            // unequal.
            return Equals(other.DuplicateControllerName, DuplicateControllerName);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact type, so instances of a derived type never compare equal.
            if (obj.GetType() != typeof (DuplicateControllerInfo)) return false;
            return Equals((DuplicateControllerInfo) obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // DuplicateControllerName must be set before the hash is taken, because it is read
            // directly here.
            return DuplicateControllerName.GetHashCode();
        }

        #endregion

        #region operators

        public static bool operator ==(DuplicateControllerInfo left, DuplicateControllerInfo right)
        {
            // object.Equals returns true for two nulls and otherwise calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(DuplicateControllerInfo left, DuplicateControllerInfo right)
        {
            return !Equals(left, right);
        }

        #endregion
    }

    public class ViewEnginenorveRia : ThemeableRazorViewEngine, IViewEnginenorveRia
    {
        /// <summary>
        /// Registered fallbacks; names are unique by DuplicateControllerName, as enforced by
        /// AddDuplicateControllers.
        /// </summary>
        private IList<DuplicateControllerInfo> _duplicateControllerInfos;

        public ViewEnginenorveRia(
            )
        {
            this._duplicateControllerInfos = new List<DuplicateControllerInfo>();
        }

        public void AddViewLocationFormats(IList<string> viewLocationFormats)
        {
            var viewLocationFormatsList = this.ViewLocationFormats.ToList();

            // Inserting at index 0 keeps the given order ahead of the existing entries: [A, B]
            // plus [X, Y] gives [X, Y, A, B].
            viewLocationFormatsList.InsertRange(0, viewLocationFormats);

            this.ViewLocationFormats = viewLocationFormatsList.ToArray();
        }

        public void RemoveViewLocationFormats(IList<string> viewLocationFormats)
        {
            var viewLocationFormatsList = this.ViewLocationFormats.ToList();

            // Removes every occurrence of each given format; formats that are not present are
            // ignored.
            viewLocationFormatsList.RemoveAll(viewLocationFormats.Contains);

            this.ViewLocationFormats = viewLocationFormatsList.ToArray();
        }

        public bool ContainsViewLocationFormat(string viewLocationFormat)
        {
            return this.ViewLocationFormats.Contains(viewLocationFormat);
        }

        public void AddPartialViewLocationFormats(IList<string> partialViewLocationFormats)
        {
            var partialViewLocationFormatsList = this.PartialViewLocationFormats.ToList();

            partialViewLocationFormatsList.InsertRange(0, partialViewLocationFormats);

            this.PartialViewLocationFormats = partialViewLocationFormatsList.ToArray();
        }

        public void RemovePartialViewLocationFormats(IList<string> partialViewLocationFormats)
        {
            var partialViewLocationFormatsList = this.PartialViewLocationFormats.ToList();

            partialViewLocationFormatsList.RemoveAll(partialViewLocationFormats.Contains);

            this.PartialViewLocationFormats = partialViewLocationFormatsList.ToArray();
        }

        public bool ContainsPartialViewLocationFromat(string partialViewLocationFormat)
        {
            return this.PartialViewLocationFormats.Contains(partialViewLocationFormat);
        }

        public void AddDuplicateControllers(IList<DuplicateControllerInfo> duplicateControllerInfos)
        {
            foreach (var duplicateControllerInfo in duplicateControllerInfos)
            {
                // Contains compares by DuplicateControllerName. Entries from the same list that
                // were added before a clash stay registered when the exception is thrown.
                if (this._duplicateControllerInfos.Contains(duplicateControllerInfo))
                {
                    throw new ArgumentException(string.Format("Duplicate controller info for controller name '{0}' already exist. There is already such controller by that name registered.",
                                duplicateControllerInfo.DuplicateControllerName));
                }

                this._duplicateControllerInfos.Add(duplicateControllerInfo);
            }
        }

        public void RemoveDuplicateControllers(IList<DuplicateControllerInfo> duplicateControllerInfos)
        {
            foreach (var duplicateControllerInfo in duplicateControllerInfos)
            {
                // Removes the first entry whose name matches; unknown names are ignored.
                this._duplicateControllerInfos.Remove(duplicateControllerInfo);
            }
        }
        
        public override ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            var renderedViewResult = base.FindPartialView(controllerContext, partialViewName, useCache);

            // The fallback runs only when the normal lookup finds no view.
            if (renderedViewResult.View == null)
            {
                string controllerName = controllerContext.RouteData.GetRequiredString("controller");
                if (this._duplicateControllerInfos.FirstOrDefault(dci => dci.DuplicateControllerName == controllerName) != null)
                {
                    var duplicateControllerInfo = this._duplicateControllerInfos.FirstOrDefault(dci => dci.DuplicateControllerName == controllerName);

                    string duplicateOfController = duplicateControllerInfo.DuplicateOfControllerName;

                    // The controller route value is changed temporarily so the base search uses
                    // the target controller's folders, then it is written back. For example, if
                    // Foo is mapped to Bar, a missing Foo partial is searched under Bar.
                    controllerContext.RouteData.Values["controller"] = duplicateOfController;

                    renderedViewResult = base.FindPartialView(controllerContext, partialViewName, useCache);

                    // The value written back is the matched name, which equals the original
                    // controller value.
                    controllerContext.RouteData.Values["controller"] = duplicateControllerInfo.DuplicateControllerName;
                }
            }

            return renderedViewResult;
        }
    }
}
