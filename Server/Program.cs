using Microsoft.EntityFrameworkCore;
using MudBlazor.Services;
using Server.Client;
using Server.Client.Services;
using Server.BackgroundServices;
using Server.Cache;
using Server.Configuration;
using Server.HubFilters;
using Shared.Client.Interfaces;
using Shared.Common.Diagnostics;
using Shared.Data.DbContexts;
using Shared.Data.Services;
using Shared.Events;
using Shared.Events.Interfaces;

// Velopack's install and update hooks run here (and exit); an installed app must call it first.
VelopackApp.Build().Run();

var appHelperService = new AppHelperService();
var settings = new SettingsManager(appHelperService).LoadSettings();
if (!settings.Database.IsValid() || !settings.Api.IsValid())
{
    Console.Error.WriteLine($"Configuração inválida: reveja a base de dados e a porta da API em appsettings.json ({appHelperService.PermanentDirectory}).");
    return 1;
}

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(o => o.ListenAnyIP(settings.Api.Port));
// Run from the build output (not published), the pages' scripts and styles are read where the
// build left them, in every environment.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddSingleton(settings);
builder.Services.AddSingleton<IAppHelperService>(appHelperService);
builder.Services.AddDbContextFactory<AppDbContext>(o =>
{
    if (settings.Database.DatabaseProvider == DatabaseProvider.Sqlite)
        o.UseSqlite(settings.Database.Sqlite.GetConnectionString(appHelperService.PermanentDirectory));
    else
        o.UseSqlServer(settings.Database.SqlServer.GetConnectionString(), s => s.MigrationsAssembly("Migrations.SqlServer"));
});
builder.Services.AddDataServices();
builder.Services.AddSingleton<IEntityEventStore, EntityEventStore>();
builder.Services.AddSingleton<IDiagnosticsService, DiagnosticsService>();
builder.Services.AddMemoryCache();
builder.Services.AddSingleton<IDocumentLeaseStore, MemoryDocumentLeaseStore>();
builder.Services.AddSignalR(o =>
{
    o.AddFilter<ActiveUserFilter>();
    // A print call waits on the terminal's answer (a client result) while the pages' one
    // connection may call again.
    o.MaximumParallelInvocationsPerClient = 10;
});
builder.Services.AddControllersWithViews();
builder.Services.AddSingleton<UpdateDownloaderService>();
builder.Services.AddHostedService<UpdateDownloadBackgroundService>();
builder.Services.AddSingleton<IApiClient, ApiClient>();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();
builder.Services.AddScoped<LayoutService>();
builder.Services.AddScoped<BarcodeProcessor>();

var app = builder.Build();

using (var db = app.Services.GetRequiredService<IDbContextFactory<AppDbContext>>().CreateDbContext())
{
    if (settings.Database.DatabaseProvider == DatabaseProvider.Sqlite)
        db.Database.EnsureCreated();
    else
        db.Database.Migrate();
}

// The scan-terminal pages live under /scan-terminal/; the other endpoints keep their paths.
app.UsePathBase("/scan-terminal");
app.UseRouting();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.MapControllers();
app.MapHub<ApiHub>("/hubs/api");
// The pages' client starts connecting to the hub now, not at the first page that asks for it.
app.Services.GetRequiredService<IApiClient>();
app.Run();
return 0;
