/*
 * Drives a page for creating a new document of the type named in the route, for the current
 * terminal's series. On init it loads the reference lists, finds the document type and the "open"
 * status, seeds a DocumentModel, and prepares the origin and destination location choices. Dialogs
 * let the user pick a supplier, a customer or an origin document. Changing the customer on an
 * outgoing document resets the delivery address through the model's PropertyChanged event. Confirm
 * checks the required fields, and Save clones the model's entity, appends any origin document's
 * lines and saves it before the page navigates to the new document.
 */
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Components;
using Server.Client.Dialogs;
using Server.Client.Services;
using Shared.Client.Interfaces;
using Shared.Common;
using Shared.Common.Models;
using Shared.Common.Validators;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Data.ValueObjects;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Client.Pages;

[Route("/Documents/{DocTypeCode}/new")]
public partial class DocumentNew
{
    #region References

    [Inject] private IVehicleService VehicleService { get; set; }
    [Inject] private ITerminalService TerminalService { get; set; }
    [Inject] private IApiClient apiClient { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private ISupplierService SupplierService { get; set; }
    [Inject] private ISeriesService SeriesService { get; set; }
    [Inject] private IProductTypeService ProductTypeService { get; set; }
    [Inject] private IProductService ProductService { get; set; }
    [Inject] private IPackSpecProductService PackSpecProductService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private ILotService LotService { get; set; }
    [Inject] private ILocationService LocationService { get; set; }
    [Inject] private IInventoryService InventoryService { get; set; }
    [Inject] private IHandlingUnitTypeService HandlingUnitTypeService { get; set; }
    [Inject] private IHandlingUnitService HandlingUnitService { get; set; }
    [Inject] private LayoutService layoutService { get; set; }
    [Inject] private IEntityEventStore EntityEventStore { get; set; }
    [Inject] private IDriverService DriverService { get; set; }
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; }
    [Inject] private IDocumentStatusService DocumentStatusService { get; set; }
    [Inject] private IDocumentService DocumentService { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private ICarrierService CarrierService { get; set; }
    [Inject] private ILotTypeService LotTypeService { get; set; }
    [CascadingParameter(Name = "ChangeLoaderVisibility")] public Action<bool> ChangeLoaderVisibility { get; set; }
    [CascadingParameter(Name = "OnTerminalSettingsClick")] public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }
    [CascadingParameter(Name = "CurrentTerminal")] public required Terminal CurrentTerminal { get; set; }
    [Parameter] public string DocTypeCode { get; set; } = string.Empty;
    [Inject] private IJSRuntime JSRuntime { get; set; }

    #endregion

    /// <summary>
    /// Used only by ValidateHeader, on the cloned entity just before saving.
    /// </summary>
    private DocumentValidator _documentValidator = new DocumentValidator();
    private DocumentModel DocumentModel = new DocumentModel();

    private List<ProductType> _productTypes = [];
    /// <summary>
    /// Groups locations by parent, keyed by the parent Location taken from the first member of each
    /// group. For example, A1 and A2 under A plus B1 under B give {A: [A1, A2], B: [B1]}.
    /// </summary>
    public Dictionary<Location, List<Location>> OriginLocations { get; set; } = [];
    /// <summary>
    /// Rebuilt by OnOriginLocationChanged for internal and external types, and filled once in
    /// OnInitializedAsync for incoming ones.
    /// </summary>
    public Dictionary<Location, List<Location>> DestinationLocations { get; set; } = [];
    public List<Carrier> Carriers { get; set; } = [];
    public List<Driver> Drivers { get; set; } = [];
    public List<Vehicle> Vehicles { get; set; } = [];

    /// <summary>
    /// With no DocumentType loaded yet, the description is null and the title reads just "Criar ".
    /// </summary>
    private string DocumentTitle => "Criar " + DocumentType?.Description;

    #region Settings
    private bool isSettingsOpen;
    private bool isLoading;
    private SettingsComponent settingsComponent;
    #endregion

    /// <summary>
    /// Re-evaluated on every read, so the confirm state follows the model without any extra
    /// bookkeeping.
    /// </summary>
    private bool CanConfirm => ValidateFields();

    private DocumentType DocumentType;
    /// <summary>
    /// Set by SearchOriginDocument and cleared by ClearOriginDocument, or by
    /// DocumentModel_PropertyChanged when the outgoing customer no longer matches. When set, Save
    /// copies this document's lines into the new one.
    /// </summary>
    private Document OriginDocument = null;
    private DocumentStatus openDocumentStatus;

