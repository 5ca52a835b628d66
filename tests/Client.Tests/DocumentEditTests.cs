/*
 * Drives the DocumentEdit page through PageTest against the sample database. Each test opens one
 * document by type code and barcode, feeds scanner text through LayoutService, and answers dialogs
 * by button text. It then checks the rendered cards, the snackbar messages, the print calls
 * PageTest records, and the document as IDocumentService reads it back after a save. Open, Scan,
 * Snackbars and Menu wrap the repeated UI steps, so each test reads as a sequence of operator
 * actions.
 */
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Server.Client.Pages;
using Server.Client.Services;
using Shared.Interfaces;

namespace Client.Tests;

public class DocumentEditTests : PageTest
{
    /// <summary>
    /// Renders the page, then blocks until a button group appears, so callers scan or click only
    /// once the document is on screen; the wait fails after PageTest's ten-second timeout.
    /// </summary>
    private IRenderedComponent<DocumentEdit> Open(string docTypeCode, string barcode)
    {
        var page = RenderEdit(docTypeCode, barcode);
        page.WaitForElement(".mud-button-group-root");
        return page;
    }

    /// <summary>As the keyboard-wedge scanner: the layout's script hands the typed text over.</summary>
    private void Scan(IRenderedComponent<DocumentEdit> page, string text) =>
        page.InvokeAsync(() => Services.GetRequiredService<LayoutService>().TextInput(text));

    /// <summary>
    /// Messages of every snackbar shown so far in this test, in order, so a test can assert that an
    /// error or warning appeared.
    /// </summary>
    private string[] Snackbars() => Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(s => s.Message).ToArray();

    /// <summary>
    /// Opens the menu in the last button group on the page, then clicks the first menu item whose
    /// text contains item.
    /// </summary>
    private void Menu(IRenderedComponent<DocumentEdit> page, string item)
    {
        page.FindAll(".mud-button-group-root").Last().QuerySelector(".mud-menu button")!.Click();
        // Menu items render in the popover provider, not the page, and appear asynchronously, so
        // the click is retried until such an item exists.
        Popovers.WaitForAssertion(() => Popovers.FindAll(".mud-menu-item").First(i => i.TextContent.Contains(item)).Click());
    }

    /// <summary>
    /// Reception RCBO-00003: scanning a product reference adds a card with quantity 1 in Tabuleiro
    /// 30, and after saving, the single stored allocation has UOM code TB and a lot code that
    /// begins with BO.
    /// </summary>
    [Fact]
    public async Task Incoming_ScanAddsALineWithANewLot_InThePurchaseUnit()
    {
        var page = Open("RC", "RCBO-00003");
        Scan(page, "OVO-CRU-M");
        DialogButton("Confirmar");
        page.WaitForAssertion(() => Assert.Contains("1\u00A0Tabuleiro 30", page.Find(".mud-card").TextContent));

        // Gravar saves; the OK dialog must be closed before the database is read.
        page.FindAll("button").First(b => b.TextContent == "Gravar").Click();
        DialogButton("OK");
        var allocation = (await StoredAsync("RCBO-00003")).DocumentLines.Single().DocumentLineAllocations.Single();
        // Only the first two characters of the lot code are compared, since the rest of a new
        // lot's code is not fixed here.
        Assert.Equal(("TB", "BO"), (allocation.UOM!.Code, allocation.Lot!.Code[..2]));
    }

    /// <summary>
    /// An unknown plain code and a GS1 code whose lot does not exist each give only a snackbar; the
    /// same GTIN with an existing lot opens the dialog, and the confirmed card shows that lot.
    /// </summary>
    [Fact]
    public void Outgoing_Gs1ScanWithALot_FindsThatLot_AndAnUnknownCodeChangesNothing()
    {
        var page = Open("EX", "EXBO-00001");
        Scan(page, "NOPE");
        page.WaitForAssertion(() => Assert.Contains("Codigo não encontrado", Snackbars()));
        // GS1 bracketed form: (01) carries the GTIN and (10) the batch or lot.
        Scan(page, "(01)15601234000020(10)BO-0099");
        page.WaitForAssertion(() => Assert.Contains("Lote não encontrado", Snackbars()));

        Scan(page, "(01)15601234000020(10)BO-0002");
        DialogButton("Confirmar");
        page.WaitForAssertion(() => Assert.Contains("BO-0002", page.Find(".mud-card").TextContent));
        Assert.Equal(2, page.FindAll(".mud-card").Count);
    }

