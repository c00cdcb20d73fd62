// Stand-in for the grid types of Telerik's MVC extensions, which no registry serves: the data of a
// grid (a page of rows and the count of all), the command of its ajax request (the page wanted)
// and the attribute of its actions.
using System.Collections;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Telerik.Web.Mvc
{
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

    /// <summary>
    /// The page (from 1) and page size a grid asks for, bound from the request's "Page" and
    /// "PageSize".
    /// </summary>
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

    /// <summary>
    /// Marks a grid's ajax action; with custom binding the action pages its data itself.
    /// </summary>
    public class GridActionAttribute : ActionFilterAttribute
    {
        public bool EnableCustomBinding { get; set; }
    }
}
