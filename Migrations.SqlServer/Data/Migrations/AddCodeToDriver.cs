using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251107111131_AddCodeToDriver")]
    public partial class AddCodeToDriver : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing drivers get an empty code; nvarchar(450) lets a later migration index it.
            migrationBuilder.AddColumn<string>(
                name: "Code",
                table: "Drivers",
                type: "nvarchar(450)",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column loses every driver's code; running Up again gives each driver an
            // empty code.
            migrationBuilder.DropColumn(
                name: "Code",
                table: "Drivers");
        }
    }
}
