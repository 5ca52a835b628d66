/*
 * Keeps one exclusive, time-limited lease per document in process memory and tells connected
 * SignalR clients when a lease expires or is replaced. Acquire, renew, release and force-acquire
 * each take a per-document semaphore, then update the IMemoryCache entry and the static
 * _activeLeases map together. The cache entry's absolute expiry and its post-eviction callback
 * drive notification and cleanup, and a one-second timer reads expired entries back so that
 * MemoryCache notices their expiry. Callers keep the returned lease and pass it to RenewAsync or
 * ReleaseAsync, where its SessionId must match the current one.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Caching.Memory;

namespace Server.Cache;

public class MemoryDocumentLeaseStore : IDocumentLeaseStore
{
    /// <summary>
    /// Both maps are static, so all instances of the store share locks and leases; a semaphore is
    /// created on a document's first use and stays in the map.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, SemaphoreSlim> _locks = new();
    private static readonly ConcurrentDictionary<Guid, DocumentLease> _activeLeases = new();

    private readonly IMemoryCache _cache;
    private readonly IHubContext<ApiHub, IApiHubClient> _apiHubContext;
    private readonly Timer _timer;
    private readonly object _timerLock = new();
    private int _timerBusy;

    public MemoryDocumentLeaseStore(IHubContext<ApiHub, IApiHubClient> apiHubContext, IMemoryCache cache)
    {
        _apiHubContext = apiHubContext;
        _cache = cache;
        _timer = new Timer(s => ((MemoryDocumentLeaseStore)s!).OnTimer(), this, TimeSpan.Zero, TimeSpan.FromSeconds(1));
    }

    private static string Key(Guid documentId) => $"lease:doc:{documentId}";

    private static SemaphoreSlim GetLock(Guid documentId) => _locks.GetOrAdd(documentId, _ => new SemaphoreSlim(1, 1));

    private void OnTimer()
    {
        // Skips a tick while the previous one is still running, since timer callbacks can overlap
        // on the thread pool.
        if (Interlocked.Exchange(ref _timerBusy, 1) == 1) return;
        try
        {
            var now = DateTimeOffset.UtcNow;
            foreach (var kvp in _activeLeases)
            {
                var lease = kvp.Value;
                if (lease.ExpiresAt <= now)
                {
                    // Reading an expired entry makes MemoryCache remove it and run the eviction
                    // callback with reason Expired; the value read is discarded.
                    _cache.TryGetValue(Key(kvp.Key), out DocumentLease? _);
                }
            }
        }
        finally
        {
            Interlocked.Exchange(ref _timerBusy, 0);
        }
    }

    public Task<IReadOnlyCollection<DocumentLease>> GetActiveAsync()
    {
        var now = DateTimeOffset.UtcNow;
        // Expired leases can stay in the map until the timer's next pass, so they are filtered by
        // time here.
        var active = _activeLeases.Values.Where(l => l.ExpiresAt > now).ToArray();
        return Task.FromResult((IReadOnlyCollection<DocumentLease>)active);
    }

    public Task<DocumentLease?> FindByDocumentIdAsync(Guid documentId)
    {
        _cache.TryGetValue(Key(documentId), out DocumentLease? lease);
        return Task.FromResult(lease);
    }

    public async Task<DocumentLease?> AcquireAsync(Guid documentId, Guid terminalId, TimeSpan ttl)
    {
        if (ttl <= TimeSpan.Zero) return null;

        var key = Key(documentId);
        var gate = GetLock(documentId);
        await gate.WaitAsync().ConfigureAwait(false);
        try
        {
            var now = DateTimeOffset.UtcNow;
            if (_cache.TryGetValue(key, out DocumentLease? existing) && existing != null)
            {
                // The same terminal may take over its own lease, and any terminal may take an
                // expired one; either way a new SessionId is issued, so earlier session handles
                // stop matching.
                if (existing.TerminalId != terminalId && existing.ExpiresAt > now)
                {
                    return null;
                }
            }

            // ExpiresAt is now plus ttl, so a 30-second ttl gives a lease valid 30 seconds from
            // this call, matching the cache entry's expiry.
            var lease = new DocumentLease
            {
                DocumentId = documentId,
                SessionId = Guid.NewGuid().ToString("N"),
                TerminalId = terminalId,
                ExpiresAt = now.Add(ttl)
            };

            _cache.Set(key, lease, CreateOptions(documentId, ttl));
            _activeLeases[documentId] = lease;
            return lease;
        }
        finally
        {
            gate.Release();
        }
    }

    public async Task<DocumentLease?> RenewAsync(DocumentLease documentLease, TimeSpan ttl)
    {
        var documentId = documentLease.DocumentId;
        var sessionId = documentLease.SessionId;
        if (ttl <= TimeSpan.Zero) return null;

        var key = Key(documentId);
        var gate = GetLock(documentId);
        await gate.WaitAsync().ConfigureAwait(false);
        try
        {
            var now = DateTimeOffset.UtcNow;
            if (!_cache.TryGetValue(key, out DocumentLease? current) || current == null)
            {
                return null;
            }

            // Renewal needs the caller's SessionId and an unexpired lease; expiry counts from now,
            // so renewing a 30-second lease 20 seconds in leaves it valid 30 more seconds, not 40.
            if (current.SessionId != sessionId || current.ExpiresAt <= now)
            {
                return null;
            }

            var lease = new DocumentLease
            {
                DocumentId = current.DocumentId,
                SessionId = current.SessionId,
                TerminalId = current.TerminalId,
                ExpiresAt = now.Add(ttl)
            };

            _cache.Set(key, lease, CreateOptions(documentId, ttl));
            _activeLeases[documentId] = lease;
            return lease;
        }
        finally
        {
            gate.Release();
        }
    }

    public async Task<bool> ReleaseAsync(DocumentLease documentLease)
    {
        var documentId = documentLease.DocumentId;
        var sessionId = documentLease.SessionId;
        var key = Key(documentId);
        var gate = GetLock(documentId);
        await gate.WaitAsync().ConfigureAwait(false);
        try
        {
            if (!_cache.TryGetValue(key, out DocumentLease? current) || current == null)
            {
                return false;
            }

            // Only the matching session may release; unlike renewal, expiry is not checked here.
            if (current.SessionId != sessionId)
            {
                return false;
            }

            // Removal fires the callback with reason Removed, which sends no notification.
            _cache.Remove(key);
            _activeLeases.TryRemove(documentId, out _);
            return true;
        }
        finally
        {
            gate.Release();
        }
    }

    public async Task<DocumentLease?> ForceAcquireAsync(Guid documentId, Guid terminalId, TimeSpan ttl)
    {
        if (ttl <= TimeSpan.Zero) return null;

        var key = Key(documentId);
        var gate = GetLock(documentId);
        await gate.WaitAsync().ConfigureAwait(false);
        try
        {
            var now = DateTimeOffset.UtcNow;
            // Any current holder is dropped without a session or terminal check, and its Removed
            // eviction sends no notification.
            _cache.Remove(key);
            var lease = new DocumentLease
            {
                DocumentId = documentId,
                SessionId = Guid.NewGuid().ToString("N"),
                TerminalId = terminalId,
                ExpiresAt = now.Add(ttl)
            };

            _cache.Set(key, lease, CreateOptions(documentId, ttl));
            _activeLeases[documentId] = lease;
            return lease;
        }
        finally
        {
            gate.Release();
        }
    }
    
    private MemoryCacheEntryOptions CreateOptions(Guid documentId, TimeSpan ttl)
    {
        // NeverRemove keeps entries out of memory-pressure compaction, so they leave only by
        // expiry, replacement or explicit removal.
        var options = new MemoryCacheEntryOptions
        {
            AbsoluteExpirationRelativeToNow = ttl,
            Priority = CacheItemPriority.NeverRemove
        };
        
        options.RegisterPostEvictionCallback((_, value, reason, state) =>
        {
            var (store, docId) = ((MemoryDocumentLeaseStore, Guid))state!;
            
            if (reason != EvictionReason.Removed)
            {
                // On expiry it broadcasts only if the map still holds the evicted lease; on
                // replacement it broadcasts whatever lease the map holds for the document when the
                // callback runs.
                if (_activeLeases.TryGetValue(docId, out var activeLease) && activeLease != null && (reason == EvictionReason.Replaced || activeLease == value))
                {
                    _ = store._apiHubContext.Clients.All.DocumentLease_Updated(activeLease);
                }
            }

            if (reason != EvictionReason.Replaced && value is DocumentLease evicted)
            {
                // Removes the map entry only while it still equals the evicted lease, so a newer
                // lease stored for the same document stays.
                _activeLeases.TryRemove(new KeyValuePair<Guid, DocumentLease>(docId, evicted));
            }
            
        }, (this, documentId));
        
        return options;
    }
}
