/*
 * Gives each ProductionRunProducts row an optional link to a ProductPackagings row: Up adds the
 * nullable NextProductPackagingId column, indexes it and ties it to ProductPackagings.Id by a
 * foreign key, in that order, since the index and the key need the column first. Down undoes the
 * three steps in reverse.
 */
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251217104604_AddNextProductPackagingIdToProductionRunProduct")]
    public partial class AddNextProductPackagingIdToProductionRunProduct : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable: only a product that moves on to another packaging names one.
            migrationBuilder.AddColumn<Guid>(
                name: "NextProductPackagingId",
                table: "ProductionRunProducts",
                type: "uniqueidentifier",
                nullable: true);

            // Indexes the new column so the rows that name a given packaging are found without
            // scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_ProductionRunProducts_NextProductPackagingId",
                table: "ProductionRunProducts",
                column: "NextProductPackagingId");

            // No delete action is given, so deleting a packaging that a row still names is
            // refused; a null column passes the key.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductionRunProducts_ProductPackagings_NextProductPackagingId",
                table: "ProductionRunProducts",
                column: "NextProductPackagingId",
                principalTable: "ProductPackagings",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key and the index go before the column, which SQL Server will not drop while they
            // use it.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductionRunProducts_ProductPackagings_NextProductPackagingId",
                table: "ProductionRunProducts");

            migrationBuilder.DropIndex(
                name: "IX_ProductionRunProducts_NextProductPackagingId",
                table: "ProductionRunProducts");

            // Dropping the column last discards every stored next-packaging link.
            migrationBuilder.DropColumn(
                name: "NextProductPackagingId",
                table: "ProductionRunProducts");
        }
    }
}
