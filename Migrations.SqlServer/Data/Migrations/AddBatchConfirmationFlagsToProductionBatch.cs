using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251202103722_AddBatchConfirmationFlagsToProductionBatch")]
    public partial class AddBatchConfirmationFlagsToProductionBatch : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing batches get false for both flags, since SQL Server rejects adding a NOT NULL
            // column to a populated table without a default.
            migrationBuilder.AddColumn<bool>(
                name: "RequiresConfirmation",
                schema: "erp",
                table: "ProductionBatches",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Same default as the flag above: an existing batch is neither required to be
            // confirmed nor confirmed.
            migrationBuilder.AddColumn<bool>(
                name: "IsConfirmed",
                schema: "erp",
                table: "ProductionBatches",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every batch's confirmation state; running Up again gives false
            // to both flags, not the earlier values.
            migrationBuilder.DropColumn(
                name: "RequiresConfirmation",
                schema: "erp",
                table: "ProductionBatches");

            migrationBuilder.DropColumn(
                name: "IsConfirmed",
                schema: "erp",
                table: "ProductionBatches");
        }
    }
}
