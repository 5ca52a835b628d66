using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251015101421_RemoveSSCCFromDocumentLine")]
    public partial class RemoveSSCCFromDocumentLine : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the column deletes its stored values, and Down recreates only the column,
            // not the data.
            migrationBuilder.DropColumn(
                name: "Sscc",
                schema: "shipments",
                table: "DocumentLine");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Existing rows get an empty string, which lets a non-nullable column be added to a
            // populated table.
            migrationBuilder.AddColumn<string>(
                name: "Sscc",
                schema: "shipments",
                table: "DocumentLine",
                type: "nvarchar(450)",
                nullable: false,
                defaultValue: "");
        }
    }
}