    private void GoBack()
    {
        // Returns to this document type's list without forcing a reload and without replacing the
        // history entry.
        NavigationManager.NavigateTo($"/scan-terminal/Documents/{DocTypeCode}", false, false);
    }

    protected override async Task OnInitializedAsync()
    {
        // Each guard below stops before the loader is shown, so an early exit leaves the page with
        // nothing loaded.
        if (string.IsNullOrEmpty(DocTypeCode))
        {
            Snackbar.Add("Erro interno: Tipo de documento não definido", Severity.Error,  c => c.SnackbarVariant = Variant.Filled);
            GoBack();
            return;
        }
        if (CurrentTerminal == null)
        {
            Snackbar.Add("Erro interno: Terminal não definido", Severity.Error,  c => c.SnackbarVariant = Variant.Filled);
            GoBack();
            return;
        }
        
        if (CurrentTerminal.Series == null)
        {
            Snackbar.Add("Erro interno: Serie não definida", Severity.Error,  c => c.SnackbarVariant = Variant.Filled);
            GoBack();
            return;
        }
        
        
        isLoading = true;
        ChangeLoaderVisibility.Invoke(true);
        
        
        _productTypes = await ProductTypeService.GetAllAsync(active: false);
        
        var documentTypes = await DocumentTypeService.GetAllAsync(active: false);
        // First throws if no type has the route's code, and the same holds for the "open" status
        // below.
        DocumentType = documentTypes.First(dt => dt.Code == DocTypeCode);
        
        var documentStatuses = await DocumentStatusService.GetAllAsync(active: false);
        openDocumentStatus = documentStatuses.First(ds => ds.Code == "open");
        
        
        // The new document starts with the route's type, the terminal's series and the open
        // status. The remaining fields are filled through the form and the search dialogs.
        DocumentModel = new DocumentModel(new Document
        {
            DocumentType = DocumentType,
            Series = CurrentTerminal.Series,
            DocumentStatus = openDocumentStatus,
        });

        var locations = await LocationService.GetAllAsync(new LocationFilter() { HasStock = true }, new string[] { "Parent" });
        // Locations without a parent are dropped. A null Parent could not supply a group key
        // anyway.
        OriginLocations = locations
            .Where(l => l.Parent != null)
            .GroupBy(l => l.Parent.Id)
            .ToDictionary(g => g.First().Parent, g => g.ToList());


        Carriers = await CarrierService.GetAllAsync();
        Drivers = await DriverService.GetAllAsync();
        Vehicles = await VehicleService.GetAllAsync();

        if (DocumentModel.DocumentType.OperationType == OperationType.Outgoing)
        {
            var allLocations = OriginLocations.SelectMany(l => l.Value);

            // Default to first location with CanStoreFinishedProducts, otherwise first available
            DocumentModel.OriginLocation = allLocations.FirstOrDefault(l => l.CanStoreFinishedProducts)
                                           ?? allLocations.FirstOrDefault();
        }
        
        if (DocumentModel.DocumentType.OperationType == OperationType.Incoming)
        {
            // Incoming documents have no origin step, so the destination choices come from the
            // same stock-holding query used for origins.
            var destinationLocations = await LocationService.GetAllAsync(new LocationFilter() { HasStock = true }, new string[] { "Parent" });
            DestinationLocations = destinationLocations
                .Where(l => l.Parent != null)
                .GroupBy(l => l.Parent.Id)
                .ToDictionary(g => g.First().Parent, g => g.ToList());
        }

        // Subscribed only after the defaults are set, so the initial assignments do not run the
        // customer handler.
        DocumentModel.PropertyChanged += DocumentModel_PropertyChanged;

        isLoading = false;
        ChangeLoaderVisibility.Invoke(false);
    }
    
