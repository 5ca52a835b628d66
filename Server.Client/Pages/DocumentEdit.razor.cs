/*
 * Blazor page for editing one stock document, chosen by the route's type code and barcode, on a
 * scan terminal. It loads the document and its lookups, holds an edit lease, turns scanned
 * barcodes into lines and allocations, creates and prints handling units, and saves, finishes,
 * ships or cancels the document. Scans come from the layout's text input event or the settings
 * input's Enter key. They pass a one-at-a-time guard into ProcessBarcodeAsync, which branches by
 * operation type into LoadProductAsync or a lot update. Every save goes through Save, which stores
 * a validated clone and then reloads documentModel and HandlingUnits, so objects held from before
 * a save can be stale. The lease is taken at the end of OnInitializedAsync, renewed by a timer and
 * on reconnect, and released in DisposeAsync.
 */
using System.Text;

using CloneExtensions;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using MudBlazor;

using Server.Client.Components;
using Server.Client.Dialogs;
using Server.Client.Services;
using Shared.Common;
using Shared.Common.Diagnostics;
using Shared.Common.Models;
using Shared.Common.Validators;
using Shared.Interfaces;
using Shared.Client.Interfaces;
using Shared.Data.Entities;
using Shared.Data.Enums;
using Shared.Data.Models;
using Shared.Data.ValueObjects;
using Shared.Data.Filters;
using System.ComponentModel;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Util;

