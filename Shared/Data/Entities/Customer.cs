/*
 * A customer and its delivery addresses, which DocumentModel searches by id.
 */
namespace Shared.Data.Entities;

public class Customer : Entity
{
    public string Name { get; set; } = string.Empty;
    public List<CustomerAddress> CustomerAddresses { get; set; } = [];
}
