using Shared.Data.Entities;
using Shared.Data.Enums;

namespace Shared.Common.Models;

/// <summary>
/// Wraps a line: properties read and write the entity, and the allocation models built here are
/// written back into it by <see cref="GetEntity"/>.
/// </summary>
public class DocumentLineModel(DocumentLine entity)
{
    private ProductModel _product = entity.Product == null ? null! : new(entity.Product);

    public DocumentLineModel() : this(new DocumentLine { DocumentLineType = DocumentLineType.Product }) { }

    public ProductModel Product
    {
        get => _product;
        set { _product = value; entity.Product = value?.GetEntity(); entity.ProductId = value?.Id; }
    }
    public Guid? Id => entity.Id;
    public ProductPackaging? ProductPackaging { get => entity.ProductPackaging; set { entity.ProductPackaging = value; entity.ProductPackagingId = value?.Id; } }
    public UOM? UOM { get => entity.UOM; set { entity.UOM = value; entity.UOMId = value?.Id; } }
    public decimal Quantity { get => entity.Quantity; set => entity.Quantity = value; }
    public decimal OrderedQuantity => entity.OrderedQuantity;
    public List<DocumentLineAllocationModel> DocumentLineAllocations { get; } = (entity.DocumentLineAllocations ?? []).Select(a => new DocumentLineAllocationModel(a)).ToList();
    public List<UomOption> UomOptions => UomOption.Of(entity.Product, _ => true);
    public List<UomOption> PurchaseUomOptions => UomOption.Of(entity.Product, pu => pu.UseInPurchase);
    public List<UomOption> SalesUomOptions => UomOption.Of(entity.Product, pu => pu.UseInSales);
    public UomOption? SelectedUomOption { get => UomOptions.FirstOrDefault(o => o.Uom.Id == UOM?.Id); set => UOM = value?.Uom; }

    /// <summary>
    /// The line counts what its allocations hold, each converted from its own unit to the line's
    /// (e.g. 2 boxes of 12 on a line counted in units give 24). A unit the product lacks counts as
    /// the base unit.
    /// </summary>
    public void RecalculateQuantity() => Quantity = DocumentLineAllocations.Sum(a => a.Quantity * Factor(a.UOM)) / Factor(UOM);

    private decimal Factor(UOM? uom) => UomOptions.FirstOrDefault(o => o.Uom.Id == uom?.Id)?.Factor ?? 1;

    public DocumentLine GetEntity()
    {
        entity.DocumentLineAllocations = DocumentLineAllocations.Select(a => a.GetEntity()).ToList();
        return entity;
    }
}
