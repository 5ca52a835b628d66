/*
 * Which session and terminal hold a document, and until when.
 */
namespace Shared.Common.Models;

public class DocumentLease
{
    public Guid DocumentId { get; set; }
    public string SessionId { get; set; } = string.Empty;
    public Guid TerminalId { get; set; }
    public DateTimeOffset ExpiresAt { get; set; }
}
