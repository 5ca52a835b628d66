/*
 * Each method builds a list of (broken, reason) pairs, and FirstBroken returns the first broken
 * one, so the order of the rules decides which message the user sees. Header and lines are checked
 * by separate methods, and neither calls the other. Which party, location, driver and vehicle
 * rules apply depends on the document type's OperationType. With no DocumentType navigation
 * loaded, the type is null, those rules are skipped, and only the type, series and status rules
 * can fail.
 */
using Shared.Data.Entities;
using Shared.Data.ValueObjects;

namespace Shared.Common.Validators;

/// <summary>
/// IsValid true always comes with an empty reason; false carries the message of the first broken
/// rule.
/// </summary>
public record ValidationResult(bool IsValid, string Reason);

/// <summary>
/// Checks a document before it is saved; the first rule broken gives the reason. The pages send
/// navigations and stored documents may carry only keys, so either one counts as set.
/// </summary>
public class DocumentValidator
{
    public ValidationResult ValidateHeader(Document d)
    {
        // Example: External needs origin, destination, driver and vehicle; Incoming needs a
        // supplier and a destination; Outgoing needs a customer and an origin; Internal needs an
        // origin and a destination.
        var type = d.DocumentType?.OperationType;
        return FirstBroken(
            (!IsSet(d.DocumentType, d.DocumentTypeId), "Tipo de documento não definido"),
            (!IsSet(d.Series, d.SeriesId), "Série não definida"),
            (!IsSet(d.DocumentStatus, d.DocumentStatusId), "Estado do documento não definido"),
            (type == OperationType.Incoming && !IsSet(d.Supplier, d.SupplierId), "Fornecedor não definido"),
            (type == OperationType.Outgoing && !IsSet(d.Customer, d.CustomerId), "Cliente não definido"),
            (type is OperationType.Outgoing or OperationType.Internal or OperationType.External && !IsSet(d.OriginLocation, d.OriginLocationId), "Local de origem não definido"),
            (type is OperationType.Incoming or OperationType.Internal or OperationType.External && !IsSet(d.DestinationLocation, d.DestinationLocationId), "Local de destino não definido"),
            (type == OperationType.External && !IsSet(d.Driver, d.DriverId), "Motorista não definido"),
            (type == OperationType.External && !IsSet(d.Vehicle, d.VehicleId), "Viatura não definida"));
    }

    public ValidationResult ValidateLines(Document d)
    {
        var lines = d.DocumentLines ?? [];
        // Allocations from every line are flattened so the lot and quantity rules check them all;
        // a null allocation list counts as empty.
        var allocations = lines.SelectMany(l => l.DocumentLineAllocations ?? []).ToList();
        // A lot is required only when the allocation's Product navigation has tracking code "lot",
        // so an allocation with only ProductId is not lot-checked. Zero quantities pass; only
        // negatives fail.
        return FirstBroken(
            (lines.Any(l => !IsSet(l.Product, l.ProductId)), "Linha sem produto"),
            (lines.Any(l => !IsSet(l.UOM, l.UOMId)), "Linha sem unidade"),
            (allocations.Any(a => a.Product?.StockTrackingType?.Code == "lot" && !IsSet(a.Lot, a.LotId)), "Lote não definido"),
            (lines.Any(l => l.Quantity < 0) || allocations.Any(a => a.Quantity < 0), "Quantidade negativa"));
    }

    /// <summary>
    /// Either the navigation or its key is enough; only both null counts as unset.
    /// </summary>
    private static bool IsSet(object? navigation, Guid? id) => navigation != null || id != null;

    /// <summary>
    /// When nothing is broken, FirstOrDefault yields a default tuple (false, null). The pattern
    /// rejects it, giving a valid result with an empty reason.
    /// </summary>
    private static ValidationResult FirstBroken(params (bool Broken, string Reason)[] rules) =>
        rules.FirstOrDefault(r => r.Broken) is { Broken: true } r ? new(false, r.Reason) : new(true, string.Empty);
}
