/*
 * Shows a dialog of five checkboxes, each bound to one boolean on the DummyQualityControlModel
 * parameter, and returns that model when the user confirms. Each checkbox's ValueChanged writes
 * straight into the model object, so a caller-supplied instance already holds the edits before
 * Confirm runs. Confirm only closes the dialog with that same object as the Ok data. When the
 * caller passes no model, a fresh default instance is edited and returned instead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Server.Client.Models;

namespace Server.Client.Dialogs
{

    public class QualityControlDialog : ComponentBase
    {
        [CascadingParameter]
        private IMudDialogInstance MudDialog { get; set; } = default!;

        /// <summary>
        /// The five checkbox blocks differ only in label and property. Each sequence number is a
        /// fixed literal so Blazor can diff renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<MudCheckBox<bool>>(3);
                contentBuilder.AddComponentParameter(4, "Label", "Parametro 1");
                contentBuilder.AddComponentParameter(5, "Value", DummyQualityControlModel.Parameter1);
                // The callback has this component as receiver, so the dialog re-renders after the
                // write and the checkbox then shows the stored value.
                contentBuilder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                {
                    DummyQualityControlModel.Parameter1 = value;
                }));
                contentBuilder.CloseComponent();

                contentBuilder.OpenComponent<MudCheckBox<bool>>(8);
                contentBuilder.AddComponentParameter(9, "Label", "Parametro 2");
                contentBuilder.AddComponentParameter(10, "Value", DummyQualityControlModel.Parameter2);
                contentBuilder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                {
                    DummyQualityControlModel.Parameter2 = value;
                }));
                contentBuilder.CloseComponent();

                contentBuilder.OpenComponent<MudCheckBox<bool>>(13);
                contentBuilder.AddComponentParameter(14, "Label", "Parametro 3");
                contentBuilder.AddComponentParameter(15, "Value", DummyQualityControlModel.Parameter3);
                contentBuilder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                {
                    DummyQualityControlModel.Parameter3 = value;
                }));
                contentBuilder.CloseComponent();

                contentBuilder.OpenComponent<MudCheckBox<bool>>(18);
                contentBuilder.AddComponentParameter(19, "Label", "Parametro 4");
                contentBuilder.AddComponentParameter(20, "Value", DummyQualityControlModel.Parameter4);
                contentBuilder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                {
                    DummyQualityControlModel.Parameter4 = value;
                }));
                contentBuilder.CloseComponent();

                contentBuilder.OpenComponent<MudCheckBox<bool>>(23);
                contentBuilder.AddComponentParameter(24, "Label", "Parametro 5");
                contentBuilder.AddComponentParameter(25, "Value", DummyQualityControlModel.Parameter5);
                contentBuilder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                {
                    DummyQualityControlModel.Parameter5 = value;
                }));
                contentBuilder.CloseComponent();
            }));
            // Confirm is the only button this dialog renders.
            builder.AddAttribute(27, "DialogActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<MudButton>(28);
                actionsBuilder.AddComponentParameter(29, "Color", Color.Primary);
                actionsBuilder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                actionsBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(32, "Confirmar")));
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        void Confirm()
        {
            // Passes back the very instance the checkboxes edited, not a copy.
            MudDialog.Close(DialogResult.Ok(DummyQualityControlModel));
        }
        /// <summary>
        /// Defaults to a new instance so the dialog works without the parameter. Because the
        /// callbacks assign its properties through this property, the model must be a class with
        /// settable Parameter1 to Parameter5 booleans.
        /// </summary>
        [Parameter]
        public DummyQualityControlModel DummyQualityControlModel { get; set; } = new DummyQualityControlModel();
    }
}
