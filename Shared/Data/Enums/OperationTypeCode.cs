namespace Shared.Data.Enums;

/// <summary>
/// Document-facing name of an operation: goods are received, delivered, moved between our own
/// locations, or produced.
/// </summary>
public enum OperationTypeCode
{
    Receipt,
    Delivery,
    Transfer,
    Production,
}
