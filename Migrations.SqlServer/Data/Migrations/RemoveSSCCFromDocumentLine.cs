/*
 * Entity Framework Core migration for AppDbContext: Up drops the SSCC column from DocumentLines
 * and Down re-adds it, so the two must stay mirror images for a rollback to work.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251015101421_RemoveSSCCFromDocumentLine")]
    public partial class RemoveSSCCFromDocumentLine : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column deletes its stored values, and rolling back cannot recover them.
            migrationBuilder.DropColumn(
                name: "SSCC",
                table: "DocumentLines");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the empty-string default is needed to fill rows
            // already in the table.
            migrationBuilder.AddColumn<string>(
                name: "SSCC",
                table: "DocumentLines",
                type: "nvarchar(max)",
                nullable: false,
                defaultValue: "");
        }
    }
}
