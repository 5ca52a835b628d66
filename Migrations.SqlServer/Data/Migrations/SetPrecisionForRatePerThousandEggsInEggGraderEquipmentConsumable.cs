using Microsoft.EntityFrameworkCore.Infrastructure;
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251223143027_SetPrecisionForRatePerThousandEggsInEggGraderEquipmentConsumable")]
    public partial class SetPrecisionForRatePerThousandEggsInEggGraderEquipmentConsumable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Scale grows from 2 to 6 at precision 18, so a stored value of 10^12 or more makes
            // this alter fail.
            migrationBuilder.AlterColumn<decimal>(
                name: "RatePerThousandEggs",
                table: "EggGraderEquipmentConsumables",
                type: "NUMERIC(18,6)",
                precision: 18,
                scale: 6,
                oldClrType: typeof(decimal),
                oldType: "decimal(18,2)");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Going back to scale 2 rounds stored rates; the extra digits are lost.
            migrationBuilder.AlterColumn<decimal>(
                name: "RatePerThousandEggs",
                table: "EggGraderEquipmentConsumables",
                type: "decimal(18,2)",
                oldClrType: typeof(decimal),
                oldType: "NUMERIC(18,6)",
                oldPrecision: 18,
                oldScale: 6);
        }
    }
}
