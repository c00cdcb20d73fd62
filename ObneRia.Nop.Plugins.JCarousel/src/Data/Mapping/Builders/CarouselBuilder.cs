/*
 * Defines the carousel table's columns. Name is required and capped at 200 characters, Title is
 * optional up to 250, and CarouselType is stored as a 32-bit integer, so the enum is saved by its
 * numeric value.
 */
using FluentMigrator.Builders.Create.Table;

using Nop.Data.Migrations;
using Nop.Data.Mapping.Builders;

using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Data.Mapping.Builders
{
    public class CarouselBuilder : NopEntityBuilder<Carousel>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(Carousel.Name)).AsString(200).NotNullable()
                .WithColumn(nameof(Carousel.Title)).AsString(250).Nullable()
                .WithColumn(nameof(Carousel.CarouselType)).AsInt32().NotNullable();
        }
    }
}
