/*
 * Product kinds; the raw and packaged egg ids are fixed constants matching the rows AppDbContext
 * seeds.
 */
namespace Shared.Data.Entities;

public class ProductType : Entity
{
    public static readonly Guid RawEggId = new("3c2b7f4e-9d1a-4e55-b0a8-6f1d2c3b0001");
    public static readonly Guid PackagedEggId = new("3c2b7f4e-9d1a-4e55-b0a8-6f1d2c3b0002");

    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
}
