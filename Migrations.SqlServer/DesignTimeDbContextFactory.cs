using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Shared.Data.DbContexts;

namespace Migrations.SqlServer;

/// <summary>
/// Lets the EF tools build the context without the server's start. Listing and scripting the
/// migrations need no server behind this address.
/// </summary>
public class DesignTimeDbContextFactory : IDesignTimeDbContextFactory<AppDbContext>
{
    public AppDbContext CreateDbContext(string[] args) => new(new DbContextOptionsBuilder<AppDbContext>()
        .UseSqlServer("Server=localhost;Database=Warehouse;Trusted_Connection=True;TrustServerCertificate=True",
            o => o.MigrationsAssembly("Migrations.SqlServer"))
        .Options);
}
