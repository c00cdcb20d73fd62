using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObneRia.Nop.Services.Helpers
{
    /// <summary>
    /// Represents a page builder
    /// </summary>
    public class PageBuildernorveRia : IPageBuildernorveRia
    {
        #region Private fields

        private readonly List<string> _scriptParts;
        private readonly List<string> _cssParts;

        #endregion

        #region Ctor

        /// <summary>
        /// Creates new instance of <see cref="PageBuildernorveRia"/> class.
        /// </summary>
        public PageBuildernorveRia()
        {
            _scriptParts = new List<string>();
            _cssParts = new List<string>();
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// Adds file scripts.
        /// </summary>
        /// <param name="parts">Script file names array.</param>
        public void AddScriptParts(params string[] parts)
        {
            // Null arrays and null or empty names are ignored, so callers can pass optional names
            // without checking them.
            if (parts == null) return;

            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part)) continue;

                _scriptParts.Add(part);
            }
        }

        /// <summary>
        /// Adds file scripts at the beginning of the list.
        /// </summary>
        /// <param name="parts">Script file names array.</param>
        public void AppendScriptParts(params string[] parts)
        {
            if (parts == null) return;

            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part)) continue;

                // Each name goes to the front in turn, so one call reverses its own order. After
                // AppendScriptParts("a", "b") on ["c"], the list is b, a, c.
                _scriptParts.Insert(0, part);
            }
        }

        /// <summary>
        /// Generates all script files added through a <see cref="AddScriptParts"/> methods
        /// </summary>
        public string GenerateScripts()
        {
            var sb = new StringBuilder();

            // Distinct keeps the first occurrence, so a repeated file is written once, at its
            // earliest position. An empty list returns an empty string.
            foreach (var part in _scriptParts.Distinct())
            {
                sb.AppendFormat("<script src=\"{0}\" type=\"text/javascript\"></script>", part);
                sb.Append(Environment.NewLine);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds CSS script.
        /// </summary>
        /// <param name="parts">Script file name array.</param>
        public void AddCssFileParts(params string[] parts)
        {
            if (parts == null) return;

            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part)) continue;

                _cssParts.Add(part);
            }
        }

        /// <summary>
        /// Adds CSS script at the beginning of the list.
        /// </summary>
        /// <param name="parts">Script file name array.</param>
        public void AppendCssFileParts(params string[] parts)
        {
            if (parts == null) return;

            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part)) continue;

                // Same front insertion as AppendScriptParts: the names of one call end up in
                // reverse order.
                _cssParts.Insert(0, part);
            }
        }

        /// <summary>
        /// Generates all CSS files that were added with a <see cref="AddCssFileParts"/> method
        /// </summary>
        public string GenerateCssFiles()
        {
            var sb = new StringBuilder();

            // Each tag is followed by Environment.NewLine, and duplicates render once at their
            // first position.
            foreach (var part in _cssParts.Distinct())
            {
                sb.AppendFormat("<link href=\"{0}\" rel=\"stylesheet\" type=\"text/css\" />", part);
                sb.Append(Environment.NewLine);
            }

            return sb.ToString();
        }

        #endregion
    }
}
