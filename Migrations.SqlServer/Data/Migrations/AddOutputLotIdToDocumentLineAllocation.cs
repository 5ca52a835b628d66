using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251127045201_AddOutputLotIdToDocumentLineAllocation")]
    public partial class AddOutputLotIdToDocumentLineAllocation : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The lot an allocation produces, beside the lot it takes from; existing rows have
            // none.
            migrationBuilder.AddColumn<Guid>(
                name: "OutputLotId",
                table: "DocumentLineAllocations",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_DocumentLineAllocations_OutputLotId",
                table: "DocumentLineAllocations",
                column: "OutputLotId");

            migrationBuilder.AddForeignKey(
                name: "FK_DocumentLineAllocations_Lots_OutputLotId",
                table: "DocumentLineAllocations",
                column: "OutputLotId",
                principalTable: "Lots",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key and the index go before the column, which SQL Server will not drop while they
            // use it.
            migrationBuilder.DropForeignKey(
                name: "FK_DocumentLineAllocations_Lots_OutputLotId",
                table: "DocumentLineAllocations");

            migrationBuilder.DropIndex(
                name: "IX_DocumentLineAllocations_OutputLotId",
                table: "DocumentLineAllocations");

            migrationBuilder.DropColumn(
                name: "OutputLotId",
                table: "DocumentLineAllocations");
        }
    }
}
