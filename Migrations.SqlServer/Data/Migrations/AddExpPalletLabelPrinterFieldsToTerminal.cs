/*
 * Adds four settings columns to the Terminals table on SQL Server: an int copy count, two text
 * columns and an optional link from one terminal to another terminal row. Up adds the columns
 * first, then indexes the link column, then adds the self-referencing foreign key. Down undoes
 * this in reverse, removing the constraint and the index before the columns they depend on.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable
namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(Shared.Data.DbContexts.AppDbContext))]
    [Migration("20251014071553_AddExpPalletLabelPrinterFieldsToTerminal")]
    public partial class AddExpPalletLabelPrinterFieldsToTerminal : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive 0, which lets a non-nullable column be added to a table that
            // already holds data.
            migrationBuilder.AddColumn<int>(
                name: "ExpPalletLabelNumCopies",
                table: "Terminals",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Because the column is non-nullable, the default is written into every existing row.
            migrationBuilder.AddColumn<string>(
                name: "ExpPalletLabelPrinter",
                table: "Terminals",
                type: "nvarchar(max)",
                nullable: false,
                defaultValue: "");

            // Nullable, so existing terminals, and terminals without a linked one, carry no
            // reference.
            migrationBuilder.AddColumn<Guid>(
                name: "ExpPalletLabelPrinterTerminalId",
                table: "Terminals",
                type: "uniqueidentifier",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ExpPalletLabelReport",
                table: "Terminals",
                type: "nvarchar(max)",
                nullable: false,
                defaultValue: "");

            // The index on the link column is created before the constraint that uses it.
            migrationBuilder.CreateIndex(
                name: "IX_Terminals_ExpPalletLabelPrinterTerminalId",
                table: "Terminals",
                column: "ExpPalletLabelPrinterTerminalId");

            // Principal and dependent are the same table, so a terminal points at another
            // terminal's Id.
            migrationBuilder.AddForeignKey(
                name: "FK_Terminals_Terminals_ExpPalletLabelPrinterTerminalId",
                table: "Terminals",
                column: "ExpPalletLabelPrinterTerminalId",
                principalTable: "Terminals",
                principalColumn: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint and the index must go first, since SQL Server will not drop a column
            // they still reference.
            migrationBuilder.DropForeignKey(
                name: "FK_Terminals_Terminals_ExpPalletLabelPrinterTerminalId",
                table: "Terminals");

            migrationBuilder.DropIndex(
                name: "IX_Terminals_ExpPalletLabelPrinterTerminalId",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "ExpPalletLabelNumCopies",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "ExpPalletLabelPrinter",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "ExpPalletLabelPrinterTerminalId",
                table: "Terminals");

            migrationBuilder.DropColumn(
                name: "ExpPalletLabelReport",
                table: "Terminals");
        }
    }
}
