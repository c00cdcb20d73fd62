/*
 * Integration tests for the generic entity mapping services and their admin controllers. Each test
 * uses the carousel entity type with its own entity ids (9001 and 9002, 9100, 9201, and so on), so
 * tests touch separate rows. The tests cover listing by display order, copying mappings and widget
 * zones to another entity, and pruning mappings whose targets are gone. They also cover uninstall
 * cleanup, the add-popup and grid round trip for categories, manufacturers, vendors and products,
 * and widget zone create, update and delete. AdminMappingsRoundTrip holds the shared controller
 * flow, parameterized by the name that picks the controller.
 */
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Vendors;
using Nop.Data;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Mappings.Domain.Enums;
using ObneRia.Nop.Mappings.Services;
using Xunit;

namespace ObneRia.Tests
{
    [Collection("host")]
    public class MappingsTests
    {
        private const EntityType Carousel = EntityType.Nop_Plugins_JCarousel;
        private readonly HostFixture _host;

        public MappingsTests(HostFixture host) => _host = host;

        /// <summary>
        /// Inserts a mapping through the service, of category type unless told otherwise. It
        /// returns the instance so callers can read the Id the insert assigned.
        /// </summary>
        private EntityMapping Map(int entityId, int mappedId, int displayOrder, MappingType type = MappingType.Category)
        {
            var mapping = new EntityMapping { EntityType = Carousel, EntityId = entityId, MappedEntityId = mappedId, DisplayOrder = displayOrder, MappingType = type };
            _host.Resolve<IEntityMappingService>().InsertEntityMapping(mapping);
            return mapping;
        }

        [Fact]
        public void Mapping_services_list_in_display_order_copy_keeping_it_and_prune_deleted_targets()
        {
            var service = _host.Resolve<IEntityMappingService>();
            // Display orders 2, 0 and 1 for categories 11, 12 and 13, so listing must sort them as
            // 12, 13, 11. Product 14 has another mapping type and must not appear in the category
            // lists.
            Map(9001, 11, 2);
            Map(9001, 12, 0);
            Map(9001, 13, 1);
            Map(9001, 14, 0, MappingType.Product);
            var widgets = _host.Resolve<IEntityWidgetMappingService>();
            // Zones are inserted top (order 5) then bottom (order 1). The copy is expected to list
            // bottom first.
            widgets.InsertEntityWidgetMapping(new EntityWidgetMapping { EntityType = Carousel, EntityId = 9001, WidgetZone = "home_page_top", DisplayOrder = 5 });
            widgets.InsertEntityWidgetMapping(new EntityWidgetMapping { EntityType = Carousel, EntityId = 9001, WidgetZone = "home_page_bottom", DisplayOrder = 1 });

            service.CopyEntityMappings(Carousel, 9001, 9002);
            widgets.CopyEntityWidgetMappings(Carousel, 9001, 9002);
            var copied = service.GetAllMappingsByEntityTypeEntityIdAndMappingType(Carousel, 9002, MappingType.Category);
            // The second argument lists the ids that still exist. The copy keeps 11 and 13 and
            // loses its mapping to 12.
            service.RemoveDeletedEntitiesFromEntityMappings(copied, new[] { 11, 13 });

            // The source keeps all three: 12 at order 0, 13 at 1, and 11 at 2.
            Assert.Equal(new[] { 12, 13, 11 }, service.GetAllMappingsByEntityTypeEntityIdAndMappingType(Carousel, 9001, MappingType.Category).Select(m => m.MappedEntityId));
            // The copy keeps display orders, so 13 still comes before 11.
            Assert.Equal(new[] { 13, 11 }, service.GetAllMappingsByEntityTypeEntityIdAndMappingType(Carousel, 9002, MappingType.Category).Select(m => m.MappedEntityId));
            // Copying includes mappings of every type, so the product mapping to 14 exists for
            // 9002 as well.
            Assert.Equal(14, service.GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(Carousel, 9002, 14, MappingType.Product).MappedEntityId);
            Assert.Equal(new[] { "home_page_bottom", "home_page_top" }, widgets.GetAllEntityWidgetMappingsByEntityTypeAndEntityId(Carousel, 9002).Select(w => w.WidgetZone));
            // The copied zone keeps DisplayOrder 5.
            Assert.Equal(5, widgets.GetEntityWidgetMappingByEntityTypeEntityIdAndWidgetZone(Carousel, 9002, "home_page_top").DisplayOrder);
        }

