/*
 * Shows a dialog where the user enters a decimal quantity and, on confirm, closes it with that
 * number as the result. The text field is two-way bound through Value and ValueChanged, so each
 * edit is written back to Quantity before Confirm reads it. Setting Cancelable adds a button that
 * closes the dialog as cancelled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Server.Client.Dialogs;

public class QuantityDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// The initial value shown in the field. Edits overwrite it, so Confirm returns whatever was
    /// last typed, not necessarily what the caller passed.
    /// </summary>
    [Parameter] public decimal Quantity { get; set; } = 1;
    /// <summary>
    /// When false, no cancel button is rendered, and Confirm is the only button that closes the
    /// dialog.
    /// </summary>
    [Parameter] public bool Cancelable { get; set; } = false;

    /// <summary>
    /// The result data is the boxed decimal, so the caller reads it back as a decimal.
    /// </summary>
    private void Confirm() => MudDialog.Close(DialogResult.Ok(Quantity));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<decimal>>(3);
            // Selects the field's current text on focus, so typing replaces the prefilled 1
            // instead of appending to it.
            content.AddAttribute(4, "onfocus", "this.select()");
            content.AddComponentParameter(5, "AutoFocus", true);
            content.AddComponentParameter(6, "Label", "Quantidade");
            content.AddComponentParameter(7, "Value", Quantity);
            // Without this write-back, Quantity would keep its initial value and Confirm would
            // return it, ignoring the user's input.
            content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Quantity = value));
            content.CloseComponent();
        }));
        builder.AddComponentParameter(9, "DialogActions", (RenderFragment)(actions =>
        {
            if (Cancelable)
            {
                actions.OpenComponent<MudButton>(10);
                actions.AddComponentParameter(11, "Color", Color.Secondary);
                // Closes the dialog with a cancelled result instead of an Ok carrying a quantity.
                actions.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
                actions.AddComponentParameter(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, "Cancelar")));
                actions.CloseComponent();
            }
            actions.OpenComponent<MudButton>(15);
            actions.AddComponentParameter(16, "Color", Color.Primary);
            actions.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actions.AddComponentParameter(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, "Confirmar")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
