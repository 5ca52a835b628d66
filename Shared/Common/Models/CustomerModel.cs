/*
 * Read-only view over a customer; its address models are built once, at construction, and stay
 * null when the entity's list is null.
 */
using Shared.Data.Entities;

namespace Shared.Common.Models;

public class CustomerModel(Customer entity)
{
    public Guid? Id => entity.Id;
    public string Name => entity.Name;
    public List<CustomerAddressModel>? CustomerAddresses { get; } = entity.CustomerAddresses?.Select(a => new CustomerAddressModel(a)).ToList();

    public Customer GetEntity() => entity;
}
