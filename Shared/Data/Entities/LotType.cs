/*
 * Lot kinds; both ids are fixed constants that match the rows AppDbContext seeds.
 */
namespace Shared.Data.Entities;

public class LotType : Entity
{
    public static readonly Guid CustomId = new("d9128417-bef5-4499-96eb-c0cb86203782");
    public static readonly Guid RawEggId = new("d9128417-bef5-4499-96eb-c0cb86203783");

    public string Code { get; set; } = string.Empty;
}
