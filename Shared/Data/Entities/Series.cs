/*
 * A series identified by its code, referenced by documents, lots, terminals and handling units.
 */
namespace Shared.Data.Entities;

public class Series : Entity
{
    public string Code { get; set; } = string.Empty;
}
