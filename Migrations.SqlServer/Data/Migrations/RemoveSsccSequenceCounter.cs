using Microsoft.EntityFrameworkCore.Infrastructure;
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace Migrations.SqlServer.Data.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20251229113210_RemoveSsccSequenceCounter")]
public partial class RemoveSsccSequenceCounter : Microsoft.EntityFrameworkCore.Migrations.Migration
{
    /// <summary>
    /// EF Core creates migrations by reflection, so keep this parameterless.
    /// </summary>
    public RemoveSsccSequenceCounter()
    {
    }

    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // SSCC numbers are now counted in SequenceCounters, so this table has no further use. Its
        // counters are dropped with it.
        migrationBuilder.DropTable(name: "SsccSequenceCounters");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The table comes back empty: the dropped counters are not recovered.
        migrationBuilder.CreateTable(
            name: "SsccSequenceCounters",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                GS1Prefix = table.Column<string>(type: "nvarchar(max)", nullable: false),
                ExtensionDigit = table.Column<int>(type: "int", nullable: false),
                LastValue = table.Column<long>(type: "bigint", nullable: false),
                ConcurrencyVersion = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_SsccSequenceCounters", x => x.Id));
    }
}
