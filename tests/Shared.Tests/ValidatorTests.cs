/*
 * Tests DocumentValidator's header and line checks by building a passing document, breaking one
 * thing at a time, and comparing the validity flag and reason text. Each rule string pairs a
 * Document property name with its expected reason, split on the colon; reflection uses the name to
 * set or clear that property.
 */
using Shared.Common.Validators;
using Shared.Data.Entities;
using Shared.Data.ValueObjects;

namespace Shared.Tests;

public class ValidatorTests
{
    /// <summary>
    /// Header always sets these three, so the theory data lists only the rules specific to each
    /// operation type.
    /// </summary>
    private static readonly string[] CommonRules = ["Series:Série não definida", "DocumentStatus:Estado do documento não definido", "DocumentType:Tipo de documento não definido"];

    // Each field named is required for the type: with all set the header passes, and clearing
    // any one of them gives its reason.
    [Theory]
    [InlineData(OperationType.Incoming, "Supplier:Fornecedor não definido", "DestinationLocation:Local de destino não definido")]
    [InlineData(OperationType.Outgoing, "OriginLocation:Local de origem não definido", "Customer:Cliente não definido")]
    [InlineData(OperationType.Internal, "OriginLocation:Local de origem não definido", "DestinationLocation:Local de destino não definido")]
    [InlineData(OperationType.External, "OriginLocation:Local de origem não definido", "DestinationLocation:Local de destino não definido",
        "Driver:Motorista não definido", "Vehicle:Viatura não definida")]
    public void HeaderNeedsWhatItsOperationTypeNeeds(OperationType type, params string[] rules)
    {
        Assert.True(new DocumentValidator().ValidateHeader(Header(type, rules)).IsValid);
        // The header is rebuilt on each pass so that exactly one property is null per check.
        foreach (var rule in CommonRules.Concat(rules))
        {
            var document = Header(type, rules);
            typeof(Document).GetProperty(rule.Split(':')[0])!.SetValue(document, null);
            var result = new DocumentValidator().ValidateHeader(document);
            Assert.Equal((false, rule.Split(':')[1]), (result.IsValid, result.Reason));
        }
    }

    private static Document Header(OperationType type, string[] rules)
    {
        var document = new Document { DocumentType = new() { OperationType = type }, Series = new(), DocumentStatus = new() };
        // Activator gives each listed navigation an empty instance, which needs a public
        // parameterless constructor on that property's type.
        foreach (var property in rules.Select(r => typeof(Document).GetProperty(r.Split(':')[0])!))
            property.SetValue(document, Activator.CreateInstance(property.PropertyType));
        return document;
    }

    [Theory]
    [InlineData("", "")]
    [InlineData("product", "Linha sem produto")]
    [InlineData("uom", "Linha sem unidade")]
    [InlineData("lot", "Lote não definido")]
    [InlineData("untracked", "")]
    [InlineData("negative", "Quantidade negativa")]
    public void LinesNeedProductUnitAndLotAndNoNegativeQuantity(string fault, string reason)
    {
        // Code "none" makes the product untracked, so a missing lot still passes there, while code
        // "lot" with a missing lot fails.
        var product = new Product { StockTrackingType = new() { Code = fault == "untracked" ? "none" : "lot" } };
        var line = new DocumentLine
        {
            Product = fault == "product" ? null : product,
            UOM = fault == "uom" ? null : new(),
            DocumentLineAllocations = [new() { Product = product, Lot = fault is "lot" or "untracked" ? null : new(), Quantity = fault == "negative" ? -1 : 1 }],
        };
        var result = new DocumentValidator().ValidateLines(new Document { DocumentLines = [line] });
        // An empty reason means the line is expected to pass.
        Assert.Equal((reason == "", reason), (result.IsValid, result.Reason));
    }
}
