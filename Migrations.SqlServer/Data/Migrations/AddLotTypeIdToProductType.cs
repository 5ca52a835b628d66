using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251104103332_AddLotTypeIdToProductType")]
    public partial class AddLotTypeIdToProductType : Migration
    {
        /// <summary>
        /// The migrations tool instantiates this class through a public parameterless constructor;
        /// keep one available.
        /// </summary>
        public AddLotTypeIdToProductType()
        { }

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable: a product type without a lot type makes no lots of its own.
            migrationBuilder.AddColumn<Guid>(
                name: "LotTypeId",
                table: "ProductTypes",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_ProductTypes_LotTypeId",
                table: "ProductTypes",
                column: "LotTypeId");

            migrationBuilder.AddForeignKey(
                name: "FK_ProductTypes_LotTypes_LotTypeId",
                table: "ProductTypes",
                column: "LotTypeId",
                principalTable: "LotTypes",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key and the index go before the column, which SQL Server will not drop while they
            // use it.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductTypes_LotTypes_LotTypeId",
                table: "ProductTypes");

            migrationBuilder.DropIndex(
                name: "IX_ProductTypes_LotTypeId",
                table: "ProductTypes");

            migrationBuilder.DropColumn(
                name: "LotTypeId",
                table: "ProductTypes");
        }
    }
}