        [Fact]
        public async Task Uninstall_of_an_entity_type_deletes_its_mappings_and_widget_zones()
        {
            var mapping = Map(9100, 1, 0);
            var widgets = _host.Resolve<IEntityWidgetMappingService>();
            widgets.InsertEntityWidgetMapping(new EntityWidgetMapping { EntityType = Carousel, EntityId = 9100, WidgetZone = "home_page_top" });

            // Removes mappings and widget zones for the whole carousel type, not just entity 9100,
            // as the type-wide empty check shows.
            await _host.Resolve<IMappingInstallerService>().UnInstallMappingsForEntityAsync(Carousel);

            Assert.Null(_host.Resolve<IEntityMappingService>().GetEntityMappingById(mapping.Id));
            Assert.Empty(widgets.GetAllEntityWidgetMappingsByEntityType(Carousel));
        }

        /// <summary>The add popup saves the chosen items, the grid lists them, updates the order, deletes one.</summary>
        private void AdminMappingsRoundTrip(string name, int entityId, int[] ids, string[] shownNames)
        {
            var entity = ("entityId", entityId.ToString());
            var type = ("entityType", Carousel.ToString());
            Assert.Contains("Selected" + name + "Ids", _host.Get($"/Admin/{name}MappingsAdmin/{name}AddPopup?entityId={entityId}&entityType={Carousel}"));
            // The form has one Selected{name}Ids field per id, plus the entity, the button id and
            // save. The saved popup must answer with script referring to window.opener.
            var form = ids.Select(id => ($"Selected{name}Ids", id.ToString())).Concat(new[] { ("EntityId", entityId.ToString()), ("EntityType", Carousel.ToString()), ("btnId", "grid"), ("save", "save") }).ToArray();
            Assert.Contains("window.opener", _host.Post($"/Admin/{name}MappingsAdmin/{name}AddPopup", form).Content.ReadAsStringAsync().Result);

            // With length 1000 all candidates come back in one page. The first chosen id must be
            // listed, and at least one row must be flagged Selected.
            var popupList = _host.Post($"/Admin/{name}MappingsAdmin/{name}AddPopupList", entity, type, ("length", "1000")).Content.ReadAsStringAsync().Result;
            Assert.Contains($"\"id\":{ids[0]},", popupList);
            Assert.Contains("\"Selected\":true", popupList);
            // start 1 with length 1 asks for the second one-row page, and exactly one row must
            // come back.
            var secondPage = _host.Post($"/Admin/{name}MappingsAdmin/{name}AddPopupList", entity, type, ("start", "1"), ("length", "1")).Content.ReadAsStringAsync().Result;
            Assert.Equal(1, System.Text.Json.JsonDocument.Parse(secondPage).RootElement.GetProperty("data").GetArrayLength());

            var mappings = _host.Resolve<IEntityMappingService>().GetAllEntityMappingsByEntityTypeAndEntityId(Carousel, entityId);
            // Mappings are listed in the order the ids were posted. ids therefore needs at least
            // two entries for the next two posts.
            Assert.Equal(ids, mappings.Select(m => m.MappedEntityId));
            // Gives the first mapping display order 7 and deletes the second, so the grid ends
            // with one record at order 7.
            _host.Post($"/Admin/{name}MappingsAdmin/Update", ("id", mappings[0].Id.ToString()), ("displayOrder", "7"));
            _host.Post($"/Admin/{name}MappingsAdmin/Delete", ("id", mappings[1].Id.ToString()));

            var grid = _host.Post($"/Admin/{name}MappingsAdmin/GridList", entity, type, ("start", "0"), ("length", "10")).Content.ReadAsStringAsync().Result;
            foreach (var shownName in shownNames)
                Assert.Contains(shownName, grid);
            Assert.Contains("\"displayOrder\":7", grid);
            Assert.Contains("\"recordsTotal\":1", grid);
        }

