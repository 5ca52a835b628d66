/*
 * Renames the Version column to ConcurrencyVersion in the SsccSequenceCounters and
 * LotSequenceCounters tables, and Down renames both back so the schema returns to its earlier
 * shape.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations;

/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20251016160106_RenameVersionToConcurrencyVersionInSsccSequenceCounterAndLotSequenceCounter")]
public partial class RenameVersionToConcurrencyVersionInSsccSequenceCounterAndLotSequenceCounter : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // A rename keeps the values already stored in each row, unlike dropping the column and
        // adding a new one.
        migrationBuilder.RenameColumn(
            name: "Version",
            table: "SsccSequenceCounters",
            newName: "ConcurrencyVersion");

        // Each table gets its own rename, and neither step depends on the other.
        migrationBuilder.RenameColumn(
            name: "Version",
            table: "LotSequenceCounters",
            newName: "ConcurrencyVersion");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Down starts from ConcurrencyVersion because Up has already applied that name.
        migrationBuilder.RenameColumn(
            name: "ConcurrencyVersion",
            table: "SsccSequenceCounters",
            newName: "Version");

        // Restores the lot counter table's column name to match the reverted SSCC table.
        migrationBuilder.RenameColumn(
            name: "ConcurrencyVersion",
            table: "LotSequenceCounters",
            newName: "Version");
    }
}
