/*
 * Carries nothing beyond the Guid key inherited from Entity.
 */
namespace Shared.Data.Entities;

public class EggProductionSystem : Entity
{
}
