/*
 * Entity Framework context for every table. When built with an event store, SaveChangesAsync
 * records which entities are added, modified or deleted, saves, then publishes one
 * EntitiesChangedEvent per entity type with their ids. Model setup deletes document lines and
 * allocations along with their parent, adds unique indexes, and makes the sequence counter's
 * version a concurrency token. It also seeds rows whose ids the entity classes fix as constants,
 * and every decimal is stored with precision 18 and scale 6.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Shared.Data.Entities;
using Shared.Data.ValueObjects;
using Shared.Events;
using Shared.Events.Interfaces;

namespace Shared.Data.DbContexts;

public class AppDbContext(DbContextOptions<AppDbContext> options) : DbContext(options)
{
    /// <summary>
    /// Null when the options-only constructor was used; the change list is then empty, so saves
    /// publish nothing.
    /// </summary>
    private readonly IEntityEventStore? _entityEventStore;

    /// <summary>
    /// A context whose saves publish <see cref="EntitiesChangedEvent{TEntity}"/>. Marked so that
    /// dependency injection picks it over the options-only one.
    /// </summary>
    [ActivatorUtilitiesConstructor]
    public AppDbContext(DbContextOptions<AppDbContext> options, IEntityEventStore entityEventStore) : this(options) =>
        _entityEventStore = entityEventStore;

    public DbSet<Document> Documents => Set<Document>();
    public DbSet<DocumentLine> DocumentLines => Set<DocumentLine>();
    public DbSet<DocumentLineAllocation> DocumentLineAllocations => Set<DocumentLineAllocation>();
    public DbSet<DocumentType> DocumentTypes => Set<DocumentType>();
    public DbSet<DocumentStatus> DocumentStatuses => Set<DocumentStatus>();
    public DbSet<Series> Series => Set<Series>();
    public DbSet<Product> Products => Set<Product>();
    public DbSet<ProductType> ProductTypes => Set<ProductType>();
    public DbSet<ProductPackaging> ProductPackagings => Set<ProductPackaging>();
    public DbSet<ProductUom> ProductUoms => Set<ProductUom>();
    public DbSet<StockTrackingType> StockTrackingTypes => Set<StockTrackingType>();
    public DbSet<UOM> UOM => Set<UOM>();
    public DbSet<Lot> Lots => Set<Lot>();
    public DbSet<LotType> LotTypes => Set<LotType>();
    public DbSet<HandlingUnit> HandlingUnits => Set<HandlingUnit>();
    public DbSet<HandlingUnitType> HandlingUnitTypes => Set<HandlingUnitType>();
    public DbSet<PackSpec> PackSpecs => Set<PackSpec>();
    public DbSet<PackSpecLevel> PackSpecLevels => Set<PackSpecLevel>();
    public DbSet<PackSpecMaterial> PackSpecMaterials => Set<PackSpecMaterial>();
    public DbSet<PackSpecProduct> PackSpecProducts => Set<PackSpecProduct>();
    public DbSet<Terminal> Terminals => Set<Terminal>();
    public DbSet<Location> Locations => Set<Location>();
    public DbSet<Customer> Customers => Set<Customer>();
    public DbSet<CustomerAddress> CustomerAddresses => Set<CustomerAddress>();
    public DbSet<Supplier> Suppliers => Set<Supplier>();
    public DbSet<SupplierProductType> SupplierProductTypes => Set<SupplierProductType>();
    public DbSet<SupplierLayingHouse> SupplierLayingHouses => Set<SupplierLayingHouse>();
    public DbSet<Company> Companies => Set<Company>();
    public DbSet<Carrier> Carriers => Set<Carrier>();
    public DbSet<Driver> Drivers => Set<Driver>();
    public DbSet<Vehicle> Vehicles => Set<Vehicle>();
    public DbSet<User> Users => Set<User>();
    public DbSet<SequenceCounter> SequenceCounters => Set<SequenceCounter>();

    /// <summary>
    /// EF Core's SaveChangesAsync(CancellationToken) routes through this overload. The synchronous
    /// SaveChanges is not overridden and publishes no events.
    /// </summary>
    public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        // Taken before saving: afterwards deleted entries are detached and the rest unchanged.
        var changed = _entityEventStore == null ? [] : ChangeTracker.Entries<Entity>()
            .Where(e => e.State is EntityState.Added or EntityState.Modified or EntityState.Deleted)
            .Select(e => e.Entity).ToList();
        // If the save throws, the exception leaves before the loop, so no event is published for a
        // failed save.
        var result = await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        // PublishChanged is generic in the entity type, which is known only at run time, so it is
        // closed over each group's type by reflection.
        var publish = typeof(AppDbContext).GetMethod(nameof(PublishChanged), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;
        // Grouped by runtime type. For example, two added DocumentLines and one modified Document
        // give two events: one with two ids and one with one.
        foreach (var group in changed.GroupBy(e => e.GetType()))
            publish.MakeGenericMethod(group.Key).Invoke(null, [_entityEventStore, group]);
        return result;
    }

    /// <summary>
    /// Builds one event for the type, with the ids in the order the change tracker listed the
    /// entities.
    /// </summary>
    private static void PublishChanged<TEntity>(IEntityEventStore store, IEnumerable<Entity> entities) =>
        store.Publish(new EntitiesChangedEvent<TEntity> { Ids = entities.Select(e => e.Id!.Value).ToList() });

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // Every decimal keeps 6 places and up to 12 digits before the point; a value such as
        // 1.2345678 cannot keep its seventh decimal.
        configurationBuilder.Properties<decimal>().HavePrecision(18, 6);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Lines and their allocations belong to their document: they go with it.
        modelBuilder.Entity<Document>().HasMany(d => d.DocumentLines).WithOne().HasForeignKey(dl => dl.DocumentId).OnDelete(DeleteBehavior.Cascade);
        modelBuilder.Entity<DocumentLine>().HasMany(dl => dl.DocumentLineAllocations).WithOne().HasForeignKey(dla => dla.DocumentLineId).OnDelete(DeleteBehavior.Cascade);
        // Document defaults Barcode to an empty string, so two documents saved without a barcode
        // collide on this index.
        modelBuilder.Entity<Document>().HasIndex(d => d.Barcode).IsUnique();
        modelBuilder.Entity<HandlingUnit>().HasIndex(hu => hu.HandlingUnitIdentifier).IsUnique();
        modelBuilder.Entity<User>().HasIndex(u => u.Username).IsUnique();
        // One counter row per scope type and key pair; the same key under two scope types gives
        // two separate rows.
        modelBuilder.Entity<SequenceCounter>().HasIndex(sc => new { sc.SequenceScopeTypeCode, sc.ScopeKey }).IsUnique();
        // EF adds the version to the UPDATE's WHERE clause. If another save changed it first, the
        // save throws DbUpdateConcurrencyException instead of overwriting LastValue.
        modelBuilder.Entity<SequenceCounter>().Property(sc => sc.ConcurrencyVersion).IsConcurrencyToken();

        // Rows whose id or code the program fixes.
        modelBuilder.Entity<DocumentStatus>().HasData(
            new DocumentStatus { Id = DocumentStatus.OpenId, Code = "open", Description = "Aberto", Color = "#2563EB" },
            new DocumentStatus { Id = DocumentStatus.DraftId, Code = "draft", Description = "Rascunho", Color = "#6B7280" },
            new DocumentStatus { Id = DocumentStatus.FinishedId, Code = "finished", Description = "Finalizado", Color = "#16A34A" },
            new DocumentStatus { Id = DocumentStatus.CanceledId, Code = "canceled", Description = "Cancelado", Color = "#DC2626" },
            new DocumentStatus { Id = DocumentStatus.InTransitId, Code = "in_transit", Description = "Em Trânsito", Color = "#D97706" },
            new DocumentStatus { Id = DocumentStatus.ConfirmedId, Code = "confirmed", Description = "Confirmado", Color = "#7C3AED" });
        // Seeded with IsActive false; the fixed ECId still reaches it by key.
        modelBuilder.Entity<DocumentType>().HasData(
            new DocumentType { Id = DocumentType.ECId, Code = "EC", Description = "Encomenda Cliente", OperationType = OperationType.Outgoing, IsActive = false });
        // Unlike the other seeded rows, this id has no constant on its class; HandlingUnitType
        // exposes only PalletCode to identify it.
        modelBuilder.Entity<HandlingUnitType>().HasData(
            new HandlingUnitType { Id = new Guid("1f0e2d3c-4b5a-4968-8776-a5b4c3d2e101"), Code = HandlingUnitType.PalletCode });
        modelBuilder.Entity<LotType>().HasData(
            new LotType { Id = LotType.CustomId, Code = "custom" },
            new LotType { Id = LotType.RawEggId, Code = "rawegg" });
        modelBuilder.Entity<ProductType>().HasData(
            new ProductType { Id = ProductType.RawEggId, Code = "rawegg", Name = "Ovo Cru" },
            new ProductType { Id = ProductType.PackagedEggId, Code = "packagedegg", Name = "Ovo Embalado" });
        // The "lot" code seeded here is the one DocumentValidator tests to require a lot on
        // allocations.
        modelBuilder.Entity<StockTrackingType>().HasData(
            new StockTrackingType { Id = StockTrackingType.LotId, Code = "lot" });
    }
}
