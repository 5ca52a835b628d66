/*
 * A company with a name and a GS1 prefix string, both empty by default.
 */
namespace Shared.Data.Entities;

public class Company : Entity
{
    public string Name { get; set; } = string.Empty;
    public string GS1Prefix { get; set; } = string.Empty;
}
