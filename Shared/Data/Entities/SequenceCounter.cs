namespace Shared.Data.Entities;

/// <summary>
/// One counter per scope type and key (a GS1 prefix, a series and location and day, ...). The
/// version changes on every allocation, so two callers can never hand out the same value.
/// </summary>
public class SequenceCounter : Entity
{
    public string SequenceScopeTypeCode { get; set; } = string.Empty;
    public string ScopeKey { get; set; } = string.Empty;
    public long LastValue { get; set; }
    public Guid ConcurrencyVersion { get; set; }
}
