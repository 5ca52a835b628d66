/*
 * Renames the packaging-type table from singular to plural, widens its Quantity column from two to
 * six decimal places, adds indexes on IsDeleted and UpdatedAt, and re-creates the primary key and
 * the foreign key from ProductPackagings under names that match the new table. Down undoes each
 * step in mirrored order and restores the old name, the old key names and the decimal(18,2) type.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Migrations.SqlServer.Data.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Shared.Data.DbContexts;


    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251209152520_FixProductPackagingType")]
    public partial class FixProductPackagingType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraint names embed the table name, so both keys are dropped before the
            // rename and re-added afterwards under the plural names.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductPackagings_ProductPackagingType_ProductPackagingTypeId",
                table: "ProductPackagings");

            migrationBuilder.DropPrimaryKey(
                name: "PK_ProductPackagingType",
                table: "ProductPackagingType");

            migrationBuilder.RenameTable(
                name: "ProductPackagingType",
                newName: "ProductPackagingTypes");

            // Precision stays at 18 while scale rises from 2 to 6, so the integer part shrinks
            // from 16 to 12 digits. A value such as 1.234567 now keeps all six fractional digits
            // instead of being held as 1.23.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "ProductPackagingTypes",
                type: "NUMERIC(18,6)",
                precision: 18,
                scale: 6,
                oldClrType: typeof(decimal),
                oldType: "decimal(18,2)");

            migrationBuilder.AddPrimaryKey(
                name: "PK_ProductPackagingTypes",
                table: "ProductPackagingTypes",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_ProductPackagingTypes_IsDeleted",
                table: "ProductPackagingTypes",
                column: "IsDeleted");

            migrationBuilder.CreateIndex(
                name: "IX_ProductPackagingTypes_UpdatedAt",
                table: "ProductPackagingTypes",
                column: "UpdatedAt");

            // Added last because it references PK_ProductPackagingTypes, which must exist before
            // the foreign key can point at it.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductPackagings_ProductPackagingTypes_ProductPackagingTypeId",
                table: "ProductPackagings",
                column: "ProductPackagingTypeId",
                principalTable: "ProductPackagingTypes",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first because the primary key cannot be removed while this foreign key still
            // references it.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductPackagings_ProductPackagingTypes_ProductPackagingTypeId",
                table: "ProductPackagings");

            migrationBuilder.DropPrimaryKey(
                name: "PK_ProductPackagingTypes",
                table: "ProductPackagingTypes");

            migrationBuilder.DropIndex(
                name: "IX_ProductPackagingTypes_IsDeleted",
                table: "ProductPackagingTypes");

            migrationBuilder.DropIndex(
                name: "IX_ProductPackagingTypes_UpdatedAt",
                table: "ProductPackagingTypes");

            migrationBuilder.RenameTable(
                name: "ProductPackagingTypes",
                newName: "ProductPackagingType");

            // Narrowing back to two decimal places discards the extra fractional digits of
            // existing rows, so values such as 0.125 do not survive Down unchanged.
            migrationBuilder.AlterColumn<decimal>(
                name: "Quantity",
                table: "ProductPackagingType",
                type: "decimal(18,2)",
                oldClrType: typeof(decimal),
                oldType: "NUMERIC(18,6)",
                oldPrecision: 18,
                oldScale: 6);

            migrationBuilder.AddPrimaryKey(
                name: "PK_ProductPackagingType",
                table: "ProductPackagingType",
                column: "Id");

            // With NoAction, deleting a packaging type fails while any ProductPackagings row still
            // refers to it.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductPackagings_ProductPackagingType_ProductPackagingTypeId",
                table: "ProductPackagings",
                column: "ProductPackagingTypeId",
                principalTable: "ProductPackagingType",
                principalColumn: "Id",
                onDelete: ReferentialAction.NoAction);
        }
    }
}
