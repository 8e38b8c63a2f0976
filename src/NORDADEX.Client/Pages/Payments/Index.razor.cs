/*
 * Shows a payments list page, either for all payments or for one customer when the route carries
 * an id. Above the list it shows one net total per payment mode. Permissions and settings load
 * once at initialization, and LoadData runs whenever the route parameters are set. LoadData
 * fetches the list, rebuilds Elements and derives PaymentDisplays from it. The render tree is
 * built by hand, and it reads those fields together with the search text and the status filter.
 * Create, update and delete actions open dialogs, send the result to the payments API and then
 * reload through LoadData, so the totals and the grid stay in step.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Newtonsoft.Json;

namespace NORDADEX.Client.Pages.Payments
{
    /// <summary>
    /// Only authenticated users reach the page. The two route templates let the same component
    /// serve the full list and a customer-scoped list, and they differ only in whether id is bound.
    /// </summary>
    [Authorize]
    [Route("/payments")]
    [Route("/payments/customer/{id}")]
    public class Index : ComponentBase
    {
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }

        /// <summary>
        /// The breadcrumb icons are raw SVG path markup rather than icon names, and the array is
        /// handed to BlazePage on every render.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new BreadcrumbItem("Home", href: "#", disabled: false, icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Payments", href: "#", disabled: false, icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>")
        };
        /// <summary>
        /// Starts as an empty list rather than null, so the first render, before LoadData finishes,
        /// shows an empty grid with a count of 0 instead of the loading indicator. Null only arises
        /// if a load yields null.
        /// </summary>
        private IEnumerable<PaymentsListDTO> Elements = new List<PaymentsListDTO>();

        /// <summary>
        /// Add Payment Summary
        /// </summary>
        private IEnumerable<PaymentDisplay> PaymentDisplays = new List<PaymentDisplay>();
        /// <summary>
        /// One summary card per payment mode, holding the mode name and its net amount (pay-ins
        /// minus pay-outs) as computed in LoadData.
        /// </summary>
        private class PaymentDisplay
        {
            public string PaymentType { get; set; }
            public decimal Amount { get; set; }
        }
        /// <summary>
        /// Replaced in OnInitializedAsync and passed unchanged to the AddPayment dialog on create
        /// and update.
        /// </summary>
        private SettingsViewModel settingsViewModel = new SettingsViewModel();
        /// <summary>
        /// Newest entries go to the front because the row and selection handlers insert at index 0.
        /// </summary>
        private List<string> _events = new();
        /// <summary>
        /// Holds the status filter code chosen in the select: "10" means all and adds no type
        /// segment to the API URL, while "0", "1" and "3" are appended as a path segment by
        /// LoadData.
        /// </summary>
        public string filterToggle { get; set; } = "10";
        /// <summary>
        /// Defaults to an instance whose flags gate the Add, edit and delete controls until the
        /// real permissions arrive from OnInitializedAsync.
        /// </summary>
        private RolePermission rolePermission = new RolePermission();
        /// <summary>
        /// Bound from the "/payments/customer/{id}" route, and it stays null or empty on
        /// "/payments". CreateAsync and UpdateAsync convert it with Convert.ToInt64, which throws
        /// FormatException for non-numeric text.
        /// </summary>
        [Parameter]
        public string id { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals that let the diff algorithm match frames between
        /// renders. They must stay constant per call site and must not be computed at runtime. The
        /// summary grid (0–2) is emitted before and outside the BlazePage, so the totals appear
        /// above the page title.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<br>");
            builder.OpenComponent<MudGrid>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderSummary);
            builder.CloseComponent();

            builder.OpenComponent<BlazePage>(29);
            builder.AddAttribute(30, "Title", "Payments");
            builder.AddAttribute(31, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MudGrid>(33);
                page.AddAttribute(34, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(35);
                    grid.AddAttribute(36, "sm", 12);
                    grid.AddAttribute(37, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<BlazePanel>(38);
                        // Counts every loaded row, not only the rows that pass the quick filter,
                        // so typing in the search box does not change this number.
                        item.AddAttribute(39, "Title", $"Payments ({Elements?.Count() ?? 0})");
                        item.AddAttribute(40, "PanelActionsSpacing", 4);
                        item.AddAttribute(41, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
                        item.AddAttribute(55, "ToggleArea", (RenderFragment)RenderToggleArea);
                        item.AddAttribute(88, "ChildContent", (RenderFragment)RenderPaymentsGrid);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one half-width card per entry of PaymentDisplays. Because that sequence is a
        /// deferred LINQ query over Elements, it is grouped and summed again on each render.
        /// </summary>
        private void RenderSummary(RenderTreeBuilder builder)
        {
            if (PaymentDisplays == null)
                return;

            // Every card reuses sequence numbers 3–27. This works because each iteration emits the
            // same frame structure in the same order.
            foreach (var data in PaymentDisplays)
            {
                builder.OpenComponent<MudItem>(3);
                builder.AddAttribute(4, "xs", 6);
                builder.AddAttribute(5, "sm", 6);
                builder.AddAttribute(6, "md", 6);
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudCard>(8);
                    item.AddAttribute(9, "Outlined", true);
                    item.AddAttribute(10, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudCardContent>(11);
                        card.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudText>(13);
                            content.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, data.PaymentType)));
                            content.CloseComponent();
                            // A positive net amount is shown in green; zero or negative is red.
                            // For example, Cash with 500 paid in and 700 paid out gives -200,
                            // which shows red as "-200".
                            if (data.Amount > 0)
                            {
                                content.OpenComponent<MudText>(16);
                                content.AddAttribute(17, "Typo", Typo.body2);
                                content.AddAttribute(18, "Style", "color:green;font-size:23px;font-weight:600");
                                content.AddAttribute(19, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddMarkupContent(20, "&#8377;");
                                    // The "#.##" format drops trailing zeros and rounds to two
                                    // places, so 1234.567 shows as "1234.57" and 50 as "50". A net
                                    // of exactly 0 produces no digits, leaving only the currency
                                    // sign.
                                    text.AddContent(21, data.Amount.ToString("#.##"));
                                }));
                                content.CloseComponent();
                            }
                            else
                            {
                                content.OpenComponent<MudText>(22);
                                content.AddAttribute(23, "Typo", Typo.body2);
                                content.AddAttribute(24, "Style", "color:red;font-size:23px;font-weight:600");
                                content.AddAttribute(25, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddMarkupContent(26, "&#8377;");
                                    text.AddContent(27, data.Amount.ToString("#.##"));
                                }));
                                content.CloseComponent();
                            }
                        }));
                        card.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders the search box and, when permitted, the Add button in the panel header.
        /// </summary>
        private void RenderPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(42);
            // Immediate makes ValueChanged fire on each keystroke rather than on blur, so the
            // grid's quick filter reapplies while the user types.
            builder.AddAttribute(43, "Immediate", true);
            builder.AddAttribute(44, "Variant", Variant.Outlined);
            builder.AddAttribute(45, "Placeholder", "Type to search");
            builder.AddAttribute(46, "Margin", Margin.Dense);
            builder.AddAttribute(47, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            builder.AddAttribute(48, "Value", _searchString);
            // Only stores the text. No reload happens, because _quickFilter reads _searchString
            // during the next render and filters the already loaded Elements on the client.
            builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            builder.CloseComponent();

            // The Add button is simply left out of the tree when the permission flag is false.
            // Before OnInitializedAsync completes, this reflects the default RolePermission
            // instance.
            if (rolePermission.Payments)
            {
                builder.OpenComponent<BlazeButton>(50);
                builder.AddAttribute(51, "Color", Color.Info);
                builder.AddAttribute(52, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
                builder.AddAttribute(53, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
                builder.AddAttribute(54, "Text", "Add");
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders the status filter select shown in the panel's toggle area.
        /// </summary>
        private void RenderToggleArea(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<string>>(56);
            builder.AddAttribute(57, "Margin", Margin.Dense);
            builder.AddAttribute(58, "MultiSelection", false);
            builder.AddAttribute(59, "Variant", Variant.Outlined);
            builder.AddAttribute(60, "Adornment", Adornment.Start);
            builder.AddAttribute(61, "Value", filterToggle);
            // The handler is wrapped as a plain Action, so the callback's automatic re-render
            // happens before the asynchronous reload in ValueChanged completes. That is why
            // ValueChanged calls StateHasChanged itself.
            builder.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(ValueChanged)));
            builder.AddAttribute(63, "Style", "width: 168px;");
            builder.AddAttribute(64, "ChildContent", (RenderFragment)(select =>
            {
                // The option values are the codes LoadData sends as the "{type}" URL segment. "10"
                // is the sentinel for no status segment at all.
                RenderSelectItem(select, "10", "All Transanctions");
                RenderSelectItem(select, "0", "Pending");
                RenderSelectItem(select, "1", "Paid");
                RenderSelectItem(select, "3", "Cancelled");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Static because it uses only its arguments. Each option reuses sequence numbers 65–69,
        /// which works since every call emits the same frame shape.
        /// </summary>
        private static void RenderSelectItem(RenderTreeBuilder builder, string value, string text)
        {
            builder.OpenComponent<MudSelectItem<string>>(65);
            builder.AddAttribute(66, "Style", "font-size:12px;");
            builder.AddAttribute(67, "Value", value);
            builder.AddAttribute(68, "ChildContent", (RenderFragment)(content => content.AddContent(69, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows a spinner with "Loading Data" only when Elements is null, and otherwise the data
        /// grid with its pager.
        /// </summary>
        private void RenderPaymentsGrid(RenderTreeBuilder builder)
        {
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(89);
                builder.AddAttribute(90, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(91, "Row", true);
                builder.AddAttribute(92, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.AddMarkupContent(93, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    stack.OpenComponent<MudText>(94);
                    stack.AddAttribute(95, "Class", "my-auto");
                    stack.AddAttribute(96, "ChildContent", (RenderFragment)(text => text.AddContent(97, "Loading Data")));
                    stack.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudDataGrid<PaymentsListDTO>>(98);
            builder.AddAttribute(99, "Dense", true);
            builder.AddAttribute(100, "Hover", true);
            builder.AddAttribute(101, "Style", "text-align:center;");
            builder.AddAttribute(102, "Elevation", 0);
            // The grid gets the full Elements sequence, and the quick filter and pager work over
            // it in memory, so no server round trip happens for search or paging.
            builder.AddAttribute(103, "Items", Elements);
            builder.AddAttribute(104, "MultiSelection", false);
            // Reading the property yields a fresh delegate each render that captures the current
            // _searchString.
            builder.AddAttribute(105, "QuickFilter", _quickFilter);
            builder.AddAttribute(106, "SortMode", SortMode.Multiple);
            builder.AddAttribute(107, "Filterable", false);
            builder.AddAttribute(108, "Hideable", true);
            builder.AddAttribute(109, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(229, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<PaymentsListDTO>>(230);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Defines the grid columns in display order. Most columns set Sortable and Filterable to
        /// false explicitly, and Date is the only one that is sortable, so SortMode.Multiple has
        /// effect only on that column.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TemplateColumn<PaymentsListDTO>>(110);
            builder.AddAttribute(111, "Title", "Amount");
            builder.AddAttribute(112, "Sortable", (bool?)false);
            builder.AddAttribute(113, "Filterable", (bool?)false);
            builder.AddAttribute(114, "CellTemplate", (RenderFragment<CellContext<PaymentsListDTO>>)(context => cell =>
            {
                cell.OpenComponent<MudText>(115);
                cell.AddAttribute(116, "Class", "mud-td-column-bold");
                cell.AddAttribute(117, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddMarkupContent(118, "₹ ");
                    // Uses the same "#.##" formatting as the summary cards, so an amount of 0
                    // shows only "₹ ".
                    text.AddContent(119, context.Item.Amount.ToString("#.##"));
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<PaymentsListDTO>>(121);
            builder.AddAttribute(122, "Title", "Status");
            builder.AddAttribute(123, "Sortable", (bool?)false);
            builder.AddAttribute(124, "Filterable", (bool?)false);
            builder.AddAttribute(125, "CellTemplate", (RenderFragment<CellContext<PaymentsListDTO>>)(context => cell =>
            {
                // Only the exact text "PAY OUT" gets the cancelled styling. Any other status,
                // including null, falls to the paid styling and prints its raw value.
                if (context.Item.PayInOutStatus == "PAY OUT")
                {
                    cell.OpenElement(126, "div");
                    cell.AddAttribute(127, "class", "d-inline pa-2 mud-column-status-cancelled");
                    cell.AddContent(128, context.Item.PayInOutStatus);
                    cell.CloseElement();
                }
                else
                {
                    cell.OpenElement(129, "div");
                    cell.AddAttribute(130, "class", "d-inline pa-2 mud-column-status-paid");
                    cell.AddContent(131, context.Item.PayInOutStatus);
                    cell.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<PaymentsListDTO>>(133);
            builder.AddAttribute(134, "Title", "Mode");
            builder.AddAttribute(135, "Sortable", (bool?)false);
            builder.AddAttribute(136, "Filterable", (bool?)false);
            builder.AddAttribute(137, "CellTemplate", (RenderFragment<CellContext<PaymentsListDTO>>)(context => cell =>
            {
                cell.OpenElement(138, "div");
                cell.AddAttribute(139, "class", "d-inline pa-2 mud-column-status-paid");
                cell.AddContent(140, context.Item.PaymentMode);
                cell.CloseElement();
            }));
            builder.CloseComponent();

            // DraftCode is also one of the three fields the quick filter searches.
            builder.OpenComponent<PropertyColumn<PaymentsListDTO, string>>(142);
            builder.AddAttribute(143, "Property", (System.Linq.Expressions.Expression<Func<PaymentsListDTO, string>>)(x => x.DraftCode));
            builder.AddAttribute(144, "Title", "Payment#");
            builder.AddAttribute(145, "Sortable", (bool?)false);
            builder.AddAttribute(146, "Filterable", (bool?)false);
            builder.CloseComponent();

            // Displayed as, for example, "05 Mar 2024"; sorting uses the DateTime value, not the
            // formatted text.
            builder.OpenComponent<PropertyColumn<PaymentsListDTO, DateTime>>(148);
            builder.AddAttribute(149, "Property", (System.Linq.Expressions.Expression<Func<PaymentsListDTO, DateTime>>)(x => x.PaymentDate));
            builder.AddAttribute(150, "Title", "Date");
            builder.AddAttribute(151, "Format", "dd MMM yyyy");
            builder.AddAttribute(152, "Sortable", (bool?)true);
            builder.AddAttribute(153, "Filterable", (bool?)false);
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<PaymentsListDTO>>(155);
            builder.AddAttribute(156, "Title", "Customer/Vendor");
            builder.AddAttribute(157, "Sortable", (bool?)false);
            builder.AddAttribute(158, "Filterable", (bool?)false);
            builder.AddAttribute(159, "CellTemplate", (RenderFragment<CellContext<PaymentsListDTO>>)(context => cell =>
            {
                // Each name line appears only when that name is non-null. A row with both names
                // shows both lines, separated by the spacer, which is always emitted.
                if (context.Item.CustomerName != null)
                {
                    cell.OpenComponent<MudText>(160);
                    cell.AddAttribute(161, "Style", "font-size: small;");
                    cell.AddAttribute(162, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(163, "Customer : ");
                        text.AddContent(164, context.Item.CustomerName);
                    }));
                    cell.CloseComponent();
                }
                cell.OpenComponent<MudSpacer>(165);
                cell.CloseComponent();
                if (context.Item.VendorName != null)
                {
                    cell.OpenComponent<MudText>(166);
                    cell.AddAttribute(167, "Style", "font-size:small;");
                    cell.AddAttribute(168, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(169, "Vendor : ");
                        text.AddContent(170, context.Item.VendorName);
                    }));
                    cell.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<PaymentsListDTO>>(172);
            builder.AddAttribute(173, "Title", "Description");
            builder.AddAttribute(174, "Sortable", (bool?)false);
            builder.AddAttribute(175, "Filterable", (bool?)false);
            builder.AddAttribute(176, "CellTemplate", (RenderFragment<CellContext<PaymentsListDTO>>)(context => cell =>
            {
                // The expense line needs ExDraftCode. If ExpenseDate is null, the null-conditional
                // yields null and nothing is printed after " / ".
                if (context.Item.ExDraftCode != null)
                {
                    cell.OpenComponent<MudText>(177);
                    cell.AddAttribute(178, "Style", "font-size: small;");
                    cell.AddAttribute(179, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(180, "Exepenses : ");
                        text.AddContent(181, context.Item.ExDraftCode);
                        text.AddContent(182, " / ");
                        text.AddContent(183, context.Item.ExpenseDate?.ToString("dd-MMM-yyyy"));
                    }));
                    cell.CloseComponent();
                }
                // The created-date line is emitted only inside the Notes branch, so rows without
                // notes show no creation date. CreatedAt uses a 12-hour clock, for example
                // "05-Mar-2024 03:07 PM".
                if (context.Item.Notes != null)
                {
                    cell.OpenComponent<MudText>(184);
                    cell.AddAttribute(185, "Style", "font-size: small;");
                    cell.AddAttribute(186, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(187, "Notes : ");
                        text.AddContent(188, context.Item.Notes);
                    }));
                    cell.CloseComponent();
                    cell.OpenComponent<MudSpacer>(190);
                    cell.CloseComponent();
                    cell.OpenComponent<MudText>(192);
                    cell.AddAttribute(193, "Style", "font-size: small;");
                    cell.AddAttribute(194, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(195, "Created Date : ");
                        text.AddContent(196, context.Item.CreatedAt?.ToString("dd-MMM-yyyy hh:mm tt"));
                    }));
                    cell.CloseComponent();
                }
            }));
            builder.CloseComponent();

            // The Actions column overrides its header to center the label, and its cell holds the
            // per-row edit and delete buttons.
            builder.OpenComponent<TemplateColumn<PaymentsListDTO>>(198);
            builder.AddAttribute(199, "Title", "Actions");
            builder.AddAttribute(200, "Sortable", (bool?)false);
            builder.AddAttribute(201, "HeaderTemplate", (RenderFragment<HeaderContext<PaymentsListDTO>>)(context => header =>
            {
                header.OpenComponent<MudStack>(202);
                header.AddAttribute(203, "Class", "mx-auto");
                header.AddAttribute(204, "ChildContent", (RenderFragment)(stack => stack.AddMarkupContent(205, "Actions")));
                header.CloseComponent();
            }));
            builder.AddAttribute(206, "CellTemplate", (RenderFragment<CellContext<PaymentsListDTO>>)(context => cell =>
            {
                cell.OpenComponent<MudStack>(207);
                cell.AddAttribute(208, "ChildContent", (RenderFragment)(outer =>
                {
                    outer.OpenComponent<MudStack>(209);
                    outer.AddAttribute(210, "Class", "mx-auto");
                    outer.AddAttribute(211, "Row", true);
                    outer.AddAttribute(212, "ChildContent", (RenderFragment)(stack =>
                    {
                        // Each button is rendered only when its permission flag is set, so a user
                        // with neither flag sees an empty cell.
                        if (rolePermission.PaymentEdit)
                        {
                            stack.OpenComponent<MudIconButton>(213);
                            stack.AddAttribute(214, "Size", Size.Small);
                            stack.AddAttribute(215, "Variant", Variant.Filled);
                            stack.AddAttribute(216, "Color", Color.Success);
                            stack.AddAttribute(217, "DropShadow", false);
                            stack.AddAttribute(218, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>");
                            // The lambda captures this row's context.Item, so the handler acts on
                            // the row that was clicked, even after sorting or paging.
                            stack.AddAttribute(219, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                            stack.AddAttribute(220, "Class", "my-auto");
                            stack.CloseComponent();
                        }
                        if (rolePermission.PaymentDelete)
                        {
                            stack.OpenComponent<MudIconButton>(221);
                            stack.AddAttribute(222, "Size", Size.Small);
                            stack.AddAttribute(223, "Variant", Variant.Filled);
                            stack.AddAttribute(224, "Color", Color.Error);
                            stack.AddAttribute(225, "DropShadow", false);
                            stack.AddAttribute(226, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>");
                            stack.AddAttribute(227, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                            stack.AddAttribute(228, "Class", "my-auto");
                            stack.CloseComponent();
                        }
                    }));
                    outer.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens the AddPayment dialog for a new payment and, if the dialog returns data, posts it,
        /// reloads the list and shows a success message. Cancelling gives null Data and does
        /// nothing.
        /// </summary>
        private async Task CreateAsync()
        {

            long? Id;

            // A null or empty route id means the page is not scoped to a customer.
            if (string.IsNullOrEmpty(id))
            {

                Id = null;

            }
            else
            {
                Id = Convert.ToInt64(id);
            }

            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            // On a customer-scoped page the dialog model is preset to that customer, with the
            // customer and customer-or-vendor choices locked. Otherwise it starts empty.
            if (Id != null)
                parameters.Add("model", new PaymentInOutDTO
                {
                    CustomerId = Id,
                    CustomerOrVendor = "Customer",
                    CustomerDisable=true,
                    CustomerOrVendorDisable=true
                });
            else
                parameters.Add("model", new PaymentInOutDTO
                {

                });
            // Awaiting Result suspends until the dialog closes.
            var dialog = _dialogService.Show<AddPayment>("Create", parameters);
            var result = await dialog.Result;
            // The order matters: the post completes before LoadData re-fetches, so the reloaded
            // list and totals include the new payment before the message appears.
            if (result.Data != null)
            {
                // The "as" cast gives null if the dialog returns data of another type, and that
                // null is what gets posted.
                await httpContext.PostItem<PaymentInOutDTO>(result.Data as PaymentInOutDTO, "api/Payments/AddAsync");
                await LoadData(id);
                snackbar.Add("Create Payment Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Mirrors CreateAsync, but passes only the selected row's Id as PaymentsId (plus the
        /// customer lock when scoped). No other field of the row is handed to the dialog here.
        /// </summary>
        public async Task UpdateAsync(PaymentsListDTO m)
        {
            long? Id;
            if(string.IsNullOrEmpty(id))
            {
                Id=null;
            }
            else
            {
                Id=Convert.ToInt64(id);
            }
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            // The customer scoping follows the page's route id, not the row's own customer, so on
            // a customer page the edit form is locked to that customer.
            if (Id!=null)
                parameters.Add("model", new PaymentInOutDTO {
                    CustomerId = Id,
                    CustomerOrVendor = "Customer",
                    CustomerDisable = true,
                    CustomerOrVendorDisable = true,
                    PaymentsId=m.Id });
            else
                parameters.Add("model", new PaymentInOutDTO { PaymentsId = m.Id });
            var dialog = _dialogService.Show<AddPayment>("Update", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                // Changes go to a separate UpdateAsync endpoint, and the list is then reloaded
                // with the same route id so the scope and status filter are kept.
                await httpContext.PostItem<PaymentInOutDTO>(result.Data as PaymentInOutDTO, "api/Payments/UpdateAsync");
                await LoadData(id);
                snackbar.Add("Update Payment Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Asks for confirmation before removing the row's payment through the API, then reloads.
        /// </summary>
        private async Task DeleteAsync(PaymentsListDTO m)
        {
            bool? result = await _dialogService.ShowMessageBox(
                "Delete Confirmation",
                "Deleting can not be undone!",
                yesText: "Delete!", cancelText: "Cancel");
            // ShowMessageBox returns true for the yes button and null when cancelled or dismissed,
            // so "?? false" treats anything but an explicit confirm as no.
            if (result ?? false)
            {

                // The placeholder is filled with the row Id, so Id 17 calls
                // "api/Payments/DeleteAsync/17".
                await httpContext.DeleteItem("api/Payments/DeleteAsync/{id}".Replace("{id}", m.Id.ToString()));
                await LoadData(id);
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }

        private string _searchString;
        private int _searchInt;
        private bool _sortNameByLength;
        /// <summary>
        /// A blank or whitespace search keeps every row. Otherwise a row matches when the vendor
        /// name, customer name or draft code contains the text, ignoring case. Null fields count as
        /// empty, so they never match a non-empty search. For example, "abc" matches a customer
        /// named "ABC Traders".
        /// </summary>
        private Func<PaymentsListDTO, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if ((x.VendorName ?? "").Contains(_searchString, StringComparison.InvariantCultureIgnoreCase))
                return true;

            if ((x.CustomerName ?? "").Contains(_searchString, StringComparison.InvariantCultureIgnoreCase))
                return true;

            if ((x.DraftCode ?? "").Contains(_searchString, StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        };

        /// <summary>
        /// Runs once per component instance before the first OnParametersSetAsync, so permissions
        /// and settings are in place before the first list load completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
        }

        /// <summary>
        /// Runs after initialization and again whenever route parameters change, so moving between
        /// "/payments" and a customer route reloads the list for the new id.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadData(id);
        }

        /// <summary>
        /// Builds the list URL from the id and filterToggle, fetches the rows, and recomputes the
        /// per-mode summary. The optional id parameter hides the field, and callers pass the field
        /// in explicitly.
        /// </summary>
        protected async Task LoadData(string id = null)
        {
            string ApiUrl;
            // Examples: no id with filter "10" gives "api/Payments/GetListAsync". Id "42" with
            // filter "1" gives "api/Payments/Customer/GetListAsync/42/1".
            if(string.IsNullOrEmpty(id))
            {
                ApiUrl = "api/Payments/GetListAsync";
            }
            else
            {
                ApiUrl = "api/Payments/Customer/GetListAsync/{id}";
            }
            // The "{type}" segment is added only for a specific status, and the Replace calls
            // below fill both placeholders. When there is no id, no "{id}" placeholder is present,
            // so replacing it has no effect.
            if (filterToggle != "10")
            {
                ApiUrl += "/{type}";
            }
            var MasterDts = await httpContext
               .GetListItems<PaymentsListDTO>(ApiUrl.Replace("{id}",id).Replace("{type}", filterToggle));

		     // The JSON round trip makes Elements a newly deserialized sequence of PaymentsListDTO
		     // objects. If the fetch yields null, the JSON is "null", Elements becomes null, and
		     // the grid falls back to the loading indicator.
		     String tableJson = JsonConvert.SerializeObject(MasterDts);
            Elements = JsonConvert.DeserializeObject<IEnumerable<PaymentsListDTO>>(tableJson);

            // Groups the rows by PaymentMode, with a null mode forming its own group, and nets
            // each group as the PAY IN sum minus the PAY OUT sum. Rows with any other status are
            // ignored. For example, Cash rows of 500 PAY IN, 200 PAY IN and 300 PAY OUT give Cash
            // = 400. Groups are ordered by mode name in descending order. The query is deferred
            // and runs when RenderSummary enumerates it.
            PaymentDisplays = Elements?.GroupBy(p => p.PaymentMode)
            .Select(g => new PaymentDisplay
            {
                PaymentType = g.Key,
                Amount = g.Where(x => x.PayInOutStatus == "PAY IN").Select(x => x.Amount).Sum() - g.Where(x => x.PayInOutStatus == "PAY OUT").Select(x => x.Amount).Sum()
            })
            .OrderByDescending(x => x.PaymentType);
        }


        /// <summary>
        /// Records a row click as a text entry, with the row index and the item serialized through
        /// System.Text.Json, at the front of _events.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<MeterialMaster> args)
        {
            _events.Insert(0, "Event = RowClick, Index = " + args.RowIndex + ", Data = " + System.Text.Json.JsonSerializer.Serialize(args.Item));
        }

        /// <summary>
        /// Records the current selection, serialized as a whole, at the front of _events.
        /// </summary>
        private void SelectedItemsChanged(HashSet<MeterialMaster> items)
        {
            _events.Insert(0, "Event = SelectedItemsChanged, Data = " + System.Text.Json.JsonSerializer.Serialize(items));
        }

        /// <summary>
        /// Runs when a new status is picked: it stores the code, reloads with the current route id
        /// so the customer scope is kept, and then re-renders.
        /// </summary>
        public async void ValueChanged(string value)
        {
            filterToggle = value;
            await LoadData(id);

            // Needed because the event callback's own re-render fires once this method yields at
            // the await, before Elements and PaymentDisplays hold the newly filtered data.
            StateHasChanged();
        }
    }
}
