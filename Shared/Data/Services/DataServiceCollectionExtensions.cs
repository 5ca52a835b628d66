/*
 * Maps each data service interface to its implementation as a scoped service, so each scope, which
 * in Blazor Server is a circuit, gets one instance of each. Scoped lifetime holds no database
 * state here, because the services open a fresh AppDbContext from the factory on each call. The
 * caller must register IDbContextFactory<AppDbContext> separately, or resolving any service that
 * takes it fails. SeriesService, PackSpecService and UOMService take no constructor arguments, so
 * they resolve without the factory.
 */
using Microsoft.Extensions.DependencyInjection;
using Shared.Interfaces;

namespace Shared.Data.Services;

/// <summary>
/// AddScoped returns the same collection, so the chain ends by handing the caller's collection back
/// for further registrations.
/// </summary>
public static class DataServiceCollectionExtensions
{
    /// <summary>Registers the data services; they need an <c>IDbContextFactory&lt;AppDbContext&gt;</c>.</summary>
    public static IServiceCollection AddDataServices(this IServiceCollection services) => services
        .AddScoped<ICarrierService, CarrierService>()
        .AddScoped<ICompanyService, CompanyService>()
        .AddScoped<ICustomerService, CustomerService>()
        .AddScoped<IDocumentService, DocumentService>()
        .AddScoped<IDocumentStatusService, DocumentStatusService>()
        .AddScoped<IDocumentTypeService, DocumentTypeService>()
        .AddScoped<IDriverService, DriverService>()
        .AddScoped<IHandlingUnitService, HandlingUnitService>()
        .AddScoped<IHandlingUnitTypeService, HandlingUnitTypeService>()
        .AddScoped<IInventoryService, InventoryService>()
        .AddScoped<ILocationService, LocationService>()
        .AddScoped<ILotService, LotService>()
        .AddScoped<ILotTypeService, LotTypeService>()
        .AddScoped<IPackSpecProductService, PackSpecProductService>()
        .AddScoped<IPackSpecService, PackSpecService>()
        .AddScoped<IProductService, ProductService>()
        .AddScoped<IProductTypeService, ProductTypeService>()
        .AddScoped<ISequenceCounterService, SequenceCounterService>()
        .AddScoped<ISeriesService, SeriesService>()
        .AddScoped<ISupplierService, SupplierService>()
        .AddScoped<ITerminalService, TerminalService>()
        .AddScoped<IUOMService, UOMService>()
        .AddScoped<IUserService, UserService>()
        .AddScoped<IVehicleService, VehicleService>();
}
