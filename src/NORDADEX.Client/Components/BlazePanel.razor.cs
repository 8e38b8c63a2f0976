/*
 * Renders a flat, rounded card whose header row has a heading block on the left and an actions row
 * on the right, with ChildContent placed below the header. The heading shows ToggleArea when it is
 * given, otherwise Title, and Description goes under either one. The actions row holds
 * PanelActionsTemplate, with gaps set by PanelActionsSpacing. All content comes from the six
 * parameters the parent sets, and each render rebuilds the tree from them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace NORDADEX.Client.Components
{
    /// <summary>
    /// Keeps no state beyond its parameters, so rendering again with the same values gives the same
    /// tree.
    /// </summary>
    public class BlazePanel : ComponentBase
    {
        /// <summary>
        /// The first integer in each builder call is the sequence number Blazor's diff uses to
        /// match frames across renders. Each call site keeps its own fixed value, so any new call
        /// needs a number of its own.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            #pragma warning disable 1998
            __builder.OpenComponent<MudPaper>(0);
            __builder.AddAttribute(1, "Elevation", 0);
            __builder.AddAttribute(2, "Class", "flex flex-col pa-4 rounded-lg");
            // The paper holds a vertical stack: the header row comes first, then ChildContent.
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudStack>(4);
                __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudStack>(6);
                    __builder3.AddAttribute(7, "Row", true);
                    __builder3.AddAttribute(8, "Class", "flex");
                    __builder3.AddAttribute(9, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudStack>(10);
                        __builder4.AddAttribute(11, "Spacing", 0);
                        __builder4.AddAttribute(12, "Class", "my-auto");
                        __builder4.AddAttribute(13, "AlignItems", AlignItems.Start);
                        __builder4.AddAttribute(14, "ChildContent", (RenderFragment)((__builder5) => {
                            // ToggleArea wins over Title, so when both are set Title is not
                            // rendered at all; Description still shows beneath whichever one is
                            // used.
                            if (ToggleArea != null)
                            {
                                __builder5.AddContent(15, ToggleArea);
                            }
                            else if (Title != null)
                            {
                                __builder5.OpenComponent<MudText>(16);
                                __builder5.AddAttribute(17, "Class", "text-lg font-medium");
                                __builder5.AddAttribute(18, "ChildContent", (RenderFragment)((__builder6) => {
                                    __builder6.AddContent(19, Title);
                                }));
                                __builder5.CloseComponent();
                            }
                            // Description is checked apart from the branch above, so it can appear
                            // alone when neither ToggleArea nor Title is given.
                            if (Description != null)
                            {
                                __builder5.OpenComponent<MudText>(20);
                                __builder5.AddAttribute(21, "Class", "text-sm font-medium opacity-50");
                                __builder5.AddAttribute(22, "ChildContent", (RenderFragment)((__builder6) => {
                                    __builder6.AddContent(23, Description);
                                }));
                                __builder5.CloseComponent();
                            }
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(24, "\r\n            ");
                        // The spacer takes the row's free width and pushes the actions stack to
                        // the right edge.
                        __builder4.OpenComponent<MudSpacer>(25);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(26, "\r\n            ");
                        __builder4.OpenComponent<MudStack>(27);
                        // When the parent does not set PanelActionsSpacing, it stays at the int
                        // default of 0, which packs the action items together.
                        __builder4.AddAttribute(28, "Spacing", PanelActionsSpacing);
                        __builder4.AddAttribute(29, "Row", true);
                        __builder4.AddAttribute(30, "Class", "my-auto");
                        __builder4.AddAttribute(31, "ChildContent", (RenderFragment)((__builder5) => {
                            // A null template adds nothing, but the empty actions stack and the
                            // spacer are still emitted.
                            __builder5.AddContent(32, PanelActionsTemplate);
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(33, "\r\n        ");
                    // ChildContent sits in the outer stack after the header row, so it spans the
                    // full card width below the heading and the actions.
                    __builder3.AddContent(34, ChildContent);
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Title and Description are plain text, and a null value leaves out its MudText block.
        /// </summary>
        [Parameter]
        public string Title { get; set; }
        [Parameter]
        public string Description { get; set; }
        [Parameter]
        public int PanelActionsSpacing { get; set; }
        [Parameter]
        public RenderFragment PanelActionsTemplate { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public RenderFragment ToggleArea { get; set; }
    }
}
