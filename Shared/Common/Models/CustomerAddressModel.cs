/*
 * Read-only view over a customer address entity, which GetEntity hands back.
 */
using Shared.Data.Entities;

namespace Shared.Common.Models;

public class CustomerAddressModel(CustomerAddress entity)
{
    public Guid? Id => entity.Id;
    public string? Name => entity.Name;

    public CustomerAddress GetEntity() => entity;
}
