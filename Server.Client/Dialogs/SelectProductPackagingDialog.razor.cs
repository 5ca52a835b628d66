/*
 * Shows a dialog where the user picks one entry from a caller-supplied list of ProductPackaging in
 * a dropdown and closes with that entry as the result. On initialization the selection defaults to
 * the first entry. The dropdown's ValueChanged writes each pick back to selectedProductPackaging.
 * Confirm closes the dialog only when that field is not null, so an empty list leaves the dialog
 * open.
 */
using Shared.Data.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Server.Client.Services;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Server.Client.Dialogs;

public class SelectProductPackagingDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    [Inject] private IEntityEventStore entityEventStore { get; set; } = null!;
    [Inject] private ISnackbar snackbar { get; set; } = null!;
    [Inject] private ITerminalService terminalService { get; set; } = null!;
    [Inject] private LayoutService layoutService { get; set; } = null!;

    /// <summary>
    /// Current pick. It is null only when ProductPackagings was empty at initialization.
    /// </summary>
    private ProductPackaging? selectedProductPackaging;
    /// <summary>
    /// The list order sets both the default selection and the order of the dropdown options.
    /// </summary>
    [Parameter] public List<ProductPackaging> ProductPackagings { get; set; } = new List<ProductPackaging>();
    protected override void OnInitialized()
    {
        // OnInitialized runs once, so if the caller later passes a different list the selection is
        // not reset to that list's first entry.
        selectedProductPackaging = ProductPackagings.FirstOrDefault();
    }

    private void Confirm()
    {
        // With an empty list there is nothing to return, so clicking Confirm does nothing and the
        // dialog stays open.
        if (selectedProductPackaging is null)
            return;

        MudDialog.Close(DialogResult.Ok(selectedProductPackaging));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        // The dialog's height is capped at 400px, and its dark colours are set inline here rather
        // than taken from the theme.
        builder.AddComponentParameter(2, "Style", "height: 100%; max-height: 400px;margin:10px; background-color: #1F2937; color: #E5E7EB !important");
        builder.AddComponentParameter(3, "ContentClass", "d-flex justify-center");
        builder.AddComponentParameter(4, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudSelect<ProductPackaging>>(5);
            content.AddComponentParameter(6, "Label", "Embalagem");
            content.AddComponentParameter(7, "Style", "color: white");
            content.AddComponentParameter(8, "Value", selectedProductPackaging);
            // Keeps the field in step with the dropdown so that Confirm returns the user's latest
            // choice.
            content.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<ProductPackaging>(this, value => selectedProductPackaging = value));
            content.AddComponentParameter(10, "ChildContent", (RenderFragment)(items =>
            {
                // Emits one option per packaging, labelled with its Name. The loop reuses sequence
                // numbers 11 to 15 on each pass, which Blazor allows because they mark a source
                // position, not an item.
                foreach (var productPackaging in ProductPackagings)
                {
                    items.OpenComponent<MudSelectItem<ProductPackaging>>(11);
                    items.AddComponentParameter(12, "Style", "color: white");
                    items.AddComponentParameter(13, "Value", productPackaging);
                    items.AddComponentParameter(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, productPackaging.Name)));
                    items.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        builder.AddComponentParameter(16, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(17);
            actions.AddComponentParameter(18, "Color", Color.Primary);
            // A margin of 0 auto centres the single button in the actions area.
            actions.AddComponentParameter(19, "Style", "background-color: #374151; color: #E5E7EB; margin: 0 auto");
            actions.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actions.AddComponentParameter(21, "ChildContent", (RenderFragment)(text => text.AddContent(22, "Confirmar")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
