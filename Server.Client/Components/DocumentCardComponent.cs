/*
 * Renders a compact card for one Document. The card has a header row with the barcode and a status
 * chip coloured from the document's status. Below it sit the date and two detail lines whose
 * content depends on the document type's operation type. Attributes a parent passes that match no
 * parameter are forwarded onto the outer card. All markup is built in BuildRenderTree, so each
 * render reads the current Document properties.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Data.Entities;
using Shared.Data.ValueObjects;

namespace Server.Client.Components;

public class DocumentCardComponent : ComponentBase
{
    /// <summary>
    /// Document itself is required, but its nested status, type, locations, supplier and customer
    /// are read with ?. so that a missing one renders as empty text instead of throwing.
    /// </summary>
    [Parameter]
    public required Document Document { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Collects every attribute the parent sets that matches no parameter, such as class or style,
    /// so it can be spread onto the MudCard below.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes { get; set; } = new();

    /// <summary>
    /// Each sequence number marks a fixed position in the render tree so that diffing can match
    /// frames between renders. New markup needs its own unique, constant numbers.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The style block is emitted into the page with the card, so its rules reach every element
        // with these classes, not only this card.
        __builder.AddMarkupContent(0, "<style>\r\n    .mud-paper {\r\n        background: #374151;\r\n        color: #e5e7eb;\r\n    }\r\n\r\n    .mud-card-content {\r\n        padding: 10px;\r\n        font-size: 1rem;\r\n    }\r\n\r\n</style>\r\n\r\n");
        __builder.OpenComponent<MudBlazor.MudCard>(1);
        // The splatted attributes come before Elevation, and a later attribute with the same name
        // takes precedence, so an Elevation in the dictionary is overridden by 0.
        __builder.AddMultipleAttributes(2, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>>>(AdditionalAttributes));
        __builder.AddComponentParameter(3, "Elevation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(0));
        __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 => {
            __builder2.OpenComponent<MudBlazor.MudCardContent>(5);
            __builder2.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 => {
                __builder3.OpenElement(7, "div");
                __builder3.AddAttribute(8, "class", "d-flex flex-grow-1 justify-space-between");
                __builder3.OpenComponent<MudBlazor.MudText>(9);
                __builder3.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 => {
                    __builder4.AddContent(11, Document.Barcode);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(12, "\r\n            ");
                __builder3.OpenComponent<MudBlazor.MudChip<string>>(13);
                __builder3.AddComponentParameter(14, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Size>>(Size.Small));
                // The status colour is concatenated straight into the CSS. When DocumentStatus is
                // null this yields "background-color: ; color: white", an empty declaration the
                // browser ignores, so the chip's default background shows.
                __builder3.AddComponentParameter(15, "Style", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("height: 20px; margin:0; background-color: " + Document.DocumentStatus?.Color + "; color: white"));
                __builder3.AddAttribute(16, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 => {
                    __builder4.AddContent(17, Document.DocumentStatus?.Description);
                }
                ));
                __builder3.CloseComponent();
                __builder3.CloseElement();
                __builder3.AddMarkupContent(18, "\r\n        ");
                __builder3.OpenElement(19, "div");
                __builder3.OpenElement(20, "div");
                __builder3.AddAttribute(21, "style", "word-break: break-all;");
                __builder3.AddMarkupContent(22, "<i class=\"fa-sharp fa-fw fa-light fa-calendar-day mr-1\"></i> ");
                // In a .NET custom format the '/' is replaced by the current culture's date
                // separator, so the rendered separator varies with culture.
                __builder3.AddContent(23, Document.Date.ToString("dd/MM/yyyy"));
                __builder3.CloseElement();
                __builder3.CloseElement();

                // When DocumentType is null, or the operation type matches none of the cases, no
                // detail lines are rendered after the date.
                switch (Document.DocumentType?.OperationType)
                {
                    // External and Internal both show origin warehouse then destination warehouse.
                    case OperationType.External:
                    case OperationType.Internal:
                        __builder3.OpenElement(24, "div");
                        __builder3.AddAttribute(25, "style", "word-break: break-all;");
                        __builder3.AddMarkupContent(26, "<i class=\"fa-sharp fa-fw fa-light fa-warehouse mr-1\"></i> ");
                        __builder3.AddContent(27, Document.OriginLocation?.Name);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(28, "\r\n                ");
                        __builder3.OpenElement(29, "div");
                        __builder3.AddAttribute(30, "style", "word-break: break-all;");
                        __builder3.AddMarkupContent(31, "<i class=\"fa-sharp fa-fw fa-light fa-warehouse mr-1\"></i> ");
                        __builder3.AddContent(32, Document.DestinationLocation?.Name);
                        __builder3.CloseElement();
                        break;
                    // Incoming shows the supplier as the source, with the destination warehouse
                    // below it.
                    case OperationType.Incoming:
                        __builder3.OpenElement(33, "div");
                        __builder3.AddAttribute(34, "style", "word-break: break-all;");
                        __builder3.AddMarkupContent(35, "<i class=\"fa-sharp fa-fw fa-light fa-truck-field mr-1\"></i> ");
                        __builder3.AddContent(36, Document.Supplier?.Name);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(37, "\r\n                ");
                        __builder3.OpenElement(38, "div");
                        __builder3.AddAttribute(39, "style", "word-break: break-all;");
                        __builder3.AddMarkupContent(40, "<i class=\"fa-sharp fa-fw fa-light fa-warehouse mr-1\"></i> ");
                        __builder3.AddContent(41, Document.DestinationLocation?.Name);
                        __builder3.CloseElement();
                        break;
                    // Outgoing shows the origin warehouse, with the customer as the receiver below
                    // it.
                    case OperationType.Outgoing:
                        __builder3.OpenElement(42, "div");
                        __builder3.AddAttribute(43, "style", "word-break: break-all;");
                        __builder3.AddMarkupContent(44, "<i class=\"fa-sharp fa-fw fa-light fa-warehouse mr-1\"></i> ");
                        __builder3.AddContent(45, Document.OriginLocation?.Name);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(46, "\r\n                ");
                        __builder3.OpenElement(47, "div");
                        __builder3.AddAttribute(48, "style", "word-break: break-all;");
                        __builder3.AddMarkupContent(49, "<i class=\"fa-sharp fa-fw fa-light fa-user mr-1\"></i> ");
                        __builder3.AddContent(50, Document.Customer?.Name);
                        __builder3.CloseElement();
                        break;
                }
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        // Closes the MudCard opened before the splatted attributes; every Open call above needs a
        // matching Close in the same order.
        __builder.CloseComponent();
    }
}
