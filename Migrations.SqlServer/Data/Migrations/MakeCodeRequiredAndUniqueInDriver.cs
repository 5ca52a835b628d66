/*
 * An Entity Framework Core migration that adds a filtered unique index on the Code column of
 * Drivers in Up and drops that same index in Down.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
    [Migration("20251107122842_MakeCodeRequiredAndUniqueInDriver")]
    public partial class MakeCodeRequiredAndUniqueInDriver : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The filter limits uniqueness to rows where IsDeleted is 0, so a row marked deleted
            // can keep a Code that a live row also uses.
            migrationBuilder.CreateIndex(
                name: "IX_Drivers_Code",
                table: "Drivers",
                column: "Code",
                unique: true,
                filter: "IsDeleted = 0"
            );
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index name and table here must match those in Up for the rollback to find and
            // remove the index.
            migrationBuilder.DropIndex(name: "IX_Drivers_Code", table: "Drivers");
        }
    }
}
