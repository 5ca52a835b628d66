/*
 * EF Core data migration that resets each product's default purchase unit to its base unit when
 * that default has no active ProductUoms row for the product; Down leaves the data as it is.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(Shared.Data.DbContexts.AppDbContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20251222102906_BackfillDefaultPurchaseUOMId")]
    public partial class BackfillDefaultPurchaseUOMId : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Example: UOMId 3 with DefaultPurchaseUOMId 7 and no ProductUoms row (ProductId,
            // UOMId 7, IsDeleted 0) becomes 3; a soft-deleted row for 7 does not count. Rows
            // already equal are skipped, and under SQL comparison rules a NULL on either side
            // never matches <>, so those rows stay unchanged.
            migrationBuilder.Sql(@"
                UPDATE Products
                SET DefaultPurchaseUOMId = UOMId
                WHERE DefaultPurchaseUOMId <> UOMId
                  AND NOT EXISTS (
                    SELECT 1
                    FROM ProductUoms
                    WHERE ProductUoms.ProductId = Products.Id
                      AND ProductUoms.IsDeleted = 0
                      AND ProductUoms.UOMId = Products.DefaultPurchaseUOMId
                  );
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No reliable reverse operation for this data migration
        }
    }
}
