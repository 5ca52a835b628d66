using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;


#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    public partial class RemoveProductionBatchFieldsFromProductionRun : Migration
    {
    }
}