        [Fact]
        public void Category_mappings_admin_adds_lists_with_breadcrumbs_orders_deletes_and_prunes_deleted_categories()
        {
            var categories = _host.Resolve<IRepository<Category>>();
            var notebooks = categories.Table.First(c => c.Name == "Notebooks");
            var gone = _host.Insert(new Category { Name = "Gone", Published = true });
            AdminMappingsRoundTrip("Category", 9201, new[] { notebooks.Id, categories.Table.First(c => c.Name == "Desktops").Id }, new[] { "Computers \\u003E\\u003E Notebooks" });

            // Maps a category and then deletes that category. The grid must still report one
            // record, and afterwards only one mapping remains stored, so listing the grid drops
            // the dangling mapping.
            Map(9201, gone.Id, 0);
            categories.DeleteAsync(gone).Wait();
            Assert.Contains("\"recordsTotal\":1", _host.Post("/Admin/CategoryMappingsAdmin/GridList", ("entityId", "9201"), ("entityType", Carousel.ToString())).Content.ReadAsStringAsync().Result);
            Assert.Single(_host.Resolve<IEntityMappingService>().GetAllEntityMappingsByEntityTypeAndEntityId(Carousel, 9201));
        }

        [Fact]
        public void Manufacturer_mappings_admin_adds_lists_orders_and_deletes()
        {
            // The first two manufacturers by id. After the second mapping is deleted, the grid
            // shows the first one's name.
            var manufacturers = _host.Resolve<IRepository<Manufacturer>>().Table.OrderBy(m => m.Id).Take(2).ToList();
            AdminMappingsRoundTrip("Manufacturer", 9301, manufacturers.Select(m => m.Id).ToArray(), new[] { manufacturers[0].Name });
        }

        [Fact]
        public void Vendor_mappings_admin_adds_lists_orders_and_deletes()
        {
            var vendors = _host.Resolve<IRepository<Vendor>>().Table.OrderBy(v => v.Id).Take(2).ToList();
            AdminMappingsRoundTrip("Vendor", 9401, vendors.Select(v => v.Id).ToArray(), new[] { vendors[0].Name });
        }

        [Fact]
        public void Product_mappings_admin_adds_lists_orders_deletes_and_finds_an_exact_sku()
        {
            AdminMappingsRoundTrip("Product", 9501, new[] { 1, 2 }, new[] { "Contoso Notebook 14" });

            // An exact SKU search must return a single product, shown as not selected because it
            // is not mapped to entity 9501.
            var bySku = _host.Post("/Admin/ProductMappingsAdmin/ProductAddPopupList", ("GoDirectlyToSku", "FC-M"), ("entityId", "9501"), ("entityType", Carousel.ToString())).Content.ReadAsStringAsync().Result;
            Assert.Contains("\"recordsTotal\":1", bySku);
            Assert.Contains("Fabrikam Camera Mini", bySku);
            Assert.Contains("\"Selected\":false", bySku);
        }

        [Fact]
        public void Widget_zone_admin_creates_lists_updates_and_deletes_an_entitys_zones()
        {
            var entity = ("entityId", "9601");
            var type = ("entityType", Carousel.ToString());
            // One zone is created by form post and two more by GET for the same zone
            // home_page_bottom. The list then holds two zones, so the repeated bottom zone is not
            // stored twice.
            _host.Post("/Admin/WidgetMappingsAdmin/Create", entity, type, ("widgetZone", "home_page_top"), ("displayOrder", "2"));
            _host.Client.GetAsync($"/Admin/WidgetMappingsAdmin/AddWidgetMapping?entityId=9601&entityType={Carousel}&widgetZone=home_page_bottom&displayOrder=1").Wait();
            _host.Client.GetAsync($"/Admin/WidgetMappingsAdmin/AddWidgetMapping?entityId=9601&entityType={Carousel}&widgetZone=home_page_bottom&displayOrder=9").Wait();
            var zones = _host.Resolve<IEntityWidgetMappingService>().GetAllEntityWidgetMappingsByEntityTypeAndEntityId(Carousel, 9601);

            Assert.Equal(new[] { "home_page_bottom", "home_page_top" }, zones.Select(z => z.WidgetZone));
            // zones[1], home_page_top, moves to footer, and zones[0], home_page_bottom, is
            // deleted.
            _host.Post("/Admin/WidgetMappingsAdmin/Update", ("id", zones[1].Id.ToString()), ("widgetZone", "footer"), ("displayOrder", "0"));
            _host.Post("/Admin/WidgetMappingsAdmin/Delete", ("id", zones[0].Id.ToString()));
            var grid = _host.Post("/Admin/WidgetMappingsAdmin/GridList", entity, type).Content.ReadAsStringAsync().Result;

            Assert.Contains("\"widgetZone\":\"footer\"", grid);
            // This grid reports its count as "total", unlike the mapping grids, which use
            // "recordsTotal".
            Assert.Contains("\"total\":1", grid);
        }
    }
}
