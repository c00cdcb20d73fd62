/*
 * Serves the admin editor for a condition: a partial edit page plus JSON endpoints that create,
 * change and delete condition groups and the statements inside them. The dropdown endpoints share
 * one map from condition type id to a model builder. Each picks its builder from the first filter
 * value, then asks it for properties, operators, a value type or values for the property named in
 * the second filter. Creating or updating a statement returns the whole group, re-rendered by
 * GetConditionGroup, which turns each stored statement into display text through
 * BuildConditionStatementModelAsync. Both Edit actions first delete groups that hold no
 * statements, and the first statement of the default group carries the condition's default value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using ObneRia.Nop.Conditions.Areas.Admin.Extensions;
using ObneRia.Nop.Conditions.Areas.Admin.Helpers;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.KendoUI;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Topics;
using Nop.Services.Vendors;
using Nop.Web.Framework.Kendoui;
using Nop.Web.Framework.Mvc.Filters;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Nop.Services;

namespace ObneRia.Nop.Conditions.Areas.Admin.Controllers
{
    /// <summary>
    /// Keeps no per-request state apart from the injected services and the builder map, which each
    /// controller instance builds for itself.
    /// </summary>
    public class ConditionsAdminController : BasenorveRiaAdminController
    {
        /// <summary>
        /// Shown in place of a name when a stored id no longer resolves to an entity. A value that
        /// doesn't parse as an int gets no lookup at all and falls back to the raw value instead.
        /// </summary>
        private const string DeletedText = "[Deleted]";

        private readonly ILocalizationService _localizationService;
        private readonly IConditionService _conditionService;
        private readonly ICategoryService _categoryService;
        private readonly IProductService _productService;
        private readonly IManufacturerService _manufacturerService;
        private readonly ICustomerService _customerService;
        private readonly IVendorService _vendorService;
        private readonly ISpecificationAttributeService _specificationAttributeService;
        private readonly ITopicService _topicService;

        /// <summary>
        /// Keyed by the int value of ConditionType, so the int parsed from a dropdown filter
        /// indexes it directly. Seven types are mapped. Looking up a type id that isn't a key
        /// throws KeyNotFoundException at the indexer.
        /// </summary>
        private readonly IDictionary<int, IConditionTypeModelBuilder> _conditionTypeToModelBuilder = new Dictionary<int, IConditionTypeModelBuilder>
                                                                                                     {
                                                                                                         { (int)Domain.ConditionType.Product, new ProductConditionTypeModelBuilder() },
                                                                                                         { (int)Domain.ConditionType.Customer, new CustomerConditionTypeModelBuilder() },
                                                                                                         { (int)Domain.ConditionType.Manufacturer, new ManufacturerConditionTypeModelBuilder() },
                                                                                                         { (int)Domain.ConditionType.Category, new CategoryConditionTypeModelBuilder() },
                                                                                                         { (int)Domain.ConditionType.ProductSpecification, new ProductSpecificationConditionTypeModelBuilder() },
                                                                                                         { (int)Domain.ConditionType.Topic, new TopicConditionTypeModelBuilder() },
                                                                                                         { (int)Domain.ConditionType.Vendor, new VendorConditionTypeModelBuilder() }
                                                                                                     };

        public ConditionsAdminController(ILocalizationService localizationService,
            IConditionService conditionService,
            ICategoryService categoryService,
            IProductService productService,
            IManufacturerService manufacturerService,
            ICustomerService customerService,
            IVendorService vendorService,
            ISpecificationAttributeService specificationAttributeService,
            ITopicService topicService)
        {
            this._localizationService = localizationService;
            this._conditionService = conditionService;
            _conditionService = conditionService;
            _categoryService = categoryService;
            _productService = productService;
            _manufacturerService = manufacturerService;
            _customerService = customerService;
            _vendorService = vendorService;
            _specificationAttributeService = specificationAttributeService;
            this._topicService = topicService;
        }

        /// <summary>
        /// Copies the posted fields onto the stored condition and saves it; the response has no
        /// body.
        /// </summary>
        [HttpPost]
        public async Task UpdateCondition(ConditionModel conditionModel)
        {
            // Id 0 names no stored condition, so the request ends in an exception rather than
            // being treated as a create.
            if (conditionModel.ConditionId == 0)
            {
                throw new ArgumentException("conditionId");
            }

            var condition = await this._conditionService.GetConditionByIdAsync(conditionModel.ConditionId);
            condition = conditionModel.ToEntity(condition);
            await this._conditionService.UpdateConditionAsync(condition);
        }

        /// <summary>
        /// Returns one {Id, Text} pair per requested id, in the order given, with the localized
        /// enum name as the text. Any int is cast to ConditionType, and the localized lookups are
        /// awaited one at a time.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> GetConditionTypes(IList<int> conditionTypeIds)
        {
            List<object> conditionTypeModels = new List<object>();

            foreach (int item in conditionTypeIds)
            {
                ConditionType o = (ConditionType)item;
                conditionTypeModels.Add(new
                                        {
                                            Id = item,
                                            Text = await this._localizationService.GetLocalizedEnumAsync(o)
                                        });
            }

            return this.Json(conditionTypeModels);
        }

        /// <summary>
        /// Binds a dropdown request from the JSON body. When the body has no filter list, the
        /// answer is an empty JSON array rather than an error.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<ActionResult> GetConditionProperties([FromBody] ConditionPropertyDropdownListData data)
        {
            IList<object> conditionPropertyModels = new List<object>();

            if (data.Filter?.Filters != null)
            {
                // The first filter carries the condition type id as a string. For example, the
                // string form of (int)ConditionType.Vendor selects the Vendor builder; a
                // non-numeric string makes int.Parse throw FormatException.
                int conditionType = int.Parse(data.Filter.Filters[0].Value);

                IConditionTypeModelBuilder conditionTypeModelBuilder = this._conditionTypeToModelBuilder[conditionType];

                // The property ids in the request are handed to the builder unchanged, and its
                // list decides what the dropdown offers.
                IList<ConditionPropertyModel> conditionTypeProperties = await conditionTypeModelBuilder.GetConditionTypePropertiesAsync(data.ConditionPropertyIds);

                // Each property is mapped to the {Id, Text} shape the dropdown binds to: Id is the
                // property value, Text its display text.
                foreach (ConditionPropertyModel conditionTypePropertyModelItem in conditionTypeProperties)
                {
                    conditionPropertyModels.Add(new
                                                {
                                                    Id = conditionTypePropertyModelItem.ConditionPropertyValue,
                                                    Text = conditionTypePropertyModelItem.ConditionPropertyText
                                                });
                }
            }

            return this.Json(conditionPropertyModels);
        }

        /// <summary>
        /// Expects the filters in a fixed order: entry 0 is the condition type id and entry 1 is
        /// the property id. Without a filter list it returns an empty array.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<ActionResult> GetOperators([FromBody] DropdownListData data)
        {
            IList<object> conditionPropertyOperatorModels = new List<object>();

            if (data.Filter?.Filters != null)
            {
                int conditionType = int.Parse(data.Filter.Filters[0].Value);
                int conditionProperty = int.Parse(data.Filter.Filters[1].Value);

                IConditionTypeModelBuilder conditionTypeModelBuilder = this._conditionTypeToModelBuilder[conditionType];

                // The builder chosen by type decides which operators suit the given property.
                IList<ConditionOperatorModel> conditionPropertyOperatorTypes = await conditionTypeModelBuilder
                                                                                               .GetConditionPropertyOperatorsAsync(conditionProperty);

                foreach (ConditionOperatorModel conditionPropertyOperatorModel in conditionPropertyOperatorTypes)
                {
                    conditionPropertyOperatorModels.Add(new
                                                        {
                                                            Id = conditionPropertyOperatorModel.OperatorTypeValue,
                                                            Text = conditionPropertyOperatorModel.OperatorTypeText
                                                        });
                }
            }

            return this.Json(conditionPropertyOperatorModels);
        }

        /// <summary>
        /// Synchronous because the builder's value-type call is synchronous. The result is a
        /// one-element list, so the client can read it through the same {Id, Text} handling as the
        /// other dropdowns.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public ActionResult GetValueType([FromBody] DropdownListData data)
        {
            IList<object> conditionPropertyOperatorModels = new List<object>();

            if (data.Filter?.Filters != null)
            {
                int conditionType = int.Parse(data.Filter.Filters[0].Value);
                int conditionProperty = int.Parse(data.Filter.Filters[1].Value);

                IConditionTypeModelBuilder conditionTypeModelBuilder = this._conditionTypeToModelBuilder[conditionType];

                ConditionPropertyValueType valueType = conditionTypeModelBuilder.GetConditionPropertyValueType(conditionProperty);

                // Id is the enum's int value and Text is its plain enum name, not a localized one.
                conditionPropertyOperatorModels.Add(new
                                                    {
                                                        Id = (int)valueType,
                                                        Text = valueType.ToString()
                                                    });
            }

            return this.Json(conditionPropertyOperatorModels);
        }

        /// <summary>
        /// Same filter order as GetOperators, with an optional search term added for value lists
        /// that can be long.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<ActionResult> GetValues([FromBody] DropdownListData data)
        {
            IList<object> conditionPropertyOperatorModels = new List<object>();
            
            if (data.Filter?.Filters != null)
            {
                int conditionType = int.Parse(data.Filter.Filters[0].Value);
                int conditionProperty = int.Parse(data.Filter.Filters[1].Value);
                // Stays empty when no search term is sent, so the builder receives an empty string
                // rather than null.
                var innerText = string.Empty;

                // The term is used only when there are exactly three filter entries and one of
                // them has the field "Name", compared case-insensitively. The test looks at every
                // entry, but the text always comes from the third. For example, with filters
                // [type, property, {Field: "name", Value: "sho"}] the builder gets "sho".
                if (data.Filter.Filters.Count == 3) 
                {
                    if (data.Filter.Filters.Any(x => x.Field.Equals("Name", StringComparison.InvariantCultureIgnoreCase))) 
                    {
                        innerText = data.Filter.Filters[2].Value;
                    }
                }

                IConditionTypeModelBuilder conditionTypeModelBuilder = this._conditionTypeToModelBuilder[conditionType];

                IList<ConditionValueModel> conditionPropertyValues = await conditionTypeModelBuilder.GetConditionPropertyValuesAsync(conditionProperty, innerText);

                foreach (ConditionValueModel conditionPropertyValue in conditionPropertyValues)
                {
                    conditionPropertyOperatorModels.Add(new
                                                        { 
                                                            Id = conditionPropertyValue.Value, 
                                                            Text = conditionPropertyValue.Text
                                                        });
                }
            }

            return this.Json(conditionPropertyOperatorModels);
        }

        /// <summary>
        /// Rewrites an existing statement from the posted form and answers with the refreshed
        /// group. Bad input or an unknown statement id returns EmptyJson, and nothing is saved.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> UpdateConditionStatement(ConditionStatementModel model)
        {
            if (model == null || model.ConditionGroupId == 0 || model.ConditionTypeId == 0 || String.IsNullOrEmpty(model.Value))
            {
                return this.EmptyJson;
            }

            ConditionStatement conditionStatement = await this._conditionService.GetConditionStatementByIdAsync(model.Id);
            if (conditionStatement == null)
            {
                return this.EmptyJson;
            }

            // Overwrites all four parts of the statement. The posted ints are cast to the enums as
            // they are, so the stored type, property and operator match whatever the client
            // picked.
            conditionStatement.ConditionType = (ConditionType)model.ConditionTypeId;
            conditionStatement.ConditionProperty = model.ConditionPropertyValue;
            conditionStatement.OperatorType = (OperatorType)model.OperatorTypeValue;
            conditionStatement.Value = model.Value;
            await this._conditionService.UpdateConditionStatementAsync(conditionStatement);

            // Re-reads the whole group so the grid gets display text for every statement, not just
            // the edited one.
            return await this.GetConditionGroup(model.ConditionGroupId);
        }


        /// <summary>
        /// Changes only the first statement of the condition's default group. With no default
        /// group, or an empty one, nothing is written and no statement is created. A null value is
        /// assigned as is.
        /// </summary>
        [HttpPost]
        public async Task UpdateDefaultConditionGroupStatement(int conditionId, string defaultConditionStatementValue)
        {
            var defConditionGroup = await this._conditionService.GetDefaultConditionGroupByConditionAsync(conditionId);

            if (defConditionGroup != null)
            {
                var defConditionStatement = (await this._conditionService.GetConditionStatementsByConditionGroupAsync(defConditionGroup.Id)).FirstOrDefault();

                if (defConditionStatement != null)
                {
                    defConditionStatement.Value = defaultConditionStatementValue;

                    await this._conditionService.UpdateConditionStatementAsync(defConditionStatement);
                }
            }
        }

        /// <summary>
        /// Id 0 and ids with no stored group both end quietly, with no error sent to the client.
        /// </summary>
        [HttpPost]
        public async Task DeleteConditionGroup(int conditionGroupId)
        {
            if (conditionGroupId == 0)
            {
                return;
            }

            ConditionGroup conditionGroup = await this._conditionService.GetConditionGroupByIdAsync(conditionGroupId);
            if (conditionGroup == null)
            {
                return;
            }

            await _conditionService.DeleteConditionGroupAsync(conditionGroup);
        }

        /// <summary>
        /// Follows the same silent no-op rule as DeleteConditionGroup for id 0 and unknown ids.
        /// </summary>
        [HttpPost]
        public async Task DeleteConditionStatement(int conditionStatementId)
        {
            if (conditionStatementId == 0)
            {
                return;
            }

            ConditionStatement conditionStatement = await _conditionService.GetConditionStatementByIdAsync(conditionStatementId);
            if (conditionStatement == null)
            {
                return;
            }

            await this._conditionService.DeleteConditionStatementAsync(conditionStatement);
        }

        /// <summary>
        /// Uses the same guards as UpdateConditionStatement: no model, group id 0, type id 0 or an
        /// empty value returns EmptyJson, and nothing is created.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CreateConditionStatement(ConditionStatementModel model)
        {
            if (model == null || model.ConditionGroupId == 0 || model.ConditionTypeId == 0 ||
                String.IsNullOrEmpty(model.Value))
            {
                return this.EmptyJson;
            }

            // Value is already a string, and string.ToString(IFormatProvider) returns that same
            // string, so the value is stored exactly as posted.
            ConditionStatement statement = new ConditionStatement
                                           {
                                               ConditionType = (ConditionType)model.ConditionTypeId,
                                               ConditionProperty = model.ConditionPropertyValue,
                                               Value = model.Value.ToString(CultureInfo.InvariantCulture),
                                               OperatorType = (OperatorType)model.OperatorTypeValue
                                           };

            // The group id is passed separately from the statement, and the service attaches the
            // new statement to that group.
            await this._conditionService.CreateConditionStatementAsync(model.ConditionGroupId, statement);

            return await this.GetConditionGroup(model.ConditionGroupId);
        }

        /// <summary>
        /// Has no HTTP verb attribute, so it answers any method. It also serves as the response of
        /// the create and update actions.
        /// </summary>
        public async Task<ActionResult> GetConditionGroup(int conditionGroupId)
        {
            if (conditionGroupId == 0)
            {
                return this.EmptyJson;
            }

            ConditionGroup conditionGroup = await this._conditionService.GetConditionGroupByIdAsync(conditionGroupId);

            var conditionStatements = await this._conditionService.GetConditionStatementsByConditionGroupAsync(conditionGroupId);

            List<object> conditionStetementModels = new List<object>();

            // Each statement is built in turn, and each build may do several awaited lookups, so
            // the cost grows with the group's size.
            foreach (var conditionStatement in conditionStatements)
            {
                ConditionStatementModel csm = await this.BuildConditionStatementModelAsync(conditionStatement);

                // Every grid column is nested as {Id, Text}, so the client can show the text and
                // still post back the id. The Value column pairs the stored value with its
                // resolved name.
                conditionStetementModels.Add(
                    new
                    {
                        csm.Id,
                        ConditionType = new
                        {
                            Id = csm.ConditionTypeId,
                            Text = csm.ConditionType
                        },
                        ConditionProperty = new
                        {
                            Id = csm.ConditionPropertyValue,
                            Text = csm.ConditionPropertyText
                        },
                        OperatorType = new
                        {
                            Id = csm.OperatorTypeValue,
                            Text = csm.OperatorTypeText
                        },
                        Value = new
                        {
                            Id = csm.Value,
                            Text = csm.Text
                        }
                    });
            }

            // No paging is applied, so Total is simply the number of statements returned.
            DataSourceResult gridModel = new DataSourceResult
                                         {
                                             Data = conditionStetementModels,
                                             Total = conditionStetementModels.Count
                                         };

            return this.Json(gridModel);
        }

        /// <summary>
        /// Starts from ToModel, then turns the stored value, which holds an entity id as a string,
        /// into a readable name for each type. A value that fails int.TryParse gets no lookup,
        /// leaves Text null and later falls back to the raw value. For example, Manufacturer with
        /// Value "42" shows manufacturer 42's name, or "[Deleted]" if it is gone, while Value "abc"
        /// shows "abc".
        /// </summary>
        private async Task<ConditionStatementModel> BuildConditionStatementModelAsync(ConditionStatement conditionStatement)
        {
            ConditionStatementModel conditionStatementModel = conditionStatement.ToModel();

            switch (conditionStatement.ConditionType)
            {
                case ConditionType.Product:
                    // Only the Category, Manufacturer, Vendor and Name properties trigger a lookup
                    // here; any other product property keeps the raw value as its text.
                    ProductConditionProperty productProprty = (ProductConditionProperty)conditionStatement.ConditionProperty;
                    string productText = null;
                    int productVal;
                    if (int.TryParse(conditionStatement.Value, out productVal))
                    {
                        if (productProprty == ProductConditionProperty.Category)
                        {
                            Category product = await this._categoryService.GetCategoryByIdAsync(productVal);
                            // Categories are shown as their formatted breadcrumb, not just their
                            // own name, so nested categories with the same name can be told apart.
                            productText = product != null ? await this._categoryService.GetFormattedBreadCrumbAsync(product) : DeletedText;
                        }
                        if (productProprty == ProductConditionProperty.Manufacturer)
                        {
                            Manufacturer product = await this._manufacturerService.GetManufacturerByIdAsync(productVal);
                            productText = product != null ? product.Name : DeletedText;
                        }
                        if (productProprty == ProductConditionProperty.Vendor)
                        {
                            var product = await this._vendorService.GetVendorByIdAsync(productVal);
                            productText = product != null ? product.Name : DeletedText;
                        }
                        if (productProprty == ProductConditionProperty.Name)
                        {
                            var product = await this._productService.GetProductByIdAsync(productVal);
                            productText = product != null ? product.Name : DeletedText;
                        }
                    }
                    conditionStatementModel.Text = productText;
                    conditionStatementModel.ConditionPropertyText = await this._localizationService.GetLocalizedEnumAsync(productProprty);
                    break;
                case ConditionType.Customer:
                    CustomerConditionProperty prop = (CustomerConditionProperty)conditionStatement.ConditionProperty;
                    string text = null;
                    int val;
                    if (int.TryParse(conditionStatement.Value, out val))
                    {
                        // Only the two role properties resolve the value as a customer role id;
                        // other customer properties show the raw value.
                        if (prop == CustomerConditionProperty.IsInRole || prop == CustomerConditionProperty.IsNotInRole)
                        {
                            global::Nop.Core.Domain.Customers.CustomerRole role = await this._customerService.GetCustomerRoleByIdAsync(val);
                            text = role != null ? role.Name : DeletedText;
                        }
                    }
                    conditionStatementModel.Text = text;
                    conditionStatementModel.ConditionPropertyText = await this._localizationService.GetLocalizedEnumAsync(prop);
                    break;
                case ConditionType.Manufacturer:
                    ManufacturerConditionProperty manufProp = (ManufacturerConditionProperty)conditionStatement.ConditionProperty;
                    string manufText = null;
                    int manufVal;
                    if (int.TryParse(conditionStatement.Value, out manufVal))
                    {
                        Manufacturer manufacturer = await this._manufacturerService.GetManufacturerByIdAsync(manufVal);
                        manufText = manufacturer != null ? manufacturer.Name : DeletedText;
                    }
                    conditionStatementModel.Text = manufText;
                    conditionStatementModel.ConditionPropertyText = await this._localizationService
                                                                               .GetLocalizedEnumAsync(manufProp);
                    break;
                case ConditionType.Category:
                    CategoryConditionProperty catProp = (CategoryConditionProperty)conditionStatement.ConditionProperty;
                    string catText = null;
                    int catVal;
                    if (int.TryParse(conditionStatement.Value, out catVal))
                    {
                        Category category = await this._categoryService.GetCategoryByIdAsync(catVal);
                        catText = category != null ? await this._categoryService.GetFormattedBreadCrumbAsync(category) : DeletedText;
                    }
                    conditionStatementModel.Text = catText;
                    conditionStatementModel.ConditionPropertyText = await this._localizationService.GetLocalizedEnumAsync(catProp);
                    break;
                case ConditionType.ProductSpecification:
                    // For this type, ConditionProperty holds a specification attribute id rather
                    // than an enum value, so the attribute's name becomes the property text and
                    // Value is an option id.
                    SpecificationAttribute specificationAttribute = await this._specificationAttributeService.GetSpecificationAttributeByIdAsync(conditionStatement.ConditionProperty);
                    string specificationAttributeOptionText = null;
                    int specificationAttributeOptionId;
                    if (int.TryParse(conditionStatement.Value, out specificationAttributeOptionId))
                    {
                        SpecificationAttributeOption specificationAttributeOption = await this._specificationAttributeService.GetSpecificationAttributeOptionByIdAsync(specificationAttributeOptionId);
                        specificationAttributeOptionText = specificationAttributeOption != null ? specificationAttributeOption.Name : DeletedText;
                    }
                    conditionStatementModel.Text = specificationAttributeOptionText;
                    conditionStatementModel.ConditionPropertyText = specificationAttribute != null ? specificationAttribute.Name : DeletedText;
                    break;
                case ConditionType.Topic:
                    TopicConditionProperty topicProprty = (TopicConditionProperty)conditionStatement.ConditionProperty;
                    string topicText = null;
                    int topicVal;
                    if (int.TryParse(conditionStatement.Value, out topicVal))
                    {
                        global::Nop.Core.Domain.Topics.Topic topic = await this._topicService.GetTopicByIdAsync(topicVal);
                        // Topics are shown by SystemName, not by a title.
                        topicText = topic != null ? topic.SystemName : DeletedText;
                    }
                    conditionStatementModel.Text = topicText;
                    conditionStatementModel.ConditionPropertyText = await this._localizationService.GetLocalizedEnumAsync(topicProprty);
                    break;
                case ConditionType.Vendor:
                    VendorConditionProperty vendorProperty = (VendorConditionProperty)conditionStatement.ConditionProperty;
                    string vendorText = null;

                    int vendorVal;
                    if (int.TryParse(conditionStatement.Value, out vendorVal))
                    {
                        var vendor = await this._vendorService.GetVendorByIdAsync(vendorVal);
                        vendorText = vendor != null ? vendor.Name : DeletedText;
                    }
                    conditionStatementModel.Text = vendorText;
                    conditionStatementModel.ConditionPropertyText = await this._localizationService.GetLocalizedEnumAsync(vendorProperty);
                    break;
            }

            // These fields are set after the switch for every statement, including types the
            // switch doesn't handle.
            conditionStatementModel.ConditionType = await this._localizationService.GetLocalizedEnumAsync(conditionStatement.ConditionType);
            conditionStatementModel.ConditionTypeId = (int)conditionStatement.ConditionType;
            conditionStatementModel.ConditionPropertyValue = conditionStatement.ConditionProperty;
            conditionStatementModel.OperatorTypeValue = (int)conditionStatement.OperatorType;
            conditionStatementModel.OperatorTypeText = await this._localizationService.GetLocalizedEnumAsync(conditionStatement.OperatorType);

            // This covers unparsable values, properties with no lookup and types outside the
            // switch, so the grid never shows an empty value cell when a value is stored.
            if (String.IsNullOrEmpty(conditionStatementModel.Text))
            {
                conditionStatementModel.Text = conditionStatement.Value;
            }

            return conditionStatementModel;
        }

        /// <summary>
        /// Creates an empty group and returns its id as JSON. The id is read from the object after
        /// the create call, so it is whatever the service filled in. A group that never gets a
        /// statement is removed by DeleteUnusedConditionGroups the next time either Edit action
        /// runs.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CreateConditionGroup(int conditionId)
        {
            ConditionGroup conditionGroup = new ConditionGroup();

            await this._conditionService.CreateConditionGroupAsync(conditionId, conditionGroup);

            return this.Json(conditionGroup.Id);
        }

        /// <summary>
        /// Exposed as its own POST action and also called by both Edit actions. Id 0 and unknown
        /// conditions end quietly.
        /// </summary>
        [HttpPost]
        public async Task DeleteUnusedConditionGroups(int conditionId)
        {
            if (conditionId == 0)
            {
                return;
            }

            Condition condition = await _conditionService.GetConditionByIdAsync(conditionId);
            if (condition == null)
            {
                return;
            }

            var conditionGroups = await this._conditionService.GetConditionGroupsByConditionAsync(condition.Id);

            foreach (var conditionGroup in conditionGroups)
            {
                var conditionStetements = await this._conditionService.GetConditionStatementsByConditionGroupAsync(conditionGroup.Id);

                // Any group the service returns for the condition is deleted once it has no
                // statements, whichever group it is.
                if (conditionStetements.Count == 0)
                {
                    await _conditionService.DeleteConditionGroupAsync(conditionGroup);
                }
            }
        }

        /// <summary>
        /// Deletes empty groups before anything is read, so the editor never lists a group without
        /// statements.
        /// </summary>
        public async Task<ActionResult> Edit(int id)
        {
            Condition conditionEntity = await _conditionService.GetConditionByIdAsync(id);
            ConditionModel cModel = conditionEntity.ToModel();

            await DeleteUnusedConditionGroups(conditionEntity.Id);

            ConditionGroup defConditionGroup = await this._conditionService.GetDefaultConditionGroupByConditionAsync(conditionEntity.Id);

            if (defConditionGroup != null)
            {
                var defConditionStatement = await this._conditionService.GetConditionStatementsByConditionGroupAsync(defConditionGroup.Id);

                // FirstOrDefault yields 0 and null when the default group has no statements,
                // leaving the default fields empty.
                cModel.DefaultConditionStatementId = defConditionStatement.Select(cs => cs.Id).FirstOrDefault();
                cModel.DefaultConditionValue = defConditionStatement.Select(cs => cs.Value).FirstOrDefault(); ;
            }

            // The default group is left out so that the editor shows it only through the default
            // value fields. Where is deferred and runs during serialization. When there is no
            // default group, every group is kept.
            var conditiongroups = (await this._conditionService.GetConditionGroupsByConditionAsync(conditionEntity.Id)).Where(cg => defConditionGroup == null || cg.Id != defConditionGroup.Id);

            // The groups are sent to the view as a JSON string rather than as typed model data.
            cModel.ConditionGroups = JsonConvert.SerializeObject(conditiongroups);

            return this.PartialView("Edit", cModel);
        }

        /// <summary>
        /// ParameterBasedOnFormName sets continueEditing to true when the form was submitted with
        /// the "save-continue" button.
        /// </summary>
        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<ActionResult> Edit(ConditionModel model, bool continueEditing)
        {
            // An unknown id throws instead of redirecting, so nothing is saved for it.
            Condition condition = await this._conditionService.GetConditionByIdAsync(model.ConditionId);
            if (condition == null)
            {
                throw new ArgumentException("No product condition found with the specified id");
            }

            // The condition is saved first, then empty groups are deleted, then the default value
            // is written. The last step only takes effect if the default group still holds a
            // statement after the deletion.
            condition = model.ToEntity(condition);
            await this._conditionService.UpdateConditionAsync(condition);

            await DeleteUnusedConditionGroups(condition.Id);

            // The default statement is the first one of the default group, if the condition has one.
            await UpdateDefaultConditionGroupStatement(condition.Id, model.DefaultConditionValue);

            // The success message is read from a localized resource, so its wording follows the
            // admin's language.
            SuccessNotification(await _localizationService.GetResourceAsync("ObneRia.Conditions.Admin.Condition.Edited"));
            // The suite has no list of conditions: either button reopens the editor.
            return RedirectToAction("Edit", new { id = model.ConditionId });
        }
    }
}
