/*
 * Entity Framework Core schema migration for the ProductionRunProducts table. Up swaps the
 * nullable GUID column ProductionBatchId for a required decimal column ReportedQuantity, and Down
 * reverses that swap.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(Shared.Data.DbContexts.AppDbContext))]
    [Migration("20251121173910_AddReportedQuantityToProductionRunProduct")]
    public partial class AddReportedQuantityToProductionRunProduct : Migration
    {

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping this column discards its stored values, and nothing here copies them
            // anywhere first.
            migrationBuilder.DropColumn(
                name: "ProductionBatchId",
                table: "ProductionRunProducts");

            // The column is non-nullable, so existing rows get 0. NUMERIC(18,6) holds 12 integer
            // and 6 fractional digits, such as 123456789012.123456.
            migrationBuilder.AddColumn<decimal>(
                name: "ReportedQuantity",
                table: "ProductionRunProducts",
                type: "NUMERIC(18,6)",
                precision: 18,
                scale: 6,
                nullable: false,
                defaultValue: 0m);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops ReportedQuantity first, which loses every reported quantity.
            migrationBuilder.DropColumn(
                name: "ReportedQuantity",
                table: "ProductionRunProducts");

            // The column comes back as nullable, so existing rows hold null rather than their
            // earlier batch ids.
            migrationBuilder.AddColumn<Guid>(
                name: "ProductionBatchId",
                table: "ProductionRunProducts",
                type: "uniqueidentifier",
                nullable: true);
        }
    }
}
