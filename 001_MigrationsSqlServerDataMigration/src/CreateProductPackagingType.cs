using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using SharedData = Shared.Data;
#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(SharedData.DbContexts.AppDbContext))]
    [Migration("20251203155629_CreateProductPackagingType")]
    public partial class CreateProductPackagingType : Migration
    {
    }
}
