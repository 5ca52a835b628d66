/*
 * Checks GTIN check-digit calculation against known digits, and that every string Include path
 * listed for documents and suppliers resolves against the model of a fresh in-memory database.
 */
using Microsoft.EntityFrameworkCore;
using Shared.Util;

namespace Shared.Tests;

public class UtilTests
{
    // Published GS1 examples: a GTIN-13, a GTIN-14 and an SSCC-18, each without its last digit.
    [Theory]
    [InlineData("400638133393", 1)]
    [InlineData("1061414100041", 5)]
    [InlineData("10614141123456789", 7)]
    public void CheckDigitFollowsGs1(string serial, int checkDigit) =>
        Assert.Equal(checkDigit, GtinUtil.CalculateCheckDigit(serial));

    [Fact]
    public async Task IncludePathsExistInTheModel()
    {
        using var db = new TestDb();
        await using var context = db.CreateDbContext();
        // Empty tables are enough: EF Core checks a string Include path when the query runs, so an
        // unknown navigation fails the test.
        foreach (var path in DocumentUtil.DocumentIncludes.Concat(DocumentUtil.DocumentEXIncludes))
            await context.Documents.Include(path).ToListAsync();
        foreach (var path in SupplierUtil.Includes)
            await context.Suppliers.Include(path).ToListAsync();
    }
}
