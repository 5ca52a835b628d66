/*
 * Allocates the next number either for an SSCC, from a GS1 prefix and an extension digit, or for
 * an LPN.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface ISequenceCounterService
{
    Task<long> AllocateNextSsccNumberAsync(string gs1Prefix, int extensionDigit);
    Task<long> AllocateNextLpnNumberAsync(Series series, Location destinationLocation, DateTime date);
}
