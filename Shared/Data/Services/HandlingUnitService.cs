using Microsoft.EntityFrameworkCore;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Data.Services;

public class HandlingUnitService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IHandlingUnitService
{
    public Task<List<HandlingUnit>> GetByIdsAsync(List<Guid> ids) =>
        QueryAsync(c => c.HandlingUnits.Include(h => h.PackSpec).Where(h => ids.Contains(h.Id!.Value)).ToListAsync());

    /// <summary>Inserts a new unit or writes the values of a stored one; its series and pack spec are only referenced.</summary>
    public async Task<HandlingUnit> SaveAsync(HandlingUnit handlingUnit)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var row = handlingUnit.Id == null ? null : await context.HandlingUnits.FindAsync(handlingUnit.Id);
        if (row == null)
        {
            row = context.HandlingUnits.Add(new HandlingUnit { Id = handlingUnit.Id ??= Guid.CreateVersion7() }).Entity;
        }
        context.CopyValues(handlingUnit, row);
        await context.SaveChangesAsync();
        // The caller's unit now carries its id and keeps the navigations it was given.
        return handlingUnit;
    }

    public Task<HandlingUnit?> FindByIdAsync(Guid id, string[] includes) =>
        QueryAsync(c => c.HandlingUnits.WithIncludes(includes).FirstOrDefaultAsync(h => h.Id == id));

    public Task<HandlingUnit?> FindByIdentifierAsync(string handlingUnitIdentifier) =>
        QueryAsync(c => c.HandlingUnits.Include(h => h.PackSpec).FirstOrDefaultAsync(h => h.HandlingUnitIdentifier == handlingUnitIdentifier));
}
