/*
 * Adapts a Document entity for data binding. The constructor wraps the customer, the delivery
 * address and each line once, and later edits go through the setters straight into the same
 * entity. Only the Customer setter raises PropertyChanged, so listeners hear about customer
 * changes and nothing else. Lines added to or removed from DocumentLines reach the entity only
 * when GetEntity rebuilds its line list.
 */
using System.ComponentModel;
using Shared.Data.Entities;

namespace Shared.Common.Models;

/// <summary>
/// Wraps a document for the pages: header properties read and write the entity (a navigation's
/// setter also sets its key), and the line models built here are written back by
/// <see cref="GetEntity"/>, which returns the same entity instance.
/// </summary>
public class DocumentModel : INotifyPropertyChanged
{
    private readonly Document _entity;
    /// <summary>
    /// These cached wrappers are returned by the getters instead of being rebuilt from the entity,
    /// so a binding sees the same model instance on every read.
    /// </summary>
    private CustomerModel? _customer;
    private CustomerAddressModel? _deliveryCustomerAddress;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Starts from an empty Document, so Id is null (not yet saved) and DocumentLines starts as an
    /// empty list.
    /// </summary>
    public DocumentModel() : this(new Document()) { }

    public DocumentModel(Document entity)
    {
        _entity = entity;
        // Wrapped once, here. If the entity carries only CustomerId and no loaded Customer, the
        // model starts with Customer set to null.
        _customer = entity.Customer == null ? null : new(entity.Customer);
        // The address is taken from the customer's own list, so a select over that list shows it.
        _deliveryCustomerAddress = _customer?.CustomerAddresses?.FirstOrDefault(a => a.Id == entity.DeliveryCustomerAddressId)
            ?? (entity.DeliveryCustomerAddress == null ? null : new(entity.DeliveryCustomerAddress));
        // A null line list on the entity gives an empty model list, not null.
        DocumentLines = (entity.DocumentLines ?? []).Select(l => new DocumentLineModel(l)).ToList();
    }

    public Guid? Id => _entity.Id;
    /// <summary>
    /// Barcode, Date, PromisedDeliveryDate, DocumentType and Series are read-only here, so pages
    /// cannot change them through this model.
    /// </summary>
    public string Barcode => _entity.Barcode;
    public DateTime Date => _entity.Date;
    public DateTime? PromisedDeliveryDate => _entity.PromisedDeliveryDate;
    public DocumentType DocumentType => _entity.DocumentType;
    /// <summary>
    /// Setting null clears both the navigation and its key, because the key comes from value?.Id.
    /// </summary>
    public DocumentStatus DocumentStatus { get => _entity.DocumentStatus; set { _entity.DocumentStatus = value; _entity.DocumentStatusId = value?.Id; } }
    public Series? Series => _entity.Series;
    public Guid? SeriesId => _entity.SeriesId;
    public Location? OriginLocation { get => _entity.OriginLocation; set { _entity.OriginLocation = value; _entity.OriginLocationId = value?.Id; } }
    public Location? DestinationLocation { get => _entity.DestinationLocation; set { _entity.DestinationLocation = value; _entity.DestinationLocationId = value?.Id; } }
    public Supplier? Supplier { get => _entity.Supplier; set { _entity.Supplier = value; _entity.SupplierId = value?.Id; } }

    /// <summary>
    /// The setter writes the wrapped customer entity and its key but leaves DeliveryCustomerAddress
    /// as it was. Setting null clears both the customer and CustomerId.
    /// </summary>
    public CustomerModel? Customer
    {
        get => _customer;
        set
        {
            _customer = value;
            _entity.Customer = value?.GetEntity();
            _entity.CustomerId = value?.Id;
            // DocumentNew resets the delivery address when the customer changes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Customer)));
        }
    }

    /// <summary>
    /// Writes the navigation and key like the other setters, and raises no change event.
    /// </summary>
    public CustomerAddressModel? DeliveryCustomerAddress
    {
        get => _deliveryCustomerAddress;
        set { _deliveryCustomerAddress = value; _entity.DeliveryCustomerAddress = value?.GetEntity(); _entity.DeliveryCustomerAddressId = value?.Id; }
    }

    public string CustomerDocumentReference { get => _entity.CustomerDocumentReference; set => _entity.CustomerDocumentReference = value; }
    public string SupplierDocumentReference { get => _entity.SupplierDocumentReference; set => _entity.SupplierDocumentReference = value; }
    public string LicensePlate { get => _entity.LicensePlate; set => _entity.LicensePlate = value; }
    public Carrier? Carrier { get => _entity.Carrier; set { _entity.Carrier = value; _entity.CarrierId = value?.Id; } }
    public Driver? Driver { get => _entity.Driver; set { _entity.Driver = value; _entity.DriverId = value?.Id; } }
    public Vehicle? Vehicle { get => _entity.Vehicle; set { _entity.Vehicle = value; _entity.VehicleId = value?.Id; } }
    public List<DocumentLineModel> DocumentLines { get; }

    /// <summary>
    /// Replaces the entity's line list with a new one on every call, so lines removed from
    /// DocumentLines drop out. For example, three models give a three-item list even if the entity
    /// was loaded with four lines.
    /// </summary>
    public Document GetEntity()
    {
        _entity.DocumentLines = DocumentLines.Select(l => l.GetEntity()).ToList();
        return _entity;
    }
}
