/*
 * Adds a nullable EggSizeId uniqueidentifier column to DocumentLineAllocations, and Down drops it
 * again; no index or foreign key is made for it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251127051405_AddEggSizeIdToDocumentLineAllocation")]
    public partial class AddEggSizeIdToDocumentLineAllocation : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing allocations have no egg size.
            migrationBuilder.AddColumn<Guid>(
                name: "EggSizeId",
                table: "DocumentLineAllocations",
                type: "uniqueidentifier",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every egg size stored since Up ran, and rolling forward
            // again does not bring them back.
            migrationBuilder.DropColumn(
                name: "EggSizeId",
                table: "DocumentLineAllocations");
        }
    }
}
