/*
 * Allocates consecutive numbers per scope type and key from a stored SequenceCounter row. The SSCC
 * and LPN methods only build a key and pass it to AllocateNextAsync, which reads, increments and
 * saves the row and retries until a save succeeds.
 */
using Microsoft.EntityFrameworkCore;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Data.Services;

public class SequenceCounterService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), ISequenceCounterService
{
    public Task<long> AllocateNextSsccNumberAsync(string gs1Prefix, int extensionDigit) =>
        AllocateNextAsync("sscc", $"{gs1Prefix}-{extensionDigit}");

    /// <summary>
    /// The key includes the date, so each series, destination and day counts separately, starting
    /// at 1.
    /// </summary>
    public Task<long> AllocateNextLpnNumberAsync(Series series, Location destinationLocation, DateTime date) =>
        AllocateNextAsync("lpn", $"{series.Id}-{destinationLocation.Id}-{date:yyyyMMdd}");

    /// <summary>
    /// Hands out 1, 2, 3... per scope type and key. A caller that loses a race (the version
    /// changed under it, or another caller inserted the first row) tries again on a fresh context.
    /// </summary>
    public async Task<long> AllocateNextAsync(string scopeTypeCode, string key)
    {
        while (true)
        {
            // Each attempt uses a new context, so a retry rereads the row instead of reusing stale
            // tracked values.
            await using var context = await _contextFactory.CreateDbContextAsync();
            var counter = await context.SequenceCounters.FirstOrDefaultAsync(c => c.SequenceScopeTypeCode == scopeTypeCode && c.ScopeKey == key);
            var isNew = counter == null;
            if (isNew)
            {
                counter = context.SequenceCounters.Add(new SequenceCounter { Id = Guid.CreateVersion7(), SequenceScopeTypeCode = scopeTypeCode, ScopeKey = key }).Entity;
            }
            counter.LastValue++;
            // A fresh version on every save makes a competing save that read the old version fail
            // and retry.
            counter.ConcurrencyVersion = Guid.NewGuid();
            // A failed insert is retried only when this call created the row; other update errors
            // on an existing row propagate.
            try
            {
                await context.SaveChangesAsync();
                return counter.LastValue;
            }
            catch (DbUpdateException ex) when (ex is DbUpdateConcurrencyException || isNew)
            {
            }
        }
    }
}
