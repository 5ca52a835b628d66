/*
 * A driver known only by name; External documents must name one.
 */
namespace Shared.Data.Entities;

public class Driver : Entity
{
    public string Name { get; set; } = string.Empty;
}
