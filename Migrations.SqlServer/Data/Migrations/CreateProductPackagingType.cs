/*
 * EF Core migration for AppDbContext that adds a ProductPackagingType table and an optional link
 * from each row of ProductPackagings to it. Up creates the table, adds the nullable link column,
 * indexes it and adds the foreign key last, because the key needs both the new table and the new
 * column to exist. Down undoes these steps in reverse order.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using SharedData = Shared.Data;
#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(SharedData.DbContexts.AppDbContext))]
    [Migration("20251203155629_CreateProductPackagingType")]
    public partial class CreateProductPackagingType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Quantity keeps EF's default decimal(18,2) here; FixProductPackagingType widens it and
            // gives the table its plural name.
            migrationBuilder.CreateTable(
                name: "ProductPackagingType",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Quantity = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                    IsDeleted = table.Column<bool>(type: "bit", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_ProductPackagingType", x => x.Id));

            // Nullable, so existing packagings need no type.
            migrationBuilder.AddColumn<Guid>(
                name: "ProductPackagingTypeId",
                table: "ProductPackagings",
                type: "uniqueidentifier",
                nullable: true);

            // Indexes the new column so finding the packagings of one type does not scan all of
            // ProductPackagings.
            migrationBuilder.CreateIndex(
                name: "IX_ProductPackagings_ProductPackagingTypeId",
                table: "ProductPackagings",
                column: "ProductPackagingTypeId");

            // No delete action is given, so SQL Server refuses to delete a ProductPackagingType
            // row that packagings still reference.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductPackagings_ProductPackagingType_ProductPackagingTypeId",
                table: "ProductPackagings",
                column: "ProductPackagingTypeId",
                principalTable: "ProductPackagingType",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key goes first: SQL Server will not drop a table that a foreign key references.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductPackagings_ProductPackagingType_ProductPackagingTypeId",
                table: "ProductPackagings");

            // The index goes before its column, since SQL Server will not drop a column that an
            // index still uses.
            migrationBuilder.DropIndex(
                name: "IX_ProductPackagings_ProductPackagingTypeId",
                table: "ProductPackagings");

            // Any type links stored on packagings are lost here.
            migrationBuilder.DropColumn(
                name: "ProductPackagingTypeId",
                table: "ProductPackagings");

            // Dropped last, once no key references it; all its rows are discarded.
            migrationBuilder.DropTable(name: "ProductPackagingType");
        }
    }
}
