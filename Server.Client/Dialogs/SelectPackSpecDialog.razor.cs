/*
 * A MudBlazor dialog, built in code through BuildRenderTree, lets the user choose one pack
 * specification from the caller's list or the null entry. OnInitialized preselects the first spec.
 * The select's ValueChanged callback stores each pick in selectedPackSpec. The Confirm button
 * closes the dialog with that field as its Ok result, so the caller receives either a PackSpec or
 * null.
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

/// <summary>
/// Dialog that picks one PackSpec from PackSpecs, or none ("[Sem Especificação]"), and closes with
/// it.
/// </summary>
public class SelectPackSpecDialog : ComponentBase
{
    /// <summary>
    /// Set by the surrounding dialog; Confirm calls Close on it to hand the choice back to whoever
    /// opened the dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    [Inject] private IEntityEventStore entityEventStore { get; set; } = null!;
    [Inject] private ISnackbar snackbar { get; set; } = null!;
    [Inject] private ITerminalService terminalService { get; set; } = null!;
    [Inject] private LayoutService layoutService { get; set; } = null!;

    /// <summary>
    /// Holds the current choice. Null means the no-specification entry was picked, not that nothing
    /// was chosen.
    /// </summary>
    private PackSpec? selectedPackSpec;
    /// <summary>
    /// Supplied by the caller. With the default empty list, only the no-specification entry is
    /// offered.
    /// </summary>
    [Parameter] public List<PackSpec> PackSpecs { get; set; } = new List<PackSpec>();

    protected override void OnInitialized()
    {
        // Preselects the first spec. With an empty list this gives null, the no-specification entry.
        selectedPackSpec = PackSpecs.FirstOrDefault();
    }

    private void Confirm()
    {
        // A null selection is the no-specification entry: the pallet gets no pack spec.
        MudDialog.Close(DialogResult.Ok(selectedPackSpec));
    }

    /// <summary>
    /// Each source position gets a fixed literal sequence number so Blazor's diff can match frames
    /// between renders. The loop below reuses 16 to 20 for every spec.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "Style", "height: 100%; max-height: 400px;margin:10px; background-color: #1F2937; color: #E5E7EB !important");
        builder.AddComponentParameter(3, "ContentClass", "d-flex justify-center");
        builder.AddComponentParameter(4, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudSelect<PackSpec>>(5);
            content.AddComponentParameter(6, "Label", "Especificação de Embalamento");
            content.AddComponentParameter(7, "Style", "color: white");
            content.AddComponentParameter(8, "Value", selectedPackSpec);
            // Binds the select by hand: the callback stores the pick, and since it is created with
            // this as its receiver, the component re-renders afterwards and Value shows the new
            // choice.
            content.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<PackSpec>(this, value => selectedPackSpec = value));
            content.AddComponentParameter(10, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<MudSelectItem<PackSpec>>(11);
                items.AddComponentParameter(12, "Style", "color: white");
                // The "[Sem Especificação]" entry maps to null.
                items.AddComponentParameter(13, "Value", null);
                items.AddComponentParameter(14, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(15, "[Sem Especificação]")));
                items.CloseComponent();

                // The list is read on each render, so a replaced PackSpecs parameter shows on the
                // next render. The initial selection, though, is fixed once in OnInitialized.
                foreach (var packspec in PackSpecs)
                {
                    items.OpenComponent<MudSelectItem<PackSpec>>(16);
                    items.AddComponentParameter(17, "Style", "color: white");
                    items.AddComponentParameter(18, "Value", packspec);
                    items.AddComponentParameter(19, "ChildContent", (RenderFragment)(text => text.AddContent(20, packspec.Name)));
                    items.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        builder.AddComponentParameter(21, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(22);
            actions.AddComponentParameter(23, "Style", "background-color: #374151; color: #E5E7EB; margin: 0 auto");
            // Wrapping Confirm in an EventCallback tied to this component runs it through Blazor's
            // event handling when the button is clicked.
            actions.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actions.AddComponentParameter(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, "Confirmar")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
