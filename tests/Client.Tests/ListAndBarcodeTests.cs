/*
 * Checks DocumentList for one type code and the BarcodeProcessor service on its own. The list
 * shows only the open documents of the type and navigates to a document's edit page on click.
 * BarcodeProcessor reads GS1 strings with or without brackets, bare SSCC pallets and plain product
 * codes, and for incoming scans only finds products of the given supplier.
 */
using Microsoft.Extensions.DependencyInjection;
using Server.Client.Pages;
using Server.Client.Services;
using Shared.Data.Enums;

namespace Client.Tests;

public class ListAndBarcodeTests : PageTest
{
    [Fact]
    public void ListShowsACardPerOpenDocumentOfTheType()
    {
        // Only CurrentTerminal is cascaded; the list needs none of the other layout values.
        var list = Render<DocumentList>(p => p.Add(x => x.DocTypeCode, "RC").AddCascadingValue("CurrentTerminal", Terminal));

        // RCBO-00003 is open; the other receptions are finished.
        list.WaitForAssertion(() => Assert.Equal(["RCBO-00003"], list.FindAll(".mud-card-content .mud-typography").Select(t => t.TextContent).Where(t => t.StartsWith("RC"))));
        // Clicking the card navigates to the document's edit URL.
        list.Find(".mud-card").Click();
        Assert.EndsWith("/scan-terminal/Documents/RC/RCBO-00003", Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().Uri);
    }

    [Fact]
    public async Task BarcodesAreReadAsGs1PalletsOrCodes()
    {
        var processor = Services.GetRequiredService<BarcodeProcessor>();
        // Initialised once before any of the reads below.
        await processor.InitializeAsync();

        // (37) carries the count, read as VariableCount 20.
        var gs1 = await processor.ProcessOutgoing("(01)15601234000020(10)BO-0002(37)20");
        Assert.Equal((BarcodeType.GS1, "OVO-EMB-M6", "BO-0002", 20m), (gs1.BarcodeType, gs1.Product!.Reference, gs1.Gs1Data!.BatchOrLot, gs1.Gs1Data.VariableCount));
        // The same string as a scanner sends it: no brackets, a group separator after the lot.
        var raw = await processor.ProcessOutgoing("]C10115601234000020" + "10BO-0002\u001D3720");
        Assert.Equal(("BO-0002", 20m), (raw.Gs1Data!.BatchOrLot, raw.Gs1Data.VariableCount));

        // A 00-prefixed SSCC resolves to the stored handling unit and the product on it.
        var pallet = await processor.ProcessOutgoing("00056012349000000019");
        Assert.Equal((BarcodeType.HandlingUnit, "056012349000000019", "OVO-CRU-M"), (pallet.BarcodeType, pallet.HandlingUnit!.HandlingUnitIdentifier, pallet.Product!.Reference));

        Assert.Equal("OVO-EMB-L12", (await processor.ProcessOutgoing("OVO-EMB-L12")).Product!.Reference);
        // An unknown plain code still returns a result, of type Code with no product.
        var unknown = await processor.ProcessOutgoing("NOPE");
        Assert.Equal((BarcodeType.Code, null), (unknown.BarcodeType, unknown.Product));
        // A bracketed string with only (99) yields no GS1 data.
        Assert.Null((await processor.ProcessOutgoing("(99)123")).Gs1Data);
        // Incoming: only the products the supplier supplies (Quinta das Galinhas: raw eggs).
        Assert.Null((await processor.ProcessIncoming("OVO-EMB-L12", new Guid("50000000-0000-4000-8000-000000000001"))).Product);
    }
}
