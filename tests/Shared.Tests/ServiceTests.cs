/*
 * Runs the data services against seeded test databases and checks their queries and saves. It
 * covers product paging and filters, stock levels, counters under concurrency, document saves with
 * added and removed children, numbering and barcodes, lot and supplier saves, and several list
 * filters. Most tests start from Seed.Create and add rows through AddAsync, so the service under
 * test reads them as stored rows. The counter test uses its own SQLite file and factory instead.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Data.Services;
using static Shared.Tests.Seed;

namespace Shared.Tests;

public class ServiceTests
{
    /// <summary>
    /// Saves in its own short-lived context, so the added entities aren't tracked by any context a
    /// service opens later.
    /// </summary>
    private static async Task AddAsync(TestDb db, params object[] entities)
    {
        await using var context = db.CreateDbContext();
        context.AddRange(entities);
        await context.SaveChangesAsync();
    }

    [Fact]
    public async Task ProductsArePagedSearchedAndFiltered()
    {
        using var db = Create();
        var products = new ProductService(db);
        // Formats one page as total:names, so one string checks both the total count and the
        // page's content.
        async Task<string> Names(int page, int pageSize, string? search, ProductFilter filter)
        {
            var result = await products.GetPaginatedAsync(page, pageSize, search, filter, null);
            return $"{result.TotalItems}:{string.Join(",", result.Items.Select(p => p.Name))}";
        }

        // Three seeded products at two per page leave one on page 2, and the total still counts
        // all three.
        Assert.Equal("3:Ovo Embalado", await Names(2, 2, null, new()));
        // Search ignores case and also looks at the reference: OVO finds both egg products by
        // name, and cx9 finds the carton by CX9.
        Assert.Equal("2:Ovo Cru,Ovo Embalado", await Names(1, 10, "OVO", new()));
        Assert.Equal("1:Caixa", await Names(1, 10, "cx9", new()));
        // Both egg types are allowed, but the excluded id removes the raw egg, so exclusion
        // applies on top of the type filter.
        Assert.Equal("1:Ovo Embalado", await Names(1, 10, null, new() { ExcludedIds = [Egg], ProductTypeIds = [ProductType.RawEggId, ProductType.PackagedEggId] }));
        await AddAsync(db, Document(Receipt, DocumentStatus.FinishedId, Allocation(Carton, 4, to: Store1)), Document(Receipt, DocumentStatus.OpenId, Allocation(Egg, 4, to: Store1)));
        // Only the finished receipt gives stock. The open egg receipt counts for nothing, so only
        // the carton qualifies.
        Assert.Equal("1:Caixa", await Names(1, 10, null, new() { HasStock = true }));
    }

    [Fact]
    public async Task StockFollowsFinishedDocumentsAndTheOriginOfThoseInTransit()
    {
        using var db = Create();
        var pallet = new HandlingUnit { Id = Guid.NewGuid(), HandlingUnitIdentifier = "P1" };
        var lot = new Lot { Id = Guid.NewGuid(), Code = "L1", ProductId = Egg };
        var boxes = Allocation(Egg, 2, to: Store1);
        (boxes.UOMId, boxes.DestinationHandlingUnit, boxes.Lot) = (Box, pallet, lot);
        var moved = Allocation(Egg, 20, Store1, Store2);
        (moved.LotId, moved.OriginHandlingUnitId, moved.DestinationHandlingUnitId) = (lot.Id, pallet.Id, pallet.Id);
        var leaving = Allocation(Egg, 10, Store1, Store2);
        (leaving.LotId, leaving.OriginHandlingUnitId, leaving.DestinationHandlingUnitId) = (lot.Id, pallet.Id, pallet.Id);
        await AddAsync(db, Document(Receipt, DocumentStatus.FinishedId, boxes), Document(Transfer, DocumentStatus.FinishedId, moved),
            Document(Transfer, DocumentStatus.InTransitId, leaving), Document(Receipt, DocumentStatus.OpenId, Allocation(Egg, 5, to: Store1)));
        var inventory = new InventoryService(db);

        // 2 boxes of 30 came in; 20 moved on to store 2 and 10 are on their way there.
        var levels = await inventory.GetStockLevelsAsync(new() { ProductId = Egg });
        // Store 1 holds 60 − 20 − 10 = 30, because the in-transit 10 has left its origin without
        // yet arriving. Store 2 holds 20, and the open receipt of 5 counts nowhere.
        Assert.Equal(["Armazém 1 30 P1 L1 Ovo Cru", "Armazém 2 20 P1 L1 Ovo Cru"],
            levels.Select(l => $"{l.Location.Name} {l.Quantity:0} {l.HandlingUnit!.HandlingUnitIdentifier} {l.Lot!.Code} {l.Product.Name}").Order());
        // The location and handling unit filters combine, leaving just the one row of 20.
        Assert.Equal(20, Assert.Single(await inventory.GetStockLevelsAsync(new() { LocationId = Store2, HandlingUnitId = pallet.Id })).Quantity);
        // Per-product totals: 30 + 20 = 50 for the egg. The packaged egg has no stock and gets no
        // entry at all.
        Assert.Equal(new Dictionary<Guid, decimal> { [Egg] = 50 }, await inventory.GetCurrentStockForProductsAsync([Egg, Packed], new()));
    }

    /// <summary>Holds each save back, so parallel callers read the same counter before either writes.</summary>
    private sealed class SlowSaves : SaveChangesInterceptor
    {
        /// <summary>
        /// A 5 ms wait before each save widens the gap between reading a counter and writing it
        /// back.
        /// </summary>
        public override async ValueTask<InterceptionResult<int>> SavingChangesAsync(DbContextEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
        {
            await Task.Delay(5, cancellationToken);
            return result;
        }
    }

    /// <summary>
    /// Each call opens a new context on the same options, so parallel callers get their own
    /// connections to one database file.
    /// </summary>
    private sealed class FileDb(DbContextOptions<AppDbContext> options) : IDbContextFactory<AppDbContext>
    {
        public AppDbContext CreateDbContext() => new(options);
    }

    [Fact]
    public async Task CountersNeverRepeatUnderConcurrentCalls()
    {
        // A file database, so every context sees the same data across separate connections.
        var path = Path.Combine(Path.GetTempPath(), $"counters-{Guid.NewGuid()}.db");
        try
        {
            var factory = new FileDb(new DbContextOptionsBuilder<AppDbContext>().UseSqlite($"Data Source={path}").AddInterceptors(new SlowSaves()).Options);
            await factory.CreateDbContext().Database.EnsureCreatedAsync();
            var counters = new SequenceCounterService(factory);

            // 8 tasks making 5 allocations each, 40 in all, every one with the same arguments.
            var numbers = await Task.WhenAll(Enumerable.Range(0, 8).Select(_ => Task.Run(async () =>
            {
                var mine = new List<long>();
                for (var i = 0; i < 5; i++)
                {
                    mine.Add(await counters.AllocateNextSsccNumberAsync("5601234", 0));
                }
                return mine;
            })));

            // Sorted, the numbers must be exactly 1 to 40: no repeats and no gaps.
            Assert.Equal(Enumerable.Range(1, 40).Select(n => (long)n), numbers.SelectMany(n => n).Order());
            // A different second argument has its own count, starting at 1.
            Assert.Equal(1, await counters.AllocateNextSsccNumberAsync("5601234", 1));
            // LPN numbers are counted apart from SSCC numbers and start at 1 here.
            Assert.Equal(1, await counters.AllocateNextLpnNumberAsync(new() { Id = SeriesId }, new() { Id = Store1 }, DateTime.Today));
        }
        finally
        {
            // Clearing the pools closes the pooled connections still holding the file, so the
            // delete can go through.
            SqliteConnection.ClearAllPools();
            File.Delete(path);
        }
    }

    [Fact]
    public async Task SaveAddsChangesAndRemovesLinesAndAllocations()
    {
        using var db = Create();
        var documents = new DocumentService(db);
        // The first line gets a second allocation of 5, so three allocations are saved across two
        // lines.
        var original = Document(Receipt, DocumentStatus.OpenId, Allocation(Egg, 1, to: Store1), Allocation(Packed, 2, to: Store1));
        original.DocumentLines[0].DocumentLineAllocations.Add(Allocation(Egg, 5, to: Store1));
        var saved = await documents.SaveDocumentAsync(original);
        string[] includes = ["DocumentType", "DocumentLines.DocumentLineAllocations"];
        var document = await documents.FindByIdAsync(saved.Id!.Value, includes);
        // The test treats the first loaded line as kept and the second as dropped.
        var (kept, dropped) = (document.DocumentLines[0], document.DocumentLines[1]);

        // The pages set navigations and may leave foreign keys stale; referenced rows are never written.
        kept.Product = new Product { Id = Carton, Name = "Alterado" };
        document.DocumentType.Code = "XX";
        kept.DocumentLineAllocations[0].Quantity = 7;
        kept.DocumentLineAllocations.RemoveAt(1);
        kept.DocumentLineAllocations.Add(Allocation(Carton, 3, to: Store2));
        document.DocumentLines.Remove(dropped);
        document.DocumentLines.Add(new DocumentLine { ProductId = Packed, DocumentLineAllocations = [Allocation(Packed, 9, to: Store2)] });
        // One save must update the edited allocation, delete the removed line and allocation, and
        // insert the new line and allocations.
        await documents.SaveDocumentAsync(document);

        var reloaded = await documents.FindByBarcodeAsync(saved.Barcode, [.. includes, "DocumentLines.Product"]);
        // Line numbers are renumbered to 1 and 2 after the removal. The kept line holds
        // allocations 7 and 3, and the new line holds 9.
        Assert.Equal(["1 Caixa 7,3", "2 Ovo Embalado 9"], reloaded!.DocumentLines.Select(l => $"{l.LineNumber} {l.Product!.Name} {string.Join(",", l.DocumentLineAllocations.Select(a => a.Quantity.ToString("0")))}"));
        Assert.Equal("RE", reloaded.DocumentType.Code);
        await using var context = db.CreateDbContext();
        // Three allocations remain in the table, so the removed ones were deleted, not just
        // unlinked.
        Assert.Equal(3, await context.DocumentLineAllocations.CountAsync());
    }

    [Fact]
    public async Task NewDocumentsGetTheNextNumberAndABarcodeOfTypeAndSeries()
    {
        using var db = Create();
        var documents = new DocumentService(db);
        // The navigation says receipt while the foreign key says transfer. The expected barcode
        // follows the navigation.
        var receipt = Document(Receipt, DocumentStatus.OpenId);
        receipt.DocumentType = new DocumentType { Id = Receipt, Code = "RE" };
        receipt.DocumentTypeId = Transfer;

        // A barcode is type code plus series code, a dash, and the number padded to five digits.
        // Each type and series pair counts on its own, so the first transfer is 00001 again.
        Assert.Equal("RES1-00001", (await documents.SaveDocumentAsync(receipt)).Barcode);
        Assert.Equal("RES1-00002", (await documents.SaveDocumentAsync(Document(Receipt, DocumentStatus.OpenId))).Barcode);
        Assert.Equal("GTS1-00001", (await documents.SaveDocumentAsync(Document(Transfer, DocumentStatus.OpenId))).Barcode);
    }

    [Fact]
    public async Task SaveInsertsNewLotsWithCodesAndUnitsAndWritesTheEditedFieldsOfStoredLots()
    {
        using var db = Create();
        // A stored lot that the third allocation edits through its id.
        var stored = new Lot { Id = Guid.NewGuid(), Code = "OLD", ProductId = Egg };
        await AddAsync(db, stored);
        var series = new Series { Id = SeriesId, Code = "S1" };
        var allocations = new[] { Allocation(Egg, 1), Allocation(Egg, 2), Allocation(Egg, 3) };
        // New lots without a code get one built from the series code, the document's two-digit
        // year and month, and a four-digit count, giving S125030001 and S125030002. This lot's
        // product is given only as a stub navigation, yet the saved lot must still belong to the
        // egg.
        allocations[0].Lot = new Lot { Series = series, Product = new Product { Id = Egg }, SupplierLotCode = "F1" };
        allocations[1].Lot = new Lot { Series = series, ProductId = Egg };
        // For the stored lot, the supplier and producer codes are written, but its code stays OLD.
        allocations[2].Lot = new Lot { Id = stored.Id, Code = "NEW", SupplierLotCode = "F3", EggProducerCode = "0PT1" };
        // A new handling unit on the allocation is inserted and linked to it.
        allocations[2].DestinationHandlingUnit = new HandlingUnit { HandlingUnitIdentifier = "P9" };

        await new DocumentService(db).SaveDocumentAsync(Document(Receipt, DocumentStatus.OpenId, allocations));

        await using var context = db.CreateDbContext();
        // Empty fields show up as spaces in the formatted rows.
        Assert.Equal(["OLD F3 0PT1", "S125030001 F1 ", "S125030002  "], context.Lots.Where(l => l.ProductId == Egg).AsEnumerable().Select(l => $"{l.Code} {l.SupplierLotCode} {l.EggProducerCode}").Order());
        Assert.Equal("P9", context.DocumentLineAllocations.Include(a => a.DestinationHandlingUnit).Single(a => a.LotId == stored.Id).DestinationHandlingUnit!.HandlingUnitIdentifier);
    }

    [Fact]
    public async Task SupplierUpdateAddsItsNewLayingHouses()
    {
        using var db = Create();
        var id = Guid.NewGuid();
        await AddAsync(db, new Supplier { Id = id, Name = "Quinta", SupplierLayingHouses = [new() { EggProducerCode = "0PT1" }] });
        var suppliers = new SupplierService(db);
        var supplier = await suppliers.FindByIdAsync(id, ["SupplierLayingHouses"]);

        supplier.Name = "Quinta Nova";
        // The new laying house must be inserted on update, and the existing one kept.
        supplier.SupplierLayingHouses.Add(new() { SupplierId = id, EggProducerCode = "0PT2" });
        await suppliers.UpdateAsync(supplier);

        supplier = await suppliers.FindByIdAsync(id, ["SupplierLayingHouses"]);
        Assert.Equal("Quinta Nova 0PT1,0PT2", $"{supplier.Name} {string.Join(",", supplier.SupplierLayingHouses.Select(h => h.EggProducerCode).Order())}");
    }

    /// <summary>
    /// A code matches a lot's Code or its SupplierLotCode, only within the product. F1 also matches
    /// the packaged egg's lot but isn't counted twice, and L2 belongs only to that other product.
    /// </summary>
    [Theory]
    [InlineData("L1", 1)]
    [InlineData("F1", 1)]
    [InlineData("L2", 0)]
    public async Task LotsAreFoundByTheirCodeOrTheirSupplierLotCode(string code, int found)
    {
        using var db = Create();
        await AddAsync(db, new Lot { Code = "L1", SupplierLotCode = "F1", ProductId = Egg }, new Lot { Code = "L2", SupplierLotCode = "F1", ProductId = Packed });

        Assert.Equal(found, (await new LotService(db).GetAllAsync(new() { ProductId = Egg, Code = code })).Count);
    }

    [Fact]
    public async Task PendingOrdersAreTheConfirmedCustomerOrders()
    {
        using var db = Create();
        Customer waiting = new() { Id = Guid.NewGuid(), Name = "Ana" }, served = new() { Id = Guid.NewGuid(), Name = "Bruno" };
        // Only the confirmed EC document leaves its customer waiting; the finished one does not.
        var (confirmed, shipped) = (Document(DocumentType.ECId, DocumentStatus.ConfirmedId), Document(DocumentType.ECId, DocumentStatus.FinishedId));
        (confirmed.CustomerId, shipped.CustomerId) = (waiting.Id, served.Id);
        await AddAsync(db, waiting, served, confirmed, shipped);

        // With the fourth argument true, only the customer with a confirmed order is listed.
        Assert.Equal("Ana", Assert.Single((await new CustomerService(db).GetPaginatedAsync(1, 10, null, true, null)).Items).Name);
        var filter = new DocumentFilter { DocumentTypeId = DocumentType.ECId, DocumentStatusIds = [DocumentStatus.ConfirmedId] };
        Assert.Equal(confirmed.Id, Assert.Single(await new DocumentService(db).GetAllAsync(filter, [])).Id);
        // Adding the other customer's id leaves nothing, since that customer's only document is
        // finished.
        filter.CustomerId = served.Id;
        Assert.Empty(await new DocumentService(db).GetAllAsync(filter, []));
    }

    [Fact]
    public async Task LocationsWithStockAreListedWithTheirParent()
    {
        using var db = Create();
        // A root location that holds stock, so its parent name comes out empty.
        await AddAsync(db, new Location { Name = "Cais", HasStock = true });
        var locations = new LocationService(db);

        // Only stock-holding locations are listed, so the site itself is left out. The Parent
        // include fills in the parent names.
        Assert.Equal(["Armazém 1 Sede", "Armazém 2 Sede", "Cais "], (await locations.GetAllAsync(new() { HasStock = true }, ["Parent"])).Select(l => $"{l.Name} {l.Parent?.Name}"));
        // The site's two stores are its only children.
        Assert.Equal(2, (await locations.GetAllAsync(new() { ParentId = Site }, [])).Count);
    }
}
