/*
 * Schema migration that adds a non-nullable boolean IsAwaitingConfirmation column to
 * erp.ProductionBatches on upgrade and drops it on rollback.
 */
#nullable disable
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations;

/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20251215163632_AddIsAwaitingConfirmationToProductionBatch")]
public partial class AddIsAwaitingConfirmationToProductionBatch : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The false default fills existing rows, so the non-nullable column can be added to a
        // table that already holds data.
        migrationBuilder.AddColumn<bool>(
            name: "IsAwaitingConfirmation",
            schema: "erp",
            table: "ProductionBatches",
            type: "bit",
            nullable: false,
            defaultValue: false);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rollback loses every stored flag; reapplying Up resets them all to false.
        migrationBuilder.DropColumn(
            name: "IsAwaitingConfirmation",
            schema: "erp",
            table: "ProductionBatches");
    }
}
