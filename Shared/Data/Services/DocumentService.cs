using Microsoft.EntityFrameworkCore;
using Shared.Data.DbContexts;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;

namespace Shared.Data.Services;

public class DocumentService(IDbContextFactory<AppDbContext> contextFactory) : DataService(contextFactory), IDocumentService
{
    private readonly SequenceCounterService _counters = new(contextFactory);

    public async Task<Document?> FindByBarcodeAsync(string barcode, string[] includes) =>
        Sort(await QueryAsync(c => c.Documents.WithIncludes(includes).FirstOrDefaultAsync(d => d.Barcode == barcode)));

    public async Task<Document> FindByIdAsync(Guid id, string[] includes) =>
        Sort(await QueryAsync(c => c.Documents.WithIncludes(includes).FirstOrDefaultAsync(d => d.Id == id)));

    public async Task<List<Document>> GetAllAsync(DocumentFilter filter, string[] include)
    {
        var statusIds = filter.DocumentStatusIds;
        var documents = await QueryAsync(c => c.Documents.WithIncludes(include)
            .Where(d => (filter.DocumentTypeId == null || d.DocumentTypeId == filter.DocumentTypeId)
                && (statusIds == null || statusIds.Contains(d.DocumentStatusId!.Value))
                && (filter.CustomerId == null || d.CustomerId == filter.CustomerId))
            .ToListAsync());
        documents.ForEach(d => Sort(d));
        return documents;
    }

    /// <summary>
    /// Saves the detached graph a page hands in. Only the document, its lines and allocations, new
    /// lots and new handling units are written; every other entity in the graph is only referenced.
    /// </summary>
    public async Task<Document> SaveDocumentAsync(Document document)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var row = document.Id == null ? null : await context.Documents
            .Include(d => d.DocumentLines).ThenInclude(l => l.DocumentLineAllocations).FirstOrDefaultAsync(d => d.Id == document.Id);
        var isNew = row == null;
        row ??= context.Documents.Add(new Document { Id = document.Id ??= Guid.CreateVersion7() }).Entity;
        // Number, barcode and creation time are the server's: the page's copy may lack them.
        var (number, barcode, createdAt) = (row.Number, row.Barcode, row.CreatedAt);
        context.CopyValues(document, row);
        (row.Number, row.Barcode, row.CreatedAt) = (number, barcode, createdAt);
        if (isNew)
        {
            var prefix = $"{(await context.DocumentTypes.FindAsync(row.DocumentTypeId))!.Code}{(await context.Series.FindAsync(row.SeriesId))?.Code}";
            row.CreatedAt = DateTime.Now;
            row.Number = (int)await _counters.AllocateNextAsync("document", $"{row.SeriesId}-{row.DocumentTypeId}");
            // The barcode goes into the page's address, so only letters, digits and the dash.
            row.Barcode = $"{string.Concat(prefix.Where(char.IsAsciiLetterOrDigit))}-{row.Number:D5}";
        }

        // Lines without a number go after the numbered ones, so they keep their place on reload.
        var lineNumber = document.DocumentLines.Select(l => l.LineNumber).DefaultIfEmpty().Max();
        foreach (var line in document.DocumentLines)
        {
            if (line.LineNumber == 0)
            {
                line.LineNumber = ++lineNumber;
            }
            var lineRow = Upsert(context, row.DocumentLines, line);
            lineRow.DocumentId = row.Id;
            // The pages treat a line's allocations as possibly missing.
            line.DocumentLineAllocations ??= [];
            foreach (var allocation in line.DocumentLineAllocations)
            {
                if (allocation.Lot != null)
                {
                    await SaveLotAsync(context, allocation.Lot, row);
                }
                foreach (var handlingUnit in new[] { allocation.OriginHandlingUnit, allocation.DestinationHandlingUnit })
                {
                    if (handlingUnit is { Id: null })
                    {
                        context.CopyValues(handlingUnit, context.HandlingUnits.Add(new HandlingUnit { Id = handlingUnit.Id = Guid.CreateVersion7() }).Entity);
                    }
                }
                Upsert(context, lineRow.DocumentLineAllocations, allocation).DocumentLineId = lineRow.Id;
            }
            context.RemoveRange(lineRow.DocumentLineAllocations.Where(r => line.DocumentLineAllocations.All(a => a.Id != r.Id)).ToList());
        }
        context.RemoveRange(row.DocumentLines.Where(r => document.DocumentLines.All(l => l.Id != r.Id)).ToList());
        await context.SaveChangesAsync();
        return await context.Documents.Include(d => d.DocumentType).Include(d => d.DocumentStatus).Include(d => d.Series).FirstAsync(d => d.Id == row.Id);
    }

    /// <summary>
    /// A new lot is inserted with the next internal code of its series and month. A stored lot
    /// gets only the fields the allocation dialog edits.
    /// </summary>
    private async Task SaveLotAsync(AppDbContext context, Lot lot, Document document)
    {
        var row = lot.Id == null ? null : await context.Lots.FindAsync(lot.Id);
        if (row != null)
        {
            (row.SupplierLotCode, row.LayDate, row.EggProducerCode) = (lot.SupplierLotCode, lot.LayDate, lot.EggProducerCode);
            return;
        }
        row = context.Lots.Add(new Lot { Id = lot.Id ??= Guid.CreateVersion7() }).Entity;
        context.CopyValues(lot, row);
        row.SeriesId ??= document.SeriesId;
        var seriesCode = (await context.Series.FindAsync(row.SeriesId))?.Code;
        row.Code = $"{seriesCode}{document.Date:yyMM}{await _counters.AllocateNextAsync("lot", $"{row.SeriesId}-{document.Date:yyMM}"):D4}";
    }

    /// <summary>
    /// The row that an incoming line or allocation updates, or a new one. An id the parent does not
    /// hold (a line copied from another document) gets a new row with a new id.
    /// </summary>
    private static T Upsert<T>(AppDbContext context, List<T> rows, T incoming) where T : Entity, new()
    {
        var row = rows.FirstOrDefault(r => r.Id == incoming.Id);
        if (row == null)
        {
            rows.Add(row = context.Add(new T { Id = incoming.Id = Guid.CreateVersion7() }).Entity);
        }
        context.CopyValues(incoming, row);
        return row;
    }

    /// <summary>
    /// Collections load in key order; lines are put back in their number order and allocations in
    /// the order they were added (new ids are time-ordered).
    /// </summary>
    private static Document? Sort(Document? document)
    {
        if (document != null)
        {
            document.DocumentLines = document.DocumentLines.OrderBy(l => l.LineNumber).ThenBy(l => l.Id).ToList();
            document.DocumentLines.ForEach(l => l.DocumentLineAllocations = l.DocumentLineAllocations.OrderBy(a => a.Id).ToList());
        }
        return document;
    }
}
