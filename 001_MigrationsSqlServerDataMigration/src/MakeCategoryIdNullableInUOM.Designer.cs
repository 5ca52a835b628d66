using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20251210161350_MakeCategoryIdNullableInUOM")]
public partial class MakeCategoryIdNullableInUOM : Migration
{
}
