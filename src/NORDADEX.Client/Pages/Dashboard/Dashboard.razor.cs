/*
 * Renders a dashboard page for signed-in users by building the Blazor render tree in code instead
 * of Razor markup. On initialization it loads the settings from the API and, only when the rental
 * main-menu flag is set, the dashboard figures. BuildRenderTree lays out a MudBlazor grid whose
 * cards, invoice timeline, balance tables and material panels each show only when the matching
 * settings flag is set. Timeline buttons either navigate to transaction pages, open a payment
 * dialog that posts an advance and reloads the data, or fetch a report that JavaScript opens in a
 * new tab. A loading overlay stays visible while that report is being fetched.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORDADEX.Client.Pages.Transactions.Advances;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Dashboard
{
    [Authorize]
    [Route("/dashboard/dashboard")]
    public class Dashboard : ComponentBase
    {
        private const string SubscriptionsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 8H4V6h16v2zm-2-6H6v2h12V2zm4 10v8c0 1.1-.9 2-2 2H4c-1.1 0-2-.9-2-2v-8c0-1.1.9-2 2-2h16c1.1 0 2 .9 2 2zm-6 4l-6-3.27v6.53L16 16z\"/>";
        private const string InventoryIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>";
        private const string ArrowCircleRightIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>";
        private const string ArrowCircleLeftIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M2,12c0,5.52,4.48,10,10,10s10-4.48,10-10c0-5.52-4.48-10-10-10C6.48,2,2,6.48,2,12z M12,11l4,0v2l-4,0l0,3l-4-4l4-4L12,11 z\"/></g>";
        private const string InvoiceIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>";
        private const string CreditCardIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.11 0-1.99.89-1.99 2L2 18c0 1.11.89 2 2 2h16c1.11 0 2-.89 2-2V6c0-1.11-.89-2-2-2zm0 14H4v-6h16v6zm0-10H4V6h16v2z\"/>";
        private const string SellIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M12.79,21L3,11.21v2c0,0.53,0.21,1.04,0.59,1.41l7.79,7.79c0.78,0.78,2.05,0.78,2.83,0l6.21-6.21 c0.78-0.78,0.78-2.05,0-2.83L12.79,21z\"/></g><g><path d=\"M11.38,17.41c0.78,0.78,2.05,0.78,2.83,0l6.21-6.21c0.78-0.78,0.78-2.05,0-2.83l-7.79-7.79C12.25,0.21,11.74,0,11.21,0H5 C3.9,0,3,0.9,3,2v6.21c0,0.53,0.21,1.04,0.59,1.41L11.38,17.41z M7.25,3C7.94,3,8.5,3.56,8.5,4.25S7.94,5.5,7.25,5.5 S6,4.94,6,4.25S6.56,3,7.25,3z\"/></g></g></g>";
        private const string BarChartIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M7.5,21H2V9h5.5V21z M14.75,3h-5.5v18h5.5V3z M22,11h-5.5v10H22V11z\"/></g>";
        private const string ChevronRightIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M8.59 16.59L13.17 12 8.59 7.41 10 6l6 6-6 6-1.41-1.41z\"/>";
        private const string ChevronLeftIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.41 16.59L10.83 12l4.58-4.59L14 6l-6 6 6 6 1.41-1.41z\"/>";
        private const string CurrencyRupeeIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>";
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        /// <summary>
        /// Fixed 500px height with scrolling, shared by the invoice timeline, both balance tables
        /// and the material panels so long lists scroll inside their card instead of stretching the
        /// page.
        /// </summary>
        private const string PanelStyle = "height:500px;overflow: auto;";

        /// <summary>
        /// Bound to the overlay's Visible attribute. ReportAsync sets it while a report downloads.
        /// </summary>
        private bool isVisible;

        /// <summary>
        /// Emits a full-width container holding the grid and an overlay with a spinner. Because the
        /// overlay is Absolute, it covers only this container. Sequence numbers here and in the
        /// helpers must stay constant per call site and increase in source order so Blazor's diff
        /// can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddAttribute(1, "Class", "mt-4 px-2");
            builder.AddAttribute(2, "MaxWidth", MaxWidth.False);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudGrid>(4);
                // The grid's content is supplied as a method group, so it is rebuilt from the
                // current settingsViewModel and dashboardDTO on every render.
                container.AddAttribute(5, "ChildContent", (RenderFragment)BuildGridContent);
                container.CloseComponent();
                container.OpenComponent<MudOverlay>(6);
                container.AddAttribute(7, "Visible", isVisible);
                container.AddAttribute(8, "DarkBackground", true);
                container.AddAttribute(9, "Absolute", true);
                container.AddAttribute(10, "ChildContent", (RenderFragment)(overlay =>
                {
                    overlay.OpenComponent<MudProgressCircular>(11);
                    overlay.AddAttribute(12, "Color", Color.Secondary);
                    overlay.AddAttribute(13, "Indeterminate", true);
                    overlay.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each card or section appears only when its settings flag allows it, so a flag change
        /// after OnInitializedAsync reloads the settings changes the layout on the next render.
        /// Every helper call gets its own outer sequence number, from 0 to 20 here, and opens a
        /// region with it. Inside that region the helper restarts its numbering at 0 without
        /// clashing with its siblings.
        /// </summary>
        private void BuildGridContent(RenderTreeBuilder builder)
        {
            if (settingsViewModel.CustomerEligible)
            {
                AddSummaryCard(builder, 0, "/masters/customers/index", Color.Warning, SubscriptionsIcon, "Customers", dashboardDTO.CustomerCount);
            }
            if (settingsViewModel.VendorEligible)
            {
                AddSummaryCard(builder, 1, "/masters/Vendor/index", Color.Warning, SubscriptionsIcon, "Vendor", dashboardDTO.VendorCount);
            }
            if (settingsViewModel.SalesEligible)
            {
                AddSummaryCard(builder, 2, "/sales/sales/index", Color.Warning, InventoryIcon, "Total Sales", dashboardDTO.SalesCount);
            }
            if (settingsViewModel.PurchaseEligible)
            {
                AddSummaryCard(builder, 3, "/purchase/purchase/index", Color.Warning, InventoryIcon, "Total Purchase", dashboardDTO.PurchaseCount);
            }
            // Shares the sales flag with the Total Sales card but shows the pending amount and
            // uses its own sequence number 4.
            if (settingsViewModel.SalesEligible)
            {
                AddSummaryCard(builder, 4, "/sales/sales/index", Color.Warning, InventoryIcon, "Pending Amount", dashboardDTO.SalesPendingAmount);
            }
            if (settingsViewModel.ExpensesEligible)
            {
                AddSummaryCard(builder, 5, "/expenses", Color.Warning, InventoryIcon, "Total Expenses", dashboardDTO.ExpensesAmount);
            }
            if (settingsViewModel.PaymentsEligible)
            {
                AddSummaryCard(builder, 6, "/payments", Color.Warning, InventoryIcon, "Today Payments", dashboardDTO.TodayPaymentRecipt);
            }
            // Everything from here to the end of the method, including the timeline, the tables
            // and the material panels, depends on the outwards flag as well as on any inner flag.
            if (settingsViewModel.OutwardsEligible)
            {
                AddSummaryCard(builder, 7, "/transactions/outward/index", Color.Warning, ArrowCircleRightIcon, "Outwards", dashboardDTO.TodayOutwards);
                AddSummaryCard(builder, 8, "/transactions/inward/index", Color.Success, ArrowCircleLeftIcon, "Inwards", dashboardDTO.TodayInwards);
                AddSummaryCard(builder, 9, "/transactions/invoice/index", Color.Secondary, InvoiceIcon, "Day Invoices", dashboardDTO.TodayInvoices);
                if (settingsViewModel.IsMonthlyBill)
                {
                    AddSummaryCard(builder, 10, "/transactions/invoicemonthly/index", Color.Secondary, InvoiceIcon, "Monthly Invoices", dashboardDTO.TodayMonthlyInvoices);
                }
                AddSummaryCard(builder, 11, "/transactions/advances/index", Color.Info, CreditCardIcon, "Advance/Payments A/C", dashboardDTO.TodayCustomerAdvance, true);
                if (settingsViewModel.DiscountEligible)
                {
                    AddSummaryCard(builder, 12, "/transactions/discounts/index", Color.Info, SellIcon, "Discounts A/C", dashboardDTO.TodayCustomerDiscount, true);
                }
                if (settingsViewModel.CreditNoteEligible)
                {
                    // The "#.#" format rounds to one decimal and drops trailing zeros. For
                    // example, 1234.56 becomes "1234.6" and 1200 becomes "1200". A zero balance
                    // formats as an empty string.
                    AddSummaryCard(builder, 13, "/transactions/creditnote/index", Color.Error, BarChartIcon, "Credit Note A/C", dashboardDTO.TotalCreditNoteBalance.ToString("#.#"), true);
                }
                // The href "#" keeps the card inside the same link layout as the others without
                // pointing to a page.
                AddSummaryCard(builder, 14, "#", Color.Error, BarChartIcon, "Cash A/C", dashboardDTO.TotalCashAcBalance.ToString("#.#"), true);

                // The timeline and its separator render only when at least one invoice is present.
                if (dashboardDTO.InvoiceDTOs.Any())
                {
                    AddInvoiceTimeline(builder, 15);
                    builder.AddMarkupContent(16, "<hr>");
                }
                // T is inferred from the list's element type. The lambda is a RenderFragment<T>
                // that returns, for each row item, a fragment writing its three cells.
                if (dashboardDTO.CreditNoteBalance.Any() && settingsViewModel.CreditNoteEligible)
                {
                    AddBalanceTable(builder, 17, " Credit Note Balance Statement", dashboardDTO.CreditNoteBalance,
                        context => row => AddBalanceRow(row, context.CustomerName, context.CustomerNumber, context.Balance));
                }
                if (dashboardDTO.CashAcBalance.Any())
                {
                    AddBalanceTable(builder, 18, " Cash A/c Balance Statement", dashboardDTO.CashAcBalance,
                        context => row => AddBalanceRow(row, context.CustomerName, context.CustomerNumber, context.Balance));
                }
                if (dashboardDTO.BalanceMaterialDTOs.Any())
                {
                    AddBalanceMaterials(builder, 19);
                }
                // A trailing break is added after the outwards section whether or not any of its
                // optional parts rendered.
                builder.AddMarkupContent(20, "<br>");
            }
        }

        /// <summary>
        /// Wraps one summary card in a region so its internal sequence numbers start again at 0.
        /// The breakpoints xs 12, sm 6 and md 3 of the 12-column grid give one card per row on
        /// extra-small screens, two on small screens and four from medium up. The value is boxed as
        /// object, so counts and preformatted strings go through the same path.
        /// </summary>
        private static void AddSummaryCard(RenderTreeBuilder builder, int sequence, string href, Color iconColor, string icon, string title, object value, bool isAmount = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 6);
            builder.AddAttribute(3, "md", 3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(5);
                item.AddAttribute(6, "Elevation", 2);
                item.AddAttribute(7, "Class", "pa-4");
                item.AddAttribute(8, "Style", "height: 100px;");
                item.AddAttribute(9, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudNavLink>(10);
                    // The negative top margin and left float move the link and its text up inside
                    // the fixed 100px paper.
                    paper.AddAttribute(11, "Style", "float:left;margin-top:-10px;");
                    paper.AddAttribute(12, "Href", href);
                    paper.AddAttribute(13, "IconColor", iconColor);
                    paper.AddAttribute(14, "Icon", icon);
                    paper.AddAttribute(15, "Disabled", false);
                    paper.AddAttribute(16, "ChildContent", (RenderFragment)(link =>
                    {
                        link.OpenComponent<MudText>(17);
                        link.AddAttribute(18, "Align", Align.Right);
                        link.AddAttribute(19, "ChildContent", (RenderFragment)(text => text.AddContent(20, title)));
                        link.CloseComponent();
                        link.AddMarkupContent(21, "<br>");
                        link.OpenComponent<MudText>(22);
                        link.AddAttribute(23, "Align", Align.Right);
                        link.AddAttribute(24, "Typo", Typo.h5);
                        link.AddAttribute(25, "ChildContent", (RenderFragment)(text =>
                        {
                            // Amount cards get the currency HTML entity as raw markup in front of
                            // the value. AddContent would escape it, so AddMarkupContent is used
                            // instead.
                            if (isAmount)
                            {
                                text.AddMarkupContent(26, "&#8377;");
                            }
                            text.AddContent(27, value);
                        }));
                        link.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a full-width card with a scrolling vertical timeline of the invoices.
        /// OrderByDescending on DueDate puts the latest due date at the top. Each entry is rendered
        /// by AddInvoiceTimelineItem inside the timeline's fragment.
        /// </summary>
        private void AddInvoiceTimeline(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 12);
            builder.AddAttribute(3, "md", 12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(5);
                item.AddAttribute(6, "Elevation", 2);
                item.AddAttribute(7, "Class", "pa-4");
                item.AddAttribute(8, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudText>(9);
                    paper.AddAttribute(10, "Typo", Typo.h6);
                    paper.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, " Outward")));
                    paper.CloseComponent();
                    paper.AddMarkupContent(13, "<hr>");
                    paper.OpenComponent<MudTimeline>(14);
                    paper.AddAttribute(15, "Style", PanelStyle);
                    paper.AddAttribute(16, "TimelineOrientation", TimelineOrientation.Vertical);
                    paper.AddAttribute(17, "TimelinePosition", TimelinePosition.Right);
                    paper.AddAttribute(18, "Reverse", false);
                    paper.AddAttribute(19, "ChildContent", (RenderFragment)(timeline =>
                    {
                        foreach (var invoice in dashboardDTO.InvoiceDTOs.OrderByDescending(x => x.DueDate).ToList())
                        {
                            AddInvoiceTimelineItem(timeline, invoice);
                        }
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes one timeline entry: a dot and alert coloured by the invoice's Success flag on the
        /// left, and Out, In, PA and print buttons on the right. Each button's callback closes over
        /// this invoice, so a click acts on the row it was rendered for. No region is opened here,
        /// so entries written in the loop reuse the same sequence numbers and are matched by
        /// position.
        /// </summary>
        private void AddInvoiceTimelineItem(RenderTreeBuilder builder, DashboardInvoiceDTO invoice)
        {
            builder.OpenComponent<MudTimelineItem>(0);
            builder.AddAttribute(1, "Size", Size.Small);
            builder.AddAttribute(2, "Color", invoice.Success ? Color.Success : Color.Error);
            builder.AddAttribute(3, "Variant", Variant.Filled);
            builder.AddAttribute(4, "ItemContent", (RenderFragment)(content =>
            {
                content.OpenElement(5, "p");
                content.AddAttribute(6, "style", "float:left");
                content.OpenComponent<MudAlert>(7);
                content.AddAttribute(8, "Style", "width:100%");
                // A failed invoice shows as a warning alert, while its timeline dot uses the error
                // colour.
                content.AddAttribute(9, "Severity", invoice.Success ? Severity.Success : Severity.Warning);
                content.AddAttribute(10, "ChildContent", (RenderFragment)(alert =>
                {
                    alert.AddContent(11, invoice.CustomerInfo);
                    alert.AddMarkupContent(12, "<br>");
                    alert.AddContent(13, invoice.AlertMsg);
                }));
                content.CloseComponent();
                content.CloseElement();
                content.OpenElement(14, "p");
                content.AddAttribute(15, "style", "float:right");
                // The Out, In and PA buttons are enabled per invoice by the DTO's button flags.
                // AddActionButton attaches the click handler only when the flag is true.
                AddActionButton(content, 16, invoice.OutwardButton,
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateOutward(invoice)),
                    Color.Warning, ChevronRightIcon, "Out");
                content.AddMarkupContent(17, "&nbsp;");
                AddActionButton(content, 18, invoice.InwardButton,
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateInward(invoice)),
                    Color.Success, ChevronLeftIcon, "In");
                content.AddMarkupContent(19, "&nbsp;");
                AddActionButton(content, 20, invoice.AdvanceButton,
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAdvance(invoice)),
                    Color.Info, CurrencyRupeeIcon, "PA");
                content.AddMarkupContent(21, "&nbsp;");
                content.OpenComponent<MudIconButton>(22);
                // ReportAsync returns void, so this callback is built from a plain action. Blazor
                // re-renders after its synchronous part, which shows the overlay, but it does not
                // wait for the download to finish.
                content.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReportAsync(invoice)));
                content.AddAttribute(24, "Size", Size.Small);
                content.AddAttribute(25, "Variant", Variant.Filled);
                content.AddAttribute(26, "Color", Color.Success);
                content.AddAttribute(27, "Icon", PrintIcon);
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// An enabled button gets OnClick, and a disabled one gets Disabled=true instead. The two
        /// attributes use different sequence numbers (1 and 2), so the diff treats the swap as
        /// removing one attribute and adding the other.
        /// </summary>
        private static void AddActionButton(RenderTreeBuilder builder, int sequence, bool enabled, EventCallback<MouseEventArgs> onClick, Color color, string icon, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudButton>(0);
            if (enabled)
            {
                builder.AddAttribute(1, "OnClick", onClick);
            }
            else
            {
                builder.AddAttribute(2, "Disabled", true);
            }
            builder.AddAttribute(3, "Size", Size.Small);
            builder.AddAttribute(4, "Variant", Variant.Filled);
            builder.AddAttribute(5, "Color", color);
            builder.AddAttribute(6, "StartIcon", icon);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic card holding a dense, hoverable MudTable&lt;T&gt; with fixed Name, Number and
        /// Balance headers and a pager offering 15, 20 or 100 rows per page. The caller's
        /// rowTemplate must write cells in the same order as these headers, as AddBalanceRow does.
        /// </summary>
        private static void AddBalanceTable<T>(RenderTreeBuilder builder, int sequence, string title, IEnumerable<T> items, RenderFragment<T> rowTemplate)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "sm", 12);
            builder.AddAttribute(2, "md", 12);
            builder.AddAttribute(3, "xs", 12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(5);
                item.AddAttribute(6, "Elevation", 2);
                item.AddAttribute(7, "Class", "pa-4");
                item.AddAttribute(8, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudText>(9);
                    paper.AddAttribute(10, "Typo", Typo.h6);
                    paper.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, title)));
                    paper.CloseComponent();
                    paper.AddMarkupContent(13, "<hr>");
                    paper.OpenComponent<MudTable<T>>(14);
                    paper.AddAttribute(15, "Dense", true);
                    paper.AddAttribute(16, "Items", items);
                    paper.AddAttribute(17, "Hover", true);
                    paper.AddAttribute(18, "Style", PanelStyle);
                    paper.AddAttribute(19, "HeaderContent", (RenderFragment)(header =>
                    {
                        AddHeaderCell(header, 20, "Name");
                        AddHeaderCell(header, 21, "Number");
                        AddHeaderCell(header, 22, "Balance");
                    }));
                    paper.AddAttribute(23, "RowTemplate", rowTemplate);
                    paper.AddAttribute(24, "PagerContent", (RenderFragment)(pager =>
                    {
                        pager.OpenComponent<MudTablePager>(25);
                        pager.AddAttribute(26, "PageSizeOptions", new int[] { 15, 20, 100 });
                        pager.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Header cell wrapped in a region so that three calls with sequences 20, 21 and 22 each
        /// restart their inner numbering at 0.
        /// </summary>
        private static void AddHeaderCell(RenderTreeBuilder builder, int sequence, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell => cell.AddContent(2, title)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes the three data cells of a balance row in header order. Each cell's DataLabel
        /// matches its header title, which MudTable uses when it stacks cells on narrow screens.
        /// </summary>
        private static void AddBalanceRow(RenderTreeBuilder builder, object name, object number, object balance)
        {
            AddDataCell(builder, 0, "Name", name);
            AddDataCell(builder, 1, "Number", number);
            AddDataCell(builder, 2, "Balance", balance);
        }

        private static void AddDataCell(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "DataLabel", label);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell => cell.AddContent(3, value)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Groups the balance materials by customer into expansion panels, one panel per distinct
        /// CustomerId. Each panel's title is the CustomerName of that customer's first record. For
        /// example, records (C1,S1,M1), (C1,S2,M2) and (C2,S1,M3) give two panels. C1 lists site S1
        /// with M1 and then site S2 with M2, and C2 lists S1 with M3.
        /// </summary>
        private void AddBalanceMaterials(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 12);
            builder.AddAttribute(3, "md", 12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(5);
                item.AddAttribute(6, "Elevation", 2);
                item.AddAttribute(7, "Class", "pa-4");
                item.AddAttribute(8, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudText>(9);
                    paper.AddAttribute(10, "Typo", Typo.h6);
                    paper.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, "Balance Material Details")));
                    paper.CloseComponent();
                    paper.OpenComponent<MudExpansionPanels>(13);
                    paper.AddAttribute(14, "Dense", true);
                    paper.AddAttribute(15, "Style", PanelStyle);
                    paper.AddAttribute(16, "ChildContent", (RenderFragment)(panels =>
                    {
                        foreach (var customerId in dashboardDTO.BalanceMaterialDTOs.Select(x => x.CustomerId).Distinct())
                        {
                            // The customer's rows are materialized once here and passed to
                            // AddSiteMaterials, which filters them again per site.
                            var data = dashboardDTO.BalanceMaterialDTOs.Where(x => x.CustomerId == customerId).ToList();
                            panels.OpenComponent<MudExpansionPanel>(17);
                            panels.AddAttribute(18, "Text", data.FirstOrDefault().CustomerName);
                            panels.AddAttribute(19, "ChildContent", (RenderFragment)(panel => AddSiteMaterials(panel, customerId, data)));
                            panels.CloseComponent();
                        }
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// For each distinct site of the customer, in first-seen order, writes the site name as a
        /// secondary-coloured heading, taken from the first matching row. Below it comes one
        /// "material | balance" line per row of that site. Site ids come from the full list
        /// filtered by customerId, which gives the same set as the rows in data.
        /// </summary>
        private void AddSiteMaterials(RenderTreeBuilder builder, long customerId, List<BalanceMaterialDTO> data)
        {
            var siteLocationIds = dashboardDTO.BalanceMaterialDTOs
                .Where(x => x.CustomerId == customerId)
                .Select(x => x.SiteLocationId)
                .Distinct();
            foreach (var siteLocationId in siteLocationIds)
            {
                builder.OpenComponent<MudText>(0);
                builder.AddAttribute(1, "Color", Color.Secondary);
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(3, data.Where(x => x.SiteLocationId == siteLocationId).FirstOrDefault().SiteName)));
                builder.CloseComponent();
                foreach (var material in data.Where(x => x.SiteLocationId == siteLocationId).ToList())
                {
                    builder.OpenComponent<MudText>(4);
                    builder.AddAttribute(5, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(6, material.MaterialName);
                        text.AddContent(7, " | ");
                        // The balance is shown as a whole number through Convert.ToInt32.
                        text.AddContent(8, Convert.ToInt32(material.Balance));
                    }));
                    builder.CloseComponent();
                }
            }
        }

        [Inject]
        private IJSRuntime JS { get; set; }
        /// <summary>
        /// Holds no value set in the code shown here.
        /// </summary>
        private string geoLocation { get; set; }

        /// <summary>
        /// Blazor sets the [Inject] properties before this runs. The page first renders with the
        /// initial settingsViewModel and dashboardDTO instances and re-renders when the awaited
        /// calls complete. When MainMenuRentalEligible is false, dashboardDTO keeps its previous
        /// instance. CreateAsync also calls this method again to reload both objects after an
        /// advance is saved.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>($"api/Settings/GetAsync");
            if (settingsViewModel.MainMenuRentalEligible)
            {
                dashboardDTO = await httpContext.GetItem<DashboardDTO>($"api/Dashboard/GetDashboardDetails");
            } 
        }
        /// <summary>
        /// Calls the page's JavaScript function getCoords and returns its string result.
        /// </summary>
        private async Task<string> GetLocation()
        {
            return await JS.InvokeAsync<string>("getCoords");
        }

        /// <summary>
        /// Client-side navigation to the outward edit page for this invoice's OutwardId. The two
        /// false arguments mean no forced reload and a new history entry rather than replacing the
        /// current one.
        /// </summary>
        public void UpdateOutward(DashboardInvoiceDTO dashboardInvoiceDTO)
        {
            NavigationHelper.NavigateTo($"/transactions/outward/addorupdate/{dashboardInvoiceDTO.OutwardId.ToString()}", false, false);
        }
        /// <summary>
        /// The inward route is keyed by the invoice's OutwardId, not by a separate inward id.
        /// </summary>
        public void UpdateInward(DashboardInvoiceDTO dashboardInvoiceDTO)
        {
            NavigationHelper.NavigateTo($"/transactions/inward/dashboardaddorupdate/{dashboardInvoiceDTO.OutwardId.ToString()}", false, false);
        }
        /// <summary>
        /// Returns the Task from CreateAsync, so the EventCallback built over it awaits the whole
        /// dialog flow before re-rendering.
        /// </summary>
        public async Task UpdateAdvance(DashboardInvoiceDTO dashboardInvoiceDTO)
        {
            await CreateAsync(dashboardInvoiceDTO);
        }
        /// <summary>
        /// Opens the Payment dialog with an empty CustomerAdvanceDto and the invoice, then waits on
        /// Result until the dialog closes. Only a result carrying data is posted, and it is cast to
        /// CustomerAdvanceDto. After the post, a success message is shown and the settings and
        /// dashboard are reloaded, so the new advance appears in the cards and timeline.
        /// </summary>
        private async Task CreateAsync(DashboardInvoiceDTO dashboardInvoiceDTO)
        {
            var parameters = new DialogParameters();
            parameters.Add("customerAdvanceDto", new CustomerAdvanceDto());
            parameters.Add("dashboardInvoiceDTO", dashboardInvoiceDTO);
            var dialog = await _dialogService.Show<AddOrUpdate>("Payment", parameters).Result;
            if (dialog.Data != null)
            {
                await httpContext.PostItem<CustomerAdvanceDto>((dialog.Data as CustomerAdvanceDto), $"api/CustomerAdvance/AddAsync");
                snackbar.Add("Advance Added", Severity.Success);
                await OnInitializedAsync();
            }
        }
        /// <summary>
        /// Shows the overlay, downloads the invoice report by CenteringInvoiceId, and passes its
        /// file name and base64-encoded bytes to jsOpenIntoNewTab. Any exception from the fetch or
        /// the JS call becomes an error snackbar.
        /// </summary>
        public async void ReportAsync(DashboardInvoiceDTO e)
        {
            isVisible = true;
            try
            {
                var outputData = await httpContext.GetItem<HttpFileDTO>($"api/CentringInvoice/ReportAsync/{e.CenteringInvoiceId.ToString()}");

                await JS.InvokeVoidAsync("jsOpenIntoNewTab", outputData.FileName, Convert.ToBase64String(outputData.FileData));
            }
            catch (Exception)
            {
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
            finally
            {
                // The finally block always hides the overlay. StateHasChanged is called explicitly
                // because the click callback finished before this method did, so Blazor would not
                // re-render on its own.
                isVisible = false;
                this.StateHasChanged();
            }
        }

        [Inject]
        private IMemoryCache memoryCache { get; set; }

        [Inject]
        private ISnackbar snackbar { set; get; }

        [Inject]
        private IDialogService _dialogService { set; get; }

        [Inject]
        private NavigationManager NavigationHelper { set; get; }

        [Inject]
        private HttpClientBase httpContext { get; set; }


        private int Index = -1;

        /// <summary>
        /// Created up front so the first render, before OnInitializedAsync finishes, has an
        /// instance to read.
        /// </summary>
        private DashboardDTO dashboardDTO = new();

        public List<ChartSeries> chartSeries = new List<ChartSeries>();

        public TransactionChartData transactionChartData = new();

        /// <summary>
        /// Replaced by the API result in OnInitializedAsync. Until then the grid reads the flags of
        /// this default instance.
        /// </summary>
        private SettingsViewModel settingsViewModel = new();
        private CacheViewModel cacheView = new();
    }
}
