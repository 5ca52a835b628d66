/*
 * Renders a MudBlazor dialog for editing one allocation of a document line: its quantity and unit,
 * lot data when the product is lot-tracked, and read-only origin and destination handling-unit
 * details. OnInitializedAsync loads the lots (for outgoing documents), the pallet handling-unit
 * type and the company, then builds the model that BuildDialogContent waits for. The render tree
 * is built by hand in BuildRenderTree and the Build* and Add* helpers. Edits write straight into
 * the DocumentLineAllocation parameter object and its Lot. Confirm returns that same object, and
 * the pack button hands the line and allocation to the parent without closing the dialog.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Shared.Common.Models;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Data.Models;
using Shared.Data.ValueObjects;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Client.Dialogs;

public class DocumentLineAllocationDetailDialog : ComponentBase
{
    [Inject]
    private IUOMService UOMService { get; set; } = null!;
    
    [Inject]
    private ISupplierService SupplierService { get; set; } = null!;
    
    [Inject]
    private ISequenceCounterService SequenceCounterService { get; set; } = null!;
    
    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;
    
    [Inject]
    private ILotService LotService { get; set; } = null!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    private IHandlingUnitTypeService HandlingUnitTypeService { get; set; } = null!;
    
    [Inject]
    private IHandlingUnitService HandlingUnitService { get; set; } = null!;
    
    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    
    [Inject]
    private ICompanyService CompanyService { get; set; } = null!;
    
    /// <summary>
    /// Supplied by the MudBlazor dialog host; Cancel, Confirm and the failed-parameter path in
    /// OnInitializedAsync all close the dialog through it.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;
    
    [Parameter]
    public required Document Document { get; set; }
    
    [Parameter]
    public required DocumentLine DocumentLine { get; set; }
    
    [Parameter]
    public required DocumentLineAllocation DocumentLineAllocation { get; set; }

    [Parameter]
    public required List<HandlingUnit> HandlingUnits { get; set; }

    /// <summary>
    /// Invoked by the pack button in the actions area with the current line and allocation; the
    /// dialog stays open afterwards.
    /// </summary>
    [Parameter]
    public required EventCallback<(DocumentLine, DocumentLineAllocation)> OnPackDocumentLineAllocationClick { get; set; }
    
    /// <summary>
    /// Stays null until OnInitializedAsync finishes, and BuildDialogContent renders nothing while
    /// it is null.
    /// </summary>
    protected DocumentLineAllocationModel? DocumentLineAllocationModel { get; set; }

    /// <summary>
    /// Filled only for lot-tracked products on outgoing documents; otherwise it stays empty.
    /// </summary>
    protected List<Lot> Lots = [];

    /// <summary>
    /// Positive when the allocation is below the baseline: OriginalQuantity 10 and Quantity 7 give
    /// 3, while Quantity 12 gives -2.
    /// </summary>
    protected decimal QuantityDifference => OriginalQuantity - DocumentLineAllocation.Quantity;

    /// <summary>
    /// Uses the round-trip "R" format; a zero difference becomes a single non-breaking space, so
    /// the text is never empty.
    /// </summary>
    private string QuantityDifferenceStr => QuantityDifference != 0 ? QuantityDifference.ToString("R") : '\u00A0'.ToString();
    
    /// <summary>
    /// Set in OnInitializedAsync; First there throws if no handling-unit type has the pallet code,
    /// so this is never left null once initialization succeeds.
    /// </summary>
    private HandlingUnitType _palletHandlingUnitType = null!;
    
    private Company _company = null!;

    /// <summary>
    /// Baseline for QuantityDifference: the line's ordered quantity, or the allocation's quantity
    /// at open time when nothing was ordered.
    /// </summary>
    private decimal OriginalQuantity;

    /// <summary>
    /// Sequence numbers are fixed literals, one per position in the tree, so Blazor's diff can
    /// match frames between renders. The ranges do not overlap: title 4-7, content 9-152, actions
    /// 158-179.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "ContentStyle", "padding: 10px; margin: 0");
        // The title shows the product name of the line, not of the allocation.
        builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(4);
            title.AddComponentParameter(5, "Align", Align.Center);
            title.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, DocumentLine.Product.Name)));
            title.CloseComponent();
        }));
        builder.AddAttribute(8, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(157, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        // The first render happens before the awaited initialization completes, so at that point
        // only the title and actions appear.
        if (DocumentLineAllocationModel == null)
        {
            return;
        }

        builder.OpenComponent<MudGrid>(9);
        builder.AddComponentParameter(10, "Spacing", 2);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildGridItems);
        builder.CloseComponent();
    }

    private void BuildGridItems(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(12);
        builder.AddComponentParameter(13, "xs", 6);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(item =>
        {
            // AddLabel takes sequences 15 to 17, so the field starts at 19.
            AddLabel(item, 15, "Quantidade");
            item.OpenComponent<MudNumericField<decimal>>(19);
            item.AddAttribute(20, "onfocus", "this.select()");
            item.AddComponentParameter(21, "HideSpinButtons", true);
            item.AddComponentParameter(22, "Variant", Variant.Text);
            // "0.######" shows up to six decimals without trailing zeros, for example 2.500000 as
            // "2.5". The invariant culture keeps '.' as the decimal separator whatever the browser
            // culture is.
            item.AddComponentParameter(23, "Format", "0.######");
            item.AddComponentParameter(24, "Culture", CultureInfo.InvariantCulture);
            item.AddComponentParameter(25, "Class", "mb-2");
            item.AddComponentParameter(26, "Value", DocumentLineAllocation.Quantity);
            // The value is written into the caller's allocation on each change, before Confirm is
            // pressed.
            item.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (decimal value) => { DocumentLineAllocation.Quantity = value; }));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(29);
        builder.AddComponentParameter(30, "xs", 6);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(item =>
        {
            AddLabel(item, 32, "Unidade");
            item.OpenComponent<MudSelect<UomOption>>(36);
            item.AddComponentParameter(37, "Dense", true);
            item.AddComponentParameter(38, "FullWidth", true);
            // The chosen unit is kept on the model, not on the allocation.
            item.AddComponentParameter(39, "Value", DocumentLineAllocationModel!.SelectedUomOption);
            item.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<UomOption>(this, (UomOption value) => { DocumentLineAllocationModel!.SelectedUomOption = value; }));
            item.AddAttribute(41, "ChildContent", (RenderFragment)(options =>
            {
                // Every option uses sequence 42 because they are repeated siblings produced by the
                // loop; no keys are set.
                foreach (UomOption uomOption in DocumentLineAllocationModel!.UomOptions)
                {
                    AddSelectItem(options, 42, uomOption, uomOption.Uom.Name);
                }
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        // Only lot-tracked products get lot fields. Outgoing documents pick an existing lot, and
        // every other operation type edits fields of the allocation's own Lot.
        if (DocumentLineAllocation.Product.StockTrackingType.Code == "lot")
        {
            if (Document.DocumentType.OperationType == OperationType.Outgoing)
            {
                builder.OpenComponent<MudItem>(46);
                builder.AddComponentParameter(47, "sm", 6);
                builder.AddComponentParameter(48, "xs", 12);
                builder.AddAttribute(49, "ChildContent", (RenderFragment)(item =>
                {
                    AddLabel(item, 50, "Lote");
                    item.OpenComponent<MudSelect<Lot>>(54);
                    item.AddComponentParameter(55, "Dense", true);
                    item.AddComponentParameter(56, "FullWidth", true);
                    // OnInitializedAsync swapped the allocation's lot for the matching instance
                    // from Lots, so the current value is one of the listed options.
                    item.AddComponentParameter(57, "Value", DocumentLineAllocation.Lot);
                    item.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<Lot>(this, (Lot value) => { DocumentLineAllocation.Lot = value; }));
                    item.AddAttribute(59, "ChildContent", (RenderFragment)(options =>
                    {
                        foreach (Lot lot in Lots)
                        {
                            AddSelectItem(options, 60, lot, lot.Code);
                        }
                    }));
                    item.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                // Raw-egg products also get a laying date and a producer code.
                if (DocumentLineAllocation.Product.ProductType.Code == "rawegg")
                {
                    builder.OpenComponent<MudItem>(64);
                    builder.AddComponentParameter(65, "sm", 6);
                    builder.AddComponentParameter(66, "xs", 12);
                    builder.AddAttribute(67, "ChildContent", (RenderFragment)(item =>
                    {
                        AddLabel(item, 68, "Data de Postura");
                        item.OpenComponent<MudDatePicker>(72);
                        item.AddComponentParameter(73, "Variant", Variant.Text);
                        item.AddComponentParameter(74, "ShowToolbar", false);
                        item.AddComponentParameter(75, "Class", "mb-2");
                        // DocumentLineAllocation.Lot is dereferenced without a null check in this
                        // branch, so it must already exist.
                        item.AddComponentParameter(76, "Date", DocumentLineAllocation.Lot.LayDate);
                        item.AddComponentParameter(77, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => { DocumentLineAllocation.Lot.LayDate = value; }));
                        item.CloseComponent();
                    }));
                    builder.CloseComponent();

                    builder.OpenComponent<MudItem>(78);
                    builder.AddComponentParameter(79, "sm", 6);
                    builder.AddComponentParameter(80, "xs", 12);
                    builder.AddAttribute(81, "ChildContent", (RenderFragment)(item =>
                    {
                        AddLabel(item, 82, "Código de Produtor");
                        item.OpenElement(86, "div");
                        item.AddAttribute(87, "class", "d-flex");
                        item.OpenComponent<MudSelect<string>>(88);
                        item.AddComponentParameter(89, "Dense", true);
                        item.AddComponentParameter(90, "Value", DocumentLineAllocation.Lot.EggProducerCode);
                        item.AddComponentParameter(91, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { DocumentLineAllocation.Lot.EggProducerCode = value; }));
                        item.AddAttribute(92, "ChildContent", (RenderFragment)(options =>
                        {
                            // With no supplier or no laying-house list, the select has no options.
                            foreach (SupplierLayingHouse supplierLayingHouse in Document.Supplier?.SupplierLayingHouses ?? [])
                            {
                                AddSelectItem(options, 93, supplierLayingHouse.EggProducerCode, supplierLayingHouse.EggProducerCode);
                            }
                        }));
                        item.CloseComponent();
                        item.OpenComponent<MudButton>(98);
                        // Opens the producer-code dialog through AddSupplierLayingHouse.
                        item.AddComponentParameter(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddSupplierLayingHouse));
                        item.AddComponentParameter(100, "Color", Color.Primary);
                        item.AddComponentParameter(101, "Style", "margin-left: 5px; height: 35px; min-width: 35px");
                        item.AddAttribute(102, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(103, "<i class=\"fa-sharp fa-light fa-plus\"></i>")));
                        item.CloseComponent();
                        item.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                builder.OpenComponent<MudItem>(104);
                builder.AddComponentParameter(105, "sm", 6);
                builder.AddComponentParameter(106, "xs", 12);
                builder.AddAttribute(107, "ChildContent", (RenderFragment)(item =>
                {
                    AddLabel(item, 108, "Código Lote Fornecedor");
                    item.OpenComponent<MudTextField<string>>(112);
                    item.AddComponentParameter(113, "Variant", Variant.Text);
                    item.AddComponentParameter(114, "Class", "mb-2");
                    item.AddComponentParameter(115, "Value", DocumentLineAllocation.Lot.SupplierLotCode);
                    item.AddComponentParameter(116, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { DocumentLineAllocation.Lot.SupplierLotCode = value; }));
                    item.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        OperationType operationType = Document.DocumentType.OperationType;
        // Origin handling unit is shown only for these four operation types; for others only the
        // destination fields appear.
        if (operationType == OperationType.Outgoing || operationType == OperationType.Internal || operationType == OperationType.External || operationType == OperationType.Production)
        {
            builder.OpenComponent<MudItem>(117);
            builder.AddComponentParameter(118, "sm", 6);
            builder.AddComponentParameter(119, "xs", 12);
            builder.AddAttribute(120, "ChildContent", (RenderFragment)(item =>
            {
                AddLabel(item, 121, "Volume Origem");
                // A missing origin unit yields a null value, shown as an empty read-only field.
                AddReadOnlyTextField(item, 125, DocumentLineAllocation.OriginHandlingUnit?.HandlingUnitIdentifier);
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudItem>(130);
        builder.AddComponentParameter(131, "sm", 6);
        builder.AddComponentParameter(132, "xs", 12);
        builder.AddAttribute(133, "ChildContent", (RenderFragment)(item =>
        {
            AddLabel(item, 134, "Volume Destino");
            AddReadOnlyTextField(item, 138, DocumentLineAllocation.DestinationHandlingUnit?.HandlingUnitIdentifier);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(144);
        builder.AddComponentParameter(145, "sm", 6);
        builder.AddComponentParameter(146, "xs", 12);
        builder.AddAttribute(147, "ChildContent", (RenderFragment)(item =>
        {
            AddLabel(item, 148, "Especificação Embalamento");
            // Both null-conditionals are needed: either the destination unit or its pack spec may
            // be absent.
            AddReadOnlyTextField(item, 152, DocumentLineAllocation.DestinationHandlingUnit?.PackSpec?.Name);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The left group holds the pack button, and the right group holds Cancel and Confirm.
    /// </summary>
    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(158, "div");
        builder.AddAttribute(159, "class", "d-flex flex-grow-1 justify-content-between");
        builder.OpenElement(160, "div");
        builder.AddAttribute(174, "class", "d-flex");
        builder.OpenComponent<MudButton>(175);
        // Forwards to the parent's callback; nothing here closes the dialog or saves data.
        builder.AddComponentParameter(176, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandlePackDocumentLineAllocationClick));
        builder.AddComponentParameter(177, "Style", "height: 35px; min-width: 35px");
        builder.AddAttribute(178, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(179, "<i class=\"fa-sharp fa-light fa-pallet-boxes\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(161, "div");
        builder.AddAttribute(162, "class", "d-flex");
        builder.OpenComponent<MudButton>(163);
        builder.AddComponentParameter(164, "Color", Color.Primary);
        builder.AddComponentParameter(165, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(166, "ChildContent", (RenderFragment)(text => text.AddContent(167, "Cancelar")));
        builder.CloseComponent();
        builder.OpenComponent<MudButton>(169);
        builder.AddComponentParameter(170, "Color", Color.Primary);
        builder.AddComponentParameter(171, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddAttribute(172, "ChildContent", (RenderFragment)(text => text.AddContent(173, "Confirmar")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence through sequence + 2; callers continue at sequence + 4.
    /// </summary>
    private static void AddLabel(RenderTreeBuilder builder, int sequence, string label)
    {
        builder.OpenComponent<MudText>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(text => text.AddContent(sequence + 2, label)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence through sequence + 3; the label may be null, as with a lot without a code.
    /// </summary>
    private static void AddSelectItem<T>(RenderTreeBuilder builder, int sequence, T value, string? label)
    {
        builder.OpenComponent<MudSelectItem<T>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(text => text.AddContent(sequence + 3, label)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence through sequence + 4, so the next caller sequence starts at sequence + 5 (125
    /// is followed by 130).
    /// </summary>
    private static void AddReadOnlyTextField(RenderTreeBuilder builder, int sequence, string? value)
    {
        builder.OpenComponent<MudTextField<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Variant", Variant.Text);
        builder.AddComponentParameter(sequence + 2, "Value", value);
        builder.AddComponentParameter(sequence + 3, "ReadOnly", true);
        builder.AddComponentParameter(sequence + 4, "Class", "mb-2");
        builder.CloseComponent();
    }
    
    protected override async Task OnInitializedAsync()
    {
        // The parameters are marked required, but a dialog opened without them still arrives here
        // with nulls, so the dialog reports an internal error and closes.
        if (Document == null || DocumentLine == null || DocumentLineAllocation == null)
        {
            Snackbar.Add("Erro interno", Severity.Error, c => c.SnackbarVariant = Variant.Filled);
            MudDialog.Close();
            return;
        }

        // Lots are fetched only in the same case that renders the lot select; Product.Id must be
        // set or .Value throws.
        if (DocumentLineAllocation.Product.StockTrackingType.Code == "lot" && Document.DocumentType.OperationType == OperationType.Outgoing)
        {
            var filter = new LotFilter { ProductId = DocumentLineAllocation.Product.Id!.Value };
            Lots = await LotService.GetAllAsync(filter);
            if (DocumentLineAllocation.Lot != null)
            {
                // Swaps in the fetched instance with the same Id; if none matches, the
                // allocation's lot becomes null.
                DocumentLineAllocation.Lot = Lots.FirstOrDefault(lot => lot.Id == DocumentLineAllocation.Lot.Id);
            }
        }
            
        // Loaded after the lots because the pallet type lookup and company load do not depend on
        // the product.
        List<HandlingUnitType> handlingUnitTypes = await HandlingUnitTypeService.GetAllAsync();
        _palletHandlingUnitType = handlingUnitTypes.First(hut => hut.Code == HandlingUnitType.PalletCode);
        _company = await CompanyService.GetAsync();
            
        // The model is created last among the setup steps, so the content renders only once the
        // data it needs is loaded.
        DocumentLineAllocationModel = new DocumentLineAllocationModel(DocumentLineAllocation);
            
        // Example: ordered 0 and allocation 4 gives 4, while ordered 12 gives 12 whatever the
        // allocation holds.
        OriginalQuantity = DocumentLine.OrderedQuantity == 0 ? DocumentLineAllocation.Quantity : DocumentLine.OrderedQuantity;
            
        // Re-renders so that BuildDialogContent now sees the model.
        StateHasChanged();
    }

    private async Task HandlePackDocumentLineAllocationClick()
    {
        await OnPackDocumentLineAllocationClick.InvokeAsync((DocumentLine, DocumentLineAllocation));
    }
    
    private async Task SelectText(FocusEventArgs args)
    {
        // Selects the text of whichever element currently has focus through JavaScript eval.
        await JSRuntime.InvokeVoidAsync("eval", "document.activeElement.select()");
    }
    
    /// <summary>
    /// Shows the producer-code dialog at the top centre. It returns the code when the dialog's
    /// result data is a string, and null on cancel or any other data.
    /// </summary>
    private async Task<string?> ShowEggProducerCodeDialog()
    {
        DialogOptions options = new() { Position = DialogPosition.TopCenter };
        DialogParameters<EggProducerCodeDialog> parameters = new();
        DialogResult? result = await (await DialogService.ShowAsync<EggProducerCodeDialog>(null, parameters, options)).Result;
        if (result?.Data is string producerCode)
        {
            return producerCode;
        }

        return null;
    }
    
    /// <summary>
    /// Sets the quantity as given, with no clamping, and re-renders.
    /// </summary>
    private void SetQuantity(decimal quantity)
    {
        DocumentLineAllocation.Quantity = quantity;
        StateHasChanged();
    }
    
    /// <summary>
    /// Adds a signed step and clamps at zero: 3 plus -5 gives 0, not -2.
    /// </summary>
    private void AdjustQuantity(decimal quantity)
    {
        DocumentLineAllocation.Quantity = Math.Max(DocumentLineAllocation.Quantity + quantity, 0);
        StateHasChanged();
    }

    /// <summary>
    /// Creates a new laying house for the document's supplier, saves it, and selects its code on
    /// the lot. It stops quietly if the supplier or its list is missing, if there is no lot, or if
    /// the code dialog is cancelled.
    /// </summary>
    private async Task AddSupplierLayingHouse()
    {
        StateHasChanged();
        if (Document.Supplier?.SupplierLayingHouses == null)
        {
            return;
        }
        
        if (DocumentLineAllocation.Lot == null)
        {
            return;
        }
        
        string? eggProducerCode = await ShowEggProducerCodeDialog();

        if (eggProducerCode == null)
        {
            return;
        }
        
        // SupplierId comes from the document's supplier; the same new object is later added both
        // to the fetched supplier and to the local document.
        SupplierLayingHouse newSupplierLayingHouse = new()
        {
            SupplierId = Document.Supplier.Id,   
            EggProducerCode = eggProducerCode
        };

        // Reloads the supplier with SupplierUtil.Includes, so the update is built on the stored
        // supplier and its laying houses rather than on the document's copy.
        Supplier supplier = await SupplierService.FindByIdAsync(Document.Supplier.Id!.Value, SupplierUtil.Includes);
        supplier.SupplierLayingHouses.Add(newSupplierLayingHouse);

        await SupplierService.UpdateAsync(supplier);

        // Mirrors the saved entry into the document's supplier so the producer-code select lists
        // it without a reload.
        Document.Supplier.SupplierLayingHouses.Add(newSupplierLayingHouse);
        
        // Sets the new code on the lot so the select shows it as chosen after the re-render.
        DocumentLineAllocation.Lot.EggProducerCode = eggProducerCode;
        StateHasChanged();
    }
    
    private void Cancel()
    {
        // Closes without a result, but edits already written into the allocation and its lot stay
        // on those objects.
        MudDialog.Close();
    }
    
    private void Confirm()
    {
        // Returns the same allocation instance the dialog received, with all edits applied.
        MudDialog.Close(DialogResult.Ok(DocumentLineAllocation));
    }
}
