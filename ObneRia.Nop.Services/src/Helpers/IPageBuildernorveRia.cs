using Nop.Core;
using Nop.Services.Seo;

namespace ObneRia.Nop.Services.Helpers
{
	/// <summary>
	/// Represents a page builder
	/// </summary>
	public interface IPageBuildernorveRia
	{
        /// <summary>
        /// Append script file parts
        /// </summary>
        /// <param name="parts">List of javascript file parts</param>
        void AppendScriptParts(params string[] parts);
        /// <summary>
        /// Append css file parts
        /// </summary>
        /// <param name="parts">List of css file parts</param>
        void AppendCssFileParts(params string[] parts);

		/// <summary>
		/// Add script file parts
		/// </summary>
		/// <param name="parts">List of javascript file parts</param>
		void AddScriptParts(params string[] parts);
		/// <summary>
		/// Add css file parts
		/// </summary>
		/// <param name="parts">List of css file parts</param>
		void AddCssFileParts(params string[] parts);

		/// <summary>
		/// Generate all scripts
		/// </summary>
		/// <returns>Generated string</returns>
		string GenerateScripts();
		/// <summary>
		/// Generate all css files
		/// </summary>
		/// <returns>Generated string</returns>
		string GenerateCssFiles();
	}
}
