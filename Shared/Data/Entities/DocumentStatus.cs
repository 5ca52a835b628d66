/*
 * Document states. The six ids are fixed constants, so AppDbContext seeds rows with exactly these
 * keys.
 */
namespace Shared.Data.Entities;

public class DocumentStatus : Entity
{
    public static readonly Guid OpenId = new("7d1e6a0b-0c1f-4b8e-8f43-2d4f1a6c0001");
    public static readonly Guid DraftId = new("7d1e6a0b-0c1f-4b8e-8f43-2d4f1a6c0002");
    public static readonly Guid FinishedId = new("7d1e6a0b-0c1f-4b8e-8f43-2d4f1a6c0003");
    public static readonly Guid CanceledId = new("7d1e6a0b-0c1f-4b8e-8f43-2d4f1a6c0004");
    public static readonly Guid InTransitId = new("7d1e6a0b-0c1f-4b8e-8f43-2d4f1a6c0005");
    public static readonly Guid ConfirmedId = new("7d1e6a0b-0c1f-4b8e-8f43-2d4f1a6c0006");

    public string Code { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// A colour string; the seeded rows use hex codes such as #2563EB.
    /// </summary>
    public string Color { get; set; } = string.Empty;
    /// <summary>
    /// New rows are active unless set otherwise.
    /// </summary>
    public bool IsActive { get; set; } = true;
}
