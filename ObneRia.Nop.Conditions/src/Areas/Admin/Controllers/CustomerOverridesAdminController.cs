/*
 * Admin endpoints that manage per-customer Include or Exclude overrides on the condition attached
 * to an entity, found by entity type and id. The popup action finds that condition and pre-selects
 * the Registered role. The popup list then searches customers and marks those that already have an
 * override, and the save post creates or updates overrides for the ticked customers. The overrides
 * grid lists the stored overrides, leaving out deleted customers, and the update and delete
 * actions change one override's state or remove it by id. Every grid is paged in memory after the
 * full list is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using Nop.Web.Framework.Mvc.Filters;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Controllers;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Conditions.Areas.Admin.Controllers
{
    public class CustomerOverridesAdminController : BasenorveRiaAdminController
    {
        private readonly IConditionService _conditionService;
        private readonly ICustomerService _customerService;

        public CustomerOverridesAdminController(
            IConditionService conditionService,
            ICustomerService customerService)
        {
            this._conditionService = conditionService;

            this._conditionService = conditionService;
            this._customerService = customerService;
        }

        /// <summary>
        /// Rejects a zero or negative id before any lookup; a lookup that finds nothing returns
        /// null, which the caller must handle.
        /// </summary>
        private async Task<Condition> GetConditionFromEntityConditionAsync(EntityType entityType, int entityId)
        {
            if (entityId <= 0)
            {
                throw new ArgumentException("entityId");
            }

            return await this._conditionService.GetConditionByEntityTypeAndEntityIdAsync(entityType, entityId, false);
        }


        [HttpPost]
        public async Task<ActionResult> CustomerOverridesList(EntityType entityType, int entityId, OverridedCustomerSearchModel searchModel)
        {
            var condition = await this.GetConditionFromEntityConditionAsync(entityType, entityId);

            // When the entity has no condition, an empty list flows through, so the grid gets zero
            // rows instead of an error.
            IList<CustomerOverride> customerOverrides = condition == null
                ? new List<CustomerOverride>()
                : await this._conditionService.GetCustomerOverridesByConditionIdAsync(condition.Id);

            var customerIdsArray = customerOverrides.Select(x => x.CustomerId).ToArray();

            IList<Customer> customers = await this._customerService.GetCustomersByIdsAsync(customerIdsArray);

            // Soft-deleted customers are dropped here, and the next step removes their overrides
            // so that every remaining row has a matching customer.
            customers = customers.Where(x => !x.Deleted).ToList();

            var availableCustomerIds = customers.Select(x => x.Id);

            // For example, overrides for customers 5, 7 and 9, where 7 is deleted, leave rows only
            // for 5 and 9.
            customerOverrides = customerOverrides.Where(x => availableCustomerIds.Contains(x.CustomerId)).ToList();

            // Each async projection is resolved through Result one after another, so the list is
            // built in override order.
            var listModel = customerOverrides.Select(async x => {
                var customer = customers.FirstOrDefault(c => c.Id == x.CustomerId);

                return new OverridedCustomerModel
                {
                    // General
                    Id = x.Id,
                    CustomerId = x.CustomerId,
                    ConditionId = condition.Id,
                    CustomerName = await this._customerService.GetCustomerFullNameAsync(customer),
                    CustomerEmail = customer.Email,
                    OverrideState = x.OverrideState.ToString(),
                    Included = (x.OverrideState == OverrideState.Include) ? true : false,
                };
            })
            .Select(x => x.Result)
            .ToList();

            // The grid's Page is 1-based and PagedList takes a 0-based index, so Page 2 with
            // PageSize 10 returns rows 10 to 19 of the in-memory list.
            var pagedList = new global::Nop.Core.PagedList<OverridedCustomerModel>(listModel, searchModel.Page - 1, searchModel.PageSize);
            var model = new OverridedCustomerListModel().PrepareToGrid(searchModel, pagedList, () => pagedList);

            return this.Json(model);
        }

        public async Task<ActionResult> CustomerOverridesUpdate(OverridedCustomerModel model)
        {
            // An Id of 0 marks a row with no stored override, so nothing is loaded or saved.
            if (model.Id == 0)
            {
                return EmptyJson;
            }

            if (model != null)
            {
                CustomerOverride CustomerOverrides = await this._conditionService.GetCustomerOverrideByIdAsync(model.Id);
                if (CustomerOverrides != null)
                {
                    // Only the state changes: Included true stores Include and false stores
                    // Exclude, mirroring how the list sets Included.
                    CustomerOverrides.OverrideState = (model.Included) ? OverrideState.Include : OverrideState.Exclude;

                    await this._conditionService.UpdateCustomerOverrideAsync(CustomerOverrides);
                }
            }

            return Json(null);
        }

        [HttpPost]
        public async Task<ActionResult> CustomerOverridesDelete(int id)
        {
            // An id of 0 returns EmptyJson without calling the delete.
            if (id == 0)
            {
                return EmptyJson;
            }

            await this._conditionService.DeleteCustomerOverrideAsync(id);

            return Json(null);
        }

        public async Task<ActionResult> CustomerOverridesPopupAsync(EntityType entityType, int entityId)
        {
            // The Registered role id becomes the default search filter, so the popup first offers
            // registered customers.
            var defaultRoleIds = new List<int>();

            defaultRoleIds.Add((await this._customerService.GetCustomerRoleBySystemNameAsync(NopCustomerDefaults.RegisteredRoleName)).Id);

            Condition condition = await this._conditionService.GetConditionByEntityTypeAndEntityIdAsync(entityType, entityId, false);
            // Without a condition for the entity there is nothing to attach overrides to, so no
            // popup is rendered.
            if (condition == null)
            {
                return EmptyJson;
            }

            var model = new CustomerOverridesSearchModel
            {
                ConditionId = condition.Id,
                SearchCustomerRoleIds = defaultRoleIds
            };

            // Builds the role dropdown from every returned role and marks as selected those in the
            // default search ids, here the Registered role.
            model.AvailableCustomerRoles = (await this._customerService.GetAllCustomerRolesAsync(true))
                .Select(role => new SelectListItem
                {
                    Text = role.Name,
                    Value = role.Id.ToString(),
                    Selected = model.SearchCustomerRoleIds.Contains(role.Id)
                })
                .ToList();

            return PartialView("CustomerOverridesPopup", model);
        }

        [HttpPost]
        public async Task<ActionResult> CustomerOverridesPopupList(CustomerOverridesSearchModel searchModel)
        {
            // All matching customers are fetched as one page with int.MaxValue, then paged in
            // memory further down with the same 1-based to 0-based conversion.
            var customers = (await this._customerService.GetAllCustomersAsync(
                    customerRoleIds: searchModel.SearchCustomerRoleIds.ToArray(),
                    email: searchModel.SearchEmail,
                    firstName: searchModel.SearchFirstName,
                    lastName: searchModel.SearchLastName,
                    pageSize: int.MaxValue,
                    pageIndex: 0
                )).ToList();

            var listModel = customers
                .Select(async x =>
                {
                    var correcstomerOverride = await this._conditionService.GetCustomerOverrideByConditionAndCustomerIdsAsync(searchModel.ConditionId, x.Id);
                    // A customer without an override shows as Include with Selected false; one
                    // with an override shows its stored state with Selected true.
                    var state = (correcstomerOverride != null) ? correcstomerOverride.OverrideState : OverrideState.Include;
                    var stateId = (int)state;
                    var selected = (correcstomerOverride != null) ? true : false;

                    var customerState = new OverridedCustomerModel
                    {
                        // General
                        ConditionId = searchModel.ConditionId,
                        CustomerId = x.Id,
                        CustomerName = await this._customerService.GetCustomerFullNameAsync(x),
                        CustomerEmail = x.Email,
                        OverrideState = state.ToString(),
                        OverrideStateId = stateId,
                        Selected = selected,
                        Active = x.Active,
                        CustomerRoleNames = this.GetCustomerRolesNames((await this._customerService.GetCustomerRolesAsync(x)))
                    };

                    // Each row reuses the role options posted with the search model.
                    customerState.AvailableCustomerRoles = searchModel.AvailableCustomerRoles;

                    return customerState;
                })
                .Select(x => x.Result)
                .ToList();

            var pagedList = new global::Nop.Core.PagedList<OverridedCustomerModel>(listModel, searchModel.Page - 1, searchModel.PageSize);
            var model = new OverridedCustomerListModel().PrepareToGrid(searchModel, pagedList, () => pagedList);

            return this.Json(model);
        }

        /// <summary>
        /// Runs only when the posted form carries the save button value; other posts to this route
        /// don't reach it.
        /// </summary>
        [HttpPost, FormValueRequired("save")]
        public async Task<ActionResult> CustomerOverridesPopup(string btnId, CustomerOverridesSearchModel model)
        {
            // A null selection skips all writes and leaves the ViewBag flags unset, so the view
            // just re-renders the posted model.
            if (model.SelectedCustomerIds != null)
            {
                foreach (var customerId in model.SelectedCustomerIds)
                {
                    // Ids that don't resolve to a customer are skipped; every other id gets its
                    // override created or updated.
                    if (await this._customerService.GetCustomerByIdAsync(customerId) != null)
                    {
                        await this._conditionService.CreateUpdateCustomerOverrideAsync(model.ConditionId, customerId);
                    }
                }


                // These flags are set only after a selection was posted, letting the partial view
                // refresh the page and identify the button that opened it.
                ViewBag.RefreshPage = true;
                ViewBag.btnId = btnId;
            }

            return PartialView("CustomerOverridesPopup", model);
        }

        /// <summary>
        /// Joins role names with the separator plus a space, with no trailing separator: roles A, B
        /// and C give "A, B, C", and an empty list gives an empty string.
        /// </summary>
        private string GetCustomerRolesNames(IList<CustomerRole> customerRoles, string separator = ",")
        {
            var sb = new StringBuilder();
            for (var i = 0; i < customerRoles.Count; i++)
            {
                sb.Append(customerRoles[i].Name);
                if (i != customerRoles.Count - 1)
                {
                    sb.Append(separator);
                    sb.Append(" ");
                }
            }

            return sb.ToString();
        }
    }
}
