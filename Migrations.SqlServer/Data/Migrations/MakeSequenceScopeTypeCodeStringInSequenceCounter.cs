#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20251021172728_MakeSequenceScopeTypeCodeStringInSequenceCounter")]
public partial class MakeSequenceScopeTypeCodeStringInSequenceCounter : Migration
{
    /// <summary>
    /// EF Core creates migrations through reflection, so this public parameterless constructor must
    /// stay.
    /// </summary>
    public MakeSequenceScopeTypeCodeStringInSequenceCounter() { }

    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // SQL Server will not alter a column an index uses, so the unique index goes first and is
        // rebuilt afterwards. nvarchar(450) is the widest type an index key accepts.
        migrationBuilder.DropIndex(
            name: "IX_SequenceCounters_SequenceScopeTypeCode_ScopeKey",
            table: "SequenceCounters");

        // Stored numbers convert to their digits, so existing counters keep their scope.
        migrationBuilder.AlterColumn<string>(
            name: "SequenceScopeTypeCode",
            table: "SequenceCounters",
            type: "nvarchar(450)",
            nullable: false,
            oldClrType: typeof(int),
            oldType: "int");

        migrationBuilder.CreateIndex(
            name: "IX_SequenceCounters_SequenceScopeTypeCode_ScopeKey",
            table: "SequenceCounters",
            columns: new[] { "SequenceScopeTypeCode", "ScopeKey" },
            unique: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropIndex(
            name: "IX_SequenceCounters_SequenceScopeTypeCode_ScopeKey",
            table: "SequenceCounters");

        // Fails if a counter holds a code that is not a number.
        migrationBuilder.AlterColumn<int>(
            name: "SequenceScopeTypeCode",
            table: "SequenceCounters",
            type: "int",
            nullable: false,
            oldClrType: typeof(string),
            oldType: "nvarchar(450)");

        migrationBuilder.CreateIndex(
            name: "IX_SequenceCounters_SequenceScopeTypeCode_ScopeKey",
            table: "SequenceCounters",
            columns: new[] { "SequenceScopeTypeCode", "ScopeKey" },
            unique: true);
    }
}
