/*
 * Checks whether roll-over is enabled and prepares a product box's pictures.
 */
using System.Threading.Tasks;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Framework.RollOver
{
	public interface IRollOverService
	{
		Task<bool> IsRollOverEnabledAsync();

		Task PrepareProductPicturesAsync(ProductOverviewModel model);
	}
}
