/*
 * Links a tab to a product by id and carries a DisplayOrder for ordering that product's tabs.
 */
using Nop.Core;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Domain
{
	public class ProductTab : BaseEntity
	{
		#region [Properties]

		public virtual int ProductId { get; set; }

		public virtual int TabId { get; set; }

		public virtual int DisplayOrder { get; set; }
		public virtual Tab Tab { get; set; }
		#endregion

		#region [Ctor]

		public ProductTab()
		{
		}

		#endregion
	}
}
