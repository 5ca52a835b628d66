/*
 * Drives the DocumentNew page for each document type code through PageTest's helpers: Pick chooses
 * from a select, Search picks a row in a search dialog. Each test checks that Confirmar stays
 * disabled until the required fields are set, then confirms. Confirm waits for the navigation to
 * the new document's edit page and returns the last URL segment, its barcode, which StoredAsync
 * reads back from the database to check what was saved.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Client.Tests;

public class DocumentNewTests : PageTest
{
    /// <summary>
    /// Waits until Confirmar is enabled, clicks it, waits for the URL of the new document's edit
    /// page, and returns its last segment, the new barcode.
    /// </summary>
    private string Confirm(IRenderedComponent<Server.Client.Pages.DocumentNew> page, string docTypeCode)
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        page.WaitForAssertion(() => Assert.True(CanConfirm(page)));
        page.FindAll("button").Single(b => b.TextContent == "Confirmar").Click();
        // The new barcode starts with the type code followed by T1-, so the check matches the
        // start of it.
        page.WaitForAssertion(() => Assert.Contains($"/scan-terminal/Documents/{docTypeCode}/{docTypeCode}T1-", navigation.Uri));
        return navigation.Uri.Split('/').Last();
    }

    /// <summary>
    /// True when the Confirmar button has no disabled attribute.
    /// </summary>
    private bool CanConfirm(IRenderedComponent<Server.Client.Pages.DocumentNew> page) =>
        !page.FindAll("button").Single(b => b.TextContent == "Confirmar").HasAttribute("disabled");

    /// <summary>
    /// A reception needs both a supplier and a destination location: the supplier alone leaves
    /// Confirmar disabled, and the saved document starts open.
    /// </summary>
    [Fact]
    public async Task Incoming_NeedsSupplierAndDestination()
    {
        var page = RenderNew("RC");
        page.WaitForElement(".mud-grid");
        Search(page, "Fornecedor", "Quinta das Galinhas");
        Assert.False(CanConfirm(page));
        Pick(page, "Armazem Destino", "Matéria-Prima");

        var document = await StoredAsync(Confirm(page, "RC"));
        Assert.Equal(("Quinta das Galinhas", "Matéria-Prima", "open"), (document.Supplier!.Name, document.DestinationLocation!.Name, document.DocumentStatus.Code));
    }

    /// <summary>
    /// Choosing order ECBO-00001 as origin copies its customer, delivery address, customer
    /// reference and lines into the new shipment.
    /// </summary>
    [Fact]
    public async Task Outgoing_FromAnOrder_TakesItsCustomerAndLinesToFulfil()
    {
        var page = RenderNew("EX");
        page.WaitForElement(".mud-grid");
        // The origin starts at the location that keeps finished products; the customer is missing.
        Assert.Contains("Produto Acabado", Field(page, "Armazem Origem").TextContent + page.Find(".mud-grid-item input").GetAttribute("value"));
        Assert.False(CanConfirm(page));
        // Setting the origin document also fills the customer, which enables Confirmar.
        Search(page, "Documento Origem", "ECBO-00001");

        var document = await StoredAsync(Confirm(page, "EX"));
        Assert.Equal(("Supermercados Sol", "Loja Lisboa", "ENC-SOL-0457"), (document.Customer!.Name, document.DeliveryCustomerAddress!.Name, document.CustomerDocumentReference));
        // Each tuple is LineNumber, OrderedQuantity, Quantity, OriginDocumentLineNumber: the
        // ordered quantities 200 and 50 are copied, Quantity starts at 0, and each line keeps its
        // order line number.
        Assert.Equal([(1, 200m, 0m, 1), (2, 50m, 0m, 2)], document.DocumentLines.Select(l => (l.LineNumber, l.OrderedQuantity, l.Quantity, l.OriginDocumentLineNumber)));
        // The id of ECBO-00001 in the sample data; every copied line points back to it.
        Assert.All(document.DocumentLines, l => Assert.Equal(new Guid("DC000000-0000-4000-8000-000000000003"), l.OriginDocumentId));
    }

    /// <summary>
    /// An internal transfer from Matéria-Prima offers exactly Armazém Central and Produto Acabado
    /// as destinations, in that order, without the origin.
    /// </summary>
    [Fact]
    public async Task Internal_GoesToAnotherLocationOfTheSameSite()
    {
        var page = RenderNew("TI");
        page.WaitForElement(".mud-grid");
        Pick(page, "Armazem Origem", "Matéria-Prima");
        Field(page, "Armazem Destino").MouseDown();
        Popovers.WaitForAssertion(() => Assert.Equal(["Armazém Central", "Produto Acabado"], Popovers.FindAll(".mud-list-item").Select(i => i.TextContent.Trim())));
        // The last entry is Produto Acabado, the destination asserted below.
        Popovers.FindAll(".mud-list-item").Last().Click();

        var document = await StoredAsync(Confirm(page, "TI"));
        Assert.Equal(("Matéria-Prima", "Produto Acabado"), (document.OriginLocation!.Name, document.DestinationLocation!.Name));
    }

    /// <summary>
    /// An external transfer needs origin, destination, driver and vehicle; with only the driver
    /// set, Confirmar stays disabled.
    /// </summary>
    [Fact]
    public async Task External_GoesToAnotherSiteWithDriverAndVehicle()
    {
        // A site that holds stock itself has no parent to be listed under.
        using (var db = Db.CreateDbContext())
        {
            // Saved through its own context before the page renders, so the page reads the changed
            // location.
            db.Locations.Single(l => l.Code == "EXT").HasStock = true;
            db.SaveChanges();
        }
        var page = RenderNew("GT");
        page.WaitForElement(".mud-grid");
        Pick(page, "Armazem Origem", "Produto Acabado");
        Pick(page, "Armazem Destino", "Externo Cais 1");
        // An empty item text clicks the first listed driver, since every entry's text contains the
        // empty string.
        Pick(page, "Motorista", "");
        Assert.False(CanConfirm(page));
        Pick(page, "Viatura", "");

        var document = await StoredAsync(Confirm(page, "GT"));
        Assert.Equal("Externo Cais 1", document.DestinationLocation!.Name);
        Assert.NotNull(document.Driver);
        Assert.NotNull(document.Vehicle);
    }
}
