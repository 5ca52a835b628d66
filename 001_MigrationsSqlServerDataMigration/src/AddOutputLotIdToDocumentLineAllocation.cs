using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251127045201_AddOutputLotIdToDocumentLineAllocation")]
    public partial class AddOutputLotIdToDocumentLineAllocation : Migration
    {
    }
}