namespace Server.Client.Pages
{
    [Route("/Documents/{DocTypeCode}/{Barcode}")]
    public partial class DocumentEdit : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// The framework sets these injected services before initialization runs; the null!
        /// initializers only quiet nullable warnings until then.
        /// </summary>
        [Inject] private BarcodeProcessor BarcodeProcessor { get; set; } = null!;
        [Inject] private ITerminalService TerminalService { get; set; } = null!;
        [Inject] private ISnackbar Snackbar { get; set; } = null!;
        [Inject] private ISupplierService SupplierService { get; set; } = null!;
        [Inject] private ISeriesService SeriesService { get; set; } = null!;
        [Inject] private ISequenceCounterService SequenceCounterService { get; set; } = null!;
        [Inject] private IProductService ProductService { get; set; } = null!;
        [Inject] private IPackSpecProductService PackSpecProductService { get; set; } = null!;
        [Inject] private IPackSpecService PackSpecService { get; set; } = null!;
        [Inject] private ILotTypeService LotTypeService { get; set; } = null!;
        [Inject] private ILotService LotService { get; set; } = null!;
        [Inject] private ILocationService LocationService { get; set; } = null!;
        [Inject] private LayoutService LayoutService { get; set; } = null!;
        [Inject] private IInventoryService InventoryService { get; set; } = null!;
        [Inject] private IHandlingUnitTypeService HandlingUnitTypeService { get; set; } = null!;
        [Inject] private IHandlingUnitService HandlingUnitService { get; set; } = null!;
        [Inject] private IDocumentTypeService DocumentTypeService { get; set; } = null!;
        [Inject] private IDocumentStatusService DocumentStatusService { get; set; } = null!;
        [Inject] private IEntityEventStore EntityEventStore { get; set; } = null!;
        [Inject] private IDocumentLeaseStore DocumentLeaseStore { get; set; } = null!;
        [Inject] private IDocumentService DocumentService { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private IDiagnosticsService DiagnosticsService { get; set; } = null!;
        [Inject] private ICompanyService CompanyService { get; set; } = null!;
        [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private IApiClient apiClient { get; set; } = null!;

        #region DocumentValidator Service

        /// <summary>
        /// Only ValidateHeader and ValidateLines use this validator, and they run it on the clone
        /// that Save builds, not on documentModel.
        /// </summary>
        private DocumentValidator _documentValidator = new();

        #endregion


        // Parameters
        [Parameter] public string DocTypeCode { get; set; } = string.Empty;
        /// <summary>
        /// Identifies the document to edit: OnInitializedAsync passes it to LoadDocumentAsync, and
        /// it also serves as the page title.
        /// </summary>
        [Parameter] public string Barcode { get; set; } = string.Empty;

        [Parameter, SupplyParameterFromQuery]
        public bool fromRF { get; set; }

        /// <summary>
        /// Supplied by the layout. It is shown while OnInitializedAsync loads lookups and the
        /// document, and hidden when loading ends or no document is found.
        /// </summary>
        [CascadingParameter(Name = "ChangeLoaderVisibility")] public Action<bool> ChangeLoaderVisibility { get; set; } = null!;
        [CascadingParameter(Name = "OnTerminalSettingsClick")] public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }
        /// <summary>
        /// The terminal gives the page its series check, its printer settings and the terminal id
        /// under which the edit lease is taken; OnInitializedAsync leaves the page when it or its
        /// series is null.
        /// </summary>
        [CascadingParameter(Name = "CurrentTerminal")] public required Terminal CurrentTerminal { get; set; } = null!;

        /// <summary>
        /// Starts as an empty model so the computed properties can read it before loading.
        /// LoadDocumentAsync replaces it with a new model after the first load and after every
        /// save.
        /// </summary>
        private DocumentModel documentModel = new();

        private List<EggProductionSystem> EggProductionSystems = [];
        private List<LotType> LotTypes = [];
        /// <summary>
        /// Destination handling units of the loaded document, plus units created on this page. The
        /// same list instance is handed to the allocation dialog, so units added here appear there.
        /// </summary>
        private List<HandlingUnit> HandlingUnits = [];

        /// <summary>
        /// Read once in OnInitializedAsync; its GS1 prefix is needed to build SSCC identifiers for
        /// outgoing documents.
        /// </summary>
        private Company _company = null!;
        /// <summary>
        /// Barcode guard: 0 means free and 1 means a scan is being processed. It is an int so
        /// Interlocked.Exchange and Volatile.Write can operate on it.
        /// </summary>
        private int _isProcessingBarcode;
        private bool isSettingsOpen;
        private bool isLoading;
        /// <summary>
        /// HandleBarcodeKeyDown clears this component's BarcodeText after a scan succeeds.
        /// </summary>
        private SettingsComponent settingsComponent = null!;
        /// <summary>
        /// Resolved from the route's DocTypeCode by RefreshDocumentTypes. It is separate from
        /// documentModel.DocumentType, which comes from the loaded document; the buttons and the
        /// print paths read this field.
        /// </summary>
        private DocumentType DocumentType = null!;
        private DocumentLineModel? selectedLine;
        /// <summary>
        /// These four statuses are looked up by code in RefreshDocumentStatuses and handed to Save
        /// by the finish, cancel and transit actions.
        /// </summary>
        private DocumentStatus canceledDocumentStatus = null!;
        private DocumentStatus finishedDocumentStatus = null!;
        private DocumentStatus openDocumentStatus = null!;
        private DocumentStatus inTransitDocumentStatus = null!;
        /// <summary>
        /// Type id stamped on every handling unit that TryCreateHandlingUnitAsync creates.
        /// </summary>
        private HandlingUnitType _palletHandlingUnitType = null!;

        // Document Values

        private string Title => Barcode;

        // State
        private int LineCount => documentModel?.DocumentLines?.Count() ?? 0;
        private bool DocIsNull => documentModel == null;

        /// <summary>
        /// An unsaved model has no Id, so the title switches to the "create" form; DocumentType is
        /// null-checked because it is only set after RefreshDocumentTypes completes.
        /// </summary>
        private string DocumentTitle
        {
            get
            {
                if (documentModel.Id != null)
                {
                    return DocumentType?.Description + " " + Barcode;
                }
                else
                {
                    return "Criar " + DocumentType?.Description;
                }
            }
        }

        /// <summary>
        /// Finishing is offered for every type except GT, and only while the document status code
        /// is open or draft. Any other or missing status hides it.
        /// </summary>
        private bool ShowSaveAndClose
        {
            get
            {
                if (DocumentType.Code != "GT")
                {
                    if (documentModel.DocumentStatus?.Code == "open")
                        return true;

                    if (documentModel.DocumentStatus?.Code == "draft")
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Same rule as ShowSaveAndClose, but it also needs a stored document (Id set), so an
        /// unsaved model cannot be cancelled.
        /// </summary>
        private bool ShowCancelDocument
        {
            get
            {
                if (DocumentType.Code != "GT")
                {
                    if (documentModel.Id != null)
                    {
                        if (documentModel.DocumentStatus?.Code == "open")
                            return true;

                        if (documentModel.DocumentStatus?.Code == "draft")
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// GT documents get the transit action instead of finish or cancel, whatever their status.
        /// </summary>
        private bool ShowSaveAndTransit
        {
            get
            {
                if (DocumentType.Code == "GT")
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Prompt shown to the operator for the next scan. It is empty until the loaded document
        /// has a type, and reads "product/volume" for the three stock-consuming operation types,
        /// which also accept handling unit barcodes.
        /// </summary>
        private string OperationDescription
        {
            get
            {
                if (documentModel.DocumentType == null)
                {
                    return string.Empty;
                }

                var toReturn = "Leia Código do Produto";
                if (
                    documentModel.DocumentType.OperationType == OperationType.Internal ||
                    documentModel.DocumentType.OperationType == OperationType.External ||
                    documentModel.DocumentType.OperationType == OperationType.Outgoing
                   )
                {
                    toReturn = "Leia Código do Produto/Volume";
                }

                if (selectedLine is null)
                {
                    return toReturn;
                }

                // A selected lot-tracked line means the next scan is expected to be a lot code,
                // which matches the branches in ProcessBarcodeAsync that route product-less scans
                // to the selected line's lot.
                if (selectedLine.Product.StockTrackingType.Code == "lot")
                {
                    return "Leia Lote do Produto";
                }

                return toReturn;
            }
        }

        /// <summary>
        /// Opens the full-screen terminal picker and returns the chosen Terminal, or null when the
        /// dialog closes without one or returns another type.
        /// </summary>
        protected async Task<Terminal?> HandleTerminalSettingsClick()
        {
            DialogOptions options = new DialogOptions() { FullScreen = true };

            DialogParameters<SelectTerminalDialog> parameters = new()
            {
            };

            IDialogReference dialogRef = await DialogService.ShowAsync<SelectTerminalDialog>(null, parameters, options);
            DialogResult result = await dialogRef.Result;

            if (result != null && result.Data != null)
            {
                Terminal? terminal = result.Data as Terminal;
                if (terminal != null)
                {
                    return terminal;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds an allocation to a line by hand. Stock-consuming documents pick an existing stock
        /// level at the origin; Incoming documents enter a new lot. Other operation types do
        /// nothing.
        /// </summary>
        protected async Task HandleAddDocumentLineAllocationClick(DocumentLineModel documentLineModel)
        {
            if (documentLineModel.Product == null) { return; }

            if (documentModel.DocumentType.OperationType == OperationType.External ||
                documentModel.DocumentType.OperationType == OperationType.Internal ||
                documentModel.DocumentType.OperationType == OperationType.Outgoing)
            {
                // SearchStockLevel returns null when the document has no origin location or the
                // user closes the picker; either way nothing is added.
                var relevantStockLevel = await SearchStockLevel(documentLineModel.Product.GetEntity());
                if (relevantStockLevel is null)
                {
                    return;
                }

                // The picked stock level supplies product, packaging, lot, handling unit and its
                // full quantity, so LoadProductAsync proposes moving that whole stock level.
                await LoadProductAsync(relevantStockLevel.Product.Id.Value, relevantStockLevel.ProductPackaging?.Id, relevantStockLevel.Lot, relevantStockLevel.HandlingUnit, relevantStockLevel.Quantity);
                return;
            }

            if (documentModel.DocumentType.OperationType == OperationType.Incoming)
            {
                // Incoming stock has no existing lot to pick, so the allocation starts with a
                // fresh lot built by CreateLotForProduct for the line's product and UOM.
                var relevantDocumentLineAllocation = new DocumentLineAllocation()
                {
                    Product = documentLineModel.Product.GetEntity(),
                    UOM = documentLineModel.UOM,
                    Lot = CreateLotForProduct(documentLineModel.Product.GetEntity()),
                };

                var editedDocumentLineAllocation = await ShowDocumentLineAllocationDetailDialog(relevantDocumentLineAllocation, documentLineModel.GetEntity());
                if (editedDocumentLineAllocation == null) { return; }
                // Fetched again after the dialog, so the allocation lands on the line that
                // documentModel holds now rather than on a line a pack-and-save inside the dialog
                // replaced.
                documentLineModel = ReloadedLine(documentLineModel);

                documentLineModel.DocumentLineAllocations.Add(new(editedDocumentLineAllocation));
                documentLineModel.RecalculateQuantity();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Packing inside the allocation dialog saves and reloads the document: a saved line is then
        /// the reloaded one with its id; a line not yet saved stays as it is.
        /// </summary>
        private DocumentLineModel ReloadedLine(DocumentLineModel documentLine) =>
            documentModel.DocumentLines.FirstOrDefault(dl => dl.Id != null && dl.Id == documentLine.Id) ?? documentLine;

        /// <summary>
        /// Copies an allocation that was packed into a new unit onto another new unit with the same
        /// pack spec, then saves and prints the new label. Example: an allocation of 40 on unit U1
        /// becomes a second allocation of 40 on a fresh unit.
        /// </summary>
        protected async Task HandleDuplicateDocumentLineAllocationClick((DocumentLineModel documentLineModel, DocumentLineAllocationModel documentLineAllocationModel) data)
        {
            var (documentLineModel, documentLineAllocationModel) = data;

            // Only allocations with no origin unit and an existing destination unit qualify;
            // allocations that move an existing unit are left alone.
            if (documentLineAllocationModel.OriginHandlingUnit is not null) { return; }
            if (documentLineAllocationModel.DestinationHandlingUnit is null) { return; }

            // The clone loses its id and destination unit, so it does not carry the source
            // allocation's identity or unit into the document.
            var clone = documentLineAllocationModel.GetEntity().GetClone();
            clone.Id = null;
            clone.DestinationHandlingUnit = null;

            // A null result means TryCreateHandlingUnitAsync already reported the problem, so the
            // duplicate is abandoned before anything is added.
            var newHandlingUnit = await TryCreateHandlingUnitAsync(documentLineAllocationModel.DestinationHandlingUnit.PackSpec);
            if(newHandlingUnit is null) { return; }
            HandlingUnits.Add(newHandlingUnit);

            clone.DestinationHandlingUnit = newHandlingUnit;

            documentLineModel.DocumentLineAllocations.Add(new(clone));
            documentLineModel.RecalculateQuantity();
            StateHasChanged();

            // Saving comes before printing. A Save that fails validation returns null and still
            // lets the label print run.
            await Save();
            await TryPrintHandlingUnit(newHandlingUnit);
        }

        /// <summary>
        /// Replaces an allocation with the result of the detail dialog and recomputes the line
        /// quantity; cancelling the dialog leaves the line untouched.
        /// </summary>
        protected async Task HandleEditDocumentLineAllocationClick((DocumentLineModel documentLineModel, DocumentLineAllocationModel documentLineAllocationModel) data)
        {
            var (documentLineModel, documentLineAllocationModel) = data;

            var editedLineAllocation = await ShowDocumentLineAllocationDetailDialog(documentLineAllocationModel.GetEntity(), documentLineModel.GetEntity());
            if (editedLineAllocation == null) { return; }

            // An allocation that is no longer in the line's list gives -1, and the edit is
            // dropped.
            var index = documentLineModel.DocumentLineAllocations.IndexOf(documentLineAllocationModel);
            if (index == -1) { return; }

            documentLineModel.DocumentLineAllocations[index] = new(editedLineAllocation);
            documentLineModel.RecalculateQuantity();
            StateHasChanged();
        }

        /// <summary>
        /// Callback the allocation dialog calls to pack a single allocation onto a new unit without
        /// a pack spec, then save the document and print the label.
        /// </summary>
        protected async Task HandlePackDocumentLineAllocationClick((DocumentLine documentLine, DocumentLineAllocation documentLineAllocation) data)
        {
            var (documentLine, documentLineAllocation) = data;

            // An allocation that already has a destination unit is refused with a message rather
            // than being moved to a second unit.
            if(documentLineAllocation.DestinationHandlingUnit!=null) {
                Snackbar.Add("Já paletizado", Severity.Error, c=>
                {
                    c.SnackbarVariant = Variant.Filled;
                });
                return; 
            }
            
            var newHandlingUnit = await TryCreateHandlingUnitAsync();
            if(newHandlingUnit is null) { return; }

            HandlingUnits.Add(newHandlingUnit);
            // The unit is set on the entity the dialog passed in; Save then clones the document
            // and reloads it, so this change reaches the server through that save.
            documentLineAllocation.DestinationHandlingUnit = newHandlingUnit;

            await Save();
            await TryPrintHandlingUnit(newHandlingUnit);
        }

        /// <summary>
        /// Opens the full-screen allocation editor with the current document entity, the line, the
        /// allocation, the shared HandlingUnits list and the pack callback. It returns the edited
        /// allocation, or null on cancel.
        /// </summary>
        protected async Task<DocumentLineAllocation?> ShowDocumentLineAllocationDetailDialog(DocumentLineAllocation documentLineAllocation, DocumentLine documentLine)
        {
            DialogOptions options = new DialogOptions() { FullScreen = true };

            DialogParameters<DocumentLineAllocationDetailDialog> parameters = new()
            {
                { x => x.Document, documentModel.GetEntity() },
                { x => x.DocumentLine, documentLine },
                { x => x.DocumentLineAllocation, documentLineAllocation },
                { x => x.HandlingUnits, this.HandlingUnits },
                { x => x.OnPackDocumentLineAllocationClick, EventCallback.Factory.Create<(DocumentLine documentLine, DocumentLineAllocation documentLineAllocation)>(this, HandlePackDocumentLineAllocationClick) },
            };

            IDialogReference dialogRef = await DialogService.ShowAsync<DocumentLineAllocationDetailDialog>(null, parameters, options);
            DialogResult result = await dialogRef.Result;

            if(result != null && result.Data != null)
            {
                DocumentLineAllocation? editedAllocation = result.Data as DocumentLineAllocation;
                if (editedAllocation != null)
                {
                    return editedAllocation;
                }
            }

            return null;
        }

        /// <summary>
        /// Lets the user pick a stock level of the product at the document's origin location. It
        /// returns null without a dialog when there is no origin location.
        /// </summary>
        private async Task<StockLevel?> SearchStockLevel(Product product)
        {
            if(documentModel.OriginLocation == null) { return null; }

            DialogOptions options = new DialogOptions() { FullScreen = true };

            InventoryFilter inventoryFilter = new()
            {
                ProductId = product.Id,
                LocationId = documentModel.OriginLocation.Id,
            };

            DialogParameters<StockLevelSearchDialog> parameters = new()
            {
                { x => x.InventoryFilter, inventoryFilter }
            };

            IDialogReference dialogRef = await DialogService.ShowAsync<StockLevelSearchDialog>(null, parameters, options);
            DialogResult result = await dialogRef.Result;

            if (result != null && result.Data != null)
            {
                StockLevel? stockLevel = result.Data as StockLevel;
                if (stockLevel != null)
                {
                    return stockLevel;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks the route and terminal, loads lookups and the document, subscribes to scans and
        /// then takes the edit lease. Each failed check shows an error and navigates back before
        /// any subscription or lease exists.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (string.IsNullOrEmpty(DocTypeCode))
            {
                Snackbar.Add("Erro interno: Tipo de documento não definido", Severity.Error, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });

                GoBack();

                return;
            }

            if (string.IsNullOrEmpty(Barcode))
            {
                Snackbar.Add("Erro interno: Referencia vazia", Severity.Error, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });

                GoBack();

                return;
            }

            // Check Terminal
            if (CurrentTerminal == null)
            {
                Snackbar.Add("Erro interno: Terminal não definido", Severity.Error, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });

                GoBack();

                return;
            }

            if (CurrentTerminal.Series == null)
            {
                Snackbar.Add("Erro interno: Serie não definida", Severity.Error, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });

                GoBack();

                return;
            }

            isLoading = true;
            ChangeLoaderVisibility.Invoke(true);

            // The barcode processor is initialized before anything can scan, since scans start
            // arriving once HandleTextInputAction is subscribed below.
            await BarcodeProcessor.InitializeAsync();

            _company = await CompanyService.GetAsync();

            // The four lookups run concurrently; each uses First, so a missing type, status or
            // pallet code throws out of initialization.
            await Task.WhenAll(
                RefreshDocumentTypes(),
                RefreshDocumentStatuses(),
                RefreshHandlingUnitTypes(),
                RefreshLotTypes()
            );

            // Subscribed only after the lookups, because processing a scan reads DocumentType, the
            // statuses and the lot types.
            LayoutService.OnTextInputAction += HandleTextInputAction;

            await LoadDocumentAsync(Barcode);
            // An unknown barcode has already sent the user back: there is no document to hold.
            if (documentModel.Id == null)
            {
                ChangeLoaderVisibility.Invoke(false);
                return;
            }

            // Acquire lease for current document edit

            Console.WriteLine("Acquiring document lease...");
            // The lease is taken for 30 seconds under the current terminal id, and a null lease is
            // a valid outcome that RenewDocumentLease later tries to recover from.
            documentLease = await DocumentLeaseStore.AcquireAsync(documentModel.Id.Value, CurrentTerminal.Id.Value, TimeSpan.FromSeconds(30));
            Console.WriteLine($"documentLease is null: {documentLease == null}");
            // Left while it loaded: the page is already disposed, so what it took is given back.
            if (_disposed) { await DisposeAsync(); return; }

            // A reconnect renews or reacquires the lease right away instead of waiting for the
            // next timer tick.
            apiClient.Connected += RenewDocumentLease;
            // System.Threading.Timer calls back on a pool thread, so the callback uses InvokeAsync
            // to run the renewal on the component's dispatcher. It first fires 15 seconds in and
            // then every 15 seconds, half the 30-second term, so a single missed tick still falls
            // within the lease.
            _timer = new Timer(s =>
            {
                var page = (DocumentEdit)s!;
                page.InvokeAsync(page.RenewDocumentLease);
            },
                this,
                TimeSpan.FromSeconds(15),
                TimeSpan.FromSeconds(15)
            );

            isLoading = false;
            ChangeLoaderVisibility.Invoke(false);
        }

        /// <summary>
        /// Lease currently held; null before acquisition, after a failed acquire or renewal, and
        /// whenever the store returns none.
        /// </summary>
        DocumentLease? documentLease = null;
        private Timer _timer = null!;

        /// <summary>
        /// Keeps the lease alive. It does nothing while disconnected, renews a held lease for
        /// another 30 seconds, and falls back to acquiring a fresh one when none is held or renewal
        /// returned null.
        /// </summary>
        private async Task RenewDocumentLease()
        {
            if (!apiClient.IsConnected) { return; }

            if (documentLease != null)
            {
                Console.WriteLine("RenewDocumentLease - Renewing document lease...");
                documentLease = await DocumentLeaseStore.RenewAsync(documentLease, TimeSpan.FromSeconds(30));
            }

            if (documentLease == null)
            {
                Console.WriteLine("RenewDocumentLease - Acquiring document lease...");
                documentLease = await DocumentLeaseStore.AcquireAsync(documentModel.Id.Value, CurrentTerminal.Id.Value, TimeSpan.FromSeconds(30));
            }
        }

        /// <summary>
        /// Picks the type matching the route code; First throws InvalidOperationException when no
        /// type has that code.
        /// </summary>
        protected async Task RefreshDocumentTypes()
        {
            var documentTypes = await DocumentTypeService.GetAllAsync();
            DocumentType = documentTypes.First(dt => dt.Code == DocTypeCode);
        }

        /// <summary>
        /// Reads all statuses once and keeps the four that the action buttons pass to Save; each
        /// First throws if its code is absent.
        /// </summary>
        protected async Task RefreshDocumentStatuses()
        {
            var documentStatuses = await DocumentStatusService.GetAllAsync(null, false);
            canceledDocumentStatus = documentStatuses.First(ds => ds.Code == "canceled");
            finishedDocumentStatus = documentStatuses.First(ds => ds.Code == "finished");
            openDocumentStatus = documentStatuses.First(ds => ds.Code == "open");
            inTransitDocumentStatus = documentStatuses.First(ds => ds.Code == "in_transit");
        }

        protected async Task RefreshHandlingUnitTypes()
        {
            var handlingUnitTypes = await HandlingUnitTypeService.GetAllAsync();
            _palletHandlingUnitType = handlingUnitTypes.First(hut => hut.Code == HandlingUnitType.PalletCode);
        }

        protected async Task RefreshLotTypes()
        {
            LotTypes = await LotTypeService.GetAllAsync();
        }

        /// <summary>
        /// async void, because it is an event handler for LayoutService. The page re-renders only
        /// when the scan was handled; rejected or dropped scans leave the view as it was.
        /// </summary>
        private async void HandleTextInputAction(string text)
        {
            if (await TryProcessBarcodeAsync(text))
            {
                StateHasChanged();
            }
        }

        /// <summary>
        /// Removes the selected line only when nothing was ordered on it, so lines with an ordered
        /// quantity above 0 can never be deleted from the page.
        /// </summary>
        protected void DeleteSelectedDocumentLine()
        {
            if (selectedLine == null) { return; }

            if (selectedLine.OrderedQuantity > 0) { return; }

            var index = documentModel.DocumentLines.IndexOf(selectedLine);
            if (index == -1) { return; }

            documentModel.DocumentLines.RemoveAt(index);
        }

        /// <summary>
        /// Loads the document by barcode with DocumentUtil's includes and rebuilds documentModel
        /// and HandlingUnits from it. An unknown barcode reports an error, navigates back and
        /// leaves documentModel unchanged.
        /// </summary>
        protected async Task LoadDocumentAsync(string barcode)
        {
            var doc = await DocumentService.FindByBarcodeAsync(barcode, DocumentUtil.DocumentIncludes);
            if (doc is null)
            {
                Snackbar.Add("Erro interno: Documento não encontrado", Severity.Error, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });

                GoBack();

                return;
            }

            documentModel = new DocumentModel(doc);

            // Collects the destination unit ids from every allocation; lines with no allocation
            // list contribute nothing.
            var handlingUnitIds = documentModel.DocumentLines
                .SelectMany(dl => dl.DocumentLineAllocations ?? [])
                .Where(dla => dla.DestinationHandlingUnitId != null)
                .Select(dla => dla.DestinationHandlingUnitId.Value)
                .ToList();

            // HandlingUnits is replaced here, not merged, so after any save it holds exactly the
            // units the stored allocations point to.
            HandlingUnits = await HandlingUnitService.GetByIdsAsync(handlingUnitIds);

            StateHasChanged();
        }

        /// <summary>
        /// Prints the document through the hub, one copy, for Outgoing types when the terminal has
        /// a document printer terminal, printer name and report. Failures show a message and are
        /// not rethrown.
        /// </summary>
        private async Task TryPrintDocument()
        {
            if (DocumentType.OperationType == OperationType.Outgoing)
            {
                if (CurrentTerminal.DocumentPrinterTerminalId is not null && !string.IsNullOrWhiteSpace(CurrentTerminal.DocumentPrinter) && !string.IsNullOrWhiteSpace(CurrentTerminal.DocumentReport))
                {
                    try
                    {
                        Shared.Interfaces.IApiHub apiHub = apiClient.Hub;
                        Guid documentId = documentModel.Id!.Value;
                        Guid terminalId = CurrentTerminal.DocumentPrinterTerminalId.Value;
                        string printer = CurrentTerminal.DocumentPrinter;
                        string report = CurrentTerminal.DocumentReport;
                        int copies = 1;

                        var isPrinted = await apiHub.Terminal_PrintDocumentAsync(terminalId, documentId, printer, report, copies);

                        if (!isPrinted)
                        {
                            Snackbar.Add("Ocorreu um erro ao imprimir o documento", Severity.Error, c =>
                            {
                                c.SnackbarVariant = Variant.Filled;
                            });
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Snackbar.Add($"Erro impressão: {ex.Message}", Severity.Error, c =>
                        {
                            c.SnackbarVariant = Variant.Filled;
                        });

                        await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {ex.Message}\n{ex.StackTrace}");
                    }
                }
            }
        }

        /// <summary>
        /// Reprints the label of the unit with the greatest identifier in string order, or warns
        /// when the page knows no units.
        /// </summary>
        private async Task TryPrintLastHandlingUnit()
        { 
            if(HandlingUnits.Count == 0)
            {
                Snackbar.Add("Nenhum volume paletizado para imprimir", Severity.Warning, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });

                return;
            }

            var handlingUnit = HandlingUnits.OrderByDescending(s => s.HandlingUnitIdentifier).First();


            Snackbar.Add("A imprimir " + handlingUnit.HandlingUnitIdentifier, Severity.Warning, c =>
            {
                c.SnackbarVariant = Variant.Filled;
            });

            await TryPrintHandlingUnit(handlingUnit);
        }

        /// <summary>
        /// Prints pallet labels through the hub, one copy. Incoming documents use the terminal's
        /// pallet label settings and Outgoing ones the Exp pallet label settings; other types print
        /// nothing. Failures show a message and are not rethrown.
        /// </summary>
        private async Task TryPrintHandlingUnit(HandlingUnit? handlingUnit = null)
        {
            if (DocumentType.OperationType == OperationType.Incoming)
            {
                if (CurrentTerminal.PalletLabelPrinterTerminalId is not null && !string.IsNullOrWhiteSpace(CurrentTerminal.PalletLabelPrinter) && !string.IsNullOrWhiteSpace(CurrentTerminal.PalletLabelReport))
                {
                    try
                    {
                        Console.WriteLine($"PalletLabelPrinter: {CurrentTerminal.PalletLabelPrinter} | PalletLabelReport: {CurrentTerminal.PalletLabelReport}");
                        Shared.Interfaces.IApiHub apiHub = apiClient.Hub;
                        Guid terminalId = CurrentTerminal.PalletLabelPrinterTerminalId.Value;
                        Guid documentId = documentModel.Id!.Value;
                        string printer = CurrentTerminal.PalletLabelPrinter;
                        string report = CurrentTerminal.PalletLabelReport;
                        int copies = 1;
                        // With a unit whose identifier is set, only that label is requested;
                        // otherwise the identifier list sent to the hub is null.
                        List<string>? handlingUnitIdentifiers = handlingUnit?.HandlingUnitIdentifier is not null
                            ? new List<string> { handlingUnit.HandlingUnitIdentifier }
                            : null;

                        var isPrinted = await apiHub.Terminal_PrintPalletLabelsAsync(terminalId, documentId, printer, report, copies, handlingUnitIdentifiers);

                        if (!isPrinted)
                        {
                            Snackbar.Add("Ocorreu um erro ao imprimir a etiqueta", Severity.Error, c =>
                            {
                                c.SnackbarVariant = Variant.Filled;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Snackbar.Add($"Erro impressão: {ex.Message}", Severity.Error, c =>
                        {
                            c.SnackbarVariant = Variant.Filled;
                        });

                        await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {ex.Message}\n{ex.StackTrace}");
                    }
                }
                else
                {
                    Console.WriteLine("Terminal não tem impressora de etiquetas de palete configurada.");
                }
            }


            // A separate if rather than an else: Incoming and Outgoing are distinct values, so at
            // most one of the two blocks runs.
            if (DocumentType.OperationType == OperationType.Outgoing)
            {
                if (CurrentTerminal.ExpPalletLabelPrinterTerminalId is not null && !string.IsNullOrWhiteSpace(CurrentTerminal.ExpPalletLabelPrinter) && !string.IsNullOrWhiteSpace(CurrentTerminal.ExpPalletLabelReport))
                {
                    try
                    {
                        Console.WriteLine($"PalletLabelPrinter: {CurrentTerminal.ExpPalletLabelPrinter} | PalletLabelReport: {CurrentTerminal.ExpPalletLabelReport} | HandlingUnitIdentifier: {handlingUnit?.HandlingUnitIdentifier}");
                        IApiHub apiHub = apiClient.Hub;
                        Guid terminalId = CurrentTerminal.ExpPalletLabelPrinterTerminalId.Value;
                        Guid documentId = documentModel.Id!.Value;
                        string printer = CurrentTerminal.ExpPalletLabelPrinter;
                        string report = CurrentTerminal.ExpPalletLabelReport;
                        int copies = 1;
                        List<string>? handlingUnitIdentifiers = handlingUnit?.HandlingUnitIdentifier is not null
                            ? new List<string> { handlingUnit.HandlingUnitIdentifier }
                            : null;


                        var isPrinted = await apiHub.Terminal_PrintPalletLabelsAsync(terminalId, documentId, printer, report, copies, handlingUnitIdentifiers);

                        if (!isPrinted)
                        {
                            Snackbar.Add("Ocorreu um erro ao imprimir as etiquetas", Severity.Error, c =>
                            {
                                c.SnackbarVariant = Variant.Filled;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Snackbar.Add($"Erro impressão: {ex.Message}", Severity.Error, c =>
                        {
                            c.SnackbarVariant = Variant.Filled;
                        });

                        await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {ex.Message}\n{ex.StackTrace}");
                    }
                }
            }
        }

        /// <summary>
        /// Creates and stores a new pallet unit, optionally with a pack spec. Outgoing documents
        /// get an SSCC identifier and other types a series-based one. Problems are reported in a
        /// snackbar and give null, never an exception.
        /// </summary>
        private async Task<HandlingUnit?> TryCreateHandlingUnitAsync(PackSpec? packSpec = null)
        {
            try
            {
                HandlingUnit? handlingUnit = null;

                // Define how we create a handling unit for incoming and outgoing documents
                var isOutboundDoc = documentModel.DocumentType.OperationType == OperationType.Outgoing;
                if (isOutboundDoc)
                {
                    // An SSCC needs the company GS1 prefix; without one no counter is taken and no
                    // unit is created.
                    if (string.IsNullOrWhiteSpace(_company.GS1Prefix))
                    {
                        Snackbar.Add("O prefixo GS1 da empresa não está definido.", Severity.Error, c =>
                        {
                            c.SnackbarVariant = Variant.Filled;
                        });

                        return null;
                    }

                    // SSCC layout: extension digit, company prefix and a zero-padded counter make
                    // 17 digits, and the GS1 check digit makes 18. Example: a 7-digit prefix gives
                    // format D9, so counter 42 becomes 000000042 and the serial is 0, the prefix,
                    // then 000000042.
                    var extensionDigit = 0;

                    var counter = await SequenceCounterService.AllocateNextSsccNumberAsync(_company.GS1Prefix, extensionDigit);

                    var serialLength = 17;
                    var format = $"D{serialLength - 1 - _company.GS1Prefix.Length}";
                    var serial = $"{extensionDigit}{_company.GS1Prefix}{counter.ToString(format)}";
                    var checkDigit = GtinUtil.CalculateCheckDigit(serial);
                    var sscc = serial + checkDigit;

                    handlingUnit = new HandlingUnit()
                    {
                        HandlingUnitTypeId = _palletHandlingUnitType.Id,
                        Counter = (int)counter,
                        HandlingUnitIdentifier = sscc,
                        PackSpec = packSpec,
                    };

                    handlingUnit = await HandlingUnitService.SaveAsync(handlingUnit);
                    // Reloaded with its PackSpec included, so the returned unit carries the pack
                    // spec object and not just the one passed in.
                    handlingUnit = await HandlingUnitService.FindByIdAsync(handlingUnit.Id.Value, [nameof(HandlingUnit.PackSpec)]);
                }
                else
                {
                    // Series and destination location are both part of the identifier below, so
                    // neither may be missing.
                    if (documentModel.Series == null)
                    {
                        Snackbar.Add("A serie do documento não está definida.", Severity.Error, c =>
                        {
                            c.SnackbarVariant = Variant.Filled;
                        });

                        return null;
                    }

                    if (documentModel.DestinationLocation == null)
                    {
                        Snackbar.Add("O local de destino não está definido.", Severity.Error, c =>
                        {
                            c.SnackbarVariant = Variant.Filled;
                        });

                        return null;
                    }

                    // The counter is allocated per series, destination location and document date.
                    var counter = await SequenceCounterService.AllocateNextLpnNumberAsync(documentModel.Series, documentModel.DestinationLocation, documentModel.Date);
                    handlingUnit = new HandlingUnit
                    {
                        HandlingUnitTypeId = _palletHandlingUnitType.Id,
                        Counter = (int)counter,
                        Date = documentModel.Date,
                        LocationCode = documentModel.DestinationLocation.Code,
                        Series = documentModel.Series,
                        SeriesCode = documentModel.Series.Code,
                        PackSpec = packSpec,
                    };

                    // Identifier is series code, location code, the document date as yyMMdd and
                    // the counter padded to 4 digits. Example: series S, location L1 and counter 7
                    // give SL1, six date digits, then 0007.
                    handlingUnit.HandlingUnitIdentifier = handlingUnit.SeriesCode + handlingUnit.LocationCode + handlingUnit.Date.ToString("yyMMdd") + handlingUnit.Counter.ToString("D4");

                    handlingUnit = await HandlingUnitService.SaveAsync(handlingUnit);
                }

                return handlingUnit;
            }
            catch (Exception ex)
            {
                Snackbar.Add("Erro ao paletizar: " + ex.Message, Severity.Error, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });
            }
            return null;
        }

        /// <summary>
        /// Packs every allocation that has no destination unit onto one new unit, saves, then
        /// prints that unit's label. With nothing unpacked it only warns.
        /// </summary>
        public async Task PackLines()
        {
            var unpackedDocumentLineAllocations = documentModel.DocumentLines
                .SelectMany(dl => dl.DocumentLineAllocations)
                .Where(dla => dla.DestinationHandlingUnit == null)
                .ToList();

            if (unpackedDocumentLineAllocations.Count() == 0)
            {
                Snackbar.Add("Não existem produtos para acondicionar", Severity.Warning, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });
                return;
            }

            PackSpec? packSpec = null;
            // A pack spec is offered only when exactly one allocation is unpacked. With several,
            // the unit is created without a pack spec.
            if(unpackedDocumentLineAllocations.Count() == 1)
            {
                var product = unpackedDocumentLineAllocations.First().Product;
                // The include paths load each pack spec with its levels and their materials for
                // the selection dialog.
                var includes = new string[] {
                    nameof(PackSpec),
                    $"{nameof(PackSpec)}.PackSpecLevels",
                    $"{nameof(PackSpec)}.{nameof(PackSpec.PackSpecLevels)}.{nameof(PackSpecLevel.PackSpecMaterials)}",
                };

                var packSpecProduct = await PackSpecProductService.GetByProductIdAsync(product.Id.Value, includes);
                packSpec = await SelectPackSpec(packSpecProduct.Select(psp => psp.PackSpec).ToList());
            }

            var newHandlingUnit = await TryCreateHandlingUnitAsync(packSpec);
            if (newHandlingUnit is null) { return; }
            HandlingUnits.Add(newHandlingUnit);

            // All unpacked allocations point at the same new unit; the change reaches the server
            // through the Save that follows.
            foreach (var dla in unpackedDocumentLineAllocations)
            {
                dla.DestinationHandlingUnit = newHandlingUnit;
            }

            Console.WriteLine("Before Save");

            await Save();

            Console.WriteLine("After Save | Before TryPrintHandlingUnit");

            await TryPrintHandlingUnit(newHandlingUnit);

            Console.WriteLine("After TryPrintHandlingUnit");
        }

        private void HandleLineClick(DocumentLineModel documentLine)
        {
            SelectDocumentLine(documentLine);
        }

        /// <summary>
        /// Selecting the line that is already selected skips the re-render.
        /// </summary>
        private void SelectDocumentLine(DocumentLineModel documentLine)
        {
            if (selectedLine == documentLine) { return; }

            selectedLine = documentLine;
            StateHasChanged();
        }

        /// <summary>
        /// Handles Enter from the settings barcode input, matched by either key code or key. The
        /// settings panel closes first, and the typed text is cleared only on success so a rejected
        /// code stays for correction.
        /// </summary>
        private async Task HandleBarcodeKeyDown((KeyboardEventArgs, string) parameters)
        {
            if (parameters.Item1.Code == "Enter" || parameters.Item1.Key == "Enter")
            {
                string barcode = parameters.Item2;
                CloseSettings();
                if (await TryProcessBarcodeAsync(barcode))
                {
                    settingsComponent.BarcodeText = string.Empty;
                }
            }
        }

        protected void OpenSettings()
        {
            isSettingsOpen = true;
            StateHasChanged();
        }

        protected void CloseSettings()
        {
            isSettingsOpen = false;
            StateHasChanged();
        }

        /// <summary>
        /// Opens the quantity prompt starting at 1 and returns the entered decimal, or null when
        /// the dialog closes without a decimal.
        /// </summary>
        private async Task<decimal?> ShowQuantityDialog(decimal defaultQuantity = 0)
        {
            DialogOptions options = new DialogOptions() { Position = DialogPosition.TopCenter };

            DialogParameters<QuantityDialog> parameters = new()
            {
                { x => x.Quantity, 1 }
            };

            IDialogReference dialogRef = await DialogService.ShowAsync<QuantityDialog>(null, parameters, options);
            DialogResult result = await dialogRef.Result;

            if (result != null && result.Data != null)
            {
                if (result.Data is decimal quantity)
                {
                    return quantity;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the packaging picked in the dialog, or null when it is closed without one.
        /// </summary>
        private async Task<ProductPackaging?> SelectProductPackaging(List<ProductPackaging> productPackagings)
        {
            DialogParameters<SelectProductPackagingDialog> parameters = new()
            {
                { x => x.ProductPackagings, productPackagings }
            };

            IDialogReference dialogRef = await DialogService.ShowAsync<SelectProductPackagingDialog>(null, parameters, new DialogOptions() { Position = DialogPosition.TopCenter });
            DialogResult result = await dialogRef.Result;
            return result?.Data as ProductPackaging;
        }

        /// <summary>
        /// No pack spec when the product has none or the dialog is closed without one.
        /// </summary>
        private async Task<PackSpec?> SelectPackSpec(List<PackSpec> packSpecs)
        {
            if (packSpecs.Count == 0) { return null; }

            DialogParameters<SelectPackSpecDialog> parameters = new()
            {
                { x => x.PackSpecs, packSpecs }
            };

            IDialogReference dialogRef = await DialogService.ShowAsync<SelectPackSpecDialog>(null, parameters, new DialogOptions() { Position = DialogPosition.TopCenter });
            DialogResult result = await dialogRef.Result;
            return result?.Data as PackSpec;
        }

        /// <summary>
        /// Builds an unsaved lot for the product: products of type rawegg get the rawegg lot type,
        /// all others custom. The lot type is null when LotTypes lacks that code, and the lot takes
        /// the document's series.
        /// </summary>
        protected Lot? CreateLotForProduct(Product product, string? supplierLotCode = null)
        {
            var lotTypeCode = product.ProductType.Code == "rawegg" ? "rawegg" : "custom";
            var lotType = LotTypes.FirstOrDefault(lt => lt.Code == lotTypeCode);

            return new Lot
            {
                LotType = lotType,
                SeriesId = documentModel.SeriesId,
                Product = product,
                SupplierLotCode = supplierLotCode ?? String.Empty,
            };
        }

        /// <summary>
        /// Incoming lot scan for the selected lot-tracked line: it finds or creates the allocation
        /// for the scanned lot code, asks a quantity and adds it. Example: scanning A1 and entering
        /// 5, then A1 again and entering 3, leaves one A1 allocation of 8.
        /// </summary>
        protected async Task<bool> TrySetLot(string barcodeText)
        {
            if (selectedLine == null || selectedLine.Product == null) { return false; }

            if (selectedLine.Product.StockTrackingType.Code != "lot") { return false; }

            // An allocation whose lot already has this supplier code is reused first.
            var relevantDocumentLineAllocation = selectedLine.DocumentLineAllocations.FirstOrDefault(dla => dla.Lot?.SupplierLotCode == barcodeText);

            if (relevantDocumentLineAllocation == null)
            {
                var lastAllocation = selectedLine.DocumentLineAllocations.LastOrDefault();
                // Otherwise the last allocation is reused when its lot matches or has no supplier
                // code yet, so a lot entered without a code gets filled in rather than duplicated.
                if (lastAllocation != null && (lastAllocation.Lot?.SupplierLotCode == barcodeText || string.IsNullOrWhiteSpace(lastAllocation.Lot?.SupplierLotCode)))
                {
                    relevantDocumentLineAllocation = lastAllocation;
                }
            }

            if (relevantDocumentLineAllocation == null)
            {
                // No reusable allocation: a new one starts at quantity 0 in the line's UOM and is
                // added before the quantity is known.
                relevantDocumentLineAllocation = new()
                {
                    Product = selectedLine.Product,
                    Quantity = 0,
                    UOM = selectedLine.UOM,
                };
                selectedLine.DocumentLineAllocations.Add(relevantDocumentLineAllocation);
            }

            if (relevantDocumentLineAllocation.Lot == null)
            {
                relevantDocumentLineAllocation.Lot = CreateLotForProduct(selectedLine.Product.GetEntity(), barcodeText);
            }

            // A lot without its own code yet takes the scanned text as its supplier code; a lot
            // that has a code keeps its supplier code.
            if (string.IsNullOrWhiteSpace(relevantDocumentLineAllocation.Lot.Code))
            {
                relevantDocumentLineAllocation.Lot.SupplierLotCode = barcodeText;
            }

            decimal lineQuantity = 0;

            // Closing the quantity prompt adds 0, but the ping still plays and the scan still
            // counts as handled.
            var quantityResult = await ShowQuantityDialog(1);
            if (quantityResult.HasValue)
            {
                lineQuantity = quantityResult.Value;
            }
            await JSRuntime.InvokeVoidAsync("playAudio", "audio/ping-82822.mp3");

            relevantDocumentLineAllocation.Quantity += lineQuantity;
            selectedLine.RecalculateQuantity();
            StateHasChanged();

            return true;
        }

        protected async Task ShowCodeNotFound()
        {
            await ShowErrorWithSound("Codigo não encontrado");
        }

        /// <summary>
        /// Shows the message as a filled error snackbar and plays the error sound through the
        /// page's playAudio JavaScript function.
        /// </summary>
        protected async Task ShowErrorWithSound(string message)
        {
            Snackbar.Add(message, Severity.Error, c =>
            {
                c.SnackbarVariant = Variant.Filled;
            });

            await JSRuntime.InvokeVoidAsync("playAudio", "audio/training-program-incorrect2-88735.mp3");
        }

        /// <summary>
        /// Lets one scan be processed at a time. A scan that arrives while another is running,
        /// including while one of its dialogs is open, is dropped and returns false. The finally
        /// block frees the guard even when processing throws.
        /// </summary>
        private async Task<bool> TryProcessBarcodeAsync(string barcode)
        {
            if (Interlocked.Exchange(ref _isProcessingBarcode, 1) == 1)
            {
                return false;
            }

            try
            {
                return await ProcessBarcodeAsync(barcode);
            }
            finally
            {
                Volatile.Write(ref _isProcessingBarcode, 0);
            }
        }

        /// <summary>
        /// Turns one scanned code into document changes and returns whether the scan was handled.
        /// Unexpected exceptions are caught, logged and shown, and give false.
        /// </summary>
        protected async Task<bool> ProcessBarcodeAsync(string barcodeText)
        {
            var perf = new PerfTrace(nameof(ProcessBarcodeAsync));
            Console.WriteLine($"ProcessBarcode - barcodeText: {barcodeText}");

            try
            {
                if (documentModel.DocumentType?.OperationType is null)
                {
                    Snackbar.Add("OperationType is null", Severity.Error, c =>
                    {
                        c.SnackbarVariant = Variant.Filled;
                    });
                    return false;
                }

                // The last allocation of the selected line is the target of product-less lot scans
                // in both branches below.
                DocumentLineAllocationModel? lastAllocation = selectedLine?.DocumentLineAllocations?.LastOrDefault();

                // Internal, External and Outgoing take stock from the origin location, so they
                // need one and accept product, GS1, handling unit and lot barcodes.
                if (documentModel.DocumentType.OperationType == OperationType.Internal ||
                    documentModel.DocumentType.OperationType == OperationType.External ||
                    documentModel.DocumentType.OperationType == OperationType.Outgoing)
                {
                    if (documentModel.OriginLocation is null)
                    {
                        return false;
                    }

                    var parseResult = await BarcodeProcessor.ProcessOutgoing(barcodeText);

                    // A code recognized as GS1 whose data did not parse is rejected as not found.
                    if (parseResult.BarcodeType == BarcodeType.GS1 && parseResult.Gs1Data is null)
                    {
                        await ShowCodeNotFound();
                        return false;
                    }

                    // No product means the code may be a lot for the selected line. That needs a
                    // last allocation whose product is lot-tracked.
                    if (parseResult.Product is null)
                    {
                        if (lastAllocation is null)
                        {
                            await ShowCodeNotFound();
                            return false;
                        }

                        // Por Lote
                        if (lastAllocation.Product.StockTrackingType.Code != "lot")
                        {
                            await ShowCodeNotFound();
                            return false;
                        }

                        Console.WriteLine($"parseResult.BarcodeType: {parseResult.BarcodeType}");

                        if (parseResult.BarcodeType == BarcodeType.GS1)
                        {
                            Console.WriteLine($"Processing GS1 for Lot. BatchOrLot: {parseResult.Gs1Data?.BatchOrLot}");

                            if (string.IsNullOrWhiteSpace(parseResult.Gs1Data?.BatchOrLot))
                            {
                                await ShowCodeNotFound();
                                return false;
                            }

                            // The GS1 batch field must match exactly one lot of that product; zero
                            // or several lots reject the scan with their own messages.
                            var stockLotFilter = new LotFilter
                            {
                                ProductId = lastAllocation.Product.Id,
                                Code = parseResult.Gs1Data.BatchOrLot
                            };

                            var lots = await LotService.GetAllAsync(stockLotFilter);
                            if (!lots.Any())
                            {
                                await ShowErrorWithSound("Lote não encontrado");
                                return false;
                            }
                            if (lots.Count > 1)
                            {
                                await ShowErrorWithSound("Mais do que um lote encontrado, contactar suporte tecnico");
                                return false;
                            }

                            var lot = lots.First();

                            // The GS1 count becomes the quantity; a missing or 0 count opens the
                            // prompt, and closing it gives 1. The allocation's lot and quantity
                            // are overwritten, not added to.
                            decimal quantity = parseResult.Gs1Data.VariableCount ?? 0;
                            if (quantity == 0)
                            {
                                quantity = await ShowQuantityDialog(1) ?? 1;
                            }

                            lastAllocation.Lot = lot;
                            lastAllocation.Quantity = quantity;
                            StateHasChanged();

                            return true;
                        }
                        else
                        {
                            // Plain codes are matched as whole lot codes for the product, again
                            // needing exactly one lot, and the quantity always comes from the
                            // prompt, defaulting to 1.
                            var stockLotFilter = new LotFilter
                            {
                                ProductId = lastAllocation.Product.Id,
                                Code = barcodeText
                            };

                            var lots = await LotService.GetAllAsync(stockLotFilter);
                            if (!lots.Any())
                            {
                                await ShowErrorWithSound("Lote não encontrado");
                                return false;
                            }
                            if (lots.Count > 1)
                            {
                                await ShowErrorWithSound("Mais do que um lote encontrado, contactar suporte tecnico");
                                return false;
                            }

                            var lot = lots.First();

                            var quantity = await ShowQuantityDialog(1) ?? 1;

                            lastAllocation.Lot = lot;
                            lastAllocation.Quantity = quantity;
                            StateHasChanged();

                            return true;
                        }
                    }

                    // Produto com código de barras ou GS1
                    InventoryFilter inventoryFilter = new();
                    // A handling unit barcode moves that unit's stock at the origin. It is handled
                    // only when exactly one stock level is found; zero or several return false
                    // without a message.
                    if (parseResult.BarcodeType == BarcodeType.HandlingUnit)
                    {
                        inventoryFilter.HandlingUnitId = parseResult.HandlingUnit!.Id.Value;
                        inventoryFilter.LocationId = documentModel.OriginLocation.Id.Value;

                        var stockLevels = await InventoryService.GetStockLevelsAsync(inventoryFilter);
                        if(stockLevels.Count == 1)
                        {
                            var stockLevel = stockLevels.First();
                            await LoadProductAsync(stockLevel.Product.Id.Value, stockLevel.ProductPackaging?.Id, stockLevel.Lot, parseResult.HandlingUnit, stockLevel.Quantity);
                            StateHasChanged();
                            return true;
                        }

                        return false;
                    }
                    else
                    {
                        // GS1 product codes can carry a packaging GTIN and a lot. The packaging
                        // comes from the Gtin or TradeItemGtin field, and any batch must match
                        // exactly one lot.
                        if (parseResult.BarcodeType == BarcodeType.GS1 && parseResult.Gs1Data != null)
                        {
                            ProductPackaging? foundProductPackaging = null;
                            var foundGtin = parseResult.Gs1Data.Gtin ?? parseResult.Gs1Data.TradeItemGtin;
                            if (!string.IsNullOrWhiteSpace(foundGtin))
                            {
                                foundProductPackaging = (parseResult.Product.ProductPackagings ?? []).FirstOrDefault(pp => pp.GTIN == foundGtin);
                            }

                            Lot? relevantLot = null;
                            if (!string.IsNullOrWhiteSpace(parseResult.Gs1Data.BatchOrLot))
                            {
                                var filter = new LotFilter()
                                {
                                    ProductId = parseResult.Product.Id,
                                    Code = parseResult.Gs1Data.BatchOrLot
                                };

                                var lots = await LotService.GetAllAsync(filter);

                                if (lots.Count == 0)
                                {
                                    await ShowErrorWithSound("Lote não encontrado");
                                    return false;
                                }

                                if (lots.Count > 1)
                                {
                                    await ShowErrorWithSound("Mais do que um lote encontrado, contactar suporte tecnico");
                                    return false;
                                }

                                relevantLot = lots.First();
                            }

                            await LoadProductAsync(parseResult.Product.Id.Value, foundProductPackaging?.Id, relevantLot, null, 1);

                            StateHasChanged();
                            return true;
                        }

                        // A plain product code adds quantity 1 with no packaging or lot;
                        // LoadProductAsync then asks for packaging or builds a lot as the product
                        // needs.
                        await LoadProductAsync(parseResult.Product.Id.Value, null, null, null, 1);

                        StateHasChanged();
                        return true;
                    }
                }

                // Incoming documents parse the code against the document's supplier, if any, and
                // only product scans and lot codes for the selected line are accepted.
                if (documentModel.DocumentType.OperationType == OperationType.Incoming)
                {
                    Console.WriteLine($"Processing Incoming Barcode: {barcodeText}");
                    perf.Mark("Before ProcessIncoming");
                    var parseResult = await BarcodeProcessor.ProcessIncoming(barcodeText, documentModel.Supplier?.Id);
                    perf.Mark("After ProcessIncoming");

                    // TryProcesProduct
                    Console.WriteLine($"parseResult.BarcodeType: {parseResult.BarcodeType}");
                    if (parseResult.Product is null)
                    {
                        if (lastAllocation is null)
                        {
                            await ShowCodeNotFound();
                            return false;
                        }

                        switch (parseResult.BarcodeType)
                        {
                            // Only a plain code, with a lot-tracked product on the selected line,
                            // is treated as a supplier lot; everything else is not found.
                            case BarcodeType.Code when selectedLine?.Product?.StockTrackingType.Code == "lot":
                                return await TrySetLot(barcodeText);
                            default:
                                await ShowCodeNotFound();
                                return false;
                        }
                    }

                    perf.Mark("Before LoadProductAsync");
                    // The GS1 variable count gives the received quantity, 1 when absent. Only this
                    // successful path sends the performance trace.
                    await LoadProductAsync(parseResult.Product.Id.Value, null, null, null, parseResult.Gs1Data?.VariableCount ?? 1);
                    perf.Mark("After LoadProductAsync");

                    await DiagnosticsService.LogPerfTraceAsync(perf.Finish());

                    await JSRuntime.InvokeVoidAsync("console.log", parseResult);
                    StateHasChanged();
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception in ProcessBarcodeAsync: {ex}");
                Console.WriteLine($"Error processing barcode: {ex.Message}\n{ex.StackTrace}");
                Snackbar.Add($"Erro interno ao ler codigo barras: {ex.Message}", Severity.Error, c =>
                {
                    c.SnackbarVariant = Variant.Filled;
                });
            }

            return false;
        }

        /// <summary>
        /// Adds an allocation for a product to the matching line, or to a new line, after the user
        /// confirms it in the allocation dialog. The product is loaded with its UOMs, packagings,
        /// type and tracking type first; an unknown id adds nothing.
        /// </summary>
        protected async Task LoadProductAsync(Guid productId, Guid? productPackagingId, Lot? lot, HandlingUnit? originHandlingUnit, decimal quantity, bool confirm = true)
        {
            var includes = new string[]
            {
                nameof(Product.UOM),
                    $"{nameof(Product.ProductPackagings)}",
                    nameof(Product.ProductType),
                    $"{nameof(Product.ProductUoms)}",
                    $"{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
                    nameof(Product.StockTrackingType)
            };

            var product = await ProductService.FindByIdAsync(productId, includes);

            if (product is null) { return; }

            var selectedProductModel = new ProductModel(product);

            // Packaged egg products need a packaging. A product with none is refused.
            if (selectedProductModel.ProductTypeId == ProductType.PackagedEggId && productPackagingId is null)
            {
                if (selectedProductModel.ProductPackagings is null || !selectedProductModel.ProductPackagings.Any())
                {
                    Snackbar.Add("Produto sem embalagens definidas", Severity.Error, c =>
                    {
                        c.SnackbarVariant = Variant.Filled;
                    });
                    return;
                }

                // Otherwise the user picks one of them; closing the dialog adds nothing.
                productPackagingId = (await SelectProductPackaging(product.ProductPackagings!))?.Id;
                if (productPackagingId is null) { return; }
            }

            // A line matches on product and packaging: a line without packaging matches only a
            // request without packaging. Example: a line with packaging P1 does not match a scan
            // with P2, so a second line is created.
            var documentLine = documentModel.DocumentLines.FirstOrDefault(dl =>
            {
                var sameProduct = dl.Product.Id == productId;
                if (sameProduct)
                {
                    var linePackaging = dl.ProductPackaging;
                    if (linePackaging == null)
                    {
                        return productPackagingId == null;
                    }
                    else
                    {
                        return linePackaging.Id == productPackagingId;
                    }
                }
                return false;
            });

            var insertLine = false;
            if (documentLine == null)
            {
                Console.WriteLine($"documentLine is null");

                // On documents with ordered lines, an unplanned product needs a yes; closing the
                // box counts as no. AddProduct passes confirm false to skip this.
                var hasOrderedLines = documentModel.DocumentLines.Any(dl => dl.OrderedQuantity > 0);
                if (confirm && hasOrderedLines)
                {
                    var result = await DialogService.ShowMessageBox(
                        "Adicionar produto extra?",
                        "O produto " + selectedProductModel.Name + " não está reservado para este documento.\n Tem a certeza de que o quer adicionar??",
                        yesText: "Sim", cancelText: "Não");
                    if (result != true)
                    {
                        return;
                    }
                }

                ProductPackagingModel? productPackaging = null;
                if (productPackagingId.HasValue)
                {
                    productPackaging = (selectedProductModel.ProductPackagings ?? []).FirstOrDefault(pp => pp.Id == productPackagingId);
                }

                documentLine = new DocumentLineModel
                {
                    Product = selectedProductModel,
                    ProductPackaging = productPackaging?.GetEntity(),
                };

                // The UOM option starts as the product's stock UOM, then Incoming takes the
                // default purchase UOM and Outgoing the default sales UOM. FirstOrDefault leaves
                // it null when no option matches.
                var selectedUoMOption = documentLine.UomOptions.FirstOrDefault(uo => uo.Uom.Id == selectedProductModel.UOM.Id);

                if (documentModel.DocumentType.OperationType == OperationType.Incoming)
                {
                    selectedUoMOption = documentLine.PurchaseUomOptions.FirstOrDefault(uo => uo.Uom.Id == selectedProductModel.DefaultPurchaseUOMId);
                }

                if (documentModel.DocumentType.OperationType == OperationType.Outgoing)
                {
                    selectedUoMOption = documentLine.SalesUomOptions.FirstOrDefault(uo => uo.Uom.Id == selectedProductModel.DefaultSalesUOMId);
                }

                documentLine.SelectedUomOption = selectedUoMOption;

                insertLine = true;
            }

            // Reading the same unit twice is stopped: an allocation with the same product, lot
            // code and origin unit already on the line gives a warning.
            if (originHandlingUnit != null)
            {
                if (documentLine.DocumentLineAllocations.FirstOrDefault(dla => dla.ProductId == selectedProductModel.Id
                    && dla.Lot?.Code == lot?.Code
                    && dla.OriginHandlingUnit?.Id == originHandlingUnit?.Id) != null)
                {
                    Snackbar.Add("Volume já lido", Severity.Warning, c =>
                    {
                        c.SnackbarVariant = Variant.Filled;
                    });
                    return;
                }
            }

            // A lot-tracked product without a lot gets a new, unsaved lot.
            if (selectedProductModel.StockTrackingType.Code == "lot" && lot is null)
            {
                lot = CreateLotForProduct(selectedProductModel.GetEntity());
            }

            // A unit read from stock is both origin and destination, so the whole unit moves as it
            // is.
            var newAllocation = new DocumentLineAllocationModel()
            {
                Product = selectedProductModel,
                Lot = lot,
                OriginHandlingUnit = originHandlingUnit,
                DestinationHandlingUnit = originHandlingUnit,
                Quantity = quantity,
                UOM = documentLine.UOM,
            };

            // The dialog edits the allocation's own entity (GetEntity returns it), so the
            // allocation added below carries the edits; a null result is a cancel.
            var editedLineAllocation = await ShowDocumentLineAllocationDetailDialog(newAllocation.GetEntity(), documentLine.GetEntity());
            if (editedLineAllocation == null) { return; }
            documentLine = ReloadedLine(documentLine);

            if (newAllocation != null)
            {
                documentLine.DocumentLineAllocations.Add(newAllocation);
                documentLine.RecalculateQuantity();

                if (insertLine)
                {
                    documentModel.DocumentLines.Add(documentLine);
                }

                SelectDocumentLine(documentLine);
            }
        }

        /// <summary>
        /// Opens the product search. Incoming documents need a supplier and are limited to its
        /// product types; EX documents are limited to packaged egg and show the stock filter.
        /// Products already on a line are excluded.
        /// </summary>
        protected async Task AddProduct()
        {
            if (documentModel.DocumentType == null) { return; }

            List<Guid>? productTypeIds = null;
            var showHasStockFilter = false;

            // If it is an incoming document, select only the products from the given supplier
            if (documentModel.DocumentType.OperationType == OperationType.Incoming)
            {
                if (documentModel.Supplier == null) { return; }

                productTypeIds = documentModel.Supplier.SupplierProductTypes.Where(spt => spt.ProductTypeId != null).Select(spt => spt.ProductTypeId.Value).ToList();
            }

            if (documentModel.DocumentType.Code == "EX")
            {
                productTypeIds = [ProductType.PackagedEggId];
                showHasStockFilter = true;
            }

            var excludeProductIds = documentModel.DocumentLines.Where(dl => dl.Product is not null).Select(dl => dl.Product.Id!.Value).Distinct().ToList();

            ProductFilter productFilter = new()
            {
                ExcludedIds = excludeProductIds,
                ProductTypeIds = productTypeIds,
            };

            DialogParameters<ProductSearchDialog> parameters = new()
            {
                { x => x.ProductFilter, productFilter },
                { x => x.ShowHasStockFilter, showHasStockFilter },
            };

            var options = new DialogOptions() { FullScreen = true };
            var dialog = await DialogService.ShowAsync<ProductSearchDialog>(null, parameters, options);
            var result = await dialog.Result;
            if (result == null || result.Data == null || result.Data is not Product product) { return; }
            // Chosen products start at quantity 0 and without the unplanned-product confirmation.
            await LoadProductAsync(product.Id!.Value, null, null, null, 0, false);
        }

        /// <summary>
        /// Runs the header check on the given document and shows its reason in a filled error
        /// snackbar when invalid.
        /// </summary>
        protected bool ValidateHeader(Document document)
        {
            var validationResult = _documentValidator.ValidateHeader(document);

            if (!validationResult.IsValid)
            {
                Snackbar.Add(validationResult.Reason, Severity.Error, options =>
                {
                    options.SnackbarVariant = Variant.Filled;
                });
            }

            return validationResult.IsValid;
        }

        protected bool ValidateLines(Document document)
        {
            var validationResult = _documentValidator.ValidateLines(document);

            if (!validationResult.IsValid)
            {
                Snackbar.Add(validationResult.Reason, Severity.Error, options =>
                {
                    options.SnackbarVariant = Variant.Filled;
                });
            }

            return validationResult.IsValid;
        }
        #region Document Save

        /// <summary>
        /// Stores the document and reloads it. It returns the saved document, or null when the
        /// model is missing, validation fails or the save throws. A new status is set only on the
        /// clone, so documentModel changes only through the reload.
        /// </summary>
        protected async Task<Document?> Save(DocumentStatus? newDocumentStatus = null)
        {
            try
            {
                if (documentModel == null) { return null; }

                // Working on a clone keeps the status, line filter, dates and locations set below
                // off documentModel until the reload replaces it.
                var doc = documentModel.GetEntity().GetClone();

                if(newDocumentStatus != null)
                {
                    doc.DocumentStatus = newDocumentStatus;
                    doc.DocumentStatusId = newDocumentStatus.Id;
                }

                doc.DocumentLines = doc.DocumentLines ?? [];
                // Keeps Package and Product lines and any line with a product; a line of another
                // type without a product is dropped from the save.
                doc.DocumentLines = doc.DocumentLines.Where(dl => dl.DocumentLineType == DocumentLineType.Package || dl.DocumentLineType == DocumentLineType.Product || dl.Product != null).ToList();

                // EX documents get today's date as shipment date on each save.
                if (doc.DocumentType.Code == "EX")
                {
                    doc.ShipmentDate = DateTime.Today;
                }

                if (!ValidateHeader(doc))
                {
                    return null;
                }

                // Stamps locations per operation type: Internal and External set origin and
                // destination, Incoming sets only destination, and Outgoing only origin. Lots with
                // no series take the document's series.
                foreach (var docLine in doc.DocumentLines)
                {
                    foreach (var docLineAllocation in docLine.DocumentLineAllocations ?? [])
                    {
                        if (documentModel.DocumentType.OperationType == OperationType.Internal || documentModel.DocumentType.OperationType == OperationType.External)
                        {
                            docLineAllocation.OriginLocation = documentModel.OriginLocation;
                        }
                        if (documentModel.DocumentType.OperationType == OperationType.Incoming || documentModel.DocumentType.OperationType == OperationType.Internal || documentModel.DocumentType.OperationType == OperationType.External)
                        {
                            docLineAllocation.DestinationLocation = documentModel.DestinationLocation;
                        }
                        if (documentModel.DocumentType.OperationType == OperationType.Outgoing)
                        {
                            docLineAllocation.OriginLocation = documentModel.OriginLocation;
                        }
                        if (docLineAllocation.Lot != null && docLineAllocation.Lot.Series == null)
                        {
                            docLineAllocation.Lot.Series = doc.Series;
                        }
                    }
                }

                if (!ValidateLines(doc))
                {
                    return null;
                }

                // Reloading by the saved barcode rebuilds documentModel and HandlingUnits from
                // what was stored.
                var savedDocument = await DocumentService.SaveDocumentAsync(doc);
                await LoadDocumentAsync(savedDocument.Barcode);

                return savedDocument;
            }
            catch (Exception ex)
            {
                await JSRuntime.InvokeVoidAsync("console.error", $"[Save Error] {ex.Message}\n{ex.StackTrace}");

                // Collects the message of every nested exception, outermost first, so the dialog
                // shows the whole chain.
                var sb = new StringBuilder();
                while (ex != null)
                {
                    sb.AppendLine(ex.Message);
                    ex = ex.InnerException;
                }
                await DialogService.ShowMessageBox("Erro", "Erro: " + sb.ToString());

                return null;
            }
        }

        /// <summary>
        /// Saves without changing the status and confirms success; failures were already reported
        /// by Save.
        /// </summary>
        protected async Task SaveCurrent()
        {
            var document = await Save();

            if (document != null)
            {
                await DialogService.ShowMessageBox("Successo", "Documento Atualizado!");
            }
        }
        /// <summary>
        /// Finishes the document. Any line below its ordered quantity needs confirmation first.
        /// After a successful save, Outgoing documents print one copy when the terminal has a
        /// document printer, then the page goes back.
        /// </summary>
        protected async Task SaveAndClose()
        {
            if (documentModel == null) { return; }

            // Example: a line ordered 10 with quantity 8 triggers the warning. Lines with ordered
            // quantity 0 never do unless their quantity is negative.
            var notFinished = documentModel.DocumentLines.Any(line => line.Quantity < line.OrderedQuantity);
            if(notFinished)
            {
                var confirmed = await DialogService.ShowMessageBox("Atenção!", "O documento não foi totalmente satisfeito!\nTem a certeza que quer fechar o documento?", yesText: "Sim", cancelText: "Não");
                if (confirmed != true) { return; }
            }

            var document = await Save(finishedDocumentStatus);
            if (document == null) { return; }

            if (DocumentType.OperationType == OperationType.Outgoing)
            {
                if (CurrentTerminal.DocumentPrinterTerminalId is not null && !string.IsNullOrWhiteSpace(CurrentTerminal.DocumentPrinter) && !string.IsNullOrWhiteSpace(CurrentTerminal.DocumentReport))
                {
                    try
                    {
                        Guid documentId = document.Id!.Value;
                        Guid terminalId = CurrentTerminal.DocumentPrinterTerminalId.Value;
                        string printer = CurrentTerminal.DocumentPrinter;
                        string report = CurrentTerminal.DocumentReport;
                        int copies = 1;

                        IApiHub apiHub = apiClient.Hub;
                        var isPrinted = await apiHub.Terminal_PrintDocumentAsync(terminalId, documentId, printer, report, copies);

                        if (!isPrinted)
                        {
                            Snackbar.Add("Ocorreu um erro ao imprimir o documento", Severity.Error, c =>
                            {
                                c.SnackbarVariant = Variant.Filled;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Snackbar.Add($"Erro impressão: {ex.Message}", Severity.Error, c =>
                        {
                            c.SnackbarVariant = Variant.Filled;
                        });

                        await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {ex.Message}\n{ex.StackTrace}");
                    }
                }
            }

            await DialogService.ShowMessageBox("Successo", "Documento Finalizado!");

            GoBack();
        }

        /// <summary>
        /// Cancels after a yes in the confirmation box by saving with the canceled status; a failed
        /// save keeps the page open.
        /// </summary>
        protected async Task CancelDocument()
        {
            if (documentModel == null) { return; }

            var result = await DialogService.ShowMessageBox("Cancelar Documento", "Tem a certeza que quer cancelar o documento?", yesText: "Sim", cancelText: "Não");
            if (result == true)
            {
                var document = await Save(canceledDocumentStatus);

                if (document == null) { return; }

                await DialogService.ShowMessageBox("Successo", "Documento Cancelado!");

                GoBack();
            }
        }

        /// <summary>
        /// Puts the document in transit, with the same short-quantity confirmation as finishing.
        /// After a successful save it prints one copy whenever the terminal has a document printer,
        /// whatever the operation type, then goes back.
        /// </summary>
        protected async Task SaveAndTransit()
        {
            if (documentModel == null) { return; }

            var notFinished = documentModel.DocumentLines.Any(line => line.Quantity < line.OrderedQuantity);
            if (notFinished)
            {
                var confirmed = await DialogService.ShowMessageBox("Atenção!", "O documento não foi totalmente satisfeito!\nTem a certeza que quer fechar o documento?", yesText: "Sim", cancelText: "Não");
                if (confirmed != true) { return; }
            }

            // The status is passed to Save so it is set only on the saved copy: a failed save
            // leaves the model open, as finishing does.
            var document = await Save(inTransitDocumentStatus);
            if (document != null)
            {
                if (CurrentTerminal.DocumentPrinterTerminalId is not null && !string.IsNullOrWhiteSpace(CurrentTerminal.DocumentPrinter) && !string.IsNullOrWhiteSpace(CurrentTerminal.DocumentReport))
                {
                    try
                    {
                        Guid documentId = document.Id!.Value;
                        Guid terminalId = CurrentTerminal.DocumentPrinterTerminalId.Value;
                        string printer = CurrentTerminal.DocumentPrinter;
                        string report = CurrentTerminal.DocumentReport;
                        int copies = 1;

                        IApiHub apiHub = apiClient.Hub;
                        var isPrinted = await apiHub.Terminal_PrintDocumentAsync(terminalId, documentId, printer, report, copies);

                        if (!isPrinted)
                        {
                            Snackbar.Add("Ocorreu um erro ao imprimir o documento", Severity.Error, c =>
                            {
                                c.SnackbarVariant = Variant.Filled;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Snackbar.Add($"Erro impressão: {ex.Message}", Severity.Error, c =>
                        {
                            c.SnackbarVariant = Variant.Filled;
                        });

                        await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {ex.Message}\n{ex.StackTrace}");
                    }
                }

                await DialogService.ShowMessageBox("Successo", "Documento em Transito!");

                GoBack();
            }
        }
        #endregion

        /// <summary>
        /// Returns to the document list of the same type code, without forcing a reload and without
        /// replacing the history entry.
        /// </summary>
        private void GoBack()
        {
            NavigationManager.NavigateTo("/scan-terminal/Documents/" + DocTypeCode, false, false);
        }

        /// <summary>
        /// Set by DisposeAsync so OnInitializedAsync can tell, after its lease call, that the page
        /// was left while loading.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Stops scan handling and reconnect renewals, disposes the timer and releases any held
        /// lease. It can run twice when OnInitializedAsync calls it after an early leave.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            _disposed = true;
            LayoutService.OnTextInputAction -= HandleTextInputAction;
            apiClient.Connected -= RenewDocumentLease;

            if (_timer != null)
            {
                Console.WriteLine("Disposing of timer");
                await _timer.DisposeAsync();
            }

            if (documentLease != null)
            {
                Console.WriteLine("Releasing lease for document: " + Barcode);
                await DocumentLeaseStore.ReleaseAsync(documentLease);
            }
            else
            {
                Console.WriteLine("Lease is null");
            }
        }

        /// <summary>
        /// Removes a line once its last allocation is gone, unless the line has an ordered
        /// quantity; such lines stay even when empty.
        /// </summary>
        private void HandleDocumentLineAllocationDeleted(DocumentLineModel documentLine)
        {
            if (documentLine.OrderedQuantity > 0) { return; }

            if (documentLine.DocumentLineAllocations?.Count > 0) { return; }

            documentModel.DocumentLines.Remove(documentLine);
            StateHasChanged();
        }
    }
}
