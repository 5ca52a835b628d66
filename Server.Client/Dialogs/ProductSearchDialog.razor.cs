/*
 * Shows a modal product picker that pages through products on the server and returns the one row
 * the user picks. The table asks ServerReload for each page. ServerReload clones the caller's
 * ProductFilter, applies the stock checkbox and the typed search term, and fetches one page of
 * Product entities. It then fetches stock for that page's ids in one call and merges it into
 * ProductModel rows. The checkbox and search box store their values in _hasStock and _searchTerm
 * before making the captured _table reload. Clicking a row sets selectedProduct, which drives the
 * row highlight and enables Confirm; Confirm closes the dialog with that product's entity.
 */
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Common;
using Shared.Common.Models;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Server.Client.Dialogs;

public class ProductSearchDialog : ComponentBase
{
    /// <summary>
    /// SVG path markup handed to the search field as its adornment icon.
    /// </summary>
    private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

    /// <summary>
    /// Set by the reference capture at the end of the table markup. It is null until the table has
    /// rendered, which is why both filter handlers check it before reloading.
    /// </summary>
    private MudTable<ProductModel>? _table;
    /// <summary>
    /// Search text passed as-is to GetPaginatedAsync; it stays null until the search field reports
    /// a value.
    /// </summary>
    private string? _searchTerm;
    /// <summary>
    /// True asks for in-stock products only. OnInitialized seeds it from ShowHasStockFilter, so it
    /// stays false whenever the checkbox is hidden.
    /// </summary>
    private bool _hasStock;

    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>
    /// Base filter from the caller. ServerReload works on a clone of it, and the clone's HasStock
    /// is always overwritten by the checkbox state.
    /// </summary>
    [Parameter]
    public ProductFilter? ProductFilter { get; set; }

    /// <summary>
    /// Shows the stock checkbox and, through OnInitialized, makes it start checked.
    /// </summary>
    [Parameter]
    public bool ShowHasStockFilter { get; set; }

    [Inject]
    private IProductService ProductService { get; set; } = default!;

    [Inject]
    private IInventoryService InventoryService { get; set; } = default!;

    List<ProductModel> products { get; set; } = new();

    /// <summary>
    /// Row the user last clicked; while it is null, Confirm is disabled and no row is highlighted.
    /// </summary>
    private ProductModel? selectedProduct { get; set; }

