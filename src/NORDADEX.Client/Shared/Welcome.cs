/*
 * Renders a centered welcome card by building the Blazor render tree by hand: a MudContainer holds
 * a MudCard, whose content shows a heading and an info alert. Each nested RenderFragment lambda
 * gets its own builder, and each component opened on a builder is closed on that same builder.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace NORDADEX.Client.Shared
{
    public class Welcome : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, so the renderer can match elements between
            // renders when diffing.
            builder.OpenComponent<MudContainer>(0);
            builder.AddAttribute(1, "Class", "d-flex justify-content-center align-items-center vh-100");
            // Passing the lambda as the "ChildContent" parameter lets MudContainer decide where
            // its nested content renders.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudCard>(3);
                container.AddAttribute(4, "Class", "p-4");
                container.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardContent>(6);
                    card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudText>(8);
                        content.AddAttribute(9, "Typo", Typo.h4);
                        content.AddAttribute(10, "Class", "mb-2");
                        content.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, "Welcome, User!")));
                        content.CloseComponent();

                        // Adds a whitespace text node between the heading and the alert.
                        content.AddMarkupContent(13, "\r\n            ");

                        content.OpenComponent<MudAlert>(14);
                        content.AddAttribute(15, "Severity", Severity.Info);
                        content.AddAttribute(16, "ChildContent", (RenderFragment)(alert => alert.AddContent(17, "You have successfully logged in.")));
                        content.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
