using Shared.Data.Entities;
using Shared.Data.Enums;
using Shared.Data.Filters;
using Shared.Interfaces;

namespace Server.Client.Services;

/// <summary>
/// Reads a scanned code: a GS1 element string (GTIN, contained GTIN, batch/lot, count, SSCC), a
/// pallet identifier or a plain product code, and finds the product or pallet it names.
/// </summary>
public class BarcodeProcessor(IProductService productService, ISupplierService supplierService, IHandlingUnitService handlingUnitService, IInventoryService inventoryService)
{
    private const char GroupSeparator = '\u001D';

    // Length of the data of the fixed-length application identifiers; the others run up to a group
    // separator or the end, with at most the length given.
    private static readonly Dictionary<string, (bool Fixed, int Length)> ApplicationIdentifiers = new()
    {
        ["00"] = (true, 18), ["01"] = (true, 14), ["02"] = (true, 14),
        ["11"] = (true, 6), ["13"] = (true, 6), ["15"] = (true, 6), ["17"] = (true, 6),
        ["10"] = (false, 20), ["21"] = (false, 20), ["30"] = (false, 8), ["37"] = (false, 8),
    };

    private List<Product> _products = [];

    public async Task InitializeAsync()
    {
        _products = await productService.GetAllAsync([nameof(Product.ProductPackagings), nameof(Product.ProductType), nameof(Product.StockTrackingType)]);
    }

    public Task<ParseResult> ProcessOutgoing(string barcode) => ProcessAsync(barcode, _products);

    /// <summary>With a supplier, only the products of the types that supplier supplies are found.</summary>
    public async Task<ParseResult> ProcessIncoming(string barcode, Guid? supplierId)
    {
        var products = _products;
        if (supplierId is not null)
        {
            var supplier = await supplierService.FindByIdAsync(supplierId.Value, [nameof(Supplier.SupplierProductTypes)]);
            var productTypeIds = supplier.SupplierProductTypes.Select(spt => spt.ProductTypeId).ToHashSet();
            products = products.Where(p => productTypeIds.Contains(p.ProductTypeId)).ToList();
        }

        return await ProcessAsync(barcode, products);
    }

    private async Task<ParseResult> ProcessAsync(string barcode, List<Product> products)
    {
        barcode = barcode.Trim();
        if (IsGs1(barcode))
        {
            var gs1Data = ParseGs1(barcode);
            var result = new ParseResult { BarcodeType = BarcodeType.GS1, Gs1Data = gs1Data };
            if (gs1Data?.Sscc is not null)
            {
                return await FindHandlingUnitAsync(gs1Data.Sscc, products) ?? result;
            }
            result.Product = FindByGtin(products, gs1Data?.Gtin ?? gs1Data?.TradeItemGtin);
            return result;
        }

        var product = products.FirstOrDefault(p => p.Reference == barcode) ?? FindByGtin(products, barcode);
        if (product is not null)
        {
            return new ParseResult { BarcodeType = BarcodeType.Code, Product = product };
        }

        return await FindHandlingUnitAsync(barcode, products) ?? new ParseResult { BarcodeType = BarcodeType.Code };
    }

    /// <summary>
    /// A pallet is read as the product it holds (the first, when it holds several), so an empty
    /// pallet names no product.
    /// </summary>
    private async Task<ParseResult?> FindHandlingUnitAsync(string identifier, List<Product> products)
    {
        var handlingUnit = await handlingUnitService.FindByIdentifierAsync(identifier);
        if (handlingUnit is null) { return null; }

        var stockLevels = await inventoryService.GetStockLevelsAsync(new InventoryFilter { HandlingUnitId = handlingUnit.Id });
        var productIds = stockLevels.Select(sl => sl.Product.Id).ToList();
        return new ParseResult
        {
            BarcodeType = BarcodeType.HandlingUnit,
            HandlingUnit = handlingUnit,
            Product = products.FirstOrDefault(p => productIds.Contains(p.Id)),
        };
    }

    private static Product? FindByGtin(List<Product> products, string? gtin)
    {
        if (string.IsNullOrWhiteSpace(gtin)) { return null; }

        // A GTIN-14 and the GTIN-13 it carries name the same item.
        var shortGtin = gtin.Length == 14 && gtin[0] == '0' ? gtin[1..] : gtin;
        bool Matches(string? candidate) => candidate == gtin || candidate == shortGtin;
        return products.FirstOrDefault(p => (p.ProductPackagings ?? []).Any(pp => Matches(pp.GTIN)))
            ?? products.FirstOrDefault(p => Matches(p.GTIN));
    }

    /// <summary>
    /// A GS1 string carries a symbology identifier, group separators or bracketed identifiers, or
    /// is a long run of digits that starts with an SSCC or GTIN identifier.
    /// </summary>
    private static bool IsGs1(string barcode) =>
        barcode.StartsWith("]C1") || barcode.StartsWith("]d2") || barcode.StartsWith("]Q3") || barcode.StartsWith('(')
        || barcode.Contains(GroupSeparator)
        || (barcode.Length > 16 && barcode.All(char.IsAsciiDigit) && (barcode.StartsWith("00") || barcode.StartsWith("01") || barcode.StartsWith("02")));

    /// <summary>Null when the string is not a well-formed GS1 element string.</summary>
    private static Gs1Data? ParseGs1(string barcode)
    {
        var text = barcode.StartsWith(']') ? barcode[3..] : barcode;
        var elements = new Dictionary<string, string>();
        var position = 0;
        while (position < text.Length)
        {
            string ai;
            if (text[position] == '(')
            {
                var close = text.IndexOf(')', position);
                if (close < 0) { return null; }
                ai = text[(position + 1)..close];
                position = close + 1;
            }
            else
            {
                if (position + 2 > text.Length) { return null; }
                ai = text.Substring(position, 2);
                position += 2;
            }

            if (!ApplicationIdentifiers.TryGetValue(ai, out var format)) { return null; }

            var end = text.IndexOfAny([GroupSeparator, '('], position);
            if (end < 0) { end = text.Length; }
            if (format.Fixed) { end = position + format.Length; }
            if (end > text.Length || end - position > format.Length || end == position) { return null; }

            elements[ai] = text[position..end];
            position = end < text.Length && text[end] == GroupSeparator ? end + 1 : end;
        }

        if ((elements.ContainsKey("30") && !decimal.TryParse(elements["30"], out _)) || (elements.ContainsKey("37") && !decimal.TryParse(elements["37"], out _)))
        {
            return null;
        }

        var count = elements.GetValueOrDefault("30") ?? elements.GetValueOrDefault("37");
        return new Gs1Data
        {
            Sscc = elements.GetValueOrDefault("00"),
            Gtin = elements.GetValueOrDefault("01"),
            TradeItemGtin = elements.GetValueOrDefault("02"),
            BatchOrLot = elements.GetValueOrDefault("10"),
            VariableCount = count is null ? null : decimal.Parse(count),
        };
    }
}

public class ParseResult
{
    public BarcodeType BarcodeType { get; set; }
    public Gs1Data? Gs1Data { get; set; }
    public Product? Product { get; set; }
    public HandlingUnit? HandlingUnit { get; set; }
}

public class Gs1Data
{
    public string? Sscc { get; set; }
    public string? Gtin { get; set; }
    /// <summary>The GTIN of the trade items a logistic unit contains (AI 02).</summary>
    public string? TradeItemGtin { get; set; }
    public string? BatchOrLot { get; set; }
    public decimal? VariableCount { get; set; }
}
