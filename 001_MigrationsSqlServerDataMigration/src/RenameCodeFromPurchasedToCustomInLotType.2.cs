using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251104100649_RenameCodeFromPurchasedToCustomInLotType")]
    public partial class RenameCodeFromPurchasedToCustomInLotType : Migration
    {
    }
}
