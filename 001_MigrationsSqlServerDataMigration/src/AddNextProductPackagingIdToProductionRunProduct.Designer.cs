using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251217104604_AddNextProductPackagingIdToProductionRunProduct")]
    public partial class AddNextProductPackagingIdToProductionRunProduct : Migration
    {
    }
}
