using Shared.Data.ValueObjects;

namespace Shared.Data.Entities;

public class DocumentType : Entity
{
    /// <summary>Customer orders ("EC"), the source documents of outgoing shipments.</summary>
    public static readonly Guid ECId = new("5b0f4c1e-3f6a-4f0e-9a59-0c3a7e2b1e01");

    public string Code { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public OperationType OperationType { get; set; }
    public bool IsActive { get; set; } = true;
}
