/*
 * Holds a page of items plus a total that the caller sets; nothing here ties TotalItems to
 * Items.Count.
 */
namespace Shared.Common;

public class PaginatedResult<T>
{
    public List<T> Items { get; set; } = [];
    public int TotalItems { get; set; }
}
