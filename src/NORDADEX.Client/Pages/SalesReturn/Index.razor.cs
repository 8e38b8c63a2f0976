/*
 * Lists sales returns in a searchable, paged data grid that is built by hand in BuildRenderTree,
 * with payment, edit, delete and report actions on each row. On initialization the page shows an
 * overlay, fetches settings and then the list into Elements, and hides the overlay again. The grid
 * filters Elements on the client through _quickFilter, which reads the search box text. The
 * payment action fills MaterialDto from the row and sets openv3, so the next render adds a
 * temporary drawer that hosts AddPayment with the settings and that DTO. Add and edit navigate
 * away, delete confirms, calls the API and reloads, and report opens the returned file through a
 * JavaScript function.
 */
using System.Net.NetworkInformation;
using System.Linq.Expressions;
using MudBlazor;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Enum;
using NORDADEX.Shared.Models;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;

namespace NORDADEX.Client.Pages.SalesReturn
{
    /// <summary>
    /// Authorize requires an authorized user before the page renders, and the page is reached at
    /// the given route.
    /// </summary>
    [Authorize]
    [Route("/sales/salesreturn/index")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Replaced by the settings fetched in OnInitializedAsync and handed to AddPayment each
        /// time the payment drawer renders.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Starts as an empty list, not null, so the grid renders with no rows before data arrives.
        /// Only a null assigned by LoadData switches the panel to the loading indicator.
        /// </summary>
        private IEnumerable<SalesReturnListDTO> Elements = new List<SalesReturnListDTO>();
        private List<string> _events = new List<string>();

        /// <summary>
        /// Passed to BlazePage as an array on every render. The icon values are raw SVG markup
        /// strings.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Sales", href: "#", icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
            new BreadcrumbItem("Sales", href: "#", icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>")
        };

        bool open = false;
        bool openv2 = false;
        bool openv3 = false;
        Anchor anchor;
        Anchor anchorv2;
        /// <summary>
        /// anchorv3, width and height size and place the payment drawer, and only OpenDrawerv3 sets
        /// them.
        /// </summary>
        Anchor anchorv3;
        string width;
        string height;
        /// <summary>
        /// Bound to the search input and read by _quickFilter each time the grid filters its rows.
        /// </summary>
        string _searchString;
        private bool _sortNameByLength;
        private HubConnection? hubConnection;
        /// <summary>
        /// The payment being prepared for the drawer. AddPayment rebuilds it from the chosen row on
        /// every call.
        /// </summary>
        NORDADEX.Shared.DTO.SalesReturnDTO MaterialDto { get; set; }

        /// <summary>
        /// Each sequence number is fixed to its place in the code so the renderer can match frames
        /// between renders. New content needs its own unused number, and reusing or shuffling
        /// numbers weakens diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The drawer is in the tree only while openv3 is true. Closing it raises OpenChanged,
            // which sets openv3 to false, and because the callback targets this component the
            // re-render drops the drawer.
            if (openv3)
            {
                builder.OpenComponent<MudDrawer>(0);
                builder.AddAttribute(1, "Style", "background-color:white");
                builder.AddAttribute(2, "Width", width);
                builder.AddAttribute(3, "Height", height);
                builder.AddAttribute(4, "Anchor", anchorv3);
                builder.AddAttribute(5, "Elevation", 1);
                builder.AddAttribute(6, "Variant", DrawerVariant.Temporary);
                builder.AddAttribute(7, "Open", openv3);
                builder.AddAttribute(8, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => { openv3 = value; }));
                // AddPayment gets the current settingsViewModel and MaterialDto on each render of
                // the drawer.
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(drawer =>
                {
                    drawer.OpenComponent<AddPayment>(10);
                    drawer.AddAttribute(11, "settingsViewModel", settingsViewModel);
                    drawer.AddAttribute(12, "model", MaterialDto);
                    drawer.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<BlazePage>(13);
            builder.AddAttribute(14, "Title", "Sales Return");
            builder.AddAttribute(15, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MudGrid>(17);
                page.AddAttribute(18, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(19);
                    grid.AddAttribute(20, "sm", 12);
                    grid.AddAttribute(21, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<BlazePanel>(22);
                        // The count is taken from the whole of Elements, not from the
                        // quick-filtered rows, and a null list shows 0.
                        item.AddAttribute(23, "Title", $"Sales Return ({Elements?.Count() ?? 0})");
                        item.AddAttribute(24, "PanelActionsSpacing", 4);
                        item.AddAttribute(25, "PanelActionsTemplate", (RenderFragment)(actions =>
                        {
                            actions.OpenComponent<MudInput<string>>(26);
                            // Immediate raises ValueChanged on every keystroke. Because the
                            // callback targets this component, each keystroke re-renders the page
                            // and the grid filters again.
                            actions.AddAttribute(27, "Immediate", true);
                            actions.AddAttribute(28, "Variant", Variant.Outlined);
                            actions.AddAttribute(29, "Placeholder", "Type to search");
                            actions.AddAttribute(30, "Margin", Margin.Dense);
                            actions.AddAttribute(31, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                            actions.AddAttribute(32, "Value", _searchString);
                            actions.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchString = value; }));
                            actions.CloseComponent();

                            actions.OpenComponent<BlazeButton>(34);
                            actions.AddAttribute(35, "Color", Color.Info);
                            actions.AddAttribute(36, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
                            // The Add button runs CreateSalesAsync, which only navigates to the
                            // create page.
                            actions.AddAttribute(37, "OnClick", EventCallback.Factory.Create(this, new Func<Task>(CreateSalesAsync)));
                            actions.AddAttribute(38, "Text", "Add");
                            actions.CloseComponent();
                        }));
                        item.AddAttribute(39, "ChildContent", (RenderFragment)(panel =>
                        {
                            // While Elements is null, a spinner with "Loading Data" is shown, and
                            // the return ends this fragment so no grid is built.
                            if (Elements == null)
                            {
                                panel.OpenComponent<MudStack>(40);
                                panel.AddAttribute(41, "Class", "flex mx-auto opacity-60");
                                panel.AddAttribute(42, "Row", true);
                                panel.AddAttribute(43, "ChildContent", (RenderFragment)(loading =>
                                {
                                    loading.AddMarkupContent(44, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                                    loading.OpenComponent<MudText>(45);
                                    loading.AddAttribute(46, "Class", "my-auto");
                                    loading.AddAttribute(47, "ChildContent", (RenderFragment)(text => text.AddContent(48, "Loading Data")));
                                    loading.CloseComponent();
                                }));
                                panel.CloseComponent();
                                return;
                            }

                            panel.OpenComponent<MudDataGrid<SalesReturnListDTO>>(49);
                            panel.AddAttribute(50, "Elevation", 0);
                            panel.AddAttribute(51, "Items", Elements);
                            panel.AddAttribute(52, "Filterable", false);
                            // The grid keeps only the rows for which _quickFilter returns true.
                            // The filter reads _searchString at the time the grid calls it.
                            panel.AddAttribute(53, "QuickFilter", _quickFilter);
                            panel.AddAttribute(54, "SortMode", SortMode.Multiple);
                            panel.AddAttribute(55, "Groupable", false);
                            panel.AddAttribute(56, "Hover", true);
                            panel.AddAttribute(57, "Columns", (RenderFragment)(columns =>
                            {
                                columns.OpenComponent<TemplateColumn<SalesReturnListDTO>>(58);
                                columns.AddAttribute(59, "Title", "Amount");
                                columns.AddAttribute(60, "Sortable", (bool?)false);
                                columns.AddAttribute(61, "Filterable", (bool?)false);
                                columns.AddAttribute(62, "CellTemplate", (RenderFragment<CellContext<SalesReturnListDTO>>)(context => cell =>
                                {
                                    // A zero TotalAmount leaves the cell empty. Otherwise the
                                    // total is shown right-aligned in bold, with the amount paid
                                    // in italics below it. For example, TotalAmount 500 and
                                    // AmountPaid 200 show "₹ 500" over "Payments: ₹ 200".
                                    if (context.Item.TotalAmount != 0)
                                    {
                                        cell.OpenComponent<MudText>(63);
                                        cell.AddAttribute(64, "Style", "text-align:end");
                                        cell.AddAttribute(65, "Class", "mud-td-column-bold");
                                        cell.AddAttribute(66, "ChildContent", (RenderFragment)(amount =>
                                        {
                                            amount.AddMarkupContent(67, "₹&nbsp;");
                                            amount.AddContent(68, context.Item.TotalAmount);
                                        }));
                                        cell.CloseComponent();
                                        cell.OpenComponent<MudSpacer>(69);
                                        cell.CloseComponent();
                                        cell.OpenElement(70, "p");
                                        cell.AddAttribute(71, "style", "text-align:end;font-style: italic");
                                        cell.AddMarkupContent(72, "Payments:&nbsp;₹&nbsp;");
                                        cell.AddContent(73, context.Item.AmountPaid);
                                        cell.CloseElement();
                                    }
                                }));
                                columns.CloseComponent();

                                columns.OpenComponent<TemplateColumn<SalesReturnListDTO>>(74);
                                columns.AddAttribute(75, "Title", "Status");
                                columns.AddAttribute(76, "Sortable", (bool?)false);
                                columns.AddAttribute(77, "Filterable", (bool?)false);
                                columns.AddAttribute(78, "CellTemplate", (RenderFragment<CellContext<SalesReturnListDTO>>)(context => cell =>
                                {
                                    // Only these four statuses produce a badge, and any other
                                    // value leaves the cell blank. Partial Paid reuses the pending
                                    // style class, so it looks like Pending but has its own text.
                                    if (context.Item.PaymentStatus == PaymentStatusEnum.Pending)
                                        cell.AddMarkupContent(79, "<div class=\"d-inline pa-2 mud-column-status-pending\">Pending</div>");
                                    else if (context.Item.PaymentStatus == PaymentStatusEnum.Paid)
                                        cell.AddMarkupContent(80, "<div class=\"d-inline pa-2 mud-column-status-paid\">Paid</div>");
                                    else if (context.Item.PaymentStatus == PaymentStatusEnum.Cancelled)
                                        cell.AddMarkupContent(81, "<div class=\"d-inline pa-2 mud-column-status-cancelled\">Cancelled</div>");
                                    else if (context.Item.PaymentStatus == PaymentStatusEnum.PartialPaid)
                                        cell.AddMarkupContent(82, "<div class=\"d-inline pa-2 mud-column-status-pending\">Partial Paid</div>");
                                }));
                                columns.CloseComponent();

                                columns.OpenComponent<PropertyColumn<SalesReturnListDTO, string>>(83);
                                columns.AddAttribute(84, "Property", (Expression<Func<SalesReturnListDTO, string>>)(x => x.InvoiceNo));
                                columns.AddAttribute(85, "Title", "No");
                                columns.AddAttribute(86, "Sortable", (bool?)false);
                                columns.AddAttribute(87, "Filterable", (bool?)false);
                                columns.AddAttribute(88, "ChildContent", (RenderFragment)(content => content.AddContent(89, "#")));
                                columns.CloseComponent();

                                columns.OpenComponent<TemplateColumn<SalesReturnListDTO>>(90);
                                columns.AddAttribute(91, "Title", "Return Date");
                                columns.AddAttribute(92, "Sortable", (bool?)false);
                                columns.AddAttribute(93, "Filterable", (bool?)false);
                                columns.AddAttribute(94, "CellTemplate", (RenderFragment<CellContext<SalesReturnListDTO>>)(context => cell =>
                                {
                                    cell.OpenElement(95, "p");
                                    cell.AddAttribute(96, "style", "font-weight:400;font-size:14px;");
                                    // SalesDate is nullable, and when it is null both lines render
                                    // empty. The first line shows day-month-year and the second
                                    // shows a 12-hour time with an AM/PM marker.
                                    cell.AddContent(97, context.Item.SalesDate?.ToString("dd-MM-yyyy"));
                                    cell.CloseElement();
                                    cell.OpenComponent<MudSpacer>(98);
                                    cell.CloseComponent();
                                    cell.OpenElement(99, "p");
                                    cell.AddAttribute(100, "style", "font-style: italic");
                                    cell.AddContent(101, context.Item.SalesDate?.ToString("hh:mm tt"));
                                    cell.CloseElement();
                                }));
                                columns.CloseComponent();

                                columns.OpenComponent<TemplateColumn<SalesReturnListDTO>>(102);
                                columns.AddAttribute(103, "Title", "Customer/Site");
                                columns.AddAttribute(104, "Sortable", (bool?)false);
                                columns.AddAttribute(105, "Filterable", (bool?)false);
                                columns.AddAttribute(106, "CellTemplate", (RenderFragment<CellContext<SalesReturnListDTO>>)(context => cell =>
                                {
                                    cell.OpenElement(107, "p");
                                    cell.AddAttribute(108, "style", "font-weight:400;font-size:14px;");
                                    // The customer name is shown on top and the contact number in
                                    // italics below it.
                                    cell.AddContent(109, context.Item.CustomerName);
                                    cell.CloseElement();
                                    cell.OpenComponent<MudSpacer>(110);
                                    cell.CloseComponent();
                                    cell.OpenElement(111, "p");
                                    cell.AddAttribute(112, "style", "font-style: italic");
                                    cell.AddContent(113, context.Item.ContactNumber);
                                    cell.CloseElement();
                                }));
                                columns.CloseComponent();

                                columns.OpenComponent<TemplateColumn<SalesReturnListDTO>>(114);
                                columns.AddAttribute(115, "Title", "Actions");
                                columns.AddAttribute(116, "Sortable", (bool?)false);
                                // The header template centers the "Actions" title over the button
                                // row.
                                columns.AddAttribute(117, "HeaderTemplate", (RenderFragment<HeaderContext<SalesReturnListDTO>>)(context => header =>
                                {
                                    header.OpenComponent<MudStack>(118);
                                    header.AddAttribute(119, "Class", "mx-auto");
                                    header.AddAttribute(120, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(121, "Actions")));
                                    header.CloseComponent();
                                }));
                                columns.AddAttribute(122, "CellTemplate", (RenderFragment<CellContext<SalesReturnListDTO>>)(context => cell =>
                                {
                                    cell.OpenComponent<MudStack>(123);
                                    cell.AddAttribute(124, "ChildContent", (RenderFragment)(outer =>
                                    {
                                        outer.OpenComponent<MudStack>(125);
                                        outer.AddAttribute(126, "Class", "mx-auto");
                                        outer.AddAttribute(127, "Row", true);
                                        outer.AddAttribute(128, "ChildContent", (RenderFragment)(buttons =>
                                        {
                                            // The payment button appears only when the row is
                                            // Pending or PartialPaid and also has IsInvoice set.
                                            // Every other row gets just the edit, delete and
                                            // report buttons.
                                            if (context.Item.PaymentStatus == PaymentStatusEnum.Pending || context.Item.PaymentStatus == PaymentStatusEnum.PartialPaid)
                                            {
                                                if (context.Item.IsInvoice)
                                                {
                                                    buttons.OpenComponent<MudIconButton>(129);
                                                    buttons.AddAttribute(130, "Size", Size.Small);
                                                    buttons.AddAttribute(131, "Variant", Variant.Filled);
                                                    buttons.AddAttribute(132, "Color", Color.Warning);
                                                    buttons.AddAttribute(133, "DropShadow", false);
                                                    buttons.AddAttribute(134, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>");
                                                    // Each lambda captures its own context.Item, so
                                                    // every button acts on the row it is drawn in.
                                                    buttons.AddAttribute(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddPayment(context.Item)));
                                                    buttons.AddAttribute(136, "Class", "my-auto");
                                                    buttons.CloseComponent();
                                                }
                                            }

                                            buttons.OpenComponent<MudIconButton>(137);
                                            // Edit navigates to the edit page for this row's Id.
                                            buttons.AddAttribute(138, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateSalesAsync(context.Item)));
                                            buttons.AddAttribute(139, "Size", Size.Small);
                                            buttons.AddAttribute(140, "Color", Color.Success);
                                            buttons.AddAttribute(141, "Variant", Variant.Filled);
                                            buttons.AddAttribute(142, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                                            buttons.AddAttribute(143, "DropShadow", false);
                                            buttons.AddAttribute(144, "Class", "my-auto");
                                            buttons.CloseComponent();

                                            buttons.OpenComponent<MudIconButton>(145);
                                            // Delete asks for confirmation before anything is sent
                                            // to the server.
                                            buttons.AddAttribute(146, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                                            buttons.AddAttribute(147, "Size", Size.Small);
                                            buttons.AddAttribute(148, "Color", Color.Error);
                                            buttons.AddAttribute(149, "Variant", Variant.Filled);
                                            buttons.AddAttribute(150, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                                            buttons.AddAttribute(151, "DropShadow", false);
                                            buttons.AddAttribute(152, "Class", "my-auto");
                                            buttons.CloseComponent();

                                            buttons.OpenComponent<MudIconButton>(153);
                                            // Report fetches the row's document and opens it
                                            // through JavaScript, with the overlay shown while the
                                            // request runs.
                                            buttons.AddAttribute(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReportAsync(context.Item)));
                                            buttons.AddAttribute(155, "Size", Size.Small);
                                            buttons.AddAttribute(156, "Variant", Variant.Filled);
                                            buttons.AddAttribute(157, "Color", Color.Success);
                                            buttons.AddAttribute(158, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>");
                                            buttons.AddAttribute(159, "Title", "DC");
                                            buttons.CloseComponent();
                                        }));
                                        outer.CloseComponent();
                                    }));
                                    cell.CloseComponent();
                                }));
                                columns.CloseComponent();
                            }));
                            // Places a MudBlazor data grid pager below the rows.
                            panel.AddAttribute(160, "PagerContent", (RenderFragment)(pager =>
                            {
                                pager.OpenComponent<MudDataGridPager<SalesReturnListDTO>>(161);
                                pager.CloseComponent();
                            }));
                            panel.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();

            // Covers the page with a dark overlay and a spinner while isVisible is true.
            // OnInitializedAsync and ReportAsync set isVisible around their requests.
            builder.OpenComponent<MudOverlay>(162);
            builder.AddAttribute(163, "Visible", isVisible);
            builder.AddAttribute(164, "DarkBackground", true);
            builder.AddAttribute(165, "Absolute", true);
            builder.AddAttribute(166, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(167);
                overlay.AddAttribute(168, "Color", Color.Secondary);
                overlay.AddAttribute(169, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Asks for confirmation, then deletes the sales return on the server and reloads the whole
        /// list.
        /// </summary>
        private async Task DeleteAsync(SalesReturnListDTO e)
        {
            var result = await _dialogService.ShowMessageBox
            (
                "Delete Confirmation",
                "Deleting can not be undone!",
                yesText: "Delete!",
                cancelText: "Cancel"
            );
            // The dialog result is a nullable bool, and GetValueOrDefault maps null to false, so
            // only the Delete button goes on to the API call.
            if (result.GetValueOrDefault())
            {
                await httpContext.DeleteItem("api/SalesReturn/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                // The list is fetched again from the server instead of being edited in place. The
                // re-render that follows the click callback shows the new rows.
                await LoadData();
                snackbar.Add($"Record Deleted", Severity.Success);
            }
        }

        public async Task UpdateCustomerSiteAsync(CustomerDetail e)
        {

        }

        /// <summary>
        /// With a blank or whitespace search, every row passes. Otherwise a row passes when its
        /// CustomerName contains the search text in any letter case, so "abc" matches a customer
        /// named "ABC Traders".
        /// </summary>
        private Func<SalesReturnListDTO, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.CustomerName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };

        /// <summary>
        /// Builds a new payment DTO from the clicked row and opens the drawer at the end edge, so
        /// the next render shows AddPayment for that sales return.
        /// </summary>
        public async Task AddPayment(SalesReturnListDTO m)
        {
            openv3 = true;

            // The row's Id becomes SalesReturnDetailId and its SalesDate becomes DueDate. The
            // totals are copied unchanged.
            MaterialDto = new SalesReturnDTO
            {
                SalesReturnDetailId = m.Id,
                DueDate = m.SalesDate,
                TotalAmount = m.TotalAmount,
                AmountPayable = m.AmountPayable,
                PaymentMethodDTO = new PaymentMethodDTO { PaymentDate = DateTime.Now.Date }
            };

            // OpenDrawerv3 sets openv3 again and gives the drawer half the width and the full
            // height.
            OpenDrawerv3(Anchor.End);

            StateHasChanged();
        }

        /// <summary>
        /// Only Anchor.End sets a size: width 50% and height 100%. Any other anchor keeps the last
        /// width and height, which are null until End has been used once.
        /// </summary>
        private void OpenDrawerv3(Anchor anchor)
        {
            openv3 = true;
            anchorv3 = anchor;

            if (anchor == Anchor.End)
            {
                width = "50%";
                height = "100%";
            }
        }

        /// <summary>
        /// The overlay stays up until both requests finish. Settings are loaded first, then the
        /// list, then the overlay is hidden and the page re-rendered.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Controls the overlay spinner. Only OnInitializedAsync and ReportAsync change it.
        /// </summary>
        public bool isVisible;

        private void CallLoadData()
        {
            Task.Run(async () =>
            {
                await LoadData();
            });
        }

        /// <summary>
        /// Replaces Elements with the fetched list without re-rendering. OnInitializedAsync and
        /// DeleteAsync render after it returns.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<SalesReturnListDTO>("api/SalesReturn/GetListAsync");
        }

        private void RowClicked(DataGridRowClickEventArgs<CustomerDetail> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<CustomerDetail> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }

        /// <summary>
        /// Used by ReportAsync to call the page's jsOpenIntoNewTab function.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// forceLoad is false, so the router moves to the create page on the client without
        /// reloading the app.
        /// </summary>
        private async Task CreateSalesAsync()
        {
            NavigationHelper.NavigateTo("/sales/salesreturn/addorupdate", false);
        }

        public async Task UpdateSalesAsync(SalesReturnListDTO ee)
        {
            // Appends the row Id to the same add-or-update route, which opens the edit page for
            // that return.
            NavigationHelper.NavigateTo("/sales/salesreturn/addorupdate/" + ee.Id.ToString(), false);
        }

        /// <summary>
        /// Shows the overlay while the report file is fetched, then passes it to JavaScript to open
        /// in a new tab.
        /// </summary>
        public async Task ReportAsync(SalesReturnListDTO e)
        {
            isVisible = true;
            var file = await httpContext.GetItem<HttpFileDTO>("api/SalesReturn/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
            // The overlay is hidden and the page re-rendered before the JavaScript call, so the
            // spinner clears as soon as the file arrives.
            isVisible = false;
            StateHasChanged();
            // The file bytes are converted to a Base64 string so they can cross into JavaScript
            // together with the file name.
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", file.FileName, Convert.ToBase64String(file.FileData));
        }

        #region "Services"

        /// <summary>
        /// These injected services are set by the framework before OnInitializedAsync runs, so
        /// every method can use them.
        /// </summary>
        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }


        #endregion
    }
}
