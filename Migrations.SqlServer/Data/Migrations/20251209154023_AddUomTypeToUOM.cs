/*
 * Adds a required integer UomType column to the UOM table on upgrade and drops it on rollback,
 * tied to AppDbContext by the attributes.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Migrations.SqlServer.Data.Migrations;

[DbContext(typeof(Shared.Data.DbContexts.AppDbContext))]
[Migration("20251209154023_AddUomTypeToUOM")]
public partial class AddUomTypeToUOM : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Existing units get type 0, since the column is not nullable.
        migrationBuilder.AddColumn<int>(
            name: "UomType",
            table: "UOM",
            type: "int",
            nullable: false,
            defaultValue: 0);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the column discards every stored UomType value, so re-running Up afterwards
        // resets all rows to 0.
        migrationBuilder.DropColumn(
            name: "UomType",
            table: "UOM");
    }
}
