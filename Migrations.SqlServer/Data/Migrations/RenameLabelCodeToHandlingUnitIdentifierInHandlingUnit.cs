/*
 * Renames the LabelCode column of the HandlingUnits table to HandlingUnitIdentifier when the
 * migration is applied, and back when it is reverted, for the AppDbContext model.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;
using EfInfra = Microsoft.EntityFrameworkCore.Infrastructure;

namespace Migrations.SqlServer.Data.Migrations;

[EfInfra.DbContext(typeof(AppDbContext))]
[Migration("20251016145001_RenameLabelCodeToHandlingUnitIdentifierInHandlingUnit")]
public partial class RenameLabelCodeToHandlingUnitIdentifierInHandlingUnit : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // A rename keeps the column's existing values, unlike dropping and re-adding the column.
        migrationBuilder.RenameColumn("LabelCode", "HandlingUnits", "HandlingUnitIdentifier");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Arguments follow the same order as in Up (current name, table, new name), so this swaps
        // the names back.
        migrationBuilder.RenameColumn("HandlingUnitIdentifier", "HandlingUnits", "LabelCode");
    }
}
