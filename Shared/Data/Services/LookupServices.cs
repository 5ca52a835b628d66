/*
 * Small read services over reference tables, each deriving from DataService so every call runs in
 * its own short-lived context through QueryAsync. Most return a whole list ordered by a code or
 * name column. Several take an active flag that, when true (the default), keeps only active rows.
 * Optional include paths go through WithIncludes, and CustomerService pages its result with
 * ToPageAsync. The last three classes declare no members and take no context factory.
 */
using Microsoft.EntityFrameworkCore;
using Shared.Common;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;

namespace Shared.Data.Services;

public class DocumentTypeService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IDocumentTypeService
{
    /// <summary>
    /// With active false the condition passes every row, so inactive types come back too.
    /// </summary>
    public Task<List<DocumentType>> GetAllAsync(bool active = true) =>
        QueryAsync(c => c.DocumentTypes.Where(t => !active || t.IsActive).OrderBy(t => t.Code).ToListAsync());
}

public class DocumentStatusService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IDocumentStatusService
{
    /// <summary>
    /// A null codes array skips the code filter, while an empty array matches no status, since
    /// Contains is false for every row; both conditions must hold.
    /// </summary>
    public Task<List<DocumentStatus>> GetAllAsync(string[]? codes = null, bool active = true) =>
        QueryAsync(c => c.DocumentStatuses.Where(s => (codes == null || codes.Contains(s.Code)) && (!active || s.IsActive)).OrderBy(s => s.Code).ToListAsync());
}

public class ProductTypeService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IProductTypeService
{
    /// <summary>
    /// Same active rule as the document types, but ordered by Name instead of Code.
    /// </summary>
    public Task<List<ProductType>> GetAllAsync(bool active = true) =>
        QueryAsync(c => c.ProductTypes.Where(t => !active || t.IsActive).OrderBy(t => t.Name).ToListAsync());
}

public class HandlingUnitTypeService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IHandlingUnitTypeService
{
    public Task<List<HandlingUnitType>> GetAllAsync() => QueryAsync(c => c.HandlingUnitTypes.OrderBy(t => t.Code).ToListAsync());
}

public class LotTypeService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ILotTypeService
{
    public Task<List<LotType>> GetAllAsync() => QueryAsync(c => c.LotTypes.OrderBy(t => t.Code).ToListAsync());
}

public class CarrierService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ICarrierService
{
    public Task<List<Carrier>> GetAllAsync() => QueryAsync(c => c.Carriers.OrderBy(x => x.Name).ToListAsync());
}

public class DriverService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IDriverService
{
    public Task<List<Driver>> GetAllAsync() => QueryAsync(c => c.Drivers.OrderBy(x => x.Name).ToListAsync());
}

public class VehicleService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IVehicleService
{
    public Task<List<Vehicle>> GetAllAsync() => QueryAsync(c => c.Vehicles.OrderBy(x => x.Model).ToListAsync());
}

public class LocationService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ILocationService
{
    /// <summary>
    /// HasStock filters only when it is true; null and false both return locations with and without
    /// stock. ParentId keeps only the direct children of that location.
    /// </summary>
    public Task<List<Location>> GetAllAsync(LocationFilter filter, string[] includes) => QueryAsync(c => c.Locations.WithIncludes(includes)
        .Where(l => (filter.HasStock != true || l.HasStock) && (filter.ParentId == null || l.ParentId == filter.ParentId))
        .OrderBy(l => l.Name).ToListAsync());
}

public class TerminalService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ITerminalService
{
    /// <summary>
    /// A null includes array leaves the query unchanged, because WithIncludes falls back to the
    /// query itself.
    /// </summary>
    public Task<List<Terminal>> GetByTerminalTypeCodeAsync(string terminalTypeCode, string[]? includes) =>
        QueryAsync(c => c.Terminals.WithIncludes(includes).Where(t => t.TerminalTypeCode == terminalTypeCode).OrderBy(t => t.Name).ToListAsync());

    public Task<Terminal?> FindByIdAsync(Guid id, string[]? includes) =>
        QueryAsync(c => c.Terminals.WithIncludes(includes).FirstOrDefaultAsync(t => t.Id == id));
}

public class CompanyService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ICompanyService
{
    /// <summary>
    /// FirstAsync throws when the Companies table is empty, and with no ordering it returns
    /// whichever row the database yields first.
    /// </summary>
    public Task<Company> GetAsync() => QueryAsync(c => c.Companies.FirstAsync());
}

public class UserService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IUserService
{
    /// <summary>
    /// Returns null when no user has exactly this username; unlike the customer search, nothing is
    /// lowered before comparing.
    /// </summary>
    public Task<User?> FindByUsernameAsync(string username) => QueryAsync(c => c.Users.FirstOrDefaultAsync(u => u.Username == username));
}

public class CustomerService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ICustomerService
{
    public Task<PaginatedResult<Customer>> GetPaginatedAsync(int page, int pageSize, string? search, bool hasPendingOrders, string[]? includes)
    {
        // Lowering both sides makes the name search case-insensitive. A null search leaves term
        // null and skips the filter, while an empty string matches every name, since every name
        // contains "".
        var term = search?.ToLower();
        // Pending orders are the customer's confirmed customer orders (EC).
        return QueryAsync(c => c.Customers.WithIncludes(includes)
            .Where(x => (term == null || x.Name.ToLower().Contains(term))
                && (!hasPendingOrders || c.Documents.Any(d => d.CustomerId == x.Id && d.DocumentTypeId == DocumentType.ECId && d.DocumentStatusId == DocumentStatus.ConfirmedId)))
            .OrderBy(x => x.Name).ToPageAsync(page, pageSize));
    }
}

public class LotService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ILotService
{
    /// <summary>
    /// Code matches either the internal Code or the SupplierLotCode exactly. Product and LotType
    /// are loaded for every lot returned.
    /// </summary>
    public Task<List<Lot>> GetAllAsync(LotFilter filter) => QueryAsync(c => c.Lots.Include(l => l.Product).Include(l => l.LotType)
        .Where(l => (filter.ProductId == null || l.ProductId == filter.ProductId) && (filter.Code == null || l.Code == filter.Code || l.SupplierLotCode == filter.Code))
        .OrderBy(l => l.Code).ToListAsync());
}

public class PackSpecProductService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IPackSpecProductService
{
    /// <summary>
    /// Returns every pack spec link of the product, in no set order.
    /// </summary>
    public Task<List<PackSpecProduct>> GetByProductIdAsync(Guid productId, string[] includes) =>
        QueryAsync(c => c.PackSpecProducts.WithIncludes(includes).Where(p => p.ProductId == productId).ToListAsync());
}

// Injected by the pages but never called.
public class SeriesService : ISeriesService;

/// <summary>
/// Like SeriesService, it has no members and no context.
/// </summary>
public class PackSpecService : IPackSpecService;

public class UOMService : IUOMService;