    /// <summary>
    /// Builds the dialog markup by hand. The integer sequence numbers are fixed literals so Blazor
    /// can match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "ContentStyle", "padding: 0; margin: 0");
        builder.AddAttribute(3, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<MudText>(4);
            titleBuilder.AddComponentParameter(5, "Align", Align.Center);
            titleBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(7, "Pesquisa Produto");
            }));
            titleBuilder.CloseComponent();
        }));
        builder.AddAttribute(8, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudTable<ProductModel>>(9);
            // The table calls ServerReload for the first page, on paging and on every
            // ReloadServerData call, and takes its rows only from there.
            contentBuilder.AddComponentParameter(10, "ServerData", new Func<TableState, CancellationToken, Task<TableData<ProductModel>>>(ServerReload));
            contentBuilder.AddComponentParameter(11, "Dense", true);
            contentBuilder.AddComponentParameter(12, "Hover", true);
            // Each request asks for 100 rows, and the pager below hides the size selector, so this
            // is the only page size.
            contentBuilder.AddComponentParameter(13, "RowsPerPage", 100);
            contentBuilder.AddComponentParameter(14, "Breakpoint", Breakpoint.None);
            contentBuilder.AddComponentParameter(15, "RowClass", "cursor-pointer");
            // Each row's class is recomputed from selectedProduct on every render.
            contentBuilder.AddComponentParameter(16, "RowClassFunc", new Func<ProductModel, int, string>(SelectedRowClassFunc));
            contentBuilder.AddComponentParameter(17, "Class", "scrollTable");
            contentBuilder.AddComponentParameter(18, "SelectedItem", selectedProduct);
            // The callback is created with this component as receiver, so Blazor re-renders the
            // dialog after the row is stored. That re-render re-runs SelectedRowClassFunc and
            // re-evaluates the Confirm button's Disabled flag.
            contentBuilder.AddComponentParameter(19, "SelectedItemChanged", EventCallback.Factory.Create<ProductModel>(this, value =>
            {
                selectedProduct = value;
            }));
            contentBuilder.AddAttribute(20, "ToolBarContent", (RenderFragment)(toolBarBuilder =>
            {
                toolBarBuilder.OpenElement(21, "div");
                toolBarBuilder.AddAttribute(22, "class", "d-flex flex-column flex-grow-1");
                // When the filter is hidden, the checkbox is left out entirely and _hasStock keeps
                // its initial false.
                if (ShowHasStockFilter)
                {
                    toolBarBuilder.OpenComponent<MudCheckBox<bool>>(23);
                    toolBarBuilder.AddComponentParameter(24, "Class", "align-self-center");
                    toolBarBuilder.AddComponentParameter(25, "Value", _hasStock);
                    toolBarBuilder.AddComponentParameter(26, "Label", "Apenas com stock");
                    toolBarBuilder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnFilterChanged));
                    toolBarBuilder.CloseComponent();
                }
                toolBarBuilder.OpenComponent<MudTextField<string>>(28);
                toolBarBuilder.AddComponentParameter(29, "Clearable", true);
                toolBarBuilder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchChanged));
                // With Immediate and a 300 ms debounce, ValueChanged fires while the user types,
                // once they pause for 300 ms. Each pause therefore causes one server reload rather
                // than one per keystroke.
                toolBarBuilder.AddComponentParameter(31, "Immediate", true);
                toolBarBuilder.AddComponentParameter(32, "DebounceInterval", 300d);
                toolBarBuilder.AddComponentParameter(33, "Placeholder", "Pesquisar");
                toolBarBuilder.AddComponentParameter(34, "Adornment", Adornment.Start);
                toolBarBuilder.AddComponentParameter(35, "AdornmentIcon", SearchIcon);
                toolBarBuilder.AddComponentParameter(36, "IconSize", Size.Medium);
                toolBarBuilder.AddComponentParameter(37, "Class", "mt-0");
                toolBarBuilder.CloseComponent();
                toolBarBuilder.CloseElement();
            }));
            contentBuilder.AddAttribute(38, "HeaderContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<MudTh>(39);
                headerBuilder.AddAttribute(40, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddMarkupContent(41, "Referência")));
                headerBuilder.CloseComponent();
                headerBuilder.OpenComponent<MudTh>(43);
                headerBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(45, "Nome")));
                headerBuilder.CloseComponent();
                headerBuilder.OpenComponent<MudTh>(47);
                headerBuilder.AddAttribute(48, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(49, "Stock Atual")));
                headerBuilder.CloseComponent();
            }));
            contentBuilder.AddAttribute(50, "RowTemplate", (RenderFragment<ProductModel>)(context => rowBuilder =>
            {
                rowBuilder.OpenComponent<MudTd>(51);
                rowBuilder.AddComponentParameter(52, "DataLabel", "Referencia");
                rowBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(54, context.Reference)));
                rowBuilder.CloseComponent();
                rowBuilder.OpenComponent<MudTd>(56);
                rowBuilder.AddComponentParameter(57, "DataLabel", "Nome");
                rowBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(59, context.Name)));
                rowBuilder.CloseComponent();
                rowBuilder.OpenComponent<MudTd>(61);
                rowBuilder.AddComponentParameter(62, "DataLabel", "Stock Atual");
                // The format keeps up to six decimals and drops trailing zeros: 12.5000 shows as
                // 12.5, 3 as 3, and 0.1234567 rounds to 0.123457.
                rowBuilder.AddAttribute(63, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(64, context.CurrentStock.ToString("0.######"))));
                rowBuilder.CloseComponent();
            }));
            contentBuilder.AddAttribute(65, "NoRecordsContent", (RenderFragment)(noRecordsBuilder =>
            {
                noRecordsBuilder.OpenComponent<MudText>(66);
                noRecordsBuilder.AddAttribute(67, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(68, "No matching records found")));
                noRecordsBuilder.CloseComponent();
            }));
            contentBuilder.AddAttribute(69, "LoadingContent", (RenderFragment)(loadingBuilder =>
            {
                loadingBuilder.OpenComponent<MudText>(70);
                loadingBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(72, "Loading...")));
                loadingBuilder.CloseComponent();
            }));
            contentBuilder.AddAttribute(73, "PagerContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudTablePager>(74);
                pagerBuilder.AddComponentParameter(75, "HideRowsPerPage", true);
                // The pager fills in the placeholders; for example, the second page of 250 results
                // at 100 per page reads 101-200 de 250.
                pagerBuilder.AddComponentParameter(76, "InfoFormat", "{first_item}-{last_item} de {all_items}");
                pagerBuilder.CloseComponent();
            }));
            // Keeps the live table so OnFilterChanged and OnSearchChanged can call
            // ReloadServerData on it.
            contentBuilder.AddComponentReferenceCapture(77, value => _table = (MudTable<ProductModel>)value);
            contentBuilder.CloseComponent();
        }));
        builder.AddAttribute(78, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(79);
            actionsBuilder.AddComponentParameter(80, "Color", Color.Primary);
            actionsBuilder.AddComponentParameter(81, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actionsBuilder.AddAttribute(82, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(83, "Cancelar")));
            actionsBuilder.CloseComponent();
            actionsBuilder.OpenComponent<MudButton>(85);
            actionsBuilder.AddComponentParameter(86, "Color", Color.Primary);
            actionsBuilder.AddComponentParameter(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            // Confirm stays disabled until a row is chosen, and Confirm also checks for null
            // itself.
            actionsBuilder.AddComponentParameter(88, "Disabled", selectedProduct == null);
            actionsBuilder.AddAttribute(89, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(90, "Confirmar")));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // This runs once, after parameters are set and before the first render, so the checkbox
        // starts checked whenever it is shown.
        _hasStock = ShowHasStockFilter;
    }

    private async Task OnFilterChanged(bool value)
    {
        // The value is stored before reloading because ServerReload reads _hasStock when it builds
        // the filter.
        _hasStock = value;
        if (_table is not null)
        {
            await _table.ReloadServerData();
        }
    }

    private async Task OnSearchChanged(string value)
    {
        // Uses the same store-then-reload order as OnFilterChanged, here for the search text that
        // ServerReload reads.
        _searchTerm = value;
        if (_table is not null)
        {
            await _table.ReloadServerData();
        }
    }

    /// <summary>
    /// Fetches one page in two calls: first the products, then the stock for only those ids, so the
    /// stock query never covers more than one page.
    /// </summary>
    private async Task<TableData<ProductModel>> ServerReload(TableState state, CancellationToken token)
    {
        // Works on a clone so that setting HasStock leaves the caller's ProductFilter unchanged;
        // with no caller filter, an empty one is used.
        ProductFilter productFilter = (ProductFilter?.GetClone() ?? new ProductFilter());
        // Only true or null is sent, never false. When unchecked, any HasStock the caller's filter
        // carried is cleared.
        productFilter.HasStock = _hasStock ? true : null;

        // state.Page is zero-based, so the +1 sends the table's first page, 0, as 1.
        PaginatedResult<Product> pagedData = await ProductService.GetPaginatedAsync(
            state.Page + 1,
            state.PageSize,
            _searchTerm,
            productFilter,
            null);

        // Id is nullable; a product without one throws InvalidOperationException here.
        List<Guid> productIds = pagedData.Items.Select(p => p.Id!.Value).ToList();

        // Carregar stock para todos os produtos de uma vez
        Dictionary<Guid, decimal> productStocks = await InventoryService.GetCurrentStockForProductsAsync(
            productIds,
            new InventoryFilter());

        // Mapear para modelos incluindo o stock
        IEnumerable<ProductModel> data = pagedData.Items.Select(p =>
        {
            ProductModel model = new(p);
            // A product missing from the stock dictionary keeps the CurrentStock set by the
            // ProductModel constructor.
            if (productStocks.TryGetValue(model.Id!.Value, out decimal stock))
            {
                model.CurrentStock = stock;
            }
            return model;
        });

        // Items is the lazy Select, so models are built when the table enumerates it, and each
        // enumeration creates new objects. TotalItems sets the pager's total count.
        return new TableData<ProductModel>()
        {
            TotalItems = pagedData.TotalItems,
            Items = data
        };
    }

    private void RowClickEvent(TableRowClickEventArgs<ProductModel> tableRowClickEventArgs)
    {

    }

    /// <summary>
    /// Compares by Id rather than by reference, so the highlight still matches after a reload
    /// creates new ProductModel objects for the same product. It returns the CSS class selected, or
    /// no class.
    /// </summary>
    private string SelectedRowClassFunc(ProductModel element, int rowNumber)
    {
        if (selectedProduct is not null && selectedProduct.Id == element.Id)
        {
            return "selected";
        }

        return string.Empty;
    }

    private void Cancel()
    {
        // Closes without passing any product, unlike Confirm.
        MudDialog.Close();
    }
    void Confirm()
    {
        if(selectedProduct == null)
        {
            return;
        }

        // The caller receives what GetEntity produces from the selected model as the Ok data, not
        // the ProductModel itself.
        MudDialog.Close(DialogResult.Ok(selectedProduct.GetEntity()));
    }
}
