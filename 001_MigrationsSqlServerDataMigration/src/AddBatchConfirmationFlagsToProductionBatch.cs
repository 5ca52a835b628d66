using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251202103722_AddBatchConfirmationFlagsToProductionBatch")]
    public partial class AddBatchConfirmationFlagsToProductionBatch : Migration { }
}
