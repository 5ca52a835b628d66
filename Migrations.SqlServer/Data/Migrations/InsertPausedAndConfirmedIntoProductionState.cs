/*
 * Inserts two fixed ProductionState rows through raw SQL: ids 6 and 8, named PAUSED and CONFIRM.
 * Down is empty, so rolling back leaves both rows in place.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251121125145_InsertPausedAndConfirmedIntoProductionState")]
    public partial class InsertPausedAndConfirmedIntoProductionState : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {

            // GETDATE() is evaluated by SQL Server when the statement runs, so both timestamps
            // record when the migration is applied.
            var sql = @"
            INSERT INTO ProductionState (Id, Name, CreatedAt, CreatedBy, UpdatedAt, UpdatedBy)
VALUES 
(6, 'PAUSED', GETDATE(), 'system', GETDATE(), 'system'),
(8, 'CONFIRM', GETDATE(), 'system', GETDATE(), 'system');
            ";

            // The statement runs when Up is applied.
            migrationBuilder.Sql(sql);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
