/*
 * Shows a dialog where the user picks a terminal from those returned for the "handheld" type code
 * and closes with the chosen Terminal as the result. On initialization it registers a handler for
 * terminal change events on the entity event store, then loads the list. Each later change event
 * reloads the list and re-renders it. Dispose drops that registration. No terminal is preselected,
 * so Confirm does nothing until the user makes a choice in the dropdown.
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
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Server.Client.Dialogs;

public class SelectTerminalDialog : ComponentBase, IDisposable
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    [Inject] private IEntityEventStore entityEventStore { get; set; } = null!;
    [Inject] private ISnackbar snackbar { get; set; } = null!;
    [Inject] private ITerminalService terminalService { get; set; } = null!;
    [Inject] private LayoutService layoutService { get; set; } = null!;

    /// <summary>
    /// Stays null until the user picks an option. Unlike the packaging dialog, nothing is selected
    /// by default.
    /// </summary>
    private Terminal? selectedTerminal;
    /// <summary>
    /// Starts empty, so the first render, before the asynchronous load finishes, shows a dropdown
    /// with no options.
    /// </summary>
    private List<Terminal> terminals = new List<Terminal>();
    /// <summary>
    /// Kept so that Dispose can unregister the change handler.
    /// </summary>
    private IDisposable? terminalsChangedRegistration;
    protected override async Task OnInitializedAsync()
    {
        // The handler re-queries terminals on every terminal change, so the list stays current
        // while the dialog is open. Its task is not awaited, so errors from that reload are not
        // observed here; the handler is unregistered when the dialog closes (Dispose).
        terminalsChangedRegistration = entityEventStore.RegisterHandler<EntitiesChangedEvent<Terminal>>((evt) =>
        {
            RefreshTerminals();
        });
        await RefreshTerminals();
    }

    /// <summary>
    /// Replaces the whole list, both at initialization and on each change event. It does not touch
    /// selectedTerminal, so an earlier pick stays as the value even if the new list no longer
    /// contains it.
    /// </summary>
    protected async Task RefreshTerminals()
    {
        // "handheld" is the terminal type code that the query filters on.
        terminals = await terminalService.GetByTerminalTypeCodeAsync("handheld", null);
        // Needed on the change-event path, which runs outside Blazor's own event handling and so
        // causes no re-render by itself.
        StateHasChanged();
    }

    /// <summary>
    /// The null-conditional makes disposal a no-op if the dialog is torn down before the handler
    /// was registered.
    /// </summary>
    public void Dispose() => terminalsChangedRegistration?.Dispose();

    private void Confirm()
    {
        // Until a terminal is chosen, Confirm leaves the dialog open.
        if (selectedTerminal is null)
            return;
        Console.WriteLine("selectedTerminal: " + selectedTerminal.Name);
        MudDialog.Close(DialogResult.Ok(selectedTerminal));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "Style", "height: 100%; max-height: 400px;margin:10px; background-color: #1F2937; color: #E5E7EB !important");
        builder.AddComponentParameter(3, "ContentClass", "d-flex justify-center");
        builder.AddComponentParameter(4, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudSelect<Terminal>>(5);
            content.AddComponentParameter(6, "Label", "Terminal");
            content.AddComponentParameter(7, "Style", "color: white");
            content.AddComponentParameter(8, "Value", selectedTerminal);
            content.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<Terminal>(this, value => selectedTerminal = value));
            content.AddComponentParameter(10, "ChildContent", (RenderFragment)(items =>
            {
                // Rebuilt from the current list on every render, so a refresh replaces the options
                // shown.
                foreach (var terminal in terminals)
                {
                    items.OpenComponent<MudSelectItem<Terminal>>(11);
                    items.AddComponentParameter(12, "Style", "color: white");
                    items.AddComponentParameter(13, "Value", terminal);
                    items.AddComponentParameter(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, terminal.Name)));
                    items.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        builder.AddComponentParameter(16, "DialogActions", (RenderFragment)(actions =>
        {
            // The button sits inside a div with a centring class, and its own 0 auto margin
            // centres it as well.
            actions.OpenElement(17, "div");
            actions.AddAttribute(18, "class", "justify-center");
            actions.OpenComponent<MudButton>(19);
            actions.AddComponentParameter(20, "Color", Color.Primary);
            actions.AddComponentParameter(21, "Style", "background-color: #374151; color: #E5E7EB; margin: 0 auto");
            actions.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actions.AddComponentParameter(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, "Confirmar")));
            actions.CloseComponent();
            actions.CloseElement();
        }));
        builder.CloseComponent();
    }
}
