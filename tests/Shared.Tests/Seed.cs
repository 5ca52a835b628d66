/*
 * Builds the common test dataset in a new TestDb and offers builders for documents and allocations
 * over it. The ids are static, random once per process, so tests refer to seeded rows through
 * these fields. Document and Allocation only build objects, and the caller saves them.
 */
using Shared.Data.Entities;
using Shared.Data.ValueObjects;

namespace Shared.Tests;

/// <summary>A small warehouse: two stores under one site, an egg product counted in units or boxes of 30, and two more products.</summary>
internal static class Seed
{
    /// <summary>
    /// Each Create call seeds a new TestDb with these same ids.
    /// </summary>
    public static readonly Guid Unit = Guid.NewGuid(), Box = Guid.NewGuid(), SeriesId = Guid.NewGuid(), Site = Guid.NewGuid(), Store1 = Guid.NewGuid(), Store2 = Guid.NewGuid(),
        Receipt = Guid.NewGuid(), Transfer = Guid.NewGuid(), Egg = Guid.NewGuid(), Packed = Guid.NewGuid(), Carton = Guid.NewGuid();

    public static TestDb Create()
    {
        var db = new TestDb();
        using var context = db.CreateDbContext();
        // The site holds no stock itself; the two stores under it do. Location and stock tests
        // depend on this split.
        context.AddRange(
            new UOM { Id = Unit, Code = "un" }, new UOM { Id = Box, Code = "cx" },
            new Series { Id = SeriesId, Code = "S1" },
            new Location { Id = Site, Name = "Sede" },
            new Location { Id = Store1, Name = "Armazém 1", ParentId = Site, HasStock = true },
            new Location { Id = Store2, Name = "Armazém 2", ParentId = Site, HasStock = true },
            new DocumentType { Id = Receipt, Code = "RE", OperationType = OperationType.Incoming },
            new DocumentType { Id = Transfer, Code = "GT", OperationType = OperationType.Internal },
            new Product { Id = Egg, Reference = "OVA", Name = "Ovo Cru", ProductTypeId = ProductType.RawEggId, UOMId = Unit, ProductUoms = [new() { UOMId = Box, Factor = 30 }] },
            new Product { Id = Packed, Reference = "EMB1", Name = "Ovo Embalado", ProductTypeId = ProductType.PackagedEggId, UOMId = Unit },
            new Product { Id = Carton, Reference = "CX9", Name = "Caixa", UOMId = Unit });
        // Saved before returning, so the rows are there for every later context. Only the context
        // is disposed; the TestDb goes back to the caller.
        context.SaveChanges();
        return db;
    }

    /// <summary>A document of the given type and status, with one line per allocation.</summary>
    public static Document Document(Guid typeId, Guid statusId, params DocumentLineAllocation[] allocations) => new()
    {
        Barcode = $"{Guid.NewGuid()}", DocumentTypeId = typeId, DocumentStatusId = statusId, SeriesId = SeriesId, Date = new DateTime(2025, 3, 10),
        DocumentLines = allocations.Select(a => new DocumentLine { ProductId = a.ProductId, Quantity = a.Quantity, DocumentLineAllocations = [a] }).ToList(),
    };

    /// <summary>
    /// Quantities are in the base unit unless a test changes UOMId. from and to are origin and
    /// destination: receipts pass only to, transfers pass both.
    /// </summary>
    public static DocumentLineAllocation Allocation(Guid productId, decimal quantity, Guid? from = null, Guid? to = null) =>
        new() { ProductId = productId, Quantity = quantity, UOMId = Unit, OriginLocationId = from, DestinationLocationId = to };
}
