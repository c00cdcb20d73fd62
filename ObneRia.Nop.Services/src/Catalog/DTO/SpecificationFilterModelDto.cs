/*
 * Wraps a priority and the specification filters it applies; the constructor starts that list
 * empty so entries can be added directly.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Services.Catalog.DTO
{
	public class SpecificationFilterModelDTO
	{
		public SpecificationFilterModelDTO()
		{
			this.SpecificationFilterDTOs = new List<SpecificationFilterDTO>();
		}
		public int Priority { get; set; }

		public IList<SpecificationFilterDTO> SpecificationFilterDTOs { get; set; }
	}
}
