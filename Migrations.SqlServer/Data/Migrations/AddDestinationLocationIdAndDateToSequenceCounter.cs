using Microsoft.EntityFrameworkCore.Infrastructure;
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251229101845_AddDestinationLocationIdAndDateToSequenceCounter")]
    public partial class AddDestinationLocationIdAndDateToSequenceCounter : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Pallet numbers are counted per destination location and day; existing counters have
            // neither.
            migrationBuilder.AddColumn<Guid>(
                name: "DestinationLocationId",
                table: "SequenceCounters",
                type: "uniqueidentifier",
                nullable: true);

            // Index on the new foreign key column, which speeds the key's checks when a location
            // row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_SequenceCounters_DestinationLocationId",
                table: "SequenceCounters",
                column: "DestinationLocationId");

            // No delete action is given, so a location still named by a counter cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_SequenceCounters_Locations_DestinationLocationId",
                table: "SequenceCounters",
                column: "DestinationLocationId",
                principalTable: "Locations",
                principalColumn: "Id");

            // Nullable, like the location column, so existing counter rows stay valid without a
            // value.
            migrationBuilder.AddColumn<DateTime>(
                name: "Date",
                table: "SequenceCounters",
                type: "datetime2",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key and the index go before the column, which SQL Server will not drop while they
            // use it.
            migrationBuilder.DropForeignKey(
                name: "FK_SequenceCounters_Locations_DestinationLocationId",
                table: "SequenceCounters");

            migrationBuilder.DropIndex(
                name: "IX_SequenceCounters_DestinationLocationId",
                table: "SequenceCounters");

            migrationBuilder.DropColumn(
                name: "DestinationLocationId",
                table: "SequenceCounters");

            // Date has no key or index, so it can be dropped in any order.
            migrationBuilder.DropColumn(
                name: "Date",
                table: "SequenceCounters");
        }
    }
}
