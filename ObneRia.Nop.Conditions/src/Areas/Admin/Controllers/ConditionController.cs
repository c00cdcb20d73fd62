/*
 * Two request-data shapes for paged dropdown lists: a Kendo grid filter with page number and page
 * size, plus a subclass that also carries a list of condition property ids for the request to work
 * with.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using Nop.Web.Framework.Mvc.Filters;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Conditions.Areas.Admin.Controllers
{
    public class DropdownListData
    {
        /// <summary>
        /// Kendo grid filter sent with the request; no rule limiting it is shown here.
        /// </summary>
        public Nop.Framework.KendoUI.GridFilters Filter { get; set; }

        public int PageSize { get; set; }
        public int Page { get; set; }
    }
    public class ConditionPropertyDropdownListData : DropdownListData
    {
        /// <summary>
        /// Holds the ids that the property dropdown request uses alongside the inherited filter and
        /// paging values.
        /// </summary>
        public IList<int> ConditionPropertyIds { get; set; }
    }
}
