/*
 * Adds a nullable uniqueidentifier column named BOMId to the DocumentLines table for AppDbContext,
 * and removes that column again when the migration is rolled back.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations;

[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
[Microsoft.EntityFrameworkCore.Migrations.Migration("20251127064842_AddBOMIdToDocumentLine")]
public partial class AddBOMIdToDocumentLine : Migration
{
    public AddBOMIdToDocumentLine()
    {
    }

    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Nullable: only lines made from a bill of materials name one.
        migrationBuilder.AddColumn<Guid>(
            name: "BOMId",
            table: "DocumentLines",
            type: "uniqueidentifier",
            nullable: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rolling back deletes the column together with every BOM id stored in it since Up ran, so
        // those values cannot be recovered.
        migrationBuilder.DropColumn(
            name: "BOMId",
            table: "DocumentLines");
    }
}
