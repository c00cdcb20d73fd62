/*
 * Tab entity with a system name, plus a display name and description that can be localized per
 * language. It holds the product, category and manufacturer link collections. Each collection
 * getter creates an empty list the first time it is read, so callers never get null; Entity
 * Framework can still assign the collection through the protected setter.
 */
using System.Collections.Generic;
using Nop.Core;
using Nop.Core.Domain.Localization;

// ReSharper disable once CheckNamespace
namespace ObneRia.Nop.Plugins.NopQuickTabs.Domain
{
	public class Tab : BaseEntity, ILocalizedEntity
	{
		#region [Properties]

		public virtual string SystemName { get; set; }

		public virtual string DisplayName { get; set; }

		public virtual string Description { get; set; }

		public virtual ICollection<ProductTab> ProductTabs
		{
			get { return _productTabs ?? (_productTabs = new List<ProductTab>()); }
			protected set { _productTabs = value; }
		}

        public virtual ICollection<CategoryTab> CategoryTabs
		{
			get { return _categoryTabs ?? (_categoryTabs = new List<CategoryTab>()); }
			protected set { _categoryTabs = value; }
		}

		public virtual ICollection<ManufacturerTab> ManufacturerTabs
		{
			get { return _manufacturerTabs ?? (_manufacturerTabs = new List<ManufacturerTab>()); }
			protected set { _manufacturerTabs = value; }
		}

		#endregion

		#region [Fields]

		private ICollection<ProductTab> _productTabs;
		private ICollection<CategoryTab> _categoryTabs;
		private ICollection<ManufacturerTab> _manufacturerTabs;

		#endregion

		#region [Ctor]
		public Tab()
		{
		}
		#endregion
	}
}
