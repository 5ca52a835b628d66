using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251107182123_InsertProductionReplenishmentsIntoTerminalScreen")]
    public partial class InsertProductionReplenishmentsIntoTerminalScreen : Migration
    {
    }
}
