/*
 * A product with a base unit, a type and a stock tracking kind. Default purchase and sales units
 * are held by key only. The packaging and extra-unit lists have no initializer, so they are null
 * unless filled.
 */
namespace Shared.Data.Entities;

public class Product : Entity
{
    public string Reference { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? GTIN { get; set; }
    public Guid? ProductTypeId { get; set; }
    public ProductType ProductType { get; set; } = null!;
    public Guid? StockTrackingTypeId { get; set; }
    public StockTrackingType StockTrackingType { get; set; } = null!;
    public Guid? UOMId { get; set; }
    public UOM UOM { get; set; } = null!;
    public Guid? DefaultPurchaseUOMId { get; set; }
    public Guid? DefaultSalesUOMId { get; set; }
    public List<ProductPackaging>? ProductPackagings { get; set; }
    /// <summary>
    /// Each entry holds Factor base units; UomOption lists the base unit first with factor 1, then
    /// these.
    /// </summary>
    public List<ProductUom>? ProductUoms { get; set; }
}
