using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.Controllers;

namespace ObneRia.Nop.Framework.Areas.Admin.Controllers
{
    /// <summary>
    /// Base of the suite's admin controllers.
    /// </summary>
    public abstract class BasenorveRiaAdminController : BaseAdminController
    {
        protected INopFileProvider NopFileProvider => EngineContext.Current.Resolve<INopFileProvider>();

        protected IStoreContext StoreContext => EngineContext.Current.Resolve<IStoreContext>();

        /// <summary>
        /// An empty JSON object, the answer of a grid update or delete.
        /// </summary>
        protected ActionResult EmptyJson => Json(new { });
    }
}
