/*
 * Wraps a Product read-only for selection lists. Every property reads the entity except
 * CurrentStock, and packagings are wrapped once, when the model is built.
 */
using Shared.Data.Entities;

namespace Shared.Common.Models;

public class ProductModel(Product entity)
{
    public Guid? Id => entity.Id;
    public string Name => entity.Name;
    public string Reference => entity.Reference;
    /// <summary>Filled by the caller from the inventory; not stored on the product.</summary>
    public decimal CurrentStock { get; set; }
    public Guid? ProductTypeId => entity.ProductTypeId;
    public ProductType ProductType => entity.ProductType;
    public StockTrackingType StockTrackingType => entity.StockTrackingType;
    public UOM UOM => entity.UOM;
    public Guid? DefaultPurchaseUOMId => entity.DefaultPurchaseUOMId;
    public Guid? DefaultSalesUOMId => entity.DefaultSalesUOMId;
    /// <summary>
    /// Stays null, not empty, when the product's packaging list is null.
    /// </summary>
    public List<ProductPackagingModel>? ProductPackagings { get; } = entity.ProductPackagings?.Select(pp => new ProductPackagingModel(pp)).ToList();

    public Product GetEntity() => entity;
}
