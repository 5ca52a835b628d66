/*
 * Gives each product packaging an optional unit of measure: Up adds a nullable UOMId Guid column
 * to ProductPackagings, indexes it and adds a foreign key to UOM.Id, and Down undoes these steps
 * in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251203134133_AddUOMIdToProductPackaging")]
    public partial class AddUOMIdToProductPackaging : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing packagings keep no unit until one is set.
            migrationBuilder.AddColumn<Guid>(
                name: "UOMId",
                table: "ProductPackagings",
                type: "uniqueidentifier",
                nullable: true);

            // The index serves joins from packagings to their unit and the reference check SQL
            // Server makes when a UOM row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_ProductPackagings_UOMId",
                table: "ProductPackagings",
                column: "UOMId");

            // No cascade is set, so a unit that any packaging still uses cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductPackagings_UOM_UOMId",
                table: "ProductPackagings",
                column: "UOMId",
                principalTable: "UOM",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key and the index go before the column, which SQL Server will not drop while they
            // use it.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductPackagings_UOM_UOMId",
                table: "ProductPackagings");

            migrationBuilder.DropIndex(
                name: "IX_ProductPackagings_UOMId",
                table: "ProductPackagings");

            // Removing the column loses every unit assigned to a packaging since Up ran.
            migrationBuilder.DropColumn(
                name: "UOMId",
                table: "ProductPackagings");
        }
    }
}
