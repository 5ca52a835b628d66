/*
 * Reshapes the SQL Server schema through Entity Framework Core by removing five columns from the
 * ProductionRuns table, together with the foreign key to EggProductionSystems and its supporting
 * index. Up tears these down dependency-first, and Down rebuilds them in reverse order. Rolling
 * back restores only the structure, not the values Up discarded.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251118104237_RemoveProductionBatchFieldsFromProductionRun")]
    public partial class RemoveProductionBatchFieldsFromProductionRun : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint is dropped first because SQL Server refuses to drop a column that a
            // foreign key still references.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductionRuns_EggProductionSystems_EggProductionSystemId",
                table: "ProductionRuns");

            // The index also depends on the column, so it must go before the DropColumn below.
            migrationBuilder.DropIndex(
                name: "IX_ProductionRuns_EggProductionSystemId",
                table: "ProductionRuns");

            // Dropping the column discards its stored values in every row.
            migrationBuilder.DropColumn(
                name: "EggProductionSystemId",
                table: "ProductionRuns");

            migrationBuilder.DropColumn(
                name: "LayDate",
                table: "ProductionRuns");

            migrationBuilder.DropColumn(
                name: "LotCode",
                table: "ProductionRuns");

            migrationBuilder.DropColumn(
                name: "LotSequenceNumber",
                table: "ProductionRuns");

            migrationBuilder.DropColumn(
                name: "TradeLotCode",
                table: "ProductionRuns");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows simply get NULL and no default is needed.
            migrationBuilder.AddColumn<Guid>(
                name: "EggProductionSystemId",
                table: "ProductionRuns",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "LayDate",
                table: "ProductionRuns",
                type: "datetime2",
                nullable: true);

            // Non-nullable columns need a default for rows that already exist. Here LotCode and
            // TradeLotCode get an empty string, and LotSequenceNumber gets 0.
            migrationBuilder.AddColumn<string>(
                name: "LotCode",
                table: "ProductionRuns",
                type: "nvarchar(max)",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<int>(
                name: "LotSequenceNumber",
                table: "ProductionRuns",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "TradeLotCode",
                table: "ProductionRuns",
                type: "nvarchar(max)",
                nullable: false,
                defaultValue: "");

            // The index and foreign key are recreated only after the column exists again,
            // mirroring Up in reverse.
            migrationBuilder.CreateIndex(
                name: "IX_ProductionRuns_EggProductionSystemId",
                table: "ProductionRuns",
                column: "EggProductionSystemId");

            // Rows whose EggProductionSystemId is NULL satisfy the constraint, so re-adding it
            // cannot fail on rows restored by this rollback.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductionRuns_EggProductionSystems_EggProductionSystemId",
                table: "ProductionRuns",
                column: "EggProductionSystemId",
                principalTable: "EggProductionSystems",
                principalColumn: "Id");
        }
    }
}
