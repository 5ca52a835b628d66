namespace Migrations.SqlServer.Data.Migrations
{
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore;
    using Shared.Data.DbContexts;
    using Microsoft.EntityFrameworkCore.Migrations;



    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251014071553_AddExpPalletLabelPrinterFieldsToTerminal")]
    public partial class AddExpPalletLabelPrinterFieldsToTerminal : Migration
    {
    }
}
