using Shared.Data.Entities;

namespace Shared.Common.Models;

/// <summary>
/// Wraps an allocation: every property reads and writes the entity, so edits made to the entity
/// elsewhere (the allocation dialog, the pack button) show here too.
/// </summary>
public class DocumentLineAllocationModel(DocumentLineAllocation entity)
{
    private ProductModel _product = entity.Product == null ? null! : new(entity.Product);

    public DocumentLineAllocationModel() : this(new DocumentLineAllocation()) { }

    public ProductModel Product
    {
        get => _product;
        set { _product = value; entity.Product = value?.GetEntity(); entity.ProductId = value?.Id; }
    }
    // The navigation wins over the key: callers replace navigations without touching the keys.
    public Guid? ProductId => entity.Product?.Id ?? entity.ProductId;
    public Lot? Lot { get => entity.Lot; set { entity.Lot = value; entity.LotId = value?.Id; } }
    public HandlingUnit? OriginHandlingUnit { get => entity.OriginHandlingUnit; set { entity.OriginHandlingUnit = value; entity.OriginHandlingUnitId = value?.Id; } }
    public HandlingUnit? DestinationHandlingUnit { get => entity.DestinationHandlingUnit; set { entity.DestinationHandlingUnit = value; entity.DestinationHandlingUnitId = value?.Id; } }
    public Guid? DestinationHandlingUnitId => entity.DestinationHandlingUnit?.Id ?? entity.DestinationHandlingUnitId;
    public decimal Quantity { get => entity.Quantity; set => entity.Quantity = value; }
    public UOM? UOM { get => entity.UOM; set { entity.UOM = value; entity.UOMId = value?.Id; } }
    public List<UomOption> UomOptions => UomOption.Of(entity.Product, _ => true);
    public UomOption? SelectedUomOption { get => UomOptions.FirstOrDefault(o => o.Uom.Id == UOM?.Id); set => UOM = value?.Uom; }

    public DocumentLineAllocation GetEntity() => entity;
}
