using Microsoft.EntityFrameworkCore;
using Shared.Common;
using Shared.Data.DbContexts;
using Shared.Data.Entities;

namespace Shared.Data.Services;

/// <summary>
/// Base of the data services. Blazor Server circuits live long, so every call opens its own
/// short-lived context instead of holding one.
/// </summary>
public abstract class DataService(IDbContextFactory<AppDbContext> contextFactory)
{
    protected readonly IDbContextFactory<AppDbContext> _contextFactory = contextFactory;

    protected async Task<TResult> QueryAsync<TResult>(Func<AppDbContext, Task<TResult>> query)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        return await query(context);
    }
}

internal static class QueryExtensions
{
    public static IQueryable<T> WithIncludes<T>(this IQueryable<T> query, string[]? includes) where T : class =>
        includes?.Aggregate(query, (q, path) => q.Include(path)) ?? query;

    /// <summary>Pages are 1-based.</summary>
    public static async Task<PaginatedResult<T>> ToPageAsync<T>(this IQueryable<T> query, int page, int pageSize) => new()
    {
        TotalItems = await query.CountAsync(),
        Items = await query.Skip((page - 1) * pageSize).Take(pageSize).ToListAsync(),
    };

    /// <summary>
    /// Copies the scalars and foreign keys of a detached entity onto a tracked row. A reference
    /// navigation that is set wins over its foreign key, since the pages set navigations and may
    /// leave the key stale. The referenced entity itself is never attached.
    /// </summary>
    public static void CopyValues<T>(this AppDbContext context, T incoming, T row) where T : Entity
    {
        var entry = context.Entry(row);
        entry.CurrentValues.SetValues(incoming);
        foreach (var navigation in entry.Metadata.GetNavigations().Where(n => n.IsOnDependent && !n.IsCollection))
        {
            if (navigation.PropertyInfo!.GetValue(incoming) is Entity { Id: not null } target)
            {
                entry.CurrentValues[navigation.ForeignKey.Properties[0]] = target.Id;
            }
        }
    }
}
