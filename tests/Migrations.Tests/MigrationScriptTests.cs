/*
 * Builds the SQL Server migrations context from its design-time factory, generates the full
 * migration script, and walks it forward once. For each expected entry it finds the statement text
 * and then, after it, that migration's id in the history insert, so each migration's statement
 * must come after the previous migration's id. For 20251015101421 DROP COLUMN [SSCC], it finds
 * DROP COLUMN [SSCC] after 20251014170850's history row, then N'20251015101421_ after that.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Migrations.SqlServer;

namespace Migrations.Tests;

public class MigrationScriptTests
{
    // Each migration id, in id order, after a statement its Up writes.
    private static readonly string[] Expected =
    [
        "20251014071553 [ExpPalletLabelNumCopies]",
        "20251014170850 [CustomerDocumentReference]",
        "20251015101421 DROP COLUMN [SSCC]",
        "20251016145001 N'HandlingUnitIdentifier'",
        "20251016145344 [HandlingUnitIdentifierScheme]",
        "20251016160106 N'ConcurrencyVersion'",
        "20251017085034 ON [HandlingUnits] ([HandlingUnitIdentifier])",
        "20251021172728 [SequenceScopeTypeCode] nvarchar(450)",
        "20251022082932 ADD [PackSpecId]",
        "20251104100649 SET [Code] = N'custom'",
        "20251104103332 ADD [LotTypeId]",
        "20251104122918 [RequiresLayDate]",
        "20251107111131 ADD [Code]",
        "20251107122842 [IX_Drivers_Code]",
        "20251107182123 'production_replenishments'",
        "20251118104237 DROP COLUMN [TradeLotCode]",
        "20251121125145 'PAUSED'",
        "20251121173910 [ReportedQuantity]",
        "20251127045201 [OutputLotId]",
        "20251127051405 [EggSizeId]",
        "20251127064842 [BOMId]",
        "20251127154959 'production_byproducts'",
        "20251202103722 [IsConfirmed]",
        "20251203134133 ADD [UOMId]",
        "20251203155629 CREATE TABLE [ProductPackagingType]",
        "20251209152520 N'ProductPackagingTypes'",
        "20251209154023 [UomType]",
        "20251210121919 [BaseUomId]",
        "20251210161350 [CategoryId] uniqueidentifier NULL",
        "20251211112325 [UseInSales]",
        "20251215163632 [IsAwaitingConfirmation]",
        "20251217104604 [NextProductPackagingId]",
        "20251222100405 N'NextSequenceNumber'",
        "20251222102906 SET DefaultPurchaseUOMId",
        "20251222104608 SET DefaultSalesUOMId",
        "20251223091512 [ProductionBatchDocumentId]",
        "20251223143027 [RatePerThousandEggs] NUMERIC(18,6)",
        "20251229101845 [DestinationLocationId]",
        "20251229113210 DROP TABLE [SsccSequenceCounters]",
        "20251230094406 [SeriesId] uniqueidentifier NULL",
    ];

    [Fact]
    public void ScriptAppliesEveryMigrationInIdOrder()
    {
        // No arguments are passed to the factory.
        using var context = new DesignTimeDbContextFactory().CreateDbContext([]);
        // With no arguments, the script runs from an empty database through the last migration.
        var script = context.GetService<IMigrator>().GenerateScript();

        // Search start, carried forward so each match must follow the previous one.
        var pos = 0;
        foreach (var line in Expected)
        {
            // The first 14 characters are the id and the rest after the space is the statement.
            var (id, statement) = (line[..14], line[15..]);
            pos = script.IndexOf(statement, pos, StringComparison.Ordinal);
            // The failure message names the migration and the statement not found.
            Assert.True(pos >= 0, $"{id}: {statement}");
            // The history insert writes the id as N'<id>_<name>', so the id followed by an
            // underscore marks where that migration ends.
            pos = script.IndexOf($"N'{id}_", pos, StringComparison.Ordinal);
            Assert.True(pos >= 0, id);
        }
    }
}
