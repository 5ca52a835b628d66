/*
 * A handling unit with a unique identifier, counter and date. The location and series codes are
 * kept as text beside the series reference, and a pack specification is optional.
 */
namespace Shared.Data.Entities;

public class HandlingUnit : Entity
{
    public Guid? HandlingUnitTypeId { get; set; }
    public int Counter { get; set; }
    /// <summary>
    /// Unique across all handling units by index, and empty by default.
    /// </summary>
    public string HandlingUnitIdentifier { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public string LocationCode { get; set; } = string.Empty;
    public Guid? SeriesId { get; set; }
    public Series? Series { get; set; }
    public string SeriesCode { get; set; } = string.Empty;
    public Guid? PackSpecId { get; set; }
    public PackSpec? PackSpec { get; set; }
}
