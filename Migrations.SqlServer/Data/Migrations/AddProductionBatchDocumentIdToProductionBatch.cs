/*
 * Links each production batch in schema erp to a document: Up adds a nullable Guid column, an
 * index on it and a foreign key to Documents.Id, in that order, and Down removes them in reverse.
 * Existing batches get null, which the foreign key accepts, so no data has to change before the
 * key is added.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Shared.Data.DbContexts;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20251223091512_AddProductionBatchDocumentIdToProductionBatch")]
    public partial class AddProductionBatchDocumentIdToProductionBatch : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The document made for the batch; the batch table lives in schema erp, the documents
            // in the default one.
            migrationBuilder.AddColumn<Guid>(
                name: "ProductionBatchDocumentId",
                schema: "erp",
                table: "ProductionBatches",
                type: "uniqueidentifier",
                nullable: true);

            // The index lets lookups of batches by document, and the reference checks SQL Server
            // runs when a document is deleted, work without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_ProductionBatches_ProductionBatchDocumentId",
                schema: "erp",
                table: "ProductionBatches",
                column: "ProductionBatchDocumentId");

            // No onDelete is given, so the key takes no action: a document that a batch still
            // points to cannot be deleted until that batch drops the link.
            migrationBuilder.AddForeignKey(
                name: "FK_ProductionBatches_Documents_ProductionBatchDocumentId",
                schema: "erp",
                table: "ProductionBatches",
                column: "ProductionBatchDocumentId",
                principalTable: "Documents",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key and the index go before the column, which SQL Server will not drop while they
            // use it.
            migrationBuilder.DropForeignKey(
                name: "FK_ProductionBatches_Documents_ProductionBatchDocumentId",
                schema: "erp",
                table: "ProductionBatches");

            // The index is dropped by the exact name and schema Up gave it; a different name would
            // make this step fail.
            migrationBuilder.DropIndex(
                name: "IX_ProductionBatches_ProductionBatchDocumentId",
                schema: "erp",
                table: "ProductionBatches");

            // Dropping the column discards every stored batch-to-document link, and running Up
            // again brings the column back empty.
            migrationBuilder.DropColumn(
                name: "ProductionBatchDocumentId",
                schema: "erp",
                table: "ProductionBatches");
        }
    }
}
