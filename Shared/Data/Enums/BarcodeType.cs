namespace Shared.Data.Enums;

public enum BarcodeType
{
    /// <summary>A plain product code or GTIN.</summary>
    Code,
    GS1,
    HandlingUnit,
}
