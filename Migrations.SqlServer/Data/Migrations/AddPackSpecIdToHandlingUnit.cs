/*
 * Adds an optional link from each handling unit to a pack spec: Up creates a nullable PackSpecId
 * column on HandlingUnits, indexes it, and makes it a foreign key to PackSpecs.Id. Down undoes
 * these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(Shared.Data.DbContexts.AppDbContext))]
    [Migration("20251022082932_AddPackSpecIdToHandlingUnit")]
    /// <inheritdoc />
    public partial class AddPackSpecIdToHandlingUnit : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so pallets made before pack specs existed keep no spec.
            migrationBuilder.AddColumn<Guid>(
                name: "PackSpecId",
                table: "HandlingUnits",
                type: "uniqueidentifier",
                nullable: true);

            // The index gives the foreign key's column its own lookup path, which SQL Server does
            // not create by itself for a key.
            migrationBuilder.CreateIndex(
                name: "IX_HandlingUnits_PackSpecId",
                table: "HandlingUnits",
                column: "PackSpecId");

            // With no onDelete given, the key takes no action, so deleting a PackSpecs row still
            // referenced fails; NULL values are not checked.
            migrationBuilder.AddForeignKey(
                name: "FK_HandlingUnits_PackSpecs_PackSpecId",
                table: "HandlingUnits",
                column: "PackSpecId",
                principalTable: "PackSpecs",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key and the index go before the column, which SQL Server will not drop while they
            // use it.
            migrationBuilder.DropForeignKey(
                name: "FK_HandlingUnits_PackSpecs_PackSpecId",
                table: "HandlingUnits");

            migrationBuilder.DropIndex(
                name: "IX_HandlingUnits_PackSpecId",
                table: "HandlingUnits");

            // Dropping the column discards every recorded link, so running Up again leaves all
            // handling units with a NULL PackSpecId.
            migrationBuilder.DropColumn(
                name: "PackSpecId",
                table: "HandlingUnits");
        }
    }
}
