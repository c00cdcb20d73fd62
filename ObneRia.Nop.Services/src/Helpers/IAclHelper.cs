using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Security;

namespace ObneRia.Nop.Services.Helpers
{
	public interface IAclHelper
	{
		/// <summary>
		/// Keeps the entities that are not subject to ACL or that are allowed to one of the current
		/// customer's roles. With ACL ignored in the catalog settings the query comes back as is.
		/// </summary>
		Task<IQueryable<T>> BuildAcl<T>(IQueryable<T> query) where T : BaseEntity, IAclSupported;
	}
}
