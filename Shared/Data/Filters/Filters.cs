namespace Shared.Data.Filters;

public class LocationFilter
{
    /// <summary>True: only locations that keep stock.</summary>
    public bool? HasStock { get; set; }
    public Guid? ParentId { get; set; }
}

public class SupplierFilter
{
    /// <summary>Suppliers of any of these product types.</summary>
    public List<Guid>? ProductTypeIds { get; set; }
}

public class DocumentFilter
{
    public Guid? DocumentTypeId { get; set; }
    public List<Guid>? DocumentStatusIds { get; set; }
    public Guid? CustomerId { get; set; }
}

public class LotFilter
{
    public Guid? ProductId { get; set; }
    /// <summary>The lot's own code or its supplier lot code.</summary>
    public string? Code { get; set; }
}

public class InventoryFilter
{
    public Guid? ProductId { get; set; }
    public Guid? LocationId { get; set; }
    public Guid? HandlingUnitId { get; set; }
}

public class ProductFilter
{
    public List<Guid>? ExcludedIds { get; set; }
    public List<Guid>? ProductTypeIds { get; set; }
    /// <summary>True: only products with stock; null: no stock filter.</summary>
    public bool? HasStock { get; set; }
}
