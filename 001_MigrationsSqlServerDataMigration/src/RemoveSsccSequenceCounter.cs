using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace Migrations.SqlServer.Data.Migrations;

public partial class RemoveSsccSequenceCounter : Microsoft.EntityFrameworkCore.Migrations.Migration
{
    /// <summary>
    /// EF Core creates migrations by reflection, so keep this parameterless.
    /// </summary>
    public RemoveSsccSequenceCounter()
    {
    }
}
