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
        migrationBuilder.UpdateData(
            table: "LotTypes",
            keyColumn: "Id",
            keyValue: new Guid("d9128417-bef5-4499-96eb-c0cb86203782"),
            column: "Code",
            value: "custom");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rollback writes "purchased" regardless of the row's current code.
        migrationBuilder.UpdateData(
            table: "LotTypes",
            keyColumn: "Id",
            keyValue: new Guid("d9128417-bef5-4499-96eb-c0cb86203782"),
            column: "Code",
            value: "purchased");
    }
}
