using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;
#nullable disable

namespace Migrations.SqlServer.Data.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20251104100649_RenameCodeFromPurchasedToCustomInLotType")]
public partial class RenameCodeFromPurchasedToCustomInLotType : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The row is matched by its fixed Id, not by its current code, so only this one lot type
        // changes.
        // No model comes with these migrations, so the column types are given here; without them
        // EF cannot write the SQL.
        migrationBuilder.UpdateData(
            table: "LotTypes",
            keyColumns: new[] { "Id" },
            keyColumnTypes: new[] { "uniqueidentifier" },
            keyValues: new object[] { new Guid("d9128417-bef5-4499-96eb-c0cb86203782") },
            columns: new[] { "Code" },
            columnTypes: new[] { "nvarchar(max)" },
            values: new object[] { "custom" });
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rollback writes "purchased" regardless of the row's current code.
        migrationBuilder.UpdateData(
            table: "LotTypes",
            keyColumns: new[] { "Id" },
            keyColumnTypes: new[] { "uniqueidentifier" },
            keyValues: new object[] { new Guid("d9128417-bef5-4499-96eb-c0cb86203782") },
            columns: new[] { "Code" },
            columnTypes: new[] { "nvarchar(max)" },
            values: new object[] { "purchased" });
    }
}
