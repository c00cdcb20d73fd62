/*
 * Groups a priority with a list of per-attribute filter entries; the list starts empty rather than
 * null.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Services.Catalog.DTO
{
	public class AttributeFilterModelDTO
	{
		public AttributeFilterModelDTO()
		{
			this.AttributeFilterDTOs = new List<AttributeFilterDTO>();
		}
		public IList<AttributeFilterDTO> AttributeFilterDTOs { get; set; }
		
		public int Priority { get; set; }
	}
}
