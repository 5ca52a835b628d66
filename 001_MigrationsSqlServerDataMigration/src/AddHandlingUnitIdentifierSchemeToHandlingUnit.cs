#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251016145344_AddHandlingUnitIdentifierSchemeToHandlingUnit")]
    public partial class AddHandlingUnitIdentifierSchemeToHandlingUnit : Migration
    {
    }
}
