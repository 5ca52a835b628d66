/*
 * Renders one document line as a MudBlazor card built directly in BuildRenderTree. The card shows
 * a header with the product, optional packaging and an add button, then the line quantity against
 * the ordered quantity, then one row per allocation with its quantity, handling unit, lot details
 * and action buttons. Add, duplicate and edit clicks are passed to the parent through
 * EventCallback parameters carrying the line and, where relevant, the allocation. Delete changes
 * the line locally and then notifies the parent, while quality control keeps its dialog result in
 * component state. The quantity helpers edit an allocation from a QuantityDialog and then have the
 * line recalculate its total.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Server.Client.Dialogs;
using Server.Client.Models;
using Shared.Common.Models;
using Shared.Data.Entities;
using Shared.Data.Enums;
using Shared.Data.ValueObjects;

namespace Server.Client.Components;

public class DocumentLineComponent : ComponentBase
{
    /// <summary>
    /// Any attribute given to the component that matches no parameter is collected here and spread
    /// onto the MudCard in BuildRenderTree.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; } = new();
    [Parameter] public required OperationType OperationType { get; set; }
    [Parameter] public required DocumentLineModel DocumentLine { get; set; }
    [Parameter] public bool IsSelected { get; set; }
    /// <summary>
    /// This is a plain Action rather than an EventCallback, so invoking it does not re-render the
    /// receiving component on its own.
    /// </summary>
    [Parameter] public Action<DocumentLineModel>? OnDocumentLineAllocationDeleted { get; set; }
    [Parameter] public required EventCallback<DocumentLineModel> OnAddDocumentLineAllocationClick { get; set; }
    [Parameter] public required EventCallback<(DocumentLineModel, DocumentLineAllocationModel)>
        OnDuplicateDocumentLineAllocationClick { get; set; }
    [Parameter] public required EventCallback<(DocumentLineModel, DocumentLineAllocationModel)>
        OnEditDocumentLineAllocationClick { get; set; }

    /// <summary>
    /// Green when all five checks are true, red when all five are false, yellow for any mix, such
    /// as three true and two false. The component holds a single model, so every allocation's
    /// quality control button on this card shows the same colour.
    /// </summary>
    private string QualityControlColor =>
        DummyQualityControlModel.Parameter1 && DummyQualityControlModel.Parameter2 &&
        DummyQualityControlModel.Parameter3 && DummyQualityControlModel.Parameter4 && DummyQualityControlModel.Parameter5
            ? "green"
            : !DummyQualityControlModel.Parameter1 && !DummyQualityControlModel.Parameter2 &&
              !DummyQualityControlModel.Parameter3 && !DummyQualityControlModel.Parameter4 &&
              !DummyQualityControlModel.Parameter5
                ? "red"
                : "yellow";

    /// <summary>
    /// Ordered minus current quantity, which is negative when the line is over its order: ordered
    /// 10 and quantity 12 give -2.
    /// </summary>
    private decimal RemainingQuantity => DocumentLine.OrderedQuantity - DocumentLine.Quantity;

    [Inject] private IDialogService DialogService { get; set; } = null!;
    /// <summary>
    /// Starts as a new model and is replaced only when the quality control dialog returns one. The
    /// current instance is what the dialog receives.
    /// </summary>
    private DummyQualityControlModel DummyQualityControlModel { get; set; } = new();
    /// <summary>
    /// Black when nothing was ordered (ordered quantity zero), green on an exact match, red
    /// otherwise. For example, 8 of 10 and 12 of 10 both show red.
    /// </summary>
    private string QuantityColor => DocumentLine.OrderedQuantity == decimal.Zero
        ? "black"
        : DocumentLine.Quantity == DocumentLine.OrderedQuantity
            ? Colors.Green.Darken1
            : Colors.Red.Darken1;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddComponentParameter(2, "Class", "mb-1 rounded-0");
        // A gray two-pixel border marks the selected line, and an empty style leaves the card
        // unbordered.
        builder.AddComponentParameter(3, "Style", IsSelected ? "border: 2px solid gray" : "");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            // The method group becomes a RenderFragment that MudCardContent invokes when it
            // renders, so the line's values are read at that point.
            RenderFragment cardContent = BuildCardContent;

            cardBuilder.OpenComponent<MudCardContent>(5);
            cardBuilder.AddComponentParameter(6, "Style", "padding: 5px");
            cardBuilder.AddAttribute(7, "ChildContent", cardContent);
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildCardContent(RenderTreeBuilder builder)
    {
        // Header: product, packaging and the add button
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex align-center justify-space-between");
        builder.OpenElement(10, "div");
        builder.OpenElement(11, "p");
        builder.AddAttribute(12, "class", "m-0");
        // A missing product renders an empty paragraph instead of failing.
        builder.AddContent(13, DocumentLine.Product?.Name);
        builder.CloseElement();
        if (DocumentLine.ProductPackaging is not null)
        {
            builder.OpenElement(14, "p");
            builder.AddAttribute(15, "class", "m-0");
            builder.AddContent(16, "Embalagem: ");
            builder.AddContent(17, DocumentLine.ProductPackaging.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        // These markup strings keep the whitespace between inline elements that the layout relies
        // on.
        builder.AddMarkupContent(18, "\r\n            ");
        builder.OpenComponent<MudButton>(19);
        // Creating the callback with this as receiver makes the component re-render after the
        // handler completes.
        builder.AddComponentParameter(20, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, HandleAddDocumentLineAllocationClick));
        builder.AddComponentParameter(21, "Style", "min-width: 35px; height: 35px");
        builder.AddComponentParameter(22, "Class", "rounded-0");
        builder.AddAttribute(23, "ChildContent", IconContent("fa-plus"));
        builder.CloseComponent();
        builder.CloseElement();

        // Quantity against ordered quantity
        builder.AddMarkupContent(25, "\r\n        ");
        builder.OpenElement(26, "p");
        builder.AddAttribute(27, "class", "m-0");
        builder.OpenElement(28, "span");
        builder.AddAttribute(29, "style", $"color: {QuantityColor}");
        builder.AddContent(30, FormatQuantity(DocumentLine.Quantity));
        builder.CloseElement();
        // The "/ ordered" part appears only for a positive ordered quantity. With zero ordered,
        // only the quantity and unit are shown.
        if (DocumentLine.OrderedQuantity > decimal.Zero)
        {
            builder.AddMarkupContent(31, "<span>\r\n                    /\r\n                </span>\r\n                ");
            builder.OpenElement(32, "span");
            builder.AddContent(33, FormatQuantity(DocumentLine.OrderedQuantity));
            builder.CloseElement();
        }
        builder.OpenElement(34, "span");
        // A non-breaking space keeps the unit on the same line as the number.
        builder.AddContent(35, "\u00A0");
        builder.AddContent(36, DocumentLine.UOM?.Name);
        builder.CloseElement();
        builder.CloseElement();

        // Allocations
        builder.AddMarkupContent(37, "\r\n        ");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "ml-1 mt-2");
        // A null allocation collection renders an empty container instead of throwing.
        foreach (var documentLineAllocation in DocumentLine.DocumentLineAllocations
                     ?? Enumerable.Empty<DocumentLineAllocationModel>())
        {
            BuildDocumentLineAllocation(builder, documentLineAllocation);
        }
        builder.CloseElement();
    }

    private void BuildDocumentLineAllocation(RenderTreeBuilder builder, DocumentLineAllocationModel documentLineAllocation)
    {
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "d-flex justify-space-between align-center mt-1");
        builder.OpenElement(42, "div");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "style", "font-weight: bold");
        builder.OpenElement(45, "span");
        builder.AddContent(46, FormatQuantity(documentLineAllocation.Quantity));
        builder.CloseElement();
        builder.AddMarkupContent(47, "\r\n                            ");
        builder.OpenElement(48, "span");
        builder.AddContent(49, documentLineAllocation.UOM?.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(50, "\r\n\r\n                        ");

        builder.OpenElement(51, "div");
        // Without a destination handling unit only a gray icon is shown; otherwise the icon is
        // followed by the unit's identifier.
        if (documentLineAllocation.DestinationHandlingUnit is null)
        {
            builder.AddMarkupContent(52, MutedIcon("fa-pallet-boxes"));
        }
        else
        {
            builder.OpenElement(53, "span");
            builder.AddMarkupContent(54, Icon("fa-pallet-boxes"));
            builder.AddContent(55, documentLineAllocation.DestinationHandlingUnit.HandlingUnitIdentifier);
            builder.CloseElement();
        }
        builder.CloseElement();

        if (documentLineAllocation.Product.StockTrackingType.Code == "lot")
        {
            // Deliveries show the internal lot code, and every other operation type shows the
            // supplier's lot code.
            var lotCode = OperationType.Code == OperationTypeCode.Delivery
                ? documentLineAllocation.Lot?.Code
                : documentLineAllocation.Lot?.SupplierLotCode;

            builder.OpenElement(56, "div");
            AddIconValue(builder, 57, "fa-barcode mr-1", lotCode);
            builder.CloseElement();
        }

        // Raw egg products show lay date and producer code, and packaged egg products show the
        // best-before date. "d" formats the date with the current culture's short date pattern.
        if (documentLineAllocation.Product.ProductType.Code == "rawegg")
        {
            builder.OpenElement(66, "div");
            AddIconValue(builder, 67, "fa-calendar mr-1", documentLineAllocation.Lot?.LayDate?.ToString("d"));
            builder.CloseElement();

            builder.OpenElement(71, "div");
            AddIconValue(builder, 72, "fa-egg mr-1", documentLineAllocation.Lot?.EggProducerCode);
            builder.CloseElement();
        }

        if (documentLineAllocation.Product.ProductType.Code == "packagedegg")
        {
            AddIconValue(builder, 76, "fa-calendar mr-1", documentLineAllocation.Lot?.BestBeforeDate?.ToString("d"));
        }
        builder.CloseElement();

        // Allocation actions
        builder.AddMarkupContent(80, "\r\n\r\n\r\n\r\n                    \r\n                    ");
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "d-flex");
        // Duplicating is offered only on receipts and stays disabled until the allocation has a
        // destination handling unit.
        if (OperationType.Code == OperationTypeCode.Receipt)
        {
            builder.OpenComponent<MudButton>(83);
            builder.AddComponentParameter(84, "Variant", Variant.Filled);
            builder.AddComponentParameter(85, "Size", Size.Small);
            builder.AddComponentParameter(86, "Style", "min-width: 35px; height: 35px; background-color: #1b6ec2");
            builder.AddComponentParameter(87, "Class", "p-1 rounded-0");
            builder.AddComponentParameter(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                _ => HandleDuplicateDocumentLineAllocationClick(documentLineAllocation)));
            builder.AddComponentParameter(89, "Disabled", documentLineAllocation.DestinationHandlingUnit is null);
            builder.AddAttribute(90, "ChildContent", IconContent("fa-clone"));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudButton>(108);
        builder.AddComponentParameter(109, "Variant", Variant.Filled);
        builder.AddComponentParameter(110, "Size", Size.Small);
        // The background comes from QualityControlColor, which reflects the component's single
        // quality control model.
        builder.AddComponentParameter(111, "Style", $"min-width: 35px; height: 35px; background-color: {QualityControlColor}");
        builder.AddComponentParameter(112, "Class", "p-1 ml-2 rounded-0");
        builder.AddComponentParameter(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
            _ => ShowQualityControl(documentLineAllocation)));
        builder.AddAttribute(114, "ChildContent", IconContent("fa-clipboard-check"));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(92);
        builder.AddComponentParameter(93, "Variant", Variant.Filled);
        builder.AddComponentParameter(94, "Size", Size.Small);
        builder.AddComponentParameter(95, "Style", "min-width: 35px; height: 35px");
        builder.AddComponentParameter(96, "Class", "p-1 ml-2 rounded-0");
        builder.AddComponentParameter(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
            _ => HandleEditDocumentLineAllocationClick(documentLineAllocation)));
        builder.AddAttribute(98, "ChildContent", IconContent("fa-pen-to-square"));
        builder.CloseComponent();
        builder.AddMarkupContent(100, "\r\n\r\n                        ");

        builder.OpenComponent<MudButton>(101);
        builder.AddComponentParameter(102, "Variant", Variant.Filled);
        builder.AddComponentParameter(103, "Size", Size.Small);
        builder.AddComponentParameter(104, "Style", "min-width: 35px; height: 35px; background-color: #a50d0d");
        builder.AddComponentParameter(105, "Class", "p-1 ml-3 rounded-0");
        builder.AddComponentParameter(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
            _ => DeleteDocumentLineAllocation(documentLineAllocation)));
        builder.AddAttribute(107, "ChildContent", IconContent("fa-trash"));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Shows a gray icon when the value is null, empty or whitespace, and otherwise shows the icon
    /// followed by the value. OpenRegion gives the inner sequence numbers their own scope starting
    /// at 0, so callers pass only one outer sequence number.
    /// </summary>
    private static void AddIconValue(RenderTreeBuilder builder, int sequence, string icon, string? value)
    {
        builder.OpenRegion(sequence);
        if (string.IsNullOrWhiteSpace(value))
        {
            builder.AddMarkupContent(0, MutedIcon(icon));
        }
        else
        {
            builder.OpenElement(1, "span");
            builder.AddMarkupContent(2, Icon(icon));
            builder.AddContent(3, value);
            builder.CloseElement();
        }
        builder.CloseRegion();
    }

    /// <summary>
    /// Shows at most six decimals with trailing zeros dropped, and always uses a dot separator. For
    /// example, 12.500 becomes "12.5", 3 becomes "3" and 0.1234567 becomes "0.123457".
    /// </summary>
    private static string FormatQuantity(decimal quantity) =>
        quantity.ToString("0.######", CultureInfo.InvariantCulture);

    /// <summary>
    /// The trailing space separates the icon from the text added after it.
    /// </summary>
    private static string Icon(string icon) => $"<i class=\"fa-sharp fa-light {icon}\"></i> ";

    private static string MutedIcon(string icon) =>
        $"<span><i class=\"fa-sharp fa-light {icon}\" style=\"color: gray\"></i></span>";

    /// <summary>
    /// Wraps an icon as child content for the MudButtons, with no trailing space because nothing
    /// follows it.
    /// </summary>
    private static RenderFragment IconContent(string icon) =>
        content => content.AddMarkupContent(0, $"<i class=\"fa-sharp fa-light {icon}\"></i>");

    /// <summary>
    /// Hands this line to the parent, which decides how a new allocation is added.
    /// </summary>
    private async Task HandleAddDocumentLineAllocationClick()
    {
        await OnAddDocumentLineAllocationClick.InvokeAsync(DocumentLine);
    }

    private async Task HandleDuplicateDocumentLineAllocationClick(DocumentLineAllocationModel documentLineAllocationModel)
    {
        await OnDuplicateDocumentLineAllocationClick.InvokeAsync((DocumentLine, documentLineAllocationModel));
    }

    private async Task HandleEditDocumentLineAllocationClick(DocumentLineAllocationModel documentLineAllocationModel)
    {
        await OnEditDocumentLineAllocationClick.InvokeAsync((DocumentLine, documentLineAllocationModel));
    }

    /// <summary>
    /// For example, with 10 ordered, 7 on the line and 2 on this allocation, the allocation becomes
    /// 5. If the line is already over, say 12 of 10, the difference is negative and the allocation
    /// shrinks by 2.
    /// </summary>
    protected void AddRemainingQuantity(DocumentLineAllocationModel documentLineAllocation)
    {
        // Adds to the allocation what the line still lacks of its ordered quantity, then refreshes
        // the line total.
        documentLineAllocation.Quantity += DocumentLine.OrderedQuantity - DocumentLine.Quantity;
        DocumentLine.RecalculateQuantity();
    }

    /// <summary>
    /// Opens the quantity dialog preset to 1 and adds the entered amount to the allocation. A
    /// cancelled dialog or non-decimal data leaves everything unchanged.
    /// </summary>
    protected async Task AddCustomQuantity(DocumentLineAllocationModel documentLineAllocation)
    {
        var options = new DialogOptions { Position = DialogPosition.TopCenter };
        var dialogParams = new DialogParameters<QuantityDialog>
        {
            { x => x.Quantity, decimal.One }
        };

        // The first await returns the dialog reference, and the second waits for its Result, which
        // completes when the dialog closes.
        var result = await (await DialogService.ShowAsync<QuantityDialog>(null, dialogParams, options)).Result;

        if (result is not null && result.Data is not null && result.Data is decimal quantity)
        {
            documentLineAllocation.Quantity += quantity;
            DocumentLine.RecalculateQuantity();
        }
    }

    /// <summary>
    /// Like AddCustomQuantity, but the dialog starts at the allocation's current quantity and the
    /// entered value replaces it instead of adding to it.
    /// </summary>
    protected async Task SetQuantity(DocumentLineAllocationModel documentLineAllocation)
    {
        var options = new DialogOptions { Position = DialogPosition.TopCenter };
        var dialogParams = new DialogParameters<QuantityDialog>
        {
            { x => x.Quantity, documentLineAllocation.Quantity }
        };

        var result = await (await DialogService.ShowAsync<QuantityDialog>(null, dialogParams, options)).Result;

        if (result is not null && result.Data is not null && result.Data is decimal quantity)
        {
            documentLineAllocation.Quantity = quantity;
            DocumentLine.RecalculateQuantity();
        }
    }

    /// <summary>
    /// Opens the quality control dialog with the component's current model. The model is replaced
    /// only when the dialog closes returning one, and the re-render that follows the click callback
    /// refreshes the button colour.
    /// </summary>
    protected async Task ShowQualityControl(DocumentLineAllocationModel documentLineAllocation)
    {
        var options = new DialogOptions { Position = DialogPosition.TopCenter, MaxWidth = MaxWidth.ExtraSmall, FullWidth = true };
        var dialogParams = new DialogParameters<QualityControlDialog>
        {
            { x => x.DummyQualityControlModel, DummyQualityControlModel }
        };

        var result = await (await DialogService.ShowAsync<QualityControlDialog>(null, dialogParams, options)).Result;
        if (result is not null && result.Data is not null)
        {
            if (result.Data is DummyQualityControlModel dummyQualityControlModel)
            {
                DummyQualityControlModel = dummyQualityControlModel;
            }
        }
    }

    protected void DeleteDocumentLineAllocation(DocumentLineAllocationModel documentLineAllocation)
    {
        // The line total is recalculated straight after removal so that it never counts the
        // deleted allocation.
        DocumentLine.DocumentLineAllocations.Remove(documentLineAllocation);
        DocumentLine.RecalculateQuantity();
        // Queues a render so the removed row disappears from this card.
        StateHasChanged();

        // The parent is notified only after the local update and render request, and the Action
        // does not re-render the parent by itself.
        OnDocumentLineAllocationDeleted?.Invoke(DocumentLine);
    }
}
