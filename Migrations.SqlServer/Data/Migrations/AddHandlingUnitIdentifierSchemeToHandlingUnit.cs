#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251016145344_AddHandlingUnitIdentifierSchemeToHandlingUnit")]
    public partial class AddHandlingUnitIdentifierSchemeToHandlingUnit : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Tells how HandlingUnitIdentifier was made (an SSCC or an internal pallet number).
            // Existing units get an empty scheme, since the column is not nullable.
            migrationBuilder.AddColumn<string>(
                name: "HandlingUnitIdentifierScheme",
                table: "HandlingUnits",
                type: "nvarchar(max)",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "HandlingUnitIdentifierScheme",
                table: "HandlingUnits");
        }
    }
}
