/*
 * Every test gets a fresh TestDb loaded from sample-data.sql, the real data services over it, and
 * MudBlazor's dialog and popover providers rendered once, which is where dialogs and menus appear.
 * The test object is itself the IApiClient and its hub, so print calls land in Prints as text the
 * tests compare. Terminal is loaded before any page renders and passed, with the other layout
 * values, by RenderNew and RenderEdit. StoredAsync reads a document back with DocumentIncludes, so
 * asserts can follow its lines, allocations and handling units.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Server.Cache;
using Server.Client.Pages;
using Server.Client.Services;
using Shared.Client.Interfaces;
using Shared.Common.Diagnostics;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Data.Services;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Tests;

namespace Client.Tests;

/// <summary>
/// The pages with the real services, over the sample data in SQLite, and the layout's cascading
/// values. Only the hub connection is replaced: it records the print calls.
/// </summary>
public abstract class PageTest : BunitContext, IApiClient, IApiHub, IAsyncLifetime
{
    /// <summary>
    /// The sample terminal passed as CurrentTerminal; lease tests compare against it.
    /// </summary>
    protected static readonly Guid TerminalId = new("7E000000-0000-4000-8000-000000000001");
    /// <summary>
    /// One database per test instance, disposed with it.
    /// </summary>
    protected readonly TestDb Db = new();
    /// <summary>
    /// One entry per print call, in call order: printer and report, or printer and label
    /// identifiers.
    /// </summary>
    protected readonly List<string> Prints = [];
    /// <summary>
    /// Dialogs render into this provider, so tests query it rather than the page.
    /// </summary>
    protected readonly IRenderedComponent<MudDialogProvider> Dialogs;
    /// <summary>
    /// Menus and select lists render into this provider, not the page.
    /// </summary>
    protected readonly IRenderedComponent<MudPopoverProvider> Popovers;
    /// <summary>
    /// Loaded in the constructor with its Series.
    /// </summary>
    protected Terminal Terminal = null!;

    protected PageTest()
    {
        // Each step goes through the real services and database.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        // The schema is then filled with the sample data by running the script as raw SQL.
        using (var context = Db.CreateDbContext())
        {
            context.Database.ExecuteSqlRaw(File.ReadAllText("sample-data.sql"));
        }
        // Loose mode answers MudBlazor's JavaScript calls with default results instead of failing.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The popover provider is rendered separately below, not inside each page, so MudBlazor's
        // check for one in the page is turned off.
        Services.AddMudServices(o => o.PopoverOptions.CheckForPopoverProvider = false);
        Services.AddLogging();
        Services.AddSingleton<IDbContextFactory<AppDbContext>>(Db);
        Services.AddDataServices();
        Services.AddSingleton<IEntityEventStore, EntityEventStore>();
        Services.AddSingleton<IDiagnosticsService, DiagnosticsService>();
        Services.AddSignalR();
        Services.AddMemoryCache();
        Services.AddSingleton<IDocumentLeaseStore, MemoryDocumentLeaseStore>();
        // The test stands in for the hub connection; everything else uses the real services.
        Services.AddSingleton<IApiClient>(this);
        Services.AddScoped<LayoutService>();
        Services.AddScoped<BarcodeProcessor>();
        // A constructor cannot await, so the lookup blocks; every registration above must come
        // first, because bUnit builds the service provider on first use and refuses later
        // additions.
        Terminal = Services.GetRequiredService<ITerminalService>().FindByIdAsync(TerminalId, [nameof(Terminal.Series)]).Result!;
        // The providers render after the services are in place and stay for the whole test.
        Dialogs = Render<MudDialogProvider>();
        Popovers = Render<MudPopoverProvider>();
    }

    protected IRenderedComponent<DocumentNew> RenderNew(string docTypeCode) =>
        Render<DocumentNew>(p => Layout(p).Add(x => x.DocTypeCode, docTypeCode));

    protected IRenderedComponent<DocumentEdit> RenderEdit(string docTypeCode, string barcode) =>
        Render<DocumentEdit>(p => Layout(p).Add(x => x.DocTypeCode, docTypeCode).Add(x => x.Barcode, barcode));

    /// <summary>
    /// The cascading values the layout gives a page: the current terminal, a loader switch that
    /// does nothing here, and an empty settings callback.
    /// </summary>
    private ComponentParameterCollectionBuilder<TPage> Layout<TPage>(ComponentParameterCollectionBuilder<TPage> p) where TPage : Microsoft.AspNetCore.Components.IComponent =>
        p.AddCascadingValue("CurrentTerminal", Terminal)
            .AddCascadingValue("ChangeLoaderVisibility", (Action<bool>)(_ => { }))
            .AddCascadingValue("OnTerminalSettingsClick", default(Microsoft.AspNetCore.Components.EventCallback<MouseEventArgs>));

    /// <summary>The clickable part of the page's field with this label.</summary>
    protected static AngleSharp.Dom.IElement Field(IRenderedComponent<DocumentNew> page, string label) =>
        page.FindAll(".mud-grid-item").First(i => i.QuerySelector("p")?.TextContent == label).QuerySelector("[blazor\\:onclick], [blazor\\:onmousedown]")!;

    /// <summary>
    /// Mouse down opens the field's list in the popover provider; the first entry containing item
    /// is clicked once it has rendered.
    /// </summary>
    protected void Pick(IRenderedComponent<DocumentNew> page, string label, string item)
    {
        Field(page, label).MouseDown();
        Popovers.WaitForAssertion(() => Popovers.FindAll(".mud-list-item").First(i => i.TextContent.Contains(item)).Click());
    }

    /// <summary>Opens the search of the field, picks the row with this text and confirms.</summary>
    protected void Search(IRenderedComponent<DocumentNew> page, string label, string row)
    {
        Field(page, label).Click();
        // Clicks the first row containing the text, retrying until the dialog's table has
        // rendered.
        Dialogs.WaitForAssertion(() => Dialogs.FindAll("tr").First(r => r.TextContent.Contains(row)).Click());
        DialogButton("Confirmar");
    }

    /// <summary>Presses the button of the open dialog with this text.</summary>
    protected void DialogButton(string text) =>
        Dialogs.WaitForAssertion(() => Dialogs.FindAll("button").Last(b => b.TextContent.Trim() == text).Click());

    /// <summary>
    /// Reads through IDocumentService with DocumentIncludes, the same navigations the edit page
    /// loads; the caller expects the barcode to exist.
    /// </summary>
    protected async Task<Document> StoredAsync(string barcode) =>
        (await Services.GetRequiredService<IDocumentService>().FindByBarcodeAsync(barcode, Shared.Util.DocumentUtil.DocumentIncludes))!;

    /// <summary>
    /// The client's hub is this test, and it reports itself always connected.
    /// </summary>
    public IApiHub Hub => this;
    public bool IsConnected => true;
    /// <summary>
    /// Never raised here, since the connection never changes.
    /// </summary>
    public event Func<Task>? Connected;

    /// <summary>
    /// Records printer and report, and answers true as a successful print.
    /// </summary>
    public Task<bool> Terminal_PrintDocumentAsync(Guid terminalId, Guid documentId, string printer, string report, int copies)
    {
        Prints.Add($"{printer} {report}");
        return Task.FromResult(true);
    }

    /// <summary>
    /// Records the printer and the comma-joined identifiers, or all when no list is passed, and
    /// answers true.
    /// </summary>
    public Task<bool> Terminal_PrintPalletLabelsAsync(Guid terminalId, Guid documentId, string printer, string report, int copies, List<string>? handlingUnitIdentifiers)
    {
        Prints.Add($"{printer} {string.Join(",", handlingUnitIdentifiers ?? ["all"])}");
        return Task.FromResult(true);
    }

    // MudBlazor's services dispose only asynchronously.
    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// Disposes the rendered components and services first, then the database they use.
    /// </summary>
    async Task IAsyncLifetime.DisposeAsync()
    {
        await DisposeAsync();
        Db.Dispose();
    }
}
