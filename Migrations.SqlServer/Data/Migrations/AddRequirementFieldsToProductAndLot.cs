using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251104122918_AddRequirementFieldsToProductAndLot")]
    public partial class AddRequirementFieldsToProductAndLot : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each flag tells whether a lot of the product must carry the matching field. Existing
            // products get false, so nothing new is asked of them.
            migrationBuilder.AddColumn<bool>(
                name: "RequiresLayDate",
                table: "Products",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Same default as the flag above, so existing products need no egg producer code.
            migrationBuilder.AddColumn<bool>(
                name: "RequiresEggProducerCode",
                table: "Products",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Same default again, so existing products need no best-before date.
            migrationBuilder.AddColumn<bool>(
                name: "RequiresBestBeforeDate",
                table: "Products",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Nullable, since existing lots were made without them.
            migrationBuilder.AddColumn<DateTime>(
                name: "LayDate",
                table: "Lots",
                type: "datetime2",
                nullable: true);

            // nvarchar(max) cannot be an index key column in SQL Server, so this code cannot be
            // indexed as it stands.
            migrationBuilder.AddColumn<string>(
                name: "EggProducerCode",
                table: "Lots",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable like the lay date, for the same reason.
            migrationBuilder.AddColumn<DateTime>(
                name: "BestBeforeDate",
                table: "Lots",
                type: "datetime2",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // None of these columns has a key or index, so the order of the drops does not matter.
            migrationBuilder.DropColumn(
                name: "RequiresLayDate",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "RequiresEggProducerCode",
                table: "Products");

            migrationBuilder.DropColumn(
                name: "RequiresBestBeforeDate",
                table: "Products");

            // Dropping the lot columns loses the values recorded on every lot.
            migrationBuilder.DropColumn(
                name: "LayDate",
                table: "Lots");

            migrationBuilder.DropColumn(
                name: "EggProducerCode",
                table: "Lots");

            migrationBuilder.DropColumn(
                name: "BestBeforeDate",
                table: "Lots");
        }
    }
}