    /// <summary>
    /// A bare 18-digit SSCC scan loads its pallet, and a second read of the same pallet, with the
    /// (00) application identifier in front, is reported rather than added.
    /// </summary>
    [Fact]
    public void PalletScan_LoadsItsOnlyStockLevel_AndWarnsWhenReadAgain()
    {
        var page = Open("TI", "TIBO-00001");
        // GtinUtil's check over the first 17 digits 05601234900000001: weights 3 and 1 from the
        // right give 0+5+18+0+3+2+9+4+27+3 = 71, so (10 − 1) % 10 = 9, the last digit.
        Scan(page, "056012349000000019");
        DialogButton("Confirmar");
        page.WaitForAssertion(() => Assert.Contains("360", page.Find(".mud-card").TextContent));

        // Same SSCC preceded by 00, so it resolves to the pallet already on the document.
        Scan(page, "00056012349000000019");
        page.WaitForAssertion(() => Assert.Contains("Volume já lido", Snackbars()));
        // One trash button means one allocation: the repeated read added nothing.
        Assert.Single(page.FindAll(".mud-card .fa-trash"));
    }

    /// <summary>
    /// After a scan creates the line's single allocation, deleting that allocation removes the
    /// whole card instead of leaving an empty line.
    /// </summary>
    [Fact]
    public void DeletingTheLastAllocationOfAnUnorderedLine_RemovesTheLine()
    {
        var page = Open("RC", "RCBO-00003");
        Scan(page, "OVO-CRU-M");
        DialogButton("Confirmar");
        page.WaitForElement(".mud-card .fa-trash");

        // The trash button is the one that holds the fa-trash icon.
        page.Find(".mud-card button:has(.fa-trash)").Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-card")));
    }

    /// <summary>
    /// Packing on the reception gives its pallet an LPN; packing on the shipment gives an SSCC;
    /// each packing sends one pallet-label print, and the shipment's pallet is stored with the pack
    /// spec Palete 80 caixas.
    /// </summary>
    [Fact]
    public async Task Packing_GivesIncomingPalletsAnLpn_AndOutgoingOnesAnSscc()
    {
        var receipt = Open("RC", "RCBO-00003");
        Scan(receipt, "OVO-CRU-M");
        DialogButton("Confirmar");
        receipt.WaitForElement(".mud-card");
        // The reception's pack dialog needs no confirmation here, unlike the shipment's below.
        receipt.Find("button:has(.fa-pallet-boxes)").Click();
        // Series, location, document date and counter.
        receipt.WaitForAssertion(() => Assert.Contains("BOARM-MP2612130001", receipt.Markup));

        var shipment = Open("EX", "EXBO-00001");
        // A GTIN without a lot, so the allocation takes no lot code from the scan.
        Scan(shipment, "(01)15601234000037");
        DialogButton("Confirmar");
        shipment.WaitForAssertion(() => Assert.Single(shipment.FindAll(".mud-card .fa-trash")));
        // The last pallet button on the page is clicked, and the stored allocation below is read
        // from the second line.
        shipment.FindAll("button:has(.fa-pallet-boxes)").Last().Click();
        DialogButton("Confirmar");
        // Extension digit 0, the company prefix, the counter and the check digit.
        shipment.WaitForAssertion(() => Assert.Contains("056012340000000016", shipment.Markup));
        // PageTest records each label print as the printer and the identifiers, in call order: the
        // receipt's LPN on Zebra-Cais, then the SSCC 056012340000000016, whose check digit comes
        // from a weighted sum of 44 over 05601234000000001, giving (10 − 4) % 10 = 6.
        Assert.Equal(["Zebra-Cais BOARM-MP2612130001", "Zebra-Expedicao 056012340000000016"], Prints);
        // DocumentLines[1] is the second line; its single allocation carries the pallet as its
        // destination handling unit.
        var pallet = (await StoredAsync("EXBO-00001")).DocumentLines[1].DocumentLineAllocations.Single().DestinationHandlingUnit!;
        Assert.Equal("Palete 80 caixas", pallet.PackSpec!.Name);
    }

    /// <summary>
    /// Packing from the pallet button inside the scan dialog prints once and, after confirming and
    /// saving, leaves the SSCC on the scanned allocation.
    /// </summary>
    [Fact]
    public async Task PackingInsideTheScanDialog_KeepsTheScannedAllocation()
    {
        var page = Open("EX", "EXBO-00001");
        Scan(page, "(01)15601234000037");
        // The pallet button is looked up in the dialog, before the dialog is confirmed.
        Dialogs.WaitForElement(".mud-dialog button:has(.fa-pallet-boxes)").Click();
        // The label print happens before Confirmar is pressed.
        page.WaitForAssertion(() => Assert.Single(Prints));
        DialogButton("Confirmar");

        page.FindAll("button").First(b => b.TextContent == "Gravar").Click();
        DialogButton("OK");
        var allocation = (await StoredAsync("EXBO-00001")).DocumentLines[1].DocumentLineAllocations.Single();
        Assert.Equal("056012340000000016", allocation.DestinationHandlingUnit!.HandlingUnitIdentifier);
    }

