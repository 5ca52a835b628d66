/*
 * A carrier row holding only a display name beyond its Guid key.
 */
namespace Shared.Data.Entities;

public class Carrier : Entity
{
    public string Name { get; set; } = string.Empty;
}
