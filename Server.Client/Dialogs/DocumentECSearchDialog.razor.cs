/*
 * Shows a MudBlazor dialog listing confirmed documents of the EC document type, optionally limited
 * to one customer, and hands back the one the user picks. BuildRenderTree builds the dialog by
 * hand: a MudTable that loads its rows through ServerReload, and Cancel and Confirm buttons.
 * Clicking a row stores it in selectedDocument through the table's SelectedItemChanged callback.
 * That field then drives the row highlight in SelectedRowClassFunc, enables the confirm button,
 * and supplies the entity that Confirm returns as an Ok dialog result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Common.Models;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;
using System.Threading;

namespace Server.Client.Dialogs;
public class DocumentECSearchDialog : ComponentBase
{
    /// <summary>
    /// Cascaded in by the dialog host; Cancel and Confirm close the dialog through this instance.
    /// </summary>
    [CascadingParameter] IMudDialogInstance MudDialog { get; set; }
    /// <summary>
    /// Its Id becomes the filter's CustomerId in ServerReload; when Customer is null, that
    /// CustomerId is null.
    /// </summary>
    [Parameter] public Customer Customer { get; set; }
    /// <summary>
    /// Written only by the table's SelectedItemChanged callback and read on every render, so it
    /// stays null until the user clicks a row.
    /// </summary>
    public DocumentModel selectedDocument { get; set; }

    [Inject] ISeriesService SeriesService { get; set; }
    [Inject] ISupplierService SupplierService { get; set; }
    [Inject] IDocumentTypeService DocumentTypeService { get; set; }
    [Inject] IDocumentService DocumentService { get; set; }
    public List<DocumentModel> items { get; set; } = new();

    /// <summary>
    /// Sequence numbers are fixed literals tied to each call's position in this method, so the
    /// renderer can match frames between renders; they must stay constant rather than computed, and
    /// gaps in the numbering do no harm.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "ContentStyle", "padding: 0; margin: 0");
        builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(4);
            title.AddComponentParameter(5, "Align", Align.Center);
            title.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, "Documentos Disponíveis")));
            title.CloseComponent();
        }));
        builder.AddAttribute(8, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTable<DocumentModel>>(9);
            // The table calls ServerReload on its first load and on every page change, passing the
            // current page index and page size.
            content.AddComponentParameter(10, "ServerData", new Func<TableState, CancellationToken, Task<TableData<DocumentModel>>>(ServerReload));
            content.AddComponentParameter(11, "Dense", true);
            content.AddComponentParameter(12, "Hover", true);
            // The pager hides its rows-per-page picker, so the page size stays at 100 and
            // ServerReload slices in blocks of 100.
            content.AddComponentParameter(13, "RowsPerPage", 100);
            content.AddComponentParameter(14, "Breakpoint", Breakpoint.None);
            content.AddComponentParameter(15, "RowClass", "cursor-pointer");
            content.AddComponentParameter(16, "RowClassFunc", new Func<DocumentModel, int, string>(SelectedRowClassFunc));
            content.AddComponentParameter(17, "Class", "scrollTable");
            content.AddComponentParameter(18, "SelectedItem", selectedDocument);
            // The callback is created with this component as receiver, so setting the field
            // triggers a re-render that updates the row classes and the confirm button's Disabled
            // state.
            content.AddComponentParameter(19, "SelectedItemChanged", EventCallback.Factory.Create<DocumentModel>(this, value => { selectedDocument = value; }));
            content.AddAttribute(20, "ToolBarContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MudTextField<string>>(21);
                toolbar.AddComponentParameter(22, "Placeholder", "Pesquisar");
                toolbar.AddComponentParameter(23, "Adornment", Adornment.Start);
                toolbar.AddComponentParameter(24, "AdornmentIcon", Icons.Material.Filled.Search);
                toolbar.AddComponentParameter(25, "IconSize", Size.Medium);
                toolbar.AddComponentParameter(26, "Class", "mt-0");
                toolbar.CloseComponent();
            }));
            content.AddAttribute(27, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTh>(28);
                header.AddAttribute(29, "ChildContent", (RenderFragment)(th =>
                {
                    th.AddMarkupContent(30, "Documento<br>");
                    th.AddMarkupContent(31, "<b>Data</b>");
                }));
                header.CloseComponent();
                header.OpenComponent<MudTh>(33);
                header.AddAttribute(34, "ChildContent", (RenderFragment)(th =>
                {
                    th.AddMarkupContent(35, "Cliente<br>");
                    th.AddMarkupContent(36, "<b>Morada Entrega</b>");
                }));
                header.CloseComponent();
                header.OpenComponent<MudTh>(38);
                header.AddAttribute(39, "ChildContent", (RenderFragment)(th => th.AddContent(40, "Data Entrega")));
                header.CloseComponent();
            }));
            // Runs once per row with context as that row's model; the null-conditional reads leave
            // a cell blank when the customer, delivery address or promised date is missing.
            content.AddAttribute(41, "RowTemplate", (RenderFragment<DocumentModel>)(context => row =>
            {
                row.OpenComponent<MudTd>(42);
                row.AddComponentParameter(43, "DataLabel", "Documento/Data");
                row.AddAttribute(44, "ChildContent", (RenderFragment)(td =>
                {
                    td.AddContent(45, context.Barcode);
                    td.AddMarkupContent(46, "<br>");
                    td.OpenElement(47, "b");
                    // In a custom format string, "/" is replaced by the current culture's date
                    // separator, so the output is day, month, then four-digit year.
                    td.AddContent(48, context.Date.ToString("dd/MM/yyyy"));
                    td.CloseElement();
                }));
                row.CloseComponent();
                row.OpenComponent<MudTd>(50);
                row.AddComponentParameter(51, "DataLabel", "Cliente/Morada Entrega");
                row.AddAttribute(52, "ChildContent", (RenderFragment)(td =>
                {
                    td.AddContent(53, context.Customer?.Name);
                    td.AddMarkupContent(54, "<br>");
                    td.OpenElement(55, "b");
                    td.AddContent(56, context.DeliveryCustomerAddress?.Name);
                    td.CloseElement();
                }));
                row.CloseComponent();
                row.OpenComponent<MudTd>(58);
                row.AddComponentParameter(59, "DataLabel", "Data Entrega");
                row.AddAttribute(60, "ChildContent", (RenderFragment)(td => td.AddContent(61, context.PromisedDeliveryDate?.ToString("dd/MM/yyyy"))));
                row.CloseComponent();
            }));
            content.AddAttribute(62, "NoRecordsContent", (RenderFragment)(noRecords =>
            {
                noRecords.OpenComponent<MudText>(63);
                noRecords.AddAttribute(64, "ChildContent", (RenderFragment)(text => text.AddContent(65, "No matching records found")));
                noRecords.CloseComponent();
            }));
            content.AddAttribute(66, "LoadingContent", (RenderFragment)(loading =>
            {
                loading.OpenComponent<MudText>(67);
                loading.AddAttribute(68, "ChildContent", (RenderFragment)(text => text.AddContent(69, "Loading...")));
                loading.CloseComponent();
            }));
            content.AddAttribute(70, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(71);
                pager.AddComponentParameter(72, "HideRowsPerPage", true);
                // MudTablePager fills in the braced placeholders; for example, the second page of
                // 250 documents shows 101-200 de 250.
                pager.AddComponentParameter(73, "InfoFormat", "{first_item}-{last_item} de {all_items}");
                pager.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(74, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(75);
            actions.AddComponentParameter(76, "Color", Color.Primary);
            actions.AddComponentParameter(77, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(78, "ChildContent", (RenderFragment)(text => text.AddContent(79, "Cancelar")));
            actions.CloseComponent();
            actions.OpenComponent<MudButton>(81);
            actions.AddComponentParameter(82, "Color", Color.Primary);
            actions.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            // Evaluated at render time, so the button re-enables only after the selection callback
            // re-renders the component.
            actions.AddComponentParameter(84, "Disabled", selectedDocument == null);
            actions.AddAttribute(85, "ChildContent", (RenderFragment)(text => text.AddContent(86, "Confirmar")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Fetches the whole filtered list on every call, sorts it newest first by CreatedAt, and then
    /// pages it in memory. For example, with 250 matching documents, Page 2 and PageSize 100 skip
    /// 200, return items 201 to 250, and report TotalItems as 250.
    /// </summary>
    private async Task<TableData<DocumentModel>> ServerReload(TableState state, CancellationToken token)
    {
        // The include paths are built with nameof, so they load the customer, the customer's
        // addresses and the delivery address, and they follow renames of those Document
        // properties.
        var include = new[] { nameof(Document.Customer), $"{nameof(Document.Customer)}.{nameof(Document.Customer.CustomerAddresses)}", nameof(Document.DeliveryCustomerAddress) };
        // Limits results to the EC document type and the confirmed status only.
        var filter = new DocumentFilter() { DocumentTypeId = DocumentType.ECId, DocumentStatusIds = new() { DocumentStatus.ConfirmedId }, CustomerId = Customer?.Id };
        var list = (await DocumentService.GetAllAsync(filter: filter, include: include)).OrderByDescending(x => x.CreatedAt).ToList();
        var totalItems = list.Count();
        var pagedData = list.Skip(state.Page * state.PageSize).Take(state.PageSize).ToArray();
        // Each reload wraps every entity in a new DocumentModel, so earlier row objects are never
        // reused.
        return new TableData<DocumentModel>() { TotalItems = totalItems, Items = pagedData.Select(i => new DocumentModel(i)) };
    }

    /// <summary>
    /// Matches on Id rather than on reference, because a reload creates new DocumentModel instances
    /// and the stored selection would no longer be the same object.
    /// </summary>
    private string SelectedRowClassFunc(DocumentModel element, int rowNumber)
    {
        if (selectedDocument != null && selectedDocument.Id == element.Id)
        {
            return "selected";
        }
        else
        {
            return string.Empty;
        }
    }


    /// <summary>
    /// Closes the dialog without passing a document back.
    /// </summary>
    void Cancel() => MudDialog.Close();

    void Confirm()
    {
        // Guards the case where Confirm is invoked while nothing is selected, which the Disabled
        // parameter otherwise prevents in the UI.
        if (selectedDocument == null) return;
        // Returns the underlying entity from GetEntity rather than the view model, wrapped as an
        // Ok result for the caller awaiting the dialog.
        MudDialog.Close(DialogResult.Ok(selectedDocument.GetEntity()));
    }

}
