/*
 * Renders the sales list page in code and lets the user filter it, open a payment form, and edit,
 * delete or print a sale. The page is a shell with breadcrumbs, then a panel with a search box and
 * an Add button above a paged data grid, then a loading overlay. On first load it fetches the
 * settings and then the sales list while the overlay is shown. While `Elements` is still null the
 * grid is replaced by a loading row. Each row's buttons go to the add/update page, ask for
 * confirmation then delete and reload, fetch a report file and hand it to a JavaScript function,
 * or open a drawer holding a payment form seeded from that row. The drawer is driven by the shared
 * fields `openv3`, `anchorv3`, `width`, `height` and `MaterialDto`, and the grid filter reads
 * `_searchString`.
 */
#pragma warning disable
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Enum;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Sales.Sales
{
    /// <summary>
    /// The page renders only for an authenticated user, and the route below is the address the Add
    /// and edit buttons' target pages lead back from.
    /// </summary>
    [Authorize]
    [Route("/sales/sales/index")]
    public class Index : ComponentBase
    {
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }        
        /// <summary>
        /// Wrapper used for every server call on this page: GetItem for settings and the report,
        /// GetListItems for the grid, DeleteItem for removal; the type argument sets what the
        /// response becomes.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        /// <summary>
        /// Breadcrumb trail passed to BlazePage; it is copied into a new array on every render, so
        /// changes to this list show up on the next render.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new BreadcrumbItem("Home", href:"#",false, icon:Icons.Material.Filled.Home),
            new BreadcrumbItem("Transaction", href:"#",false, icon:"<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
            new BreadcrumbItem("Sales", href:"#",false, icon:"<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>")
        };

        /// <summary>
        /// Starts as an empty instance and is replaced by the server's settings in
        /// OnInitializedAsync; the same object is handed to the payment form in the drawer.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        //Value
        private IEnumerable<SalesListDTO> Elements = new List<SalesListDTO>();
        /// <summary>
        /// Event log filled by RowClicked and SelectedItemsChanged; entries are inserted at index
        /// 0, so the newest comes first.
        /// </summary>
        private List<string> _events = new();
        private bool open = false;
        private bool openv2 = false;

        /// <summary>
        /// When true the drawer is put in the render tree at all; AddPayment and OpenDrawerv3 set
        /// it, and the drawer's OpenChanged callback clears it when the drawer is dismissed.
        /// </summary>
        private bool openv3 = false;
        private Anchor anchor;
        private Anchor anchorv2;

        /// <summary>
        /// Side of the screen the payment drawer opens on, set by OpenDrawerv3.
        /// </summary>
        private Anchor anchorv3;

        /// <summary>
        /// Drawer size strings; they are assigned only when the drawer is anchored at End, so any
        /// other anchor keeps whatever values were last set, or null.
        /// </summary>
        private string width;
        private string height;
        /// <summary>
        /// Bound two-way to the search input and read by _quickFilter on every grid render.
        /// </summary>
        private string _searchString;
        private bool _sortNameByLength;
        private HubConnection hubConnection;
        /// <summary>
        /// Shows the dark overlay with the spinner; it is true during the initial load and while a
        /// report is being fetched.
        /// </summary>
        public bool isVisible;

        /// <summary>
        /// Model for the payment form; AddPayment replaces it with a new SalesDTO each time, so no
        /// values carry over from one row's payment to the next.
        /// </summary>
        private SalesDTO MaterialDto { get; set; } = new SalesDTO();

        /// <summary>
        /// Builds three top-level parts in order: the optional drawer, the page shell and the
        /// overlay. The sequence numbers are fixed literals so the diffing algorithm can match
        /// frames between renders; they must stay unique within each builder and unchanged across
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The drawer is only emitted while openv3 is true, so once it is closed the AddPayment
            // component leaves the tree and its state is dropped.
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
                // Created with this component as receiver, so after the flag is written the page
                // re-renders and the drawer block above disappears.
                builder.AddAttribute(8, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => openv3 = value));
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(drawer =>
                {
                    // Payment form gets the loaded settings and the model AddPayment prepared for
                    // the clicked row.
                    drawer.OpenComponent<AddPayment>(10);
                    drawer.AddAttribute(11, "settingsViewModel", settingsViewModel);
                    drawer.AddAttribute(12, "model", MaterialDto);
                    drawer.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<BlazePage>(13);
            builder.AddAttribute(14, "Title", "Sales");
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
                        // Panel title shows the record count; while Elements is null it shows 0.
                        // For example, a loaded list of 12 sales gives "Sales (12)".
                        item.AddAttribute(23, "Title", $"Sales ({(Elements == null ? 0 : Elements.Count())})");
                        item.AddAttribute(24, "PanelActionsSpacing", 4);
                        // Method groups are cast to RenderFragment so BuildPanelActions and
                        // BuildPanelContent write straight into the panel's slots.
                        item.AddAttribute(25, "PanelActionsTemplate", (RenderFragment)(BuildPanelActions));
                        item.AddAttribute(26, "ChildContent", (RenderFragment)(BuildPanelContent));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();

            // The overlay is always in the tree, and only its Visible value changes, so toggling
            // isVisible and re-rendering is enough to show or hide it.
            builder.OpenComponent<MudOverlay>(27);
            builder.AddAttribute(28, "Visible", isVisible);
            builder.AddAttribute(29, "DarkBackground", true);
            builder.AddAttribute(30, "Absolute", true);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(32);
                overlay.AddAttribute(33, "Color", Color.Secondary);
                overlay.AddAttribute(34, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes the panel header: a search input that drives the grid filter and an Add button
        /// that goes to the create page.
        /// </summary>
        private void BuildPanelActions(RenderTreeBuilder actions)
        {
            actions.OpenComponent<MudInput<string>>(0);
            // Immediate makes ValueChanged fire on each keystroke rather than on blur, so the grid
            // filters while the user types.
            actions.AddAttribute(1, "Immediate", true);
            actions.AddAttribute(2, "Variant", Variant.Outlined);
            actions.AddAttribute(3, "Placeholder", "Type to search");
            actions.AddAttribute(4, "Margin", Margin.Dense);
            actions.AddAttribute(5, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            actions.AddAttribute(6, "Value", _searchString);
            // Through EventCallback the assignment is followed by a re-render, which makes the
            // grid run _quickFilter again with the new text.
            actions.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            actions.CloseComponent();

            actions.OpenComponent<BlazeButton>(8);
            actions.AddAttribute(9, "Color", Color.Info);
            actions.AddAttribute(10, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
            actions.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CreateSalesAsync));
            actions.AddAttribute(12, "Text", "Add");
            actions.CloseComponent();
        }

        /// <summary>
        /// Null Elements means the list has not arrived yet and shows a spinner with "Loading
        /// Data"; an empty list still renders the grid.
        /// </summary>
        private void BuildPanelContent(RenderTreeBuilder content)
        {
            if (Elements == null)
            {
                content.OpenComponent<MudStack>(0);
                content.AddAttribute(1, "Class", "flex mx-auto opacity-60");
                content.AddAttribute(2, "Row", true);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.AddMarkupContent(4, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    stack.OpenComponent<MudText>(5);
                    stack.AddAttribute(6, "Class", "my-auto");
                    stack.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Loading Data")));
                    stack.CloseComponent();
                }));
                content.CloseComponent();
                return;
            }

            content.OpenComponent<MudDataGrid<SalesListDTO>>(10);
            content.AddAttribute(11, "Elevation", 0);
            content.AddAttribute(12, "Items", Elements);
            content.AddAttribute(13, "Filterable", false);
            // The grid calls this predicate once per item; the property builds a new delegate each
            // time it is read, and every delegate reads the current _searchString.
            content.AddAttribute(14, "QuickFilter", _quickFilter);
            // Multiple sort mode is set, but every column below sets Sortable to false, so no
            // header offers sorting.
            content.AddAttribute(15, "SortMode", SortMode.Multiple);
            content.AddAttribute(16, "Groupable", false);
            content.AddAttribute(17, "Hover", true);
            content.AddAttribute(18, "Columns", (RenderFragment)(BuildColumns));
            content.AddAttribute(19, "PagerContent", (RenderFragment)(pager =>
            {
                // Pager with default settings pages through the filtered items.
                pager.OpenComponent<MudDataGridPager<SalesListDTO>>(20);
                pager.CloseComponent();
            }));
            content.CloseComponent();
        }

        /// <summary>
        /// Defines seven columns in order: Amount, Status, No, Sales Date, Due Date, Customer/Site
        /// and Actions.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<TemplateColumn<SalesListDTO>>(0);
            columns.AddAttribute(1, "Title", "Amount");
            columns.AddAttribute(2, "Sortable", (bool?)false);
            columns.AddAttribute(3, "Filterable", (bool?)false);
            // CellTemplate takes the row context and returns the fragment for that cell, so each
            // cell reads its own context.Item.
            columns.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<SalesListDTO>>)(context => cell =>
            {
                // A zero total leaves the cell empty. For example, TotalAmount 1500 with
                // AmountPaid 500 renders "₹ 1500" in bold, right-aligned, then "Payments: ₹ 500"
                // in italics below it.
                if (context.Item.TotalAmount != 0)
                {
                    cell.OpenComponent<MudText>(5);
                    cell.AddAttribute(6, "Style", "text-align:end");
                    cell.AddAttribute(7, "Class", "mud-td-column-bold");
                    cell.AddAttribute(8, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(9, "₹&nbsp;");
                        text.AddContent(10, context.Item.TotalAmount);
                    }));
                    cell.CloseComponent();
                    cell.OpenComponent<MudSpacer>(11);
                    cell.CloseComponent();
                    cell.OpenElement(12, "p");
                    cell.AddAttribute(13, "style", "text-align:end;font-style: italic");
                    cell.AddMarkupContent(14, "Payments:&nbsp;₹&nbsp;");
                    cell.AddContent(15, context.Item.AmountPaid);
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<SalesListDTO>>(20);
            columns.AddAttribute(21, "Title", "Status");
            columns.AddAttribute(22, "Sortable", (bool?)false);
            columns.AddAttribute(23, "Filterable", (bool?)false);
            columns.AddAttribute(24, "CellTemplate", (RenderFragment<CellContext<SalesListDTO>>)(context => cell =>
            {
                // Each status renders one badge and returns. PartialPaid reuses the pending style
                // with its own label, and a status matching none of the four leaves the cell
                // empty.
                if (context.Item.PaymentStatus == PaymentStatusEnum.Pending)
                {
                    cell.AddMarkupContent(25, "<div class=\"d-inline pa-2 mud-column-status-pending\">Pending</div>");
                    return;
                }
                if (context.Item.PaymentStatus == PaymentStatusEnum.Paid)
                {
                    cell.AddMarkupContent(26, "<div class=\"d-inline pa-2 mud-column-status-paid\">Paid</div>");
                    return;
                }
                if (context.Item.PaymentStatus == PaymentStatusEnum.Cancelled)
                {
                    cell.AddMarkupContent(27, "<div class=\"d-inline pa-2 mud-column-status-cancelled\">Cancelled</div>");
                    return;
                }
                if (context.Item.PaymentStatus == PaymentStatusEnum.PartialPaid)
                {
                    cell.AddMarkupContent(28, "<div class=\"d-inline pa-2 mud-column-status-pending\">Partial Paid</div>");
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<SalesListDTO, string>>(30);
            // The No column takes its value from InvoiceNo through the property expression.
            columns.AddAttribute(31, "Property", (Expression<Func<SalesListDTO, string>>)(x => x.InvoiceNo));
            columns.AddAttribute(32, "Title", "No");
            columns.AddAttribute(33, "Sortable", (bool?)false);
            columns.AddAttribute(34, "Filterable", (bool?)false);
            columns.AddAttribute(35, "ChildContent", (RenderFragment)(child => child.AddContent(36, "#")));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<SalesListDTO>>(40);
            columns.AddAttribute(41, "Title", "Sales Date");
            columns.AddAttribute(42, "Sortable", (bool?)false);
            columns.AddAttribute(43, "Filterable", (bool?)false);
            columns.AddAttribute(44, "CellTemplate", (RenderFragment<CellContext<SalesListDTO>>)(context => cell =>
            {
                cell.OpenElement(45, "p");
                cell.AddAttribute(46, "style", "font-weight:400;font-size:14px;");
                // SalesDate is nullable, so a missing date renders nothing. For 14:05 on 3 March
                // 2024 the two lines read "03-03-2024" and "02:05 PM"; the format uses the current
                // culture for the AM/PM designator.
                cell.AddContent(47, context.Item.SalesDate?.ToString("dd-MM-yyyy"));
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(48);
                cell.CloseComponent();
                cell.OpenElement(49, "p");
                cell.AddAttribute(50, "style", "font-style: italic");
                cell.AddContent(51, context.Item.SalesDate?.ToString("hh:mm tt"));
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<SalesListDTO>>(60);
            columns.AddAttribute(61, "Title", "Due Date");
            columns.AddAttribute(62, "Sortable", (bool?)false);
            columns.AddAttribute(63, "Filterable", (bool?)false);
            columns.AddAttribute(64, "CellTemplate", (RenderFragment<CellContext<SalesListDTO>>)(context => cell =>
            {
                cell.OpenElement(65, "p");
                cell.AddAttribute(66, "style", "font-weight:400;font-size:14px;");
                // Due date uses the same two-line layout and null handling as the sales date.
                cell.AddContent(67, context.Item.DueDate?.ToString("dd-MM-yyyy"));
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(68);
                cell.CloseComponent();
                cell.OpenElement(69, "p");
                cell.AddAttribute(70, "style", "font-style: italic");
                cell.AddContent(71, context.Item.DueDate?.ToString("hh:mm tt"));
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<SalesListDTO>>(80);
            columns.AddAttribute(81, "Title", "Customer/Site");
            columns.AddAttribute(82, "Sortable", (bool?)false);
            columns.AddAttribute(83, "Filterable", (bool?)false);
            columns.AddAttribute(84, "CellTemplate", (RenderFragment<CellContext<SalesListDTO>>)(context => cell =>
            {
                cell.OpenElement(85, "p");
                cell.AddAttribute(86, "style", "font-weight:400;font-size:14px;");
                // Customer name on the first line and contact number in italics below it.
                cell.AddContent(87, context.Item.CustomerName);
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(88);
                cell.CloseComponent();
                cell.OpenElement(89, "p");
                cell.AddAttribute(90, "style", "font-style: italic");
                cell.AddContent(91, context.Item.ContactNumber);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<SalesListDTO>>(100);
            columns.AddAttribute(101, "Title", "Actions");
            columns.AddAttribute(102, "Sortable", (bool?)false);
            // Custom header centers the "Actions" title over the button stack.
            columns.AddAttribute(103, "HeaderTemplate", (RenderFragment<HeaderContext<SalesListDTO>>)(header => head =>
            {
                head.OpenComponent<MudStack>(104);
                head.AddAttribute(105, "Class", "mx-auto");
                head.AddAttribute(106, "ChildContent", (RenderFragment)(stack => stack.AddContent(107, "Actions")));
                head.CloseComponent();
            }));
            columns.AddAttribute(108, "CellTemplate", (RenderFragment<CellContext<SalesListDTO>>)(context => cell =>
            {
                cell.OpenComponent<MudStack>(109);
                cell.AddAttribute(110, "ChildContent", (RenderFragment)(outer =>
                {
                    outer.OpenComponent<MudStack>(111);
                    outer.AddAttribute(112, "Class", "mx-auto");
                    outer.AddAttribute(113, "Row", true);
                    outer.AddAttribute(114, "ChildContent", (RenderFragment)(buttons =>
                    {
                        // The payment button appears only for invoices that are Pending or
                        // PartialPaid; rows with other statuses, or rows that are not invoices,
                        // get only the edit, delete and report buttons.
                        if (context.Item.PaymentStatus == PaymentStatusEnum.Pending || context.Item.PaymentStatus == PaymentStatusEnum.PartialPaid)
                        {
                            if (context.Item.IsInvoice)
                            {
                                buttons.OpenComponent<MudIconButton>(115);
                                buttons.AddAttribute(116, "Size", Size.Small);
                                buttons.AddAttribute(117, "Variant", Variant.Filled);
                                buttons.AddAttribute(118, "Color", Color.Warning);
                                buttons.AddAttribute(119, "DropShadow", false);
                                buttons.AddAttribute(120, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>");
                                // The lambda captures this cell's context.Item, so each row's
                                // button passes its own record to AddPayment.
                                buttons.AddAttribute(121, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddPayment(context.Item)));
                                buttons.AddAttribute(122, "Class", "my-auto");
                                buttons.CloseComponent();
                            }
                        }

                        buttons.OpenComponent<MudIconButton>(123);
                        // Edit, delete and report buttons appear on every row whatever its status.
                        buttons.AddAttribute(124, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateSalesAsync(context.Item)));
                        buttons.AddAttribute(125, "Size", Size.Small);
                        buttons.AddAttribute(126, "Color", Color.Success);
                        buttons.AddAttribute(127, "Variant", Variant.Filled);
                        buttons.AddAttribute(128, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                        buttons.AddAttribute(129, "DropShadow", false);
                        buttons.AddAttribute(130, "Class", "my-auto");
                        buttons.CloseComponent();

                        buttons.OpenComponent<MudIconButton>(131);
                        buttons.AddAttribute(132, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                        buttons.AddAttribute(133, "Size", Size.Small);
                        buttons.AddAttribute(134, "Color", Color.Error);
                        buttons.AddAttribute(135, "Variant", Variant.Filled);
                        buttons.AddAttribute(136, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                        buttons.AddAttribute(137, "DropShadow", false);
                        buttons.AddAttribute(138, "Class", "my-auto");
                        buttons.CloseComponent();

                        buttons.OpenComponent<MudIconButton>(139);
                        buttons.AddAttribute(140, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReportAsync(context.Item)));
                        buttons.AddAttribute(141, "Size", Size.Small);
                        buttons.AddAttribute(142, "Variant", Variant.Filled);
                        buttons.AddAttribute(143, "Color", Color.Success);
                        buttons.AddAttribute(144, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>");
                        // The string is passed as the button's Title attribute.
                        buttons.AddAttribute(145, "Title", "DC");
                        buttons.CloseComponent();
                    }));
                    outer.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Delete Function
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private async Task DeleteAsync(SalesListDTO e)
        {
            // The dialog result is a nullable bool; dismissing the dialog without choosing leaves
            // it null, and GetValueOrDefault treats that as not confirmed.
            var result = await _dialogService.ShowMessageBox
            (
                "Delete Confirmation",
                "Deleting can not be undone!",
                yesText: "Delete!",
                cancelText: "Cancel"
            );
            if (result.GetValueOrDefault())
            {
                // The delete URL is built by replacing the {id} placeholder with the record's Id,
                // for example "api/Sales/DeleteAsync/42".
                await httpContext.DeleteItem("api/Sales/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                // The list is fetched again after the delete so the grid and its count match the
                // server; the render after this event handler completes shows the new list.
                await LoadData();
                snackbar.Add($"Record Deleted", Severity.Success);
            }
        }

        public async Task UpdateCustomerSiteAsync(CustomerDetail e)
        {
        }
        /// <summary>
        /// A blank or whitespace-only search passes every row. Otherwise only CustomerName is
        /// tested, as a case-insensitive substring, so "acm" matches "Acme Stores".
        /// </summary>
        private Func<SalesListDTO, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;
            if (x.CustomerName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };

        /// <summary>
        /// Seeds the payment form from the list row and opens the drawer on the End side. DueDate
        /// is filled from the row's SalesDate, and the payment date is today's date at midnight
        /// local time.
        /// </summary>
        public async Task AddPayment(SalesListDTO m)
        {
            openv3 = true;
            MaterialDto = new SalesDTO()
            {
                SalesDetailId = m.Id,
                DueDate = m.SalesDate,
                TotalAmount = m.TotalAmount,
                AmountPayable = m.AmountPayable,
                PaymentMethodDTO = new PaymentMethodDTO()
                {
                    PaymentDate = DateTime.Now.Date
                }
            };
            OpenDrawerv3(Anchor.End);
            // Requests a render so the drawer block in BuildRenderTree appears with the new
            // MaterialDto.
            StateHasChanged();
        }
        /// <summary>
        /// Opens the drawer on the given side; only End sets a size, half the width and the full
        /// height.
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
        /// LifeCycle Method
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // The overlay is shown before the first await, so the first render covers the page
            // while settings and then the list are fetched in sequence.
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
            isVisible = false;
            // The forced render after clearing the flag hides the overlay and shows the loaded
            // grid.
            StateHasChanged();
        }
        /// <summary>
        /// Method for LoadData Having task, for return purpose only
        /// </summary>
        private void CallLoadData()
        {
            // Starts LoadData without waiting for it; nothing here requests a render, so the new
            // list appears only at the page's next render.
            Task.Run(async () =>
            {
                await LoadData();
            });
        }
        protected async Task LoadData()
        {
            // Replaces Elements with the server's list and does not render by itself;
            // OnInitializedAsync and DeleteAsync cause the render that follows.
            Elements = await httpContext.GetListItems<SalesListDTO>("api/Sales/GetListAsync");
        }
        private void RowClicked(DataGridRowClickEventArgs<CustomerDetail> args)
        {
            // Logs the row index and the clicked item serialized to JSON at the top of the event
            // log.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// Selected Item Function
        /// </summary>
        /// <param name="items"></param>
        private void SelectedItemsChanged(HashSet<CustomerDetail> items)
        {
            // Logs the whole selection serialized as JSON at the top of the event log.
            _events.Insert(0, "Event = SelectedItemsChanged, Data = " + System.Text.Json.JsonSerializer.Serialize(items));
        }
        /// <summary>
        /// Jump to Create
        /// </summary>
        /// <returns></returns>
        private async Task CreateSalesAsync()
        {
           
              // Goes to the add/update page without an id, which opens it for a new sale.
              NavigationHelper.NavigateTo("/sales/sales/addorupdate");
        }
        /// <summary>
        /// Jump to With Data
        /// </summary>
        /// <param name="ee"></param>
        /// <returns></returns>
        public async Task UpdateSalesAsync(SalesListDTO ee)
        {
            // Appends the record's Id to the add/update route so that page opens the existing
            // sale.
            NavigationHelper.NavigateTo("/sales/sales/addorupdate/"+ee.Id);
        }
        public async Task ReportAsync(SalesListDTO e)
        {
            // The overlay flag is set before the await; the event handler renders when it yields,
            // so the spinner shows while the report request runs.
            isVisible = true;
            var result = await httpContext.GetItem<HttpFileDTO>("api/Sales/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
            isVisible = false;
            StateHasChanged();
            // The file bytes are converted to a base64 string because the JavaScript call takes
            // strings; the function gets the file name and the encoded content.
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", result.FileName,
                                                Convert.ToBase64String(result.FileData));
        }
    }
}
