/*
 * Renders a page, built by hand with RenderTreeBuilder, that lists invoices in a MudBlazor data
 * grid with customer, site and date-range filters and three totals. OnInitializedAsync loads
 * permissions, the customer and site dropdown lists and the full invoice list through the injected
 * HTTP service. It keeps the full list in data2 and the displayed list in data. Search filters
 * data2 in memory into data, Reset points data back at data2, and each of these three methods
 * recomputes the totals from the rows left on screen. The date and autocomplete handlers only
 * write into the shared view model, so a filter change takes effect when Search is clicked. Row
 * buttons open a details page, hand a report file to a JavaScript function, or delete the invoice
 * and reload everything.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Globalization;
using System.Linq.Expressions;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.ViewModels;

namespace NORDADEX.Client.Pages.Transactions.Invoice
{
    /// <summary>
    /// The class builds all of its markup in BuildRenderTree, so every element, attribute and event
    /// handler of this page is set up in C# below.
    /// </summary>
    [Route("/transactions/invoice/index")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// SVG markup strings handed to MudBlazor icon parameters, which draw them inside an svg
        /// element. CalendarIcon is shared by both date pickers.
        /// </summary>
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string ResetIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";
        private const string DetailsIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,2H4C2.9,2,2,2.9,2,4v18l4-4h14c1.1,0,2-0.9,2-2V4C22,2.9,21.1,2,20,2z M13.57,11.57L12,15l-1.57-3.43L7,10l3.43-1.57 L12,5l1.57,3.43L17,10L13.57,11.57z\"/></g>";
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        /// <summary>
        /// Shared CSS utility classes for the paper, grid, overlay, filter row and totals row. They
        /// make a wrapping flex row that centres its children with gaps and padding. Because the
        /// list starts with 'relative', the absolute overlay positions itself against these
        /// containers.
        /// </summary>
        private const string CenterClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";

        /// <summary>
        /// HTTP wrapper used for every server call on this page: the permission load, the dropdown
        /// and invoice lists, the report fetch and the delete.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }

        [Inject] private NavigationManager NavigationHelper { get; set; }

        /// <summary>
        /// Bound to the overlay's Visible parameter, so the spinner state changes only at this
        /// component's next render.
        /// </summary>
        private bool isVisible;
        /// <summary>
        /// Read by the grid's quick filter; when it is blank or whitespace, every row passes.
        /// </summary>
        private string _searchString;
        /// <summary>
        /// Rows bound to the grid. Search replaces it with a new filtered list and Reset replaces
        /// it with data2.
        /// </summary>
        private List<NORDADEX.Shared.Models.CenteringInvoiceDetails> data = new List<NORDADEX.Shared.Models.CenteringInvoiceDetails>();
        /// <summary>
        /// Full invoice list as loaded from the server. Search filters from it and Reset restores
        /// it. After a load or a Reset it is the same list object as data.
        /// </summary>
        private List<NORDADEX.Shared.Models.CenteringInvoiceDetails> data2 = new List<NORDADEX.Shared.Models.CenteringInvoiceDetails>();
        /// <summary>
        /// Dropdown options loaded in OnInitializedAsync and filtered in memory by CustomerSearch
        /// and SiteLocationSearch.
        /// </summary>
        private List<DropDownDTO> customerDetails = new List<DropDownDTO>();
        private List<DropDownDTO> customerSites = new List<DropDownDTO>();
        /// <summary>
        /// Holds the filter state (dates, selected customer and site with their ids) and the three
        /// totals, all read back by the render tree.
        /// </summary>
        private CenteringInvoiceVM _centeringInvoiceVM = new CenteringInvoiceVM();
        /// <summary>
        /// Log of grid row-click and selection events, with the newest entry at index 0.
        /// </summary>
        private List<string> _events = new();
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
{
     new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
     new BreadcrumbItem("Invoices", href: "#", icon: Icons.Material.Filled.Home),
     new BreadcrumbItem("Day Invoices", href: "#", icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>")
};
        /// <summary>
        /// Replaced by the result of LoadPermissionData on each run of OnInitializedAsync.
        /// </summary>
        public RolePermission rolePermission=new RolePermission();
        /// <summary>
        /// Used by ReportAsync to pass the report file to a browser-side function.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// Blazor's diff matches frames by the integer sequence number given to each builder call,
        /// so these numbers should stay literal constants tied to their call sites. The nested
        /// RenderFragment lambdas run at render time, so they read the fields' current values on
        /// every render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBreadcrumbs>(0);
            builder.AddAttribute(1, "Items", _breadcrumbItems);
            builder.CloseComponent();
            builder.OpenComponent<MudPaper>(3);
            builder.AddAttribute(4, "Class", CenterClass);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(6);
                paper.AddAttribute(7, "Class", CenterClass);
                paper.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                {
                    // Dark overlay with an indeterminate spinner. Absolute makes it fill the
                    // nearest positioned ancestor, which is the grid because CenterClass is
                    // relative, not the whole window.
                    grid.OpenComponent<MudOverlay>(9);
                    grid.AddAttribute(10, "Visible", isVisible);
                    grid.AddAttribute(11, "Class", CenterClass);
                    grid.AddAttribute(12, "DarkBackground", true);
                    grid.AddAttribute(13, "Absolute", true);
                    grid.AddAttribute(14, "ChildContent", (RenderFragment)(overlay =>
                    {
                        overlay.OpenComponent<MudProgressCircular>(15);
                        overlay.AddAttribute(16, "Color", Color.Secondary);
                        overlay.AddAttribute(17, "Indeterminate", true);
                        overlay.CloseComponent();
                    }));
                    grid.CloseComponent();

                    // Filter row. The two autocompletes and two date pickers write into the view
                    // model, and the two buttons run Search and Reset. No rows are filtered until
                    // Search runs.
                    grid.OpenComponent<MudItem>(19);
                    grid.AddAttribute(20, "xs", 12);
                    grid.AddAttribute(21, "sm", 12);
                    grid.AddAttribute(22, "md", 12);
                    grid.AddAttribute(23, "Class", CenterClass);
                    grid.AddAttribute(24, "ChildContent", (RenderFragment)(filters =>
                    {
                        filters.OpenComponent<MudAutocomplete<DropDownDTO>>(25);
                        // A null MaxItems removes the cap on how many matches the dropdown lists.
                        filters.AddAttribute(26, "MaxItems", (int?)null);
                        filters.AddAttribute(27, "Variant", Variant.Outlined);
                        filters.AddAttribute(28, "Adornment", Adornment.End);
                        filters.AddAttribute(29, "AnchorOrigin", Origin.BottomCenter);
                        filters.AddAttribute(30, "Margin", Margin.Dense);
                        filters.AddAttribute(31, "Label", "Customers(s)");
                        // Value flows one way from the view model. ValueChanged writes the pick
                        // back through CustomerHasChanged, and an EventCallback created with this
                        // as receiver re-renders the component after the handler finishes.
                        filters.AddAttribute(32, "Value", _centeringInvoiceVM.SelectedCustomerDetails);
                        filters.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, new Func<DropDownDTO, Task>(CustomerHasChanged)));
                        // The autocomplete calls this with the typed text. CustomerSearch filters
                        // the cached customerDetails list instead of calling the server.
                        filters.AddAttribute(34, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(CustomerSearch));
                        filters.AddAttribute(35, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
                        filters.AddAttribute(36, "Strict", false);
                        filters.CloseComponent();

                        filters.OpenComponent<MudAutocomplete<DropDownDTO>>(38);
                        filters.AddAttribute(39, "MaxItems", (int?)null);
                        filters.AddAttribute(40, "Variant", Variant.Outlined);
                        filters.AddAttribute(41, "Adornment", Adornment.End);
                        filters.AddAttribute(42, "AnchorOrigin", Origin.BottomCenter);
                        filters.AddAttribute(43, "Margin", Margin.Dense);
                        filters.AddAttribute(44, "Label", "Site(s)");
                        filters.AddAttribute(45, "Value", _centeringInvoiceVM.SelectedCustomerSites);
                        // The site choice goes through SiteLocationHasChanged. Its options come
                        // from customerSites, which is loaded in OnInitializedAsync and is not
                        // reloaded when the customer changes.
                        filters.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, new Func<DropDownDTO, Task>(SiteLocationHasChanged)));
                        filters.AddAttribute(47, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>>(SiteLocationSearch));
                        filters.AddAttribute(48, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
                        filters.AddAttribute(49, "Strict", false);
                        filters.CloseComponent();

                        // Editable picker whose handler is wired to TextChanged, so the date
                        // arrives as text and FromDateChanged parses it against
                        // Constants.DateFormats. The Date parameter only flows one way, from the
                        // view model into the picker.
                        filters.OpenComponent<MudDatePicker>(51);
                        filters.AddAttribute(52, "PickerVariant", PickerVariant.Dialog);
                        filters.AddAttribute(53, "Margin", Margin.Dense);
                        filters.AddAttribute(54, "Variant", Variant.Outlined);
                        filters.AddAttribute(55, "Adornment", Adornment.End);
                        filters.AddAttribute(56, "AdornmentIcon", CalendarIcon);
                        filters.AddAttribute(57, "Label", "FromDate");
                        filters.AddAttribute(58, "Editable", true);
                        filters.AddAttribute(59, "DateFormat", "dd/MM/yyyy");
                        filters.AddAttribute(60, "Date", (DateTime?)_centeringInvoiceVM.FromDate);
                        filters.AddAttribute(61, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(FromDateChanged)));
                        filters.AddAttribute(62, "Color", Color.Warning);
                        filters.CloseComponent();

                        filters.OpenComponent<MudDatePicker>(64);
                        filters.AddAttribute(65, "PickerVariant", PickerVariant.Dialog);
                        filters.AddAttribute(66, "Margin", Margin.Dense);
                        filters.AddAttribute(67, "Variant", Variant.Outlined);
                        filters.AddAttribute(68, "Adornment", Adornment.End);
                        filters.AddAttribute(69, "AdornmentIcon", CalendarIcon);
                        filters.AddAttribute(70, "Label", "ToDate");
                        filters.AddAttribute(71, "Editable", true);
                        filters.AddAttribute(72, "DateFormat", "dd/MM/yyyy");
                        filters.AddAttribute(73, "Date", (DateTime?)_centeringInvoiceVM.ToDate);
                        filters.AddAttribute(74, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(ToDateChanged)));
                        // MinDate limits the ToDate calendar to days on or after the current
                        // FromDate. Typed text is still checked separately in ToDateChanged.
                        filters.AddAttribute(75, "MinDate", (DateTime?)_centeringInvoiceVM.FromDate);
                        filters.AddAttribute(76, "Color", Color.Warning);
                        filters.CloseComponent();

                        filters.OpenComponent<MudIconButton>(78);
                        filters.AddAttribute(79, "Icon", SearchIcon);
                        filters.AddAttribute(80, "Size", Size.Small);
                        filters.AddAttribute(81, "Variant", Variant.Filled);
                        filters.AddAttribute(82, "Color", Color.Secondary);
                        // Search and Reset are synchronous Actions; the EventCallback re-renders
                        // the page after they return.
                        filters.AddAttribute(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Search)));
                        filters.CloseComponent();

                        filters.OpenComponent<MudIconButton>(85);
                        filters.AddAttribute(86, "Icon", ResetIcon);
                        filters.AddAttribute(87, "Size", Size.Small);
                        filters.AddAttribute(88, "Variant", Variant.Filled);
                        filters.AddAttribute(89, "Color", Color.Error);
                        filters.AddAttribute(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Reset)));
                        filters.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(92);
                    grid.AddAttribute(93, "xs", 12);
                    grid.AddAttribute(94, "sm", 12);
                    grid.AddAttribute(95, "md", 12);
                    grid.AddAttribute(96, "ChildContent", (RenderFragment)(item =>
                    {
                        // Grid over data. MultiSelection adds row selection reported through
                        // SelectedItemsChanged, and QuickFilter applies _quickFilter to every row
                        // on top of any column filters.
                        item.OpenComponent<MudDataGrid<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(97);
                        item.AddAttribute(98, "Dense", true);
                        item.AddAttribute(99, "MultiSelection", true);
                        // Reassigning data hands the grid a new Items reference on the next
                        // render. This is how Search and Reset change the rows shown.
                        item.AddAttribute(100, "Items", (IEnumerable<NORDADEX.Shared.Models.CenteringInvoiceDetails>)data);
                        item.AddAttribute(101, "SortMode", SortMode.Multiple);
                        item.AddAttribute(102, "Filterable", true);
                        item.AddAttribute(103, "QuickFilter", _quickFilter);
                        item.AddAttribute(104, "Hideable", true);
                        item.AddAttribute(105, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(this, new Action<DataGridRowClickEventArgs<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(RowClicked)));
                        item.AddAttribute(106, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(this, new Action<HashSet<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(SelectedItemsChanged)));
                        item.AddAttribute(107, "Bordered", true);
                        item.AddAttribute(108, "Columns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(109);
                            columns.AddAttribute(110, "Title", "Amount");
                            columns.AddAttribute(111, "Sortable", (bool?)false);
                            columns.AddAttribute(112, "Filterable", (bool?)false);
                            // A row whose TotalAmount is exactly zero gets an empty cell. Any
                            // other value is shown right-aligned and bold after a currency sign.
                            // AddMarkupContent makes the &nbsp; entity render as a non-breaking
                            // space rather than as literal text.
                            columns.AddAttribute(113, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.CenteringInvoiceDetails>>)(context => cell =>
                            {
                                if (context.Item.TotalAmount != 0)
                                {
                                    cell.OpenComponent<MudText>(114);
                                    cell.AddAttribute(115, "Style", "text-align:end");
                                    cell.AddAttribute(116, "Class", "mud-td-column-bold");
                                    cell.AddAttribute(117, "ChildContent", (RenderFragment)(text =>
                                    {
                                        text.AddMarkupContent(118, "₹&nbsp;");
                                        text.AddContent(119, context.Item.TotalAmount);
                                    }));
                                    cell.CloseComponent();
                                }
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<NORDADEX.Shared.Models.CenteringInvoiceDetails, string>>(121);
                            // Only this column sorts and filters. It binds DraftCode through an
                            // expression so the grid can read and compare the value.
                            columns.AddAttribute(122, "Property", (Expression<Func<NORDADEX.Shared.Models.CenteringInvoiceDetails, string>>)(x => x.DraftCode));
                            columns.AddAttribute(123, "Title", "No");
                            columns.AddAttribute(124, "Sortable", (bool?)true);
                            columns.AddAttribute(125, "Filterable", (bool?)true);
                            columns.CloseComponent();

                            columns.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(127);
                            columns.AddAttribute(128, "Title", "Date Range");
                            columns.AddAttribute(129, "Sortable", (bool?)false);
                            columns.AddAttribute(130, "Filterable", (bool?)false);
                            columns.AddAttribute(131, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.CenteringInvoiceDetails>>)(context => cell =>
                            {
                                cell.OpenComponent<MudText>(132);
                                cell.AddAttribute(133, "Typo", Typo.body2);
                                cell.AddAttribute(134, "ChildContent", (RenderFragment)(text =>
                                {
                                    // Shows the invoice period as two dates joined by a hyphen. In
                                    // a custom format string '/' stands for the current culture's
                                    // date separator, so the separator follows the running
                                    // culture.
                                    text.AddContent(135, context.Item.FromDate.ToString("dd/MM/yyyy"));
                                    text.AddContent(136, "-");
                                    text.AddContent(137, context.Item.ToDate.ToString("dd/MM/yyyy"));
                                }));
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(139);
                            columns.AddAttribute(140, "Title", "Customer/Site");
                            columns.AddAttribute(141, "Sortable", (bool?)false);
                            columns.AddAttribute(142, "Filterable", (bool?)false);
                            // Customer name with the contact number in brackets, then the site
                            // name in italics. CustomerDetail and SiteLocations are dereferenced
                            // directly, so each row needs both objects present.
                            columns.AddAttribute(143, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.CenteringInvoiceDetails>>)(context => cell =>
                            {
                                cell.OpenElement(144, "p");
                                cell.AddAttribute(145, "style", "font-weight:400;font-size:14px;");
                                cell.AddContent(146, context.Item.CustomerDetail.CustomerName);
                                cell.AddContent(147, " (");
                                cell.AddContent(148, context.Item.CustomerDetail.ContactNumber);
                                cell.AddContent(149, ")");
                                cell.CloseElement();
                                cell.OpenComponent<MudSpacer>(151);
                                cell.CloseComponent();
                                cell.OpenElement(153, "p");
                                cell.AddAttribute(154, "style", "font-style: italic");
                                cell.AddContent(155, context.Item.SiteLocations.SiteName);
                                cell.CloseElement();
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(157);
                            columns.AddAttribute(158, "Title", "Status");
                            columns.AddAttribute(159, "Sortable", (bool?)false);
                            columns.AddAttribute(160, "Filterable", (bool?)false);
                            columns.AddAttribute(161, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.CenteringInvoiceDetails>>)(context => cell =>
                            {
                                cell.OpenComponent<MudContainer>(162);
                                cell.AddAttribute(163, "Class", "d-flex justify-center mb-2");
                                cell.AddAttribute(164, "ChildContent", (RenderFragment)(status =>
                                {
                                    // Branch order matters. Any advance above zero on a row whose
                                    // Status is not 2 shows Partial Paid, so Status 1 with
                                    // TotalAdvance 500 reads Partial Paid rather than Pending.
                                    // Status 2 shows Paid whatever the advance. Any other status
                                    // with no advance leaves the cell empty.
                                    if (context.Item.TotalAdvance > 0 && context.Item.Status != 2)
                                    {
                                        status.AddMarkupContent(165, "<div class=\"d-inline pa-2 mud-column-status-pending\">Partial Paid</div>");
                                    }
                                    else if (context.Item.Status == 1)
                                    {
                                        status.AddMarkupContent(166, "<div class=\"d-inline pa-2 mud-column-status-pending\">Pending</div>");
                                    }
                                    else if (context.Item.Status == 2)
                                    {
                                        status.AddMarkupContent(167, "<div class=\"d-inline pa-2 mud-column-status-paid\">Paid</div>");
                                    }
                                }));
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(169);
                            columns.AddAttribute(170, "Title", "Action");
                            columns.AddAttribute(171, "Sortable", (bool?)false);
                            columns.AddAttribute(172, "Filterable", (bool?)false);
                            columns.AddAttribute(173, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.CenteringInvoiceDetails>>)(context => cell =>
                            {
                                cell.OpenComponent<MudContainer>(174);
                                cell.AddAttribute(175, "Class", "d-flex justify-center mb-2");
                                cell.AddAttribute(176, "ChildContent", (RenderFragment)(actions =>
                                {
                                    actions.OpenComponent<MudIconButton>(177);
                                    // Each button captures its own row's item. The handlers are
                                    // async void methods wrapped in an Action, so the callback
                                    // does not wait for them, and each calls StateHasChanged
                                    // itself after its awaits.
                                    actions.AddAttribute(178, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => UpdateAsync(context.Item))));
                                    actions.AddAttribute(179, "Size", Size.Small);
                                    actions.AddAttribute(180, "Variant", Variant.Filled);
                                    actions.AddAttribute(181, "Color", Color.Info);
                                    actions.AddAttribute(182, "Icon", DetailsIcon);
                                    actions.CloseComponent();
                                    actions.OpenComponent<MudIconButton>(184);
                                    actions.AddAttribute(185, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ReportAsync(context.Item))));
                                    actions.AddAttribute(186, "Size", Size.Small);
                                    actions.AddAttribute(187, "Variant", Variant.Filled);
                                    actions.AddAttribute(188, "Color", Color.Success);
                                    actions.AddAttribute(189, "Icon", PrintIcon);
                                    actions.CloseComponent();
                                    actions.OpenComponent<MudIconButton>(200);
                                    actions.AddAttribute(201, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => DeleteAsync(context.Item))));
                                    actions.AddAttribute(202, "Size", Size.Small);
                                    actions.AddAttribute(203, "Variant", Variant.Filled);
                                    actions.AddAttribute(204, "Color", Color.Error);
                                    actions.AddAttribute(205, "Icon", Icons.Material.Filled.Delete);
                                    actions.CloseComponent();
                                }));
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Pager under the grid; the grid pages through its in-memory Items.
                        item.AddAttribute(190, "PagerContent", (RenderFragment)(pager =>
                        {
                            pager.OpenComponent<MudDataGridPager<NORDADEX.Shared.Models.CenteringInvoiceDetails>>(191);
                            pager.AddAttribute(192, "RowsPerPageString", "Rows Per Page");
                            pager.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(194);
                    grid.AddAttribute(195, "xs", 12);
                    grid.AddAttribute(196, "sm", 12);
                    grid.AddAttribute(197, "md", 12);
                    grid.AddAttribute(198, "Class", CenterClass);
                    // Read-only totals bound to the view model's display strings. They refresh on
                    // the render that follows each recomputation of TotalAmount, TotalPayment and
                    // TotalBalance.
                    grid.AddAttribute(199, "ChildContent", (RenderFragment)(totals =>
                    {
                        totals.OpenComponent<MudTextField<string>>(200);
                        totals.AddAttribute(201, "Style", "background-color:#8acba67a;font-weight:700;font-size:14px;");
                        totals.AddAttribute(202, "ReadOnly", true);
                        totals.AddAttribute(203, "Margin", Margin.Dense);
                        totals.AddAttribute(204, "Label", "Total Amount");
                        totals.AddAttribute(205, "Value", _centeringInvoiceVM.DisplayTotalAmount);
                        totals.AddAttribute(206, "Variant", Variant.Outlined);
                        totals.CloseComponent();

                        totals.OpenComponent<MudTextField<string>>(208);
                        totals.AddAttribute(209, "Style", "background-color:#5069cb54;font-weight:700;font-size:14px;");
                        totals.AddAttribute(210, "ReadOnly", true);
                        totals.AddAttribute(211, "Margin", Margin.Dense);
                        totals.AddAttribute(212, "Label", "Total Payment");
                        totals.AddAttribute(213, "Value", _centeringInvoiceVM.DisplayTotalPayment);
                        totals.AddAttribute(214, "Variant", Variant.Outlined);
                        totals.CloseComponent();

                        totals.OpenComponent<MudTextField<string>>(216);
                        totals.AddAttribute(217, "Style", "background-color:#efd9d97a;font-weight:700;font-size:14px;");
                        totals.AddAttribute(218, "ReadOnly", true);
                        totals.AddAttribute(219, "Margin", Margin.Dense);
                        totals.AddAttribute(220, "Label", "Total Balance");
                        totals.AddAttribute(221, "Value", _centeringInvoiceVM.DisplayTotalBalance);
                        totals.AddAttribute(222, "Variant", Variant.Outlined);
                        totals.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens the details route for the row's Id; for example, Id 42 navigates to
        /// /transactions/invoice/details/42. The overlay flag is set and cleared around the
        /// navigation call with no await between them.
        /// </summary>
        public async void UpdateAsync(NORDADEX.Shared.Models.CenteringInvoiceDetails e)
        {
            isVisible = true;
            NavigationHelper.NavigateTo($"/transactions/invoice/details/{e.Id}");
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Text that matches none of Constants.DateFormats under the invariant culture is ignored,
        /// and the view model keeps its previous dates.
        /// </summary>
        public void FromDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
            {
                _centeringInvoiceVM.FromDate = dateTime;
                // When the new From is on or after To, To moves to one month later less a day. A
                // From of the 10th gives a To of the 9th of the next month. For the 31st,
                // AddMonths first clamps to the next month's last day, so a 30-day next month
                // gives the 29th.
                if (_centeringInvoiceVM.FromDate >= _centeringInvoiceVM.ToDate)
                {
                    _centeringInvoiceVM.ToDate = dateTime.AddMonths(1).AddDays(-1);
                }
            }
        }

        /// <summary>
        /// Unparseable text is ignored. A To earlier than From shows an error snackbar and keeps
        /// the old To. Equal dates are accepted.
        /// </summary>
        public void ToDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
            {
                if (_centeringInvoiceVM.FromDate > dateTime)
                {
                    snackbar.Add("FromDate and ToDate Range wrong.!", Severity.Error);
                    return;
                }
                _centeringInvoiceVM.ToDate = dateTime;
            }
        }
        /// <summary>
        /// Runs when the page is created and again from DeleteAsync after each delete. It sets the
        /// current-month range, fresh dropdown lists, the full invoice list and the totals. The
        /// selected customer and site and their ids are not touched here, so they survive a delete.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            isVisible = true;
            // The default range is the current month: the 1st, then AddMonths(1).AddDays(-1) from
            // it, which is that month's last day, for example the 30th in a 30-day month.
            _centeringInvoiceVM.FromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            _centeringInvoiceVM.ToDate = _centeringInvoiceVM.FromDate.AddMonths(1).AddDays(-1);
            var model = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetCustomerDD");
            customerDetails = model;
            // Fetches the site dropdown with the same request on every load, independent of
            // CustomerId.
            model = await httpContext.GetListItems<DropDownDTO>("api/DropDown/GetSiteLocationDD".Replace("{customerId}", _centeringInvoiceVM.CustomerId.ToString()));
            customerSites = model;
            // The invoice list is fetched unfiltered; all filtering happens client-side in Search.
            data = await httpContext.GetListItems<NORDADEX.Shared.Models.CenteringInvoiceDetails>("api/CentringInvoice/GetListAsync");
            // data2 and data now refer to the same list. Search never changes that list because it
            // builds new lists with ToList.
            data2 = data;
                isVisible = false;
            // TotalAmount sums advance plus closing balance, TotalPayment sums the advances and
            // TotalBalance sums the closing balances. Rows with advance 100 and closing 50, and
            // advance 0 and closing 200, give 350, 100 and 250.
            _centeringInvoiceVM.TotalAmount = data2.Sum(x => x.TotalAdvance + x.ClosingBalance);
            _centeringInvoiceVM.TotalPayment = data2.Sum(x => x.TotalAdvance);
            _centeringInvoiceVM.TotalBalance = data2.Sum(x => x.ClosingBalance);
            // Explicit render so the grid and totals show the loaded data; the framework also
            // renders once the returned task completes.
            StateHasChanged();
        }

        /// <summary>
        /// Keeps only invoices whose whole period lies inside the chosen range. An invoice from the
        /// 5th to the 20th passes a 1st to 30th filter, but one running to the 2nd of the next
        /// month does not. Each search starts again from data2, so searches do not narrow one
        /// another.
        /// </summary>
        private void Search()
        {
            isVisible = true;
            var filteredItems = data2
                .Where(x => x.FromDate >= _centeringInvoiceVM.FromDate && x.ToDate <= _centeringInvoiceVM.ToDate)
                .ToList();
            // A CustomerId of zero or below means no customer filter; the site check below works
            // the same way with CustomerSiteId against SiteLocationId.
            if (_centeringInvoiceVM.CustomerId > 0)
            {
                filteredItems = filteredItems.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();
            }
            if (_centeringInvoiceVM.CustomerSiteId > 0)
            {
                filteredItems = filteredItems.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();
            }
            data = filteredItems;
            // Totals follow the filtered rows, using the same formulas as OnInitializedAsync.
            _centeringInvoiceVM.TotalAmount = data.Sum(x => x.TotalAdvance + x.ClosingBalance);
            _centeringInvoiceVM.TotalPayment = data.Sum(x => x.TotalAdvance);
            _centeringInvoiceVM.TotalBalance = data.Sum(x => x.ClosingBalance);
            StateHasChanged();
            isVisible = false;
        }

        /// <summary>
        /// Restores the full loaded list and its totals. The dates and the selected customer and
        /// site stay in the view model, so the next Search applies them again.
        /// </summary>
        private void Reset()
        {
            isVisible = true;
            data = data2;
            _centeringInvoiceVM.TotalAmount = data.Sum(x => x.TotalAdvance + x.ClosingBalance);
            _centeringInvoiceVM.TotalPayment = data.Sum(x => x.TotalAdvance);
            _centeringInvoiceVM.TotalBalance = data.Sum(x => x.ClosingBalance);
            StateHasChanged();
            isVisible = false;
        }
        /// <summary>
        /// Receives the chosen dropdown item. Its Value becomes CustomerId, which Search compares
        /// with each invoice's CustomerId. The site options are not reloaded for the new customer.
        /// </summary>
        private async Task CustomerHasChanged(DropDownDTO customerId)
        {
            isVisible = true;
            _centeringInvoiceVM.CustomerId=customerId.Value;
            _centeringInvoiceVM.SelectedCustomerDetails = customerId;
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Passes every row while _searchString is blank. Otherwise the Id is zero-padded to at
        /// least five digits, prefixed with a space and matched by ordinal, case-sensitive
        /// substring. Id 42 becomes " 00042", so "0004" or " 0" match but "43" does not. Id 123456
        /// keeps all six digits.
        /// </summary>
        private Func<NORDADEX.Shared.Models.CenteringInvoiceDetails, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;
            if ($" {string.Format("{0:00000}", x.Id)}".Contains(_searchString))
                return true;
            return false;
        };
        /// <summary>
        /// Fetches the report for the row's Id as a file DTO, then passes its file name and
        /// Base64-encoded bytes to the JavaScript function jsOpenIntoNewTab. Any exception from the
        /// request or the interop call, including a null response whose FileName access throws,
        /// ends in one error snackbar. The overlay is then cleared and the page re-rendered here,
        /// after the awaits.
        /// </summary>
        public async void ReportAsync(NORDADEX.Shared.Models.CenteringInvoiceDetails e)
        {
            isVisible = true;
            try
            {
                // Replaces the {id} placeholder with the row's Id, so Id 42 requests
                // api/CentringInvoice/ReportAsync/42.
                var httpResponse = await httpContext.GetItem<HttpFileDTO>("api/CentringInvoice/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpResponse.FileName, Convert.ToBase64String(httpResponse.FileData));
            }
            catch (Exception)
            {
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Deletes by Id, then reruns OnInitializedAsync to reload permissions, dropdowns and the
        /// full list. This also resets the dates to the current month and shows all rows until
        /// Search runs again.
        /// </summary>
        public async void DeleteAsync(NORDADEX.Shared.Models.CenteringInvoiceDetails e)
        {
            isVisible = true;
            await httpContext.DeleteItem("api/CentringInvoice/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
            await OnInitializedAsync();
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Prepends a log line with the row index and the clicked row serialized to JSON. Nothing
        /// removes entries, so the list grows with each click.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<NORDADEX.Shared.Models.CenteringInvoiceDetails> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }
        /// <summary>
        /// Logs selection changes the same way and serializes the whole selected set each time.
        /// </summary>
        private void SelectedItemsChanged(HashSet<NORDADEX.Shared.Models.CenteringInvoiceDetails> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }
        /// <summary>
        /// Blank text returns a copy of all customers; otherwise it keeps entries whose Text
        /// contains the input, ignoring case. The method has no await, so it returns an
        /// already-completed task.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {

                return customerDetails.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return customerDetails.ToList();
        }
        /// <summary>
        /// Same matching as CustomerSearch, applied to customerSites.
        /// </summary>
        private async Task<IEnumerable<DropDownDTO>> SiteLocationSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {

                return customerSites.Where(x => x.Text.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return customerSites.ToList();
        }
        /// <summary>
        /// Stores the site's Value as CustomerSiteId for Search to use. The EventCallback built in
        /// the render tree re-renders the page after this returns.
        /// </summary>
        private async Task SiteLocationHasChanged(DropDownDTO siteLocation)
        {
            _centeringInvoiceVM.CustomerSiteId = siteLocation.Value;
            _centeringInvoiceVM.SelectedCustomerSites = siteLocation;
        }
    }
}
