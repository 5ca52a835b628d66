/*
 * Resets each product's DefaultSalesUOMId to its base UOMId when no non-deleted ProductUoms row
 * links that product to the current default. Down is empty, so a rollback leaves the changed
 * values in place.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations;

/// <inheritdoc />
[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
[Migration("20251222104608_BackfillDefaultSalesUOMId")]
public partial class BackfillDefaultSalesUOMId : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Rows whose default already equals UOMId, or is NULL, fail the <> test and are skipped.
        // For example, with UOMId 1, default 5 and no live ProductUoms row for 5, the default
        // becomes 1.
        migrationBuilder.Sql(@"
                UPDATE Products
                SET DefaultSalesUOMId = UOMId
                WHERE DefaultSalesUOMId <> UOMId
                  AND NOT EXISTS (
                    SELECT 1
                    FROM ProductUoms
                    WHERE ProductUoms.ProductId = Products.Id
                      AND ProductUoms.IsDeleted = 0
                      AND ProductUoms.UOMId = Products.DefaultSalesUOMId
                  );
            ");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
    }
}
