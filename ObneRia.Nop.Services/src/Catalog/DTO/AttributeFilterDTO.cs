using System.Collections.Generic;

namespace ObneRia.Nop.Services.Catalog.DTO
{
	/// <summary>
	/// Filter state for one product attribute. Both id lists start empty, not null.
	/// </summary>
	public class AttributeFilterDTO
	{
		public AttributeFilterDTO()
		{
			this.SelectedProductVariantIds = new List<int>();
			this.AllProductVariantIds = new List<int>();
		}
		public int Id { get; set; }
		public IList<int> SelectedProductVariantIds;
		/// <summary>
		/// Holds the result of all products in the current category, before applying any attribute filters
		/// </summary>
		public IList<int> AllProductVariantIds { get; set; }
		public bool IsMain { get; set; }
	}
}
