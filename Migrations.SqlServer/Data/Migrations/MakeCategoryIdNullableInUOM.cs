/*
 * Schema migration that makes CategoryId in the UOM table optional, so a UOM row can exist without
 * a UOMCategory, and reverses that in Down. Each direction drops the foreign key to UOMCategory,
 * alters the column, then recreates the key. The two directions differ in delete behaviour: the
 * key added by Up sets no onDelete, while Down restores cascade delete.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251210161350_MakeCategoryIdNullableInUOM")]
    public partial class MakeCategoryIdNullableInUOM : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQL Server will not alter a column that a foreign key constraint uses, so the key is
            // dropped before the AlterColumn below.
            migrationBuilder.DropForeignKey(
                name: "FK_UOM_UOMCategory_CategoryId",
                table: "UOM");

            // Only nullability changes; the type stays uniqueidentifier, so existing values are
            // kept.
            migrationBuilder.AlterColumn<Guid>(
                name: "CategoryId",
                table: "UOM",
                type: "uniqueidentifier",
                nullable: true,
                oldClrType: typeof(Guid),
                oldType: "uniqueidentifier");

            // No onDelete is given, so EF adds this key with no referential action, unlike the
            // cascade key that Down restores.
            migrationBuilder.AddForeignKey(
                name: "FK_UOM_UOMCategory_CategoryId",
                table: "UOM",
                column: "CategoryId",
                principalTable: "UOMCategory",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key is dropped first for the same reason as in Up.
            migrationBuilder.DropForeignKey(
                name: "FK_UOM_UOMCategory_CategoryId",
                table: "UOM");

            // Rows whose CategoryId became null after Up would stop the column from becoming
            // required, so a default value is supplied for them.
            migrationBuilder.AlterColumn<Guid>(
                name: "CategoryId",
                table: "UOM",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                oldClrType: typeof(Guid),
                oldType: "uniqueidentifier",
                oldNullable: true);

            // Cascade delete is restored, so deleting a UOMCategory row again deletes its UOM
            // rows.
            migrationBuilder.AddForeignKey(
                name: "FK_UOM_UOMCategory_CategoryId",
                table: "UOM",
                column: "CategoryId",
                principalTable: "UOMCategory",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
