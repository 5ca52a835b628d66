/*
 * Entity Framework Core migration for the HandlingUnits table: Up swaps the primary key constraint
 * PK_HanlingUnit for PK_HandlingUnits on the same Id column and adds a unique index on
 * HandlingUnitIdentifier. Down reverses both steps.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251017085034_MakeHandlingUnitIdentifierUniqueOnHandlingUnit")]
    public partial class MakeHandlingUnitIdentifierUniqueOnHandlingUnit : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A table holds only one primary key, so the old key must be dropped before the new
            // one is added.
            migrationBuilder.DropPrimaryKey(
                name: "PK_HanlingUnit",
                table: "HandlingUnits");

            // The column stays Id, so only the constraint name changes.
            migrationBuilder.AddPrimaryKey(
                name: "PK_HandlingUnits",
                table: "HandlingUnits",
                column: "Id");

            // Creating this unique index fails if existing rows share an identifier value.
            migrationBuilder.CreateIndex(
                name: "IX_HandlingUnits_HandlingUnitIdentifier",
                table: "HandlingUnits",
                column: "HandlingUnitIdentifier",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key with the new name is dropped first so that the old name can be added back.
            migrationBuilder.DropPrimaryKey(
                name: "PK_HandlingUnits",
                table: "HandlingUnits");

            // Without this index, rows may again share a HandlingUnitIdentifier after rollback.
            migrationBuilder.DropIndex(
                name: "IX_HandlingUnits_HandlingUnitIdentifier",
                table: "HandlingUnits");

            // Restores the key under the name that Up dropped, so Up can run again.
            migrationBuilder.AddPrimaryKey(
                name: "PK_HanlingUnit",
                table: "HandlingUnits",
                column: "Id");
        }
    }
}
