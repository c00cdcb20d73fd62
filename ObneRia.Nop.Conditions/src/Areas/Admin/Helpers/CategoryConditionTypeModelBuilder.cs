/*
 * Supplies the editor's choices for category conditions. The Name property gets the
 * EqualTo/NotEqualTo pair, a ComboBox input, and a value lookup that searches categories by the
 * typed term.
 */
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    public class CategoryConditionTypeModelBuilder : BaseConditionTypeModelBuilder<CategoryConditionProperty>
    {
        private ICategoryService _categoryService;

        private ICategoryService CategoryService => _categoryService ?? (_categoryService = EngineContext.Current.Resolve<ICategoryService>());

        protected override async Task CreateOperatorsAsync()
        {
            var booleanOperators = await this.OperatorTypeModelBuilder.BooleanOperatorsAsync();
            this.ConditionPropertyToOperators.Add(CategoryConditionProperty.Name, booleanOperators);
        }

        protected override void CreateValuesType()
        {
            this.ConditionPropertyToValueType.Add(CategoryConditionProperty.Name, ConditionPropertyValueType.ComboBox);
        }

        protected override void CreateDelegates()
        {
            // pageIndex 0 with pageSize int.MaxValue returns every match in one page, and
            // showHidden: true includes hidden categories.
            this.ConditionPropertyToValues.Add(CategoryConditionProperty.Name, async searchTerm =>
            {
                // The first Select starts a breadcrumb task per category, and Result then waits on
                // each in turn. The list keeps the service's order, with Value holding the
                // category Id as a string.
                return (await this.CategoryService.GetAllCategoriesAsync(searchTerm, pageIndex: 0, pageSize: int.MaxValue, showHidden: true)).Select(async x => new ConditionValueModel
                {
                    // Here we need to show bread crumb with full name and Id cause it can be two categories with same name.
                    Text = await this.CategoryService.GetFormattedBreadCrumbAsync(x),
                    Value = x.Id.ToString()
                }).Select(x => x.Result).ToList();
            });
        }
    }
}
