#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer.Data.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20251021172728_MakeSequenceScopeTypeCodeStringInSequenceCounter")]
public partial class MakeSequenceScopeTypeCodeStringInSequenceCounter : Migration
{
    /// <summary>
    /// EF Core creates migrations through reflection, so this public parameterless constructor must
    /// stay.
    /// </summary>
    public MakeSequenceScopeTypeCodeStringInSequenceCounter() { }
}