    private void DocumentModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a customer change on an outgoing document matters here. An origin document for a
        // different customer is discarded, so its delivery address is not reused.
        if (e.PropertyName == nameof(DocumentModel.Customer) && DocumentModel.DocumentType.OperationType == OperationType.Outgoing)
        {
            var originCustomerId = OriginDocument?.Customer?.Id;
            var selectedCustomerId =  DocumentModel.Customer?.Id;
            if (originCustomerId != selectedCustomerId)
            {
                OriginDocument = null;
            }
            if (OriginDocument != null)
            {
                
                // Keeps the origin document's delivery address when the customer still has it,
                // otherwise the result is null. Without an origin document, the customer's first
                // address is used.
                DocumentModel.DeliveryCustomerAddress = DocumentModel.Customer?.CustomerAddresses?.FirstOrDefault(a => a.Id == OriginDocument.DeliveryCustomerAddressId);
            }
            else
            {
                DocumentModel.DeliveryCustomerAddress = DocumentModel.Customer?.CustomerAddresses?.FirstOrDefault();
            }
            
        }
    }

    private async Task OnOriginLocationChanged()
    {
        try 
        {
            Console.WriteLine($"OnOriginLocationChanged - Document.OriginLocation: {DocumentModel.OriginLocation?.Name}");
            // Cleared first, so a stale list from the previous origin never stays on screen, even
            // when the origin is now null.
            DestinationLocations = new();

            if (DocumentModel.OriginLocation == null)
            {
                StateHasChanged();
                return;
            }

            if (DocumentModel.DocumentType.OperationType == OperationType.Internal)
            {
                var locations =
                    await LocationService.GetAllAsync(new LocationFilter()
                    {
                        ParentId = DocumentModel.OriginLocation.ParentId,
                        HasStock = true
                    }, new string[] { "Parent" });
                // Internal moves stay under the origin's parent. The query already filters by that
                // parent, and the origin itself is excluded as a destination.
                DestinationLocations = locations
                    .Where(l => l.Id != DocumentModel.OriginLocation.Id)
                    .GroupBy(l => l.Parent.Id)
                    .ToDictionary(g => g.First().Parent, g => g.ToList());

                Console.WriteLine($"DestinationLocations.Count: {DestinationLocations.Count}");

                StateHasChanged();
                return;
            }

            if (DocumentModel.DocumentType.OperationType == OperationType.External)
            {
                var locations =
                    await LocationService.GetAllAsync(new LocationFilter()
                    {
                        HasStock = true
                    }, new string[] { "Parent" });
                // External moves take stock locations under any other parent. For example, an
                // origin under parent A offers every location under B or C but none under A.
                DestinationLocations = locations
                    .Where(l => l.Parent != null && l.ParentId != DocumentModel.OriginLocation.ParentId)
                    .GroupBy(l => l.Parent.Id)
                    .ToDictionary(g => g.First().Parent, g => g.ToList());

                Console.WriteLine($"DestinationLocations.Count: {DestinationLocations.Count}");
                StateHasChanged();
                return;
            }
        }
        catch (Exception ex)
        {
            // Any load failure is shown as a snackbar with the exception message, and the
            // destination list stays as it was at that point.
            Snackbar.Add("Erro interno : " + ex.Message, Severity.Error, c => c.SnackbarVariant = Variant.Filled);
            return;
        }
    }



    private async Task SearchSupplier()
    {
        var options = new DialogOptions { FullScreen = true };
        // The supplier search is limited to the ids of every product type loaded on init.
        var parameters = new DialogParameters<SupplierSearchDialog>
        {
            {
                o => o.SupplierFilter,
                new SupplierFilter()
                {
                    ProductTypeIds = _productTypes.Select(pt => pt.Id.Value).ToList()
                }
            }
        };

        var dialog = await DialogService.ShowAsync<SupplierSearchDialog>(null, parameters, options);

        var result = await dialog.Result;

        if (result == null || result.Data == null || (result.Data is Supplier == false))
            return;

        var selectedSupplier = result.Data as Supplier;

        string[] supplierIncludes = ["SupplierProductTypes", "SupplierLayingHouses"];
        // The supplier is fetched again by id with its product types and laying houses included,
        // and that fetched entity is what the model holds.
        DocumentModel.Supplier = await SupplierService.FindByIdAsync(selectedSupplier.Id.Value, supplierIncludes);
    }

    private async Task SearchCustomer()
    {
        var options = new DialogOptions { FullScreen = true };
        // Customers come back with their addresses, which DocumentModel_PropertyChanged needs to
        // pick a delivery address.
        var parameters = new DialogParameters<CustomerSearchDialog>
        {
            {
                o => o.Includes,
                new[] { "CustomerAddresses" }
            },
            {
                o => o.ShowHasPendingOrdersFilter,
                true
            },
        };
        var dialog = await DialogService.ShowAsync<CustomerSearchDialog>(null, parameters, options);

        var result = await dialog.Result;

        if (result == null || result.Data == null || (result.Data is Customer == false))
            return;

        var selectedCustomer = result.Data as Customer;

        // Picking the customer already on the document leaves the current model and its delivery
        // address untouched.
        if (DocumentModel.Customer?.Id == selectedCustomer.Id)
            return;
        
        DocumentModel.Customer = new CustomerModel(selectedCustomer);
    }
    

    
    /// <summary>
    /// Drops the link and the reference text but keeps the customer that the origin document had
    /// set.
    /// </summary>
    private void ClearOriginDocument()
    {
        OriginDocument = null;
        DocumentModel.CustomerDocumentReference = string.Empty;
    }
    
    private async Task SearchOriginDocument()
    {
        var options = new DialogOptions { FullScreen = true };
        var parameters = new DialogParameters<DocumentECSearchDialog>
        {
            { o => o.Customer, DocumentModel.Customer?.GetEntity() },
        };
        var dialog = await DialogService.ShowAsync<DocumentECSearchDialog>(null, parameters, options);
        var result = await dialog.Result;

        if (result == null || result.Data == null || (result.Data is Document == false))
            return;

        // OriginDocument is set before Customer is assigned. The property-change handler then sees
        // matching customer ids and picks the origin's delivery address instead of clearing the
        // link.
        OriginDocument = result.Data as Document;
        
        DocumentModel.Customer = new CustomerModel(OriginDocument.Customer);
        DocumentModel.CustomerDocumentReference = OriginDocument.CustomerDocumentReference;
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

    protected bool ValidateHeader(Document document)
    {
        var result = _documentValidator.ValidateHeader(document);
        
        if (!result.IsValid)
        {
            // Shows the validator's reason and blocks the save.
            Snackbar.Add(result.Reason, Severity.Error,  c => c.SnackbarVariant = Variant.Filled);
            return false;
        }
        
        return true;
    }

    private void Cancel()
    {
        GoBack();
    }

    private bool ValidateFields()
    {
        // Each operation type needs its own fields: incoming needs a supplier and a destination,
        // outgoing needs an origin and a customer, internal needs both locations, and external
        // needs both locations plus a driver and a vehicle. Any other type throws.
        return DocumentModel.DocumentType.OperationType switch
        {
            OperationType.Incoming =>
                DocumentModel.Supplier != null && DocumentModel.DestinationLocation != null,
            OperationType.Outgoing =>
                DocumentModel.OriginLocation != null && DocumentModel.Customer != null,
            OperationType.Internal =>
                DocumentModel.OriginLocation != null && DocumentModel.DestinationLocation != null,
            OperationType.External => DocumentModel.OriginLocation != null &&
                                      DocumentModel.DestinationLocation != null &&
                                      DocumentModel.Driver != null && DocumentModel.Vehicle != null,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    private async Task Confirm()
    {
        if(ValidateFields() is false)
            return;

        // Save returns null after a failed header check or an error it has already shown, so the
        // page simply stays put.
        var document = await Save();
        if (document == null)
        {
            return;
        }

        // Opens the saved document by the barcode in the save result.
        NavigationManager.NavigateTo($"/scan-terminal/Documents/{DocTypeCode}/{document.Barcode}", false, false);
    }

    protected async Task<Document?> Save()
    {
        try
        {
            if (DocumentModel == null)
                return null;

            // Works on a clone, so setting the date and appending lines do not change the entity
            // bound to the form.
            var document = DocumentModel.GetEntity().GetClone();
            document.Date = DateTime.Today;

            document.DocumentLines ??= [];

            if (ValidateHeader(document) == false)
                return null;


            if (OriginDocument != null)
            {
                var origin = await DocumentService.FindByIdAsync(
                            OriginDocument.Id.Value,
                            DocumentUtil.DocumentEXIncludes
                            
                        );
                var number = 1;
                foreach (var documentLine in origin.DocumentLines)
                {
                    // The origin quantity becomes the ordered quantity and the new line starts at
                    // zero. The old Id moves to OriginDocumentLineId and is then nulled, so the
                    // line is linked to its source rather than keeping the source's Id.
                    documentLine.OrderedQuantity = documentLine.Quantity;
                    documentLine.Quantity = 0;
                    documentLine.OriginDocumentId = origin.Id;
                    documentLine.OriginDocumentLineNumber = documentLine.LineNumber;
                    documentLine.LineNumber = number;
                    documentLine.OriginDocumentLineId = documentLine.Id;
                    documentLine.Id = null;
                    document.DocumentLines.Add(documentLine);
                    number++;
                }
            }

            return await DocumentService.SaveDocumentAsync(document);
        }
        catch (Exception ex)
        {
            await JSRuntime.InvokeVoidAsync("console.error", "[Save Error] " + ex.Message + "\n" + ex.StackTrace);

            var errors = new System.Text.StringBuilder();
            // Walks the InnerException chain so the message box lists every nested message, one
            // per line, outermost first.
            Exception? current = ex;
            while (current != null)
            {
                errors.AppendLine(current.Message);
                current = current.InnerException;
            }
            await DialogService.ShowMessageBox("Erro",  $"Erro: {errors.ToString()}", yesText: "OK");

            return null;
        }
    }
}
