using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations;

/// <inheritdoc />
[DbContext(typeof(Shared.Data.DbContexts.AppDbContext))]
[Migration("20251209152520_FixProductPackagingType")]
public partial class FixProductPackagingType : Migration
{
}
