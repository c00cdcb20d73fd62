/*
 * Holds a priority and the vendor ids selected as filters; the id list starts empty.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Services.Catalog.DTO
{
	public class VendorFilterModelDTO
	{
		public VendorFilterModelDTO()
		{
			this.SelectedFilterIds = new List<int>();
		}

		public int Priority { get; set; }
		public IList<int> SelectedFilterIds { get; set; }
	}
}
