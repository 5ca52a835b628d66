/*
 * A terminal's setup: its type code and series, then three print jobs (documents, pallet labels
 * and Exp pallet labels). Each job is given as an optional printer terminal id plus printer and
 * report names, which default to empty strings.
 */
namespace Shared.Data.Entities;

public class Terminal : Entity
{
    public string Name { get; set; } = string.Empty;
    public string TerminalTypeCode { get; set; } = string.Empty;
    public Guid? SeriesId { get; set; }
    public Series? Series { get; set; }
    public Guid? DocumentPrinterTerminalId { get; set; }
    public string DocumentPrinter { get; set; } = string.Empty;
    public string DocumentReport { get; set; } = string.Empty;
    public Guid? PalletLabelPrinterTerminalId { get; set; }
    public string PalletLabelPrinter { get; set; } = string.Empty;
    public string PalletLabelReport { get; set; } = string.Empty;
    public Guid? ExpPalletLabelPrinterTerminalId { get; set; }
    public string ExpPalletLabelPrinter { get; set; } = string.Empty;
    public string ExpPalletLabelReport { get; set; } = string.Empty;
}
