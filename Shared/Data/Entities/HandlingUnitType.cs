/*
 * Handling unit kinds told apart by Code; pallet is the seeded one.
 */
namespace Shared.Data.Entities;

public class HandlingUnitType : Entity
{
    public const string PalletCode = "pallet";

    public string Code { get; set; } = string.Empty;
}
