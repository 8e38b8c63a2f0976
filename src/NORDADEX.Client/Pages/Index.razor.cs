/*
 * Renders the dashboard shown at the site root, built in code instead of markup: a MudBlazor
 * container holding a grid of four summary cards with fixed values and a set of empty paper
 * panels. On initialization it then sends the user to another route. BuildRenderTree lays out the
 * tree by calling AddSummaryCard, AddGridItem and AddPaper. The two lower helpers wrap their
 * output in a render region, so their fixed inner sequence numbers do not clash with the caller's.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using NORDADEX.Client.Services;

namespace NORDADEX.Client.Pages
{

    [Authorize]
    [Route("/")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// SVG fragments with no outer svg element, passed to MudIcon through its Icon parameter in
        /// AddSummaryCard.
        /// </summary>
        private const string ArrowCircleRightIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>";
        private const string ArrowCircleLeftIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M2,12c0,5.52,4.48,10,10,10s10-4.48,10-10c0-5.52-4.48-10-10-10C6.48,2,2,6.48,2,12z M12,11l4,0v2l-4,0l0,3l-4-4l4-4L12,11 z\"/></g>";
        private const string CreditCardIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.11 0-1.99.89-1.99 2L2 18c0 1.11.89 2 2 2h16c1.11 0 2-.89 2-2V6c0-1.11-.89-2-2-2zm0 14H4v-6h16v6zm0-10H4V6h16v2z\"/>";
        private const string InventoryIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>";

        /// <summary>
        /// Filled in by the component framework before initialization; OnInitializedAsync depends
        /// on it being set.
        /// </summary>
        [Inject]
        private NavigationManager Navigation { get; set; }    
        [Inject] private HttpClientBase _httpClient { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddAttribute(1, "Class", "mt-4 px-2");
            builder.AddAttribute(2, "MaxWidth", MaxWidth.False);
            // Sequence numbers are literals that increase down the code, so the diff can match
            // frames across renders. Each ChildContent lambda is a fragment of its own, so
            // numbering can restart inside it, as the nested grid does at 0.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudGrid>(4);
                container.AddAttribute(5, "ChildContent", (RenderFragment)(grid =>
                {
                    // Each card spans xs 12, sm 6 and md 3 of the 12-column grid. The four cards
                    // share one row from md width, sit two per row at sm, and stack on the
                    // smallest screens.
                    AddSummaryCard(grid, 6, Color.Secondary, ArrowCircleRightIcon, "Outwards", "250");
                    AddSummaryCard(grid, 7, Color.Success, ArrowCircleLeftIcon, "Inwards", "250");
                    AddSummaryCard(grid, 8, Color.Secondary, CreditCardIcon, "Advances", "250.00");
                    AddSummaryCard(grid, 9, Color.Primary, InventoryIcon, "Invoices", "250");

                    // A half-width column (sm 6) holding its own MudGrid with two full-width 200px
                    // panels stacked vertically, placed beside the height: 100% panel added next.
                    AddGridItem(grid, 10, 12, 6, null, column =>
                    {
                        column.OpenComponent<MudGrid>(0);
                        column.AddAttribute(1, "ChildContent", (RenderFragment)(nested =>
                        {
                            AddGridItem(nested, 2, 12, null, null, item => AddPaper(item, 0, "height: 200px;"));
                            AddGridItem(nested, 3, 12, null, null, item => AddPaper(item, 0, "height: 200px;"));
                        }));
                        column.CloseComponent();
                    });

                    AddGridItem(grid, 11, 12, 6, null, item => AddPaper(item, 0, "height: 100%"));
                    // These three panels each take md 4, so they fill one 12-column row on medium
                    // screens. At sm width the last one, with sm 12, takes a full row under the
                    // two sm 6 panels.
                    AddGridItem(grid, 12, 12, 6, 4, item => AddPaper(item, 0, "height: 200px;"));
                    AddGridItem(grid, 13, 12, 6, 4, item => AddPaper(item, 0, "height: 200px;"));
                    AddGridItem(grid, 14, 12, 12, 4, item => AddPaper(item, 0, "height: 200px;"));
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one grid cell holding an elevated paper with the icon floated left and the title
        /// and value right-aligned, separated by a line break. The value is displayed exactly as
        /// given.
        /// </summary>
        private static void AddSummaryCard(RenderTreeBuilder builder, int sequence, Color iconColor, string icon, string title, string value)
        {
            AddGridItem(builder, sequence, 12, 6, 3, item =>
            {
                item.OpenComponent<MudPaper>(0);
                item.AddAttribute(1, "Elevation", 2);
                item.AddAttribute(2, "Class", "pa-4");
                item.AddAttribute(3, "Style", "height: 100px;");
                item.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudIcon>(5);
                    paper.AddAttribute(6, "Size", Size.Large);
                    paper.AddAttribute(7, "Color", iconColor);
                    paper.AddAttribute(8, "Icon", icon);
                    paper.AddAttribute(9, "Style", "float:left");
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(10);
                    paper.AddAttribute(11, "Align", Align.Right);
                    paper.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, title)));
                    paper.CloseComponent();

                    paper.AddMarkupContent(14, "<br>");

                    paper.OpenComponent<MudText>(15);
                    paper.AddAttribute(16, "Align", Align.Right);
                    paper.AddAttribute(17, "Typo", Typo.h5);
                    paper.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, value)));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            });
        }

        /// <summary>
        /// OpenRegion places the item under the caller's sequence, so the inner numbers 0 to 4 can
        /// be reused on every call. A null sm or md adds no attribute, which leaves MudItem's own
        /// default for that breakpoint. Skipping sequence 2 or 3 is allowed, since the numbers only
        /// need to rise in code order.
        /// </summary>
        private static void AddGridItem(RenderTreeBuilder builder, int sequence, int xs, int? sm, int? md, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", xs);
            if (sm.HasValue)
            {
                builder.AddAttribute(2, "sm", sm.Value);
            }
            if (md.HasValue)
            {
                builder.AddAttribute(3, "md", md.Value);
            }
            builder.AddAttribute(4, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds an empty elevated paper panel whose height the caller sets through the inline style
        /// string.
        /// </summary>
        private static void AddPaper(RenderTreeBuilder builder, int sequence, string style)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 2);
            builder.AddAttribute(2, "Class", "pa-4");
            builder.AddAttribute(3, "Style", style);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Navigates to the dashboard route as soon as initialization runs, so the layout above may
        /// render only briefly. The false argument keeps client-side routing rather than forcing a
        /// full page load. Any exception from NavigateTo is caught and discarded, so initialization
        /// still completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                Navigation.NavigateTo("/dashboard/dashboard", false);
            
            }
            catch (Exception)
            {

            }
            return ;
        }
    }
}
