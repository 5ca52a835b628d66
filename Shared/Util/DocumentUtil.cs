namespace Shared.Util;

public static class DocumentUtil
{
    // What the pages read of a product on a line or an allocation.
    private static readonly string[] ProductIncludes = ["Product.ProductType", "Product.StockTrackingType", "Product.UOM", "Product.ProductPackagings", "Product.ProductUoms.UOM"];

    /// <summary>Everything DocumentEdit reads of a loaded document.</summary>
    public static readonly string[] DocumentIncludes =
    [
        "DocumentType", "DocumentStatus", "Series", "Supplier.SupplierProductTypes", "Supplier.SupplierLayingHouses",
        "Customer.CustomerAddresses", "DeliveryCustomerAddress", "OriginLocation", "DestinationLocation", "Carrier", "Driver", "Vehicle",
        .. ProductIncludes.Select(p => "DocumentLines." + p), "DocumentLines.ProductPackaging", "DocumentLines.UOM",
        .. ProductIncludes.Select(p => "DocumentLines.DocumentLineAllocations." + p),
        .. new[] { "Lot", "OriginHandlingUnit.PackSpec", "DestinationHandlingUnit.PackSpec", "UOM" }.Select(p => "DocumentLines.DocumentLineAllocations." + p),
    ];

    /// <summary>What DocumentNew copies from a customer order: its customer and its lines.</summary>
    public static readonly string[] DocumentEXIncludes = ["Customer", "DocumentLines.Product", "DocumentLines.ProductPackaging", "DocumentLines.UOM"];
}
