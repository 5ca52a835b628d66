/*
 * An address row linked to its customer only through CustomerId.
 */
namespace Shared.Data.Entities;

public class CustomerAddress : Entity
{
    public Guid? CustomerId { get; set; }
    public string? Name { get; set; }
}
