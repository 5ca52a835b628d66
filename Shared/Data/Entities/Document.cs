/*
 * Document header row. Each reference is held both as a nullable Guid key and as a navigation, and
 * callers may set either one, which is why DocumentValidator accepts either. Navigations declared
 * non-null, such as DocumentType and DocumentStatus, start as null! and stay null until set or
 * loaded. Lines hang off DocumentLines and are deleted together with the document.
 */
namespace Shared.Data.Entities;

public class Document : Entity
{
    public int Number { get; set; }
    public string Barcode { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public DateTime? ShipmentDate { get; set; }
    public DateTime? PromisedDeliveryDate { get; set; }
    public DateTime CreatedAt { get; set; }
    public Guid? DocumentTypeId { get; set; }
    /// <summary>
    /// Declared non-null but defaults to null!, so a new document has no type until one is set.
    /// </summary>
    public DocumentType DocumentType { get; set; } = null!;
    public Guid? DocumentStatusId { get; set; }
    public DocumentStatus DocumentStatus { get; set; } = null!;
    public Guid? SeriesId { get; set; }
    public Series? Series { get; set; }
    public Guid? SupplierId { get; set; }
    public Supplier? Supplier { get; set; }
    public Guid? CustomerId { get; set; }
    public Customer? Customer { get; set; }
    public Guid? DeliveryCustomerAddressId { get; set; }
    public CustomerAddress? DeliveryCustomerAddress { get; set; }
    public Guid? OriginLocationId { get; set; }
    public Location? OriginLocation { get; set; }
    public Guid? DestinationLocationId { get; set; }
    public Location? DestinationLocation { get; set; }
    public Guid? CarrierId { get; set; }
    public Carrier? Carrier { get; set; }
    public Guid? DriverId { get; set; }
    public Driver? Driver { get; set; }
    public Guid? VehicleId { get; set; }
    public Vehicle? Vehicle { get; set; }
    public string CustomerDocumentReference { get; set; } = string.Empty;
    public string SupplierDocumentReference { get; set; } = string.Empty;
    public string LicensePlate { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty list; DocumentModel.GetEntity replaces it wholesale.
    /// </summary>
    public List<DocumentLine> DocumentLines { get; set; } = [];
}
