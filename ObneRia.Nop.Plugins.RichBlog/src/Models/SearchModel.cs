using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Models
{
	/// <summary>
	/// Represents a search model for rich blog.
	/// </summary>
	public record SearchModel : BaseNopEntityModel
	{
		#region Properties

		/// <summary>
		/// Gets or sets the SE name
		/// </summary>
		public string SEName { get; set; }

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the highlighted title.
		/// </summary>
		public string HighlightedTitle { get; set; }

		/// <summary>
		/// Gets or sets the highlighted body.
		/// </summary>
		public string HighlightedBody { get; set; }

		#endregion
	}
}
