/*
 * Entity Framework Core migration that renames the LotSequences column CurrentSequence to
 * NextSequenceNumber, dropping the unique index on OrganizationId, Branch, Year and Month before
 * the rename and recreating it unchanged afterwards; Down runs the same three steps with the names
 * swapped.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations;

[DbContextAttribute(typeof(AppDbContext))]
[MigrationAttribute("20251222100405_RemoveLotSequenceCounter")]
public partial class RemoveLotSequenceCounter : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropIndex(
            name: "IX_LotSequences_OrganizationId_Branch_Year_Month",
            table: "LotSequences");

        // A rename leaves the stored numbers untouched, so existing rows keep their values under
        // the new name.
        migrationBuilder.RenameColumn(
            name: "CurrentSequence",
            table: "LotSequences",
            newName: "NextSequenceNumber");

        // Unique, so each organization, branch, year and month combination can hold at most one
        // LotSequences row.
        migrationBuilder.CreateIndex(
            name: "IX_LotSequences_OrganizationId_Branch_Year_Month",
            table: "LotSequences",
            columns: new[] { "OrganizationId", "Branch", "Year", "Month" },
            unique: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropIndex(
            name: "IX_LotSequences_OrganizationId_Branch_Year_Month",
            table: "LotSequences");

        // Restores the original column name, keeping the same order as Up.
        migrationBuilder.RenameColumn(
            name: "NextSequenceNumber",
            table: "LotSequences",
            newName: "CurrentSequence");

        migrationBuilder.CreateIndex(
            name: "IX_LotSequences_OrganizationId_Branch_Year_Month",
            table: "LotSequences",
            columns: new[] { "OrganizationId", "Branch", "Year", "Month" },
            unique: true);
    }
}
