/*
 * Exposes a packaging's Id and hands back the same entity it wraps.
 */
using Shared.Data.Entities;

namespace Shared.Common.Models;

public class ProductPackagingModel(ProductPackaging entity)
{
    public Guid? Id => entity.Id;

    public ProductPackaging GetEntity() => entity;
}
