// Stand-in for the Telerik MVC grid types the older callers name (no registry serves them): the
// grid's posted page and page size, the rows and total it is given, the grid action marker.
using System.Collections;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Telerik.Web.Mvc
{
    /// <summary>
    /// The grid's request: the page (from 1) and the page size it posts as "page" and "size".
    /// </summary>
    [ModelBinder(typeof(GridCommandModelBinder))]
    public class GridCommand
    {
        public GridCommand()
        {
            Page = 1;
            PageSize = 10;
        }

        public int Page { get; set; }
        public int PageSize { get; set; }
    }

    public class GridCommandModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var command = new GridCommand();
            int value;
            var page = bindingContext.ValueProvider.GetValue("page");
            if (page != null && int.TryParse(page.AttemptedValue, out value) && value > 0)
                command.Page = value;
            var size = bindingContext.ValueProvider.GetValue("size");
            if (size != null && int.TryParse(size.AttemptedValue, out value) && value > 0)
                command.PageSize = value;
            return command;
        }
    }

    public class GridModel
    {
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    public class GridModel<T>
    {
        public IEnumerable<T> Data { get; set; }
        public int Total { get; set; }
    }

    public class GridActionAttribute : FilterAttribute
    {
        public bool EnableCustomBinding { get; set; }
    }
}