    /// <summary>
    /// With the company's GS1 prefix cleared, packing a shipment pallet is refused with a snackbar
    /// and no handling unit is stored.
    /// </summary>
    [Fact]
    public async Task Packing_WithoutACompanyGs1Prefix_IsRefused()
    {
        // A separate context changes the database before the page loads the company.
        await using (var context = Db.CreateDbContext())
        {
            context.Companies.Single().GS1Prefix = "";
            await context.SaveChangesAsync();
        }
        var page = Open("EX", "EXBO-00001");
        Scan(page, "(01)15601234000037");
        DialogButton("Confirmar");
        page.WaitForElement(".mud-card .fa-trash");

        page.FindAll("button:has(.fa-pallet-boxes)").Last().Click();
        // Opens the dialog's select by mouse down on its input and picks the [Sem Especificação]
        // entry before confirming.
        Dialogs.WaitForElement(".mud-dialog .mud-select .mud-input-control-input-container > div").MouseDown();
        Popovers.WaitForAssertion(() => Popovers.FindAll(".mud-list-item").First(i => i.TextContent.Contains("[Sem Especificação]")).Click());
        DialogButton("Confirmar");
        page.WaitForAssertion(() => Assert.Contains("O prefixo GS1 da empresa não está definido.", Snackbars()));
        // No handling unit is stored whose identifier begins like the SSCC the other packing tests
        // produce.
        Assert.Empty(Db.CreateDbContext().HandlingUnits.Where(h => h.HandlingUnitIdentifier.StartsWith("0560123400")));
    }

    /// <summary>
    /// Finalizar asks for confirmation: Não leaves the document open in the database, Sim finishes
    /// it and prints it once.
    /// </summary>
    [Fact]
    public async Task FinishingAShortDocument_OnlyAfterConfirmation_ThenPrintsIt()
    {
        var page = Open("EX", "EXBO-00001");
        Menu(page, "Finalizar");
        DialogButton("Não");
        // Read from the database, so this proves nothing was saved after the refusal.
        Assert.Equal("open", (await StoredAsync("EXBO-00001")).DocumentStatus.Code);

        Menu(page, "Finalizar");
        DialogButton("Sim");
        DialogButton("OK");
        Assert.Equal("finished", (await StoredAsync("EXBO-00001")).DocumentStatus.Code);
        // PageTest records a document print as printer then report: one GuiaRemessa on
        // HP-Escritorio.
        Assert.Equal(["HP-Escritorio GuiaRemessa"], Prints);
    }

    /// <summary>
    /// A GT document with a negative quantity is refused when set to Em Trânsito; after removing
    /// the allocation and saving, its stored status is still open.
    /// </summary>
    [Fact]
    public async Task ATransitRefusedByValidation_LeavesTheDocumentOpen_ForTheNextSave()
    {
        // Turns the sample TIBO-00001 into a GT document and gives it the first driver and vehicle
        // before the page loads it.
        await using (var context = Db.CreateDbContext())
        {
            var document = context.Documents.Single(d => d.Barcode == "TIBO-00001");
            document.DocumentTypeId = context.DocumentTypes.Single(t => t.Code == "GT").Id;
            (document.DriverId, document.VehicleId) = (context.Drivers.First().Id, context.Vehicles.First().Id);
            await context.SaveChangesAsync();
        }
        var page = Open("GT", "TIBO-00001");
        Scan(page, "056012349000000019");
        // Sets the scan dialog's quantity to -1, which the later status change must reject.
        Dialogs.WaitForElement(".mud-dialog input").Change("-1");
        DialogButton("Confirmar");
        page.WaitForElement(".mud-card .fa-trash");

        Menu(page, "Em Trânsito");
        DialogButton("Sim");
        // The refusal shows Quantidade negativa; the page stays usable for the deletion and save
        // that follow.
        page.WaitForAssertion(() => Assert.Contains("Quantidade negativa", Snackbars()));
        page.Find(".mud-card button:has(.fa-trash)").Click();
        page.FindAll("button").First(b => b.TextContent == "Gravar").Click();
        DialogButton("OK");
        Assert.Equal("open", (await StoredAsync("TIBO-00001")).DocumentStatus.Code);
    }

    /// <summary>
    /// Opening a document takes a lease for this terminal, disposing the page releases it, and a
    /// barcode that matches no document takes none.
    /// </summary>
    [Fact]
    public async Task TheLease_IsTakenOnOpen_AndReleasedOnDispose()
    {
        // The sample id of TIBO-00001, the document opened below.
        var documentId = new Guid("DC000000-0000-4000-8000-000000000006");
        var leases = Services.GetRequiredService<IDocumentLeaseStore>();
        Open("TI", "TIBO-00001");
        // The lease names PageTest's terminal, the one passed as CurrentTerminal.
        Assert.Equal(TerminalId, (await leases.FindByDocumentIdAsync(documentId))!.TerminalId);

        // Disposing the rendered components is what releases the lease here.
        await DisposeComponentsAsync();
        Assert.Null(await leases.FindByDocumentIdAsync(documentId));

        // RenderEdit rather than Open, since the test expects an error snackbar instead of the
        // document's buttons.
        var unknown = RenderEdit("TI", "TIBO-00404");
        unknown.WaitForAssertion(() => Assert.Contains("Erro interno: Documento não encontrado", Snackbars()));
        // No active lease remains, for this or any other document.
        Assert.Empty(await leases.GetActiveAsync());
    }
}
