/*
 * Describes one specification filter: its id, a main flag and the selected option ids, which start
 * as an empty list.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Services.Catalog.DTO
{
	public class SpecificationFilterDTO
	{
		public SpecificationFilterDTO()
		{
			this.SelectedFilterIds = new List<int>();
		}

		public int Id { get; set; }

		public bool IsMain { get; set; }

		public IList<int> SelectedFilterIds { get; set; }
	}
}
