/*
 * Checks whether the carousel is enabled and prepares a product box's pictures.
 */
using System.Threading.Tasks;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Framework.RollOver
{
	public interface IProductBoxImagesCarouselService
	{
		Task<bool> IsCarouselEnabled();

		Task PrepareProductPicturesAsync(ProductOverviewModel model);
	}
}
