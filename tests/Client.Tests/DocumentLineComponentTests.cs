/*
 * Renders one DocumentLineComponent on its own, without the pages or database, for an outgoing
 * line of 4 against an order of 10 in a unit named DZ, and checks the product name, the quantity
 * spans and the colour of the count.
 */
using MudBlazor.Services;
using Server.Client.Components;
using Shared.Common.Models;
using Shared.Data.Entities;
using Shared.Data.ValueObjects;

namespace Client.Tests;

public class DocumentLineComponentTests : BunitContext
{
    [Fact]
    public void ShowsTheQuantityAgainstTheOrderedQuantity()
    {
        Services.AddMudServices();
        // Loose mode answers MudBlazor's JavaScript calls with default results instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        var unit = new UOM { Id = Guid.NewGuid(), Name = "DZ" };
        var product = new Product { Id = Guid.NewGuid(), Name = "Ovo M", UOM = unit, ProductType = new() { Code = "packagedegg" }, StockTrackingType = new() { Code = "none" } };
        // Quantity 4 against OrderedQuantity 10, so the line is short of its order.
        var line = new DocumentLineModel(new DocumentLine { Product = product, UOM = unit, Quantity = 4, OrderedQuantity = 10 });

        var card = Render<DocumentLineComponent>(p => p
            .Add(c => c.OperationType, OperationType.Outgoing)
            .Add(c => c.DocumentLine, line));

        Assert.Contains("Ovo M", card.Markup);
        var quantities = card.FindAll("p.m-0 > span").Select(s => s.TextContent.Trim()).ToList();
        // Spans with no text are dropped and non-breaking spaces removed, leaving the count, the
        // slash, the ordered quantity and the unit name.
        Assert.Equal(["4", "/", "10", "DZ"], quantities.Where(q => q != "").Select(q => q.Replace("\u00A0", "")));
        // Short of the order: the count is red.
        Assert.Contains("color: " + MudBlazor.Colors.Red.Darken1, card.Find("p.m-0 > span").GetAttribute("style"));
    }
}
