/*
 * Exercises the lease store of the shared running server. Each test instance takes fresh document
 * and terminal ids, so tests don't collide. The asserts pin down the rules: a live lease refuses
 * other terminals but is granted again to its holder, and a forced take replaces it. A lapsed
 * lease can be taken by anyone, and renew or release works only for the session that holds the
 * lease.
 */
using Microsoft.Extensions.DependencyInjection;
using Shared.Interfaces;

namespace Server.Tests;

[Collection("server")]
public class LeaseStoreTests(ServerFixture server)
{
    /// <summary>
    /// Thirty seconds outlives every test, so these leases end only by force or by release.
    /// </summary>
    private static readonly TimeSpan Ttl = TimeSpan.FromSeconds(30);
    private readonly IDocumentLeaseStore _store = server.Services.GetRequiredService<IDocumentLeaseStore>();
    private readonly Guid _documentId = Guid.NewGuid();
    private readonly Guid _terminalId = Guid.NewGuid();

    [Fact]
    public async Task Acquire_IsRefusedToAnotherTerminalWhileTheLeaseLives_ButForceTakesIt()
    {
        var lease = await _store.AcquireAsync(_documentId, _terminalId, Ttl);
        var other = Guid.NewGuid();

        Assert.NotNull(lease);
        // A second terminal is refused with null, while the holder asking again succeeds.
        Assert.Null(await _store.AcquireAsync(_documentId, other, Ttl));
        Assert.NotNull(await _store.AcquireAsync(_documentId, _terminalId, Ttl));
        var forced = await _store.ForceAcquireAsync(_documentId, other, Ttl);
        Assert.Equal(other, (await _store.FindByDocumentIdAsync(_documentId))!.TerminalId);
        // After 300 ms the forced lease is still active, and the lease it replaced can no longer
        // be renewed, unlike the forced one.
        await Task.Delay(300);
        Assert.Contains(await _store.GetActiveAsync(), l => l.SessionId == forced!.SessionId);
        Assert.Null(await _store.RenewAsync(lease!, Ttl));
        Assert.NotNull(await _store.RenewAsync(forced!, Ttl));
    }

    [Fact]
    public async Task AnExpiredLease_TakenByAnotherTerminal_KeepsTheNewLeaseActive()
    {
        // The 50 ms lease has lapsed by the end of the 100 ms wait, so another terminal may
        // acquire. The later 300 ms wait checks that the lapsed lease's end does not take the new
        // lease down with it.
        await _store.AcquireAsync(_documentId, _terminalId, TimeSpan.FromMilliseconds(50));
        await Task.Delay(100);
        var lease = await _store.AcquireAsync(_documentId, Guid.NewGuid(), Ttl);
        await Task.Delay(300);

        Assert.Contains(await _store.GetActiveAsync(), l => l.SessionId == lease!.SessionId);
    }

    [Fact]
    public async Task Release_OnlyByItsSession_ThenAnotherTerminalMayAcquire()
    {
        var lease = await _store.AcquireAsync(_documentId, _terminalId, Ttl);

        // The document id matches but the session id does not, so nothing is released.
        Assert.False(await _store.ReleaseAsync(new() { DocumentId = _documentId, SessionId = "other" }));
        Assert.True(await _store.ReleaseAsync(lease!));
        Assert.Null(await _store.RenewAsync(lease!, Ttl));
        Assert.NotNull(await _store.AcquireAsync(_documentId, Guid.NewGuid(), Ttl));
    }
}
