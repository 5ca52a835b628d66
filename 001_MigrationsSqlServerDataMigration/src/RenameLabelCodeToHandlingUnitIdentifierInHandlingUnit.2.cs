using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
	[DbContext(typeof(Shared.Data.DbContexts.AppDbContext))]
	[Microsoft.EntityFrameworkCore.Migrations.Migration("20251016145001_RenameLabelCodeToHandlingUnitIdentifierInHandlingUnit")]
	public partial class RenameLabelCodeToHandlingUnitIdentifierInHandlingUnit : Microsoft.EntityFrameworkCore.Migrations.Migration
	{
	}
}
