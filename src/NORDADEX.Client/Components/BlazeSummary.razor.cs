/*
 * Renders a summary tile inside a flat, rounded paper: a large value with a dimmed description on
 * the left, and a square coloured icon badge on the right. The generic parameter lets the value be
 * of any type. The four parameters are the only inputs, and each render rebuilds the tile from
 * them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace NORDADEX.Client.Components
{
    /// <summary>
    /// T is used only for Content, so BlazeSummary&lt;int&gt; and BlazeSummary&lt;string&gt; differ
    /// only in the type of value passed in.
    /// </summary>
    public class BlazeSummary<T> : ComponentBase
    {
#pragma warning disable 1998
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudPaper>(0);
            __builder.AddAttribute(1, "Elevation", 0);
            __builder.AddAttribute(2, "Class", "flex flex-row rounded-lg p-4");
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudStack>(4);
                __builder2.AddAttribute(5, "Spacing", 1);
                __builder2.AddAttribute(6, "Class", "my-auto");
                __builder2.AddAttribute(7, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudText>(8);
                    __builder3.AddAttribute(9, "Class", "text-2xl font-medium");
                    __builder3.AddAttribute(10, "ChildContent", (RenderFragment)((__builder4) => {
                        // Content goes through the object overload of AddContent, which renders
                        // its string form. An int 1250 shows as 1250, and a null value renders
                        // nothing.
                        __builder4.AddContent(11, Content);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(12, "\r\n        ");
                    __builder3.OpenComponent<MudText>(13);
                    // Color.Inherit gives the description the surrounding text colour, and the
                    // opacity class then dims it.
                    __builder3.AddAttribute(14, "Color", Color.Inherit);
                    __builder3.AddAttribute(15, "Class", "text-md opacity-50 dark:text-gray-200");
                    __builder3.AddAttribute(16, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(17, Description);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(18, "\r\n        ");
                    __builder3.OpenComponent<MudSpacer>(19);
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(20, "\r\n    ");
                // This spacer sits between the text stack and the icon badge, pushing the badge to
                // the right edge of the row.
                __builder2.OpenComponent<MudSpacer>(21);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(22, "\r\n    ");
                __builder2.OpenElement(23, "div");
                // The colour is spliced into a bracketed utility class, so a DisplayColor of
                // "#4caf50" yields "bg-[#4caf50]". The badge is a fixed w-16 by h-16 square with
                // white text.
                __builder2.AddAttribute(24, "class", "flex w-16 h-16 rounded-lg text-white bg-[" + DisplayColor + "]");
                __builder2.OpenComponent<MudIcon>(25);
                __builder2.AddAttribute(26, "Icon", Icon);
                __builder2.AddAttribute(27, "Size", Size.Large);
                // Inherit makes the icon take the badge's white text colour.
                __builder2.AddAttribute(28, "Color", Color.Inherit);
                __builder2.AddAttribute(29, "Class", "m-auto");
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
        }
#pragma warning restore 1998

        [Parameter]
        public T Content { get; set; } = default!;

        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public string Icon { get; set; }

        /// <summary>
        /// Goes into the class name as is, with no checking, so it must fit inside the brackets of
        /// the bg-[...] class.
        /// </summary>
        [Parameter]
        public string DisplayColor { get; set; }
    }
}
