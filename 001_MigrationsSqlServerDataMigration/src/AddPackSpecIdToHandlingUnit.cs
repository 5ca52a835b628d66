using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(Shared.Data.DbContexts.AppDbContext))]
    [Migration("20251022082932_AddPackSpecIdToHandlingUnit")]
    /// <inheritdoc />
    public partial class AddPackSpecIdToHandlingUnit : Migration
    {
    }
}
