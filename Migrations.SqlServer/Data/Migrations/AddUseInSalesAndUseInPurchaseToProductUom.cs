using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251211112325_AddUseInSalesAndUseInPurchaseToProductUom")]
    public partial class AddUseInSalesAndUseInPurchaseToProductUom : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing product units get false for both, so none is offered in sales or purchases
            // until it is marked.
            migrationBuilder.AddColumn<bool>(
                name: "UseInSales",
                table: "ProductUoms",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Same default as UseInSales, so existing units are offered in neither sales nor
            // purchases.
            migrationBuilder.AddColumn<bool>(
                name: "UseInPurchase",
                table: "ProductUoms",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping loses the marks; running Up again leaves every unit unmarked.
            migrationBuilder.DropColumn(
                name: "UseInSales",
                table: "ProductUoms");

            migrationBuilder.DropColumn(
                name: "UseInPurchase",
                table: "ProductUoms");
        }
    }
}
