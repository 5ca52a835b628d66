using Microsoft.EntityFrameworkCore;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Data.Models;
using Shared.Interfaces;

namespace Shared.Data.Services;

/// <summary>
/// Stock follows from the allocations of finished documents: in at the destination location on
/// the destination pallet, out of the origin location from the origin pallet. Documents in
/// transit have left their origin but not reached their destination yet, so only their origin
/// side counts. Quantities are in the product's base unit.
/// </summary>
public class InventoryService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IInventoryService
{
    internal record Key(Guid LocationId, Guid ProductId, Guid? ProductPackagingId, Guid? LotId, Guid? HandlingUnitId);

    public async Task<List<StockLevel>> GetStockLevelsAsync(InventoryFilter filter)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var levels = (await GetLevelsAsync(context, filter, null)).Where(l => l.Value > 0).ToList();
        var locations = await LoadAsync(context.Locations, levels.Select(l => (Guid?)l.Key.LocationId));
        var products = await LoadAsync(context.Products.Include(p => p.ProductType).Include(p => p.StockTrackingType).Include(p => p.UOM)
            .Include(p => p.ProductPackagings).Include(p => p.ProductUoms!).ThenInclude(pu => pu.UOM), levels.Select(l => (Guid?)l.Key.ProductId));
        var packagings = await LoadAsync(context.ProductPackagings, levels.Select(l => l.Key.ProductPackagingId));
        var lots = await LoadAsync(context.Lots, levels.Select(l => l.Key.LotId));
        var handlingUnits = await LoadAsync(context.HandlingUnits.Include(h => h.PackSpec), levels.Select(l => l.Key.HandlingUnitId));
        return levels.Select(l => new StockLevel
        {
            Location = locations[l.Key.LocationId],
            Product = products[l.Key.ProductId],
            ProductPackaging = packagings.GetValueOrDefault(l.Key.ProductPackagingId ?? Guid.Empty),
            Lot = lots.GetValueOrDefault(l.Key.LotId ?? Guid.Empty),
            HandlingUnit = handlingUnits.GetValueOrDefault(l.Key.HandlingUnitId ?? Guid.Empty),
            Quantity = l.Value,
        }).ToList();
    }

    public async Task<Dictionary<Guid, decimal>> GetCurrentStockForProductsAsync(List<Guid> productIds, InventoryFilter filter)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        return Totals(await GetLevelsAsync(context, filter, productIds));
    }

    /// <summary>The products whose stock adds up to more than zero, with that total.</summary>
    internal static Dictionary<Guid, decimal> Totals(Dictionary<Key, decimal> levels) =>
        levels.GroupBy(l => l.Key.ProductId).Select(g => (g.Key, Total: g.Sum(l => l.Value))).Where(t => t.Total > 0).ToDictionary();

    /// <summary>
    /// Every level that matches the filter, zero and negative ones included. The sums are made in
    /// memory because SQLite cannot sum decimals.
    /// </summary>
    internal static async Task<Dictionary<Key, decimal>> GetLevelsAsync(AppDbContext context, InventoryFilter filter, List<Guid>? productIds)
    {
        var rows = await (
            from d in context.Documents
            join l in context.DocumentLines on d.Id equals l.DocumentId
            join a in context.DocumentLineAllocations on l.Id equals a.DocumentLineId
            where (d.DocumentStatus.Code == "finished" || d.DocumentStatus.Code == "in_transit") && a.ProductId != null
                && (filter.ProductId == null || a.ProductId == filter.ProductId) && (productIds == null || productIds.Contains(a.ProductId.Value))
            select new { Finished = d.DocumentStatus.Code == "finished", l.ProductPackagingId, Allocation = a }).ToListAsync();
        var rowProductIds = rows.Select(r => r.Allocation.ProductId).Distinct().ToList();
        var productUoms = await context.ProductUoms.Where(pu => rowProductIds.Contains(pu.ProductId)).ToListAsync();
        return rows.SelectMany(r =>
        {
            var a = r.Allocation;
            // A unit the product does not list is taken as its base unit.
            var quantity = a.Quantity * (productUoms.FirstOrDefault(pu => pu.ProductId == a.ProductId && pu.UOMId == a.UOMId)?.Factor ?? 1);
            Key? Side(Guid? locationId, Guid? handlingUnitId) => locationId == null ? null : new(locationId.Value, a.ProductId!.Value, r.ProductPackagingId, a.LotId, handlingUnitId);
            return new[] { (Key: r.Finished ? Side(a.DestinationLocationId, a.DestinationHandlingUnitId) : null, Quantity: quantity), (Key: Side(a.OriginLocationId, a.OriginHandlingUnitId), Quantity: -quantity) };
        })
            .Where(m => m.Key != null && (filter.LocationId == null || m.Key.LocationId == filter.LocationId) && (filter.HandlingUnitId == null || m.Key.HandlingUnitId == filter.HandlingUnitId))
            .GroupBy(m => m.Key!).ToDictionary(g => g.Key, g => g.Sum(m => m.Quantity));
    }

    private static async Task<Dictionary<Guid, T>> LoadAsync<T>(IQueryable<T> query, IEnumerable<Guid?> ids) where T : Entity
    {
        var wanted = ids.Where(id => id != null).Distinct().ToList();
        return await query.Where(e => wanted.Contains(e.Id)).ToDictionaryAsync(e => e.Id!.Value);
    }
}
