using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251127154959_InsertProductionByproductsTerminalScreen")]
    public partial class InsertProductionByproductsTerminalScreen : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The id is fixed, so every database stores this screen under the same key and Down can
            // find it. GETDATE() takes the server's local time, as for the production states.
            migrationBuilder.Sql(@"
                INSERT INTO TerminalScreens (Id, Code, Name, CreatedAt, CreatedBy, UpdatedAt, UpdatedBy)
                VALUES ('6a3f1c2e-8b47-4d09-9e15-2c7d4b8a0f32', 'production_byproducts', N'Subprodutos de Produção',
                    GETDATE(), 'system', GETDATE(), 'system');
                ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DeleteData(
                table: "TerminalScreens",
                keyColumn: "Id",
                keyColumnType: "uniqueidentifier",
                keyValue: new Guid("6a3f1c2e-8b47-4d09-9e15-2c7d4b8a0f32"));
        }
    }
}
