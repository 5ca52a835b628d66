/*
 * Creates a fresh test database and checks the rows its schema comes with. It covers all document
 * status codes and the type, lot, product and stock tracking rows reached through ids and
 * constants on the entity classes. It also checks two table names.
 */
using Microsoft.EntityFrameworkCore;
using Shared.Data.Entities;

namespace Shared.Tests;

public class SchemaTests
{
    [Fact]
    public async Task SchemaIsCreatedWithTheFixedRows()
    {
        using var db = new TestDb();
        await using var context = db.CreateDbContext();

        var statusCodes = await context.DocumentStatuses.Select(s => s.Code).ToListAsync();
        // Sorted before comparing, so row order doesn't matter; exactly these six statuses exist.
        Assert.Equal(["canceled", "confirmed", "draft", "finished", "in_transit", "open"], statusCodes.Order());
        Assert.Equal("confirmed", (await context.DocumentStatuses.FindAsync(DocumentStatus.ConfirmedId))!.Code);
        Assert.Equal("EC", (await context.DocumentTypes.FindAsync(DocumentType.ECId))!.Code);
        Assert.True(await context.HandlingUnitTypes.AnyAsync(t => t.Code == HandlingUnitType.PalletCode));
        Assert.Equal("custom", (await context.LotTypes.FindAsync(LotType.CustomId))!.Code);
        Assert.True(await context.LotTypes.AnyAsync(t => t.Code == "rawegg"));
        Assert.Equal("packagedegg", (await context.ProductTypes.FindAsync(ProductType.PackagedEggId))!.Code);
        Assert.True(await context.ProductTypes.AnyAsync(t => t.Code == "rawegg"));
        Assert.True(await context.StockTrackingTypes.AnyAsync(t => t.Code == "lot"));
        // Table names follow the migrations.
        Assert.Equal("UOM", context.Model.FindEntityType(typeof(UOM))!.GetTableName());
        Assert.Equal("HandlingUnits", context.Model.FindEntityType(typeof(HandlingUnit))!.GetTableName());
    }
}
