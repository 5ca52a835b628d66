using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251230094406_MakeSeriesIdNullableInHandlingUnit")]
    public partial class MakeSeriesIdNullableInHandlingUnit : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQL Server will not alter a column a foreign key depends on, so the key is dropped
            // first and re-added afterwards, with no delete action.
            migrationBuilder.DropForeignKey(
                name: "FK_HandlingUnits_Series_SeriesId",
                table: "HandlingUnits");

            migrationBuilder.AlterColumn<Guid>(
                name: "SeriesId",
                table: "HandlingUnits",
                type: "uniqueidentifier",
                nullable: true,
                oldClrType: typeof(Guid),
                oldType: "uniqueidentifier");

            migrationBuilder.AddForeignKey(
                name: "FK_HandlingUnits_Series_SeriesId",
                table: "HandlingUnits",
                column: "SeriesId",
                principalTable: "Series",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_HandlingUnits_Series_SeriesId",
                table: "HandlingUnits");

            // Units left without a series receive the empty Guid, which the key below then rejects:
            // give them a series before rolling back.
            migrationBuilder.AlterColumn<Guid>(
                name: "SeriesId",
                table: "HandlingUnits",
                type: "uniqueidentifier",
                nullable: false,
                defaultValue: new Guid("00000000-0000-0000-0000-000000000000"),
                oldClrType: typeof(Guid),
                oldType: "uniqueidentifier",
                oldNullable: true);

            migrationBuilder.AddForeignKey(
                name: "FK_HandlingUnits_Series_SeriesId",
                table: "HandlingUnits",
                column: "SeriesId",
                principalTable: "Series",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
