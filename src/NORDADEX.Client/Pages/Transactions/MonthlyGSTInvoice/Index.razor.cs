/*
 * Renders a MudBlazor page that lists monthly GST invoices, filters them by customer, site and
 * date range, and starts actions on them. OnInitializedAsync loads permissions, the dropdown lists
 * and the full invoice list into data2 and data, then computes the summary totals. Search and
 * Reset only re-filter that in-memory list and recompute the totals. Generate, delete, payment and
 * discount call the server and then rerun OnInitializedAsync to reload everything. The filter
 * fields and the pending-list dialog write into the shared _centeringInvoiceVM, which generation,
 * multi-print and preview send or store, while isVisible drives a loading overlay.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Client.Shared;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.ViewModels;

namespace NORDADEX.Client.Pages.Transactions.MonthlyGSTInvoice
{
    /// <summary>
    /// Maps this URL to the component; all output comes from BuildRenderTree below, which builds
    /// the render tree by hand instead of from markup.
    /// </summary>
    [Route("/transactions/invoicemonthlygst/index")]

    public class Index : ComponentBase
    {
        /// <summary>
        /// Wide variant with gap-4, used for the paper, the outer grid, the totals row and the
        /// overlay.
        /// </summary>
        private const string WideFlexClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";
        /// <summary>
        /// Narrow variant with gap-1, used for the filter row and the toolbar row so their controls
        /// sit closer together.
        /// </summary>
        private const string NarrowFlexClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-1 px-2 pb-2 pt-1";
        /// <summary>
        /// Day, month, four-digit year; used for the date pickers' display text and the Date Range
        /// column, while typed text is parsed against Constants.DateFormats, so the two must stay
        /// compatible.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy";

        /// <summary>
        /// Raw SVG inner markup passed where an Icons.Material constant would normally go;
        /// MudBlazor renders such markup as the icon's content.
        /// </summary>
        private const string MoneyIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string ResetIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";
        private const string PreviewIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,3H5C3.89,3,3,3.9,3,5v14c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.11,3,19,3z M19,19H5V7h14V19z M13.5,13 c0,0.83-0.67,1.5-1.5,1.5s-1.5-0.67-1.5-1.5c0-0.83,0.67-1.5,1.5-1.5S13.5,12.17,13.5,13z M12,9c-2.73,0-5.06,1.66-6,4 c0.94,2.34,3.27,4,6,4s5.06-1.66,6-4C17.06,10.66,14.73,9,12,9z M12,15.5c-1.38,0-2.5-1.12-2.5-2.5c0-1.38,1.12-2.5,2.5-2.5 c1.38,0,2.5,1.12,2.5,2.5C14.5,14.38,13.38,15.5,12,15.5z\"/></g>";
        private const string PrintIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>";
        private const string GenerateIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8l-4 4h3c0 3.31-2.69 6-6 6-1.01 0-1.97-.25-2.8-.7l-1.46 1.46C8.97 19.54 10.43 20 12 20c4.42 0 8-3.58 8-8h3l-4-4zM6 12c0-3.31 2.69-6 6-6 1.01 0 1.97.25 2.8.7l1.46-1.46C15.03 4.46 13.57 4 12 4c-4.42 0-8 3.58-8 8H1l4 4 4-4H6z\"/>";
        private const string PendingListIcon = "<g fill-rule=\"evenodd\"><path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 3v8h8V3H3zm6 6H5V5h4v4zm-6 4v8h8v-8H3zm6 6H5v-4h4v4zm4-16v8h8V3h-8zm6 6h-4V5h4v4zm-6 4v8h8v-8h-8zm6 6h-4v-4h4v4z\"/></g>";
        private const string DetailsIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,2H4C2.9,2,2,2.9,2,4v18l4-4h14c1.1,0,2-0.9,2-2V4C22,2.9,21.1,2,20,2z M13.57,11.57L12,15l-1.57-3.43L7,10l3.43-1.57 L12,5l1.57,3.43L17,10L13.57,11.57z\"/></g>";
        private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
        private const string MenuIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 8c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2zm0 2c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm0 6c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2z\"/>";

        /// <summary>
        /// Services are set by Blazor's dependency injection after construction, so they are only
        /// usable from lifecycle methods and handlers on.
        /// </summary>
        [Inject] IDialogService _dialogService { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private ILocalStorage localstorage { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        /// <summary>
        /// Every server call on the page goes through this wrapper: permission load, list loads,
        /// posts, deletes and report fetches.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Passed as-is to MudBreadcrumbs on each render; the last entry uses the custom money SVG
        /// instead of a Material icon.
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
             new BreadcrumbItem("Invoices", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Monthly Invoices (GST)", href: "#", icon: MoneyIcon),
        };
        /// <summary>
        /// Rows bound to the grid and summed for the totals; Search replaces it with a filtered
        /// copy and Reset points it back at data2.
        /// </summary>
        private List<CenteringInvoiceDetails> data = new List<CenteringInvoiceDetails>();
        /// <summary>
        /// Full list as last loaded; Search filters from it, Reset restores from it, and the
        /// Actions column uses it to find each customer/site's latest invoice. Search assigns a new
        /// list to data and leaves this one unchanged.
        /// </summary>
        private List<CenteringInvoiceDetails> data2 = new List<CenteringInvoiceDetails>();
        /// <summary>
        /// Source for the customer autocomplete and for looking up the DropDownDTO that matches a
        /// pending-list selection by Value.
        /// </summary>
        private List<DropDownDTO> customerDetails = new List<DropDownDTO>();
        /// <summary>
        /// Same role as customerDetails, for the site autocomplete.
        /// </summary>
        private List<DropDownDTO> customerSites = new List<DropDownDTO>();
        private DateTime? _monthDay = null;
        private bool _autoClose = false;
        /// <summary>
        /// Bound to the overlay's Visible parameter, so it only has an effect when a render happens
        /// while it is true.
        /// </summary>
        private bool isVisible = false;
        /// <summary>
        /// Read by _quickFilter; while it is null or blank, every row passes.
        /// </summary>
        private string _searchString;
        /// <summary>
        /// Shared filter and command model: the pickers, autocompletes and pending-list dialog
        /// write into it, and generation, multi-print and preview send or store it whole.
        /// </summary>
        private CenteringInvoiceVM _centeringInvoiceVM = new();
        private bool _sortNameByLength;
        /// <summary>
        /// Newest-first log of grid row clicks and selection changes, filled by RowClicked and
        /// SelectedItemsChanged.
        /// </summary>
        readonly List<string> _events = new();

        /// <summary>
        /// Replaced by the server's data at the start of OnInitializedAsync; RenderToolbar reads
        /// its two monthly GST flags to decide whether the generate and pending-list buttons are
        /// rendered at all.
        /// </summary>
        public RolePermission rolePermission = new RolePermission();

        /// <summary>
        /// Builds breadcrumbs, then a paper holding a grid whose items are filters, toolbar,
        /// invoice grid, totals and the overlay. Sequence numbers restart at 0 inside each child
        /// RenderFragment because each fragment is its own frame region.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBreadcrumbs>(0);
            builder.AddAttribute(1, "Items", _breadcrumbItems);
            builder.CloseComponent();
            builder.OpenComponent<MudPaper>(2);
            builder.AddAttribute(3, "Class", WideFlexClass);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(0);
                paper.AddAttribute(1, "Class", WideFlexClass);
                paper.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
                {
                    // Bases step by 10 because AddGridItem uses offsets up to +5; bases closer
                    // than 6 apart would make sibling sequence numbers collide.
                    AddGridItem(grid, 0, NarrowFlexClass, RenderFilters);
                    AddGridItem(grid, 10, NarrowFlexClass, RenderToolbar);
                    // A null class makes AddGridItem skip the Class attribute, so the data grid's
                    // item gets no flex layout.
                    AddGridItem(grid, 20, null, RenderInvoiceGrid);
                    AddGridItem(grid, 30, WideFlexClass, RenderTotals);
                    // The overlay's offsets +1 to +5 end at 45, clear of the last grid item's
                    // range of 30 to 35.
                    RenderOverlay(grid, 40);
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Makes each item span all 12 columns at xs, sm and md, so the sections stack vertically
        /// at every width.
        /// </summary>
        private void AddGridItem(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddAttribute(sequence + 1, "xs", 12);
            builder.AddAttribute(sequence + 2, "sm", 12);
            builder.AddAttribute(sequence + 3, "md", 12);
            // When skipped, offset +4 is simply unused; sequence numbers only need to be fixed per
            // call site, not contiguous.
            if (cssClass != null)
            {
                builder.AddAttribute(sequence + 4, "Class", cssClass);
            }
            builder.AddAttribute(sequence + 5, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Bases 0, 20, 40 and 60 leave room for AddAutocomplete's offsets up to +11 and
        /// AddDatePicker's up to +12.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder builder)
        {
            AddAutocomplete(builder, 0, "Customers(s)", _centeringInvoiceVM.SelectedCustomerDetails, CustomerHasChanged, CustomerSearch);
            AddAutocomplete(builder, 20, "Site(s)", _centeringInvoiceVM.SelectedCustomerSites, SiteLocationHasChanged, SiteLocationSearch);
            AddDatePicker(builder, 40, "FromDate", _centeringInvoiceVM.FromDate, FromDateChanged, null);
            // The ToDate picker gets FromDate as MinDate so earlier days cannot be picked; typed
            // text is checked separately in ToDateChanged.
            AddDatePicker(builder, 60, "ToDate", _centeringInvoiceVM.ToDate, ToDateChanged, _centeringInvoiceVM.FromDate);
        }

        /// <summary>
        /// Value is passed one-way and changes come back through valueChanged, which must store the
        /// selection in _centeringInvoiceVM or the next render will show the old value.
        /// </summary>
        private void AddAutocomplete(RenderTreeBuilder builder, int sequence, string label, DropDownDTO value, Func<DropDownDTO, Task> valueChanged, Func<string, CancellationToken, Task<IEnumerable<DropDownDTO>>> search)
        {
            builder.OpenComponent<MudAutocomplete<DropDownDTO>>(sequence);
            // A null MaxItems lets the dropdown list every match instead of a capped number.
            builder.AddAttribute(sequence + 1, "MaxItems", (int?)null);
            builder.AddAttribute(sequence + 2, "Variant", Variant.Outlined);
            builder.AddAttribute(sequence + 3, "Adornment", Adornment.End);
            builder.AddAttribute(sequence + 4, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(sequence + 5, "Margin", Margin.Dense);
            builder.AddAttribute(sequence + 6, "Label", label);
            builder.AddAttribute(sequence + 7, "Value", value);
            // Creating the callback with this as receiver makes Blazor re-render the page after
            // the handler's task completes.
            builder.AddAttribute(sequence + 8, "ValueChanged", EventCallback.Factory.Create<DropDownDTO>(this, valueChanged));
            builder.AddAttribute(sequence + 9, "SearchFunc", search);
            // Each option is displayed and matched by its Text.
            builder.AddAttribute(sequence + 10, "ToStringFunc", new Func<DropDownDTO, string>(e => e.Text));
            builder.AddAttribute(sequence + 11, "Strict", false);
            builder.CloseComponent();
        }

        /// <summary>
        /// Reports changes through TextChanged rather than a date callback, so the page parses
        /// typed and picked text itself via FromDateChanged or ToDateChanged. Editable allows free
        /// typing.
        /// </summary>
        private void AddDatePicker(RenderTreeBuilder builder, int sequence, string label, DateTime date, Action<string> textChanged, DateTime? minDate)
        {
            builder.OpenComponent<MudDatePicker>(sequence);
            builder.AddAttribute(sequence + 1, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(sequence + 2, "Margin", Margin.Dense);
            builder.AddAttribute(sequence + 3, "Variant", Variant.Outlined);
            builder.AddAttribute(sequence + 4, "Adornment", Adornment.End);
            builder.AddAttribute(sequence + 5, "AdornmentIcon", CalendarIcon);
            builder.AddAttribute(sequence + 6, "Label", label);
            builder.AddAttribute(sequence + 7, "Editable", true);
            builder.AddAttribute(sequence + 8, "DateFormat", DateFormat);
            // Cast to DateTime? to match the picker's nullable Date parameter.
            builder.AddAttribute(sequence + 9, "Date", (DateTime?)date);
            builder.AddAttribute(sequence + 10, "TextChanged", EventCallback.Factory.Create<string>(this, textChanged));
            if (minDate.HasValue)
            {
                // Offset +11 stays unused when there is no minimum date.
                builder.AddAttribute(sequence + 11, "MinDate", minDate);
            }
            builder.AddAttribute(sequence + 12, "Color", Color.Warning);
            builder.CloseComponent();
        }

        /// <summary>
        /// Buttons sit at bases 0 to 50, step 10, against AddIconButton's offsets up to +6. The
        /// permission-gated buttons are left out entirely rather than rendered disabled.
        /// </summary>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            AddIconButton(builder, 0, SearchIcon, Color.Secondary, Search);
            AddIconButton(builder, 10, ResetIcon, Color.Error, Reset);
            AddIconButton(builder, 20, PreviewIcon, Color.Primary, InvoiceView);
            AddIconButton(builder, 30, PrintIcon, Color.Success, MultiReportAsync);
            if (rolePermission.MonthlyGSTInvoiceGenerator)
            {
                AddIconButton(builder, 40, GenerateIcon, Color.Primary, GenerateInvoice);
            }
            if (rolePermission.MonthlyGSTInvoicePendingList)
            {
                AddIconButton(builder, 50, PendingListIcon, Color.Surface, NotGeneratorList);
            }
        }

        /// <summary>
        /// Wraps a parameterless Action as a click callback and discards the mouse args. Handlers
        /// that continue after an await call StateHasChanged themselves so their later state is
        /// shown.
        /// </summary>
        private void AddIconButton(RenderTreeBuilder builder, int sequence, string icon, Color color, Action onClick, bool disabled = false)
        {
            builder.OpenComponent<MudIconButton>(sequence);
            builder.AddAttribute(sequence + 1, "Icon", icon);
            builder.AddAttribute(sequence + 2, "Size", Size.Small);
            builder.AddAttribute(sequence + 3, "Variant", Variant.Filled);
            builder.AddAttribute(sequence + 4, "Color", color);
            builder.AddAttribute(sequence + 5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(sequence + 6, "Disabled", disabled);
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds the grid to data with multi-sort, per-column filters, the quick filter and a
        /// pager. Row clicks and selection changes only append to _events.
        /// </summary>
        private void RenderInvoiceGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGrid<CenteringInvoiceDetails>>(0);
            builder.AddAttribute(1, "Dense", true);
            builder.AddAttribute(2, "MultiSelection", true);
            // The grid is handed whatever list data refers to at render time, so the next render
            // after Search or Reset shows the new rows.
            builder.AddAttribute(3, "Items", (IEnumerable<CenteringInvoiceDetails>)data);
            builder.AddAttribute(4, "SortMode", SortMode.Multiple);
            builder.AddAttribute(5, "Filterable", true);
            // _quickFilter is an expression-bodied property, so each render passes a new delegate
            // that reads the current _searchString.
            builder.AddAttribute(6, "QuickFilter", _quickFilter);
            builder.AddAttribute(7, "Hideable", true);
            builder.AddAttribute(8, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<CenteringInvoiceDetails>>(this, RowClicked));
            builder.AddAttribute(9, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<CenteringInvoiceDetails>>(this, SelectedItemsChanged));
            builder.AddAttribute(10, "Bordered", true);
            builder.AddAttribute(11, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(12, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<CenteringInvoiceDetails>>(0);
                pager.AddAttribute(1, "RowsPerPageString", "Rows Per Page");
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Column order is Amount, No, Date Range, Customer/Site, Actions; only No is a property
        /// column, so it is the only one the grid can sort and filter.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            AddTemplateColumn(builder, 0, "Amount", RenderAmountCell);
            builder.OpenComponent<PropertyColumn<CenteringInvoiceDetails, string>>(10);
            // The expression lets the grid read, sort and filter on DraftCode directly.
            builder.AddAttribute(11, "Property", (Expression<Func<CenteringInvoiceDetails, string>>)(x => x.DraftCode));
            builder.AddAttribute(12, "Title", "No");
            builder.AddAttribute(13, "Sortable", (bool?)true);
            builder.AddAttribute(14, "Filterable", (bool?)true);
            builder.CloseComponent();
            AddTemplateColumn(builder, 20, "Date Range", RenderDateRangeCell);
            AddTemplateColumn(builder, 30, "Customer/Site", RenderCustomerCell);
            AddTemplateColumn(builder, 40, "Actions", RenderActionsCell);
        }

        /// <summary>
        /// Template columns have no bound property, so sorting and filtering are switched off for
        /// them.
        /// </summary>
        private void AddTemplateColumn(RenderTreeBuilder builder, int sequence, string title, RenderFragment<CellContext<CenteringInvoiceDetails>> cellTemplate)
        {
            builder.OpenComponent<TemplateColumn<CenteringInvoiceDetails>>(sequence);
            builder.AddAttribute(sequence + 1, "Title", title);
            builder.AddAttribute(sequence + 2, "Sortable", (bool?)false);
            builder.AddAttribute(sequence + 3, "Filterable", (bool?)false);
            builder.AddAttribute(sequence + 4, "CellTemplate", cellTemplate);
            builder.CloseComponent();
        }

        /// <summary>
        /// Leaves the cell empty when TotalAmount is 0. Otherwise it shows the sum of base amount,
        /// all charge fields, tax, security deposit and both additional charge values. Example:
        /// TotalAmount 1000, freight 100, TaxAmount 198, rest 0 shows ₹ 1298. The page totals use
        /// different groupings.
        /// </summary>
        private RenderFragment RenderAmountCell(CellContext<CenteringInvoiceDetails> context) => builder =>
        {
            var item = context.Item;
            if (item.TotalAmount != 0)
            {
                builder.OpenComponent<MudText>(0);
                builder.AddAttribute(1, "Style", "text-align:end");
                builder.AddAttribute(2, "Class", "mud-td-column-bold");
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(text =>
                {
                    // Added as markup so the entity becomes a non-breaking space that keeps the
                    // rupee sign beside the number.
                    text.AddMarkupContent(0, "₹&nbsp;");
                    text.AddContent(1, item.TotalAmount + item.TotalFreightCharges + item.TotalCleaningCharges + item.TotalLoadingCharges + item.TotalUnloadingCharges + item.TotalRepairingCharges + item.TaxAmount + item.TotalSecurityDeposit + item.TotalAdditionalChargeValue1 + item.TotalAdditionalChargeValue2);
                }));
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// Shows from and to dates joined by a dash; rows with IsFixedCalculation true get a red FD
        /// marker, others an empty span.
        /// </summary>
        private RenderFragment RenderDateRangeCell(CellContext<CenteringInvoiceDetails> context) => builder =>
        {
            var item = context.Item;
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Typo", Typo.body2);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(0, item.FromDate.ToString(DateFormat));
                text.AddContent(1, "-");
                text.AddContent(2, item.ToDate.ToString(DateFormat));
                text.OpenElement(3, "span");
                text.AddAttribute(4, "style", "color:red;font-size: 14px;font-weight: 600;");
                text.AddContent(5, item.IsFixedCalculation == true ? " FD" : "");
                text.CloseElement();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Shows customer name and contact number, then the site name in italics. It reads
        /// CustomerDetail and SiteLocations directly, so both must be filled in each row from the
        /// API.
        /// </summary>
        private RenderFragment RenderCustomerCell(CellContext<CenteringInvoiceDetails> context) => builder =>
        {
            var item = context.Item;
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "style", "font-weight:400;font-size:14px;");
            builder.AddContent(2, item.CustomerDetail.CustomerName);
            builder.AddContent(3, " (");
            builder.AddContent(4, item.CustomerDetail.ContactNumber);
            builder.AddContent(5, ")");
            builder.CloseElement();
            builder.OpenComponent<MudSpacer>(6);
            builder.CloseComponent();
            builder.OpenElement(7, "p");
            builder.AddAttribute(8, "style", "font-style: italic");
            builder.AddContent(9, item.SiteLocations.SiteName);
            builder.CloseElement();
        };

        private RenderFragment RenderActionsCell(CellContext<CenteringInvoiceDetails> context) => builder =>
        {
            var item = context.Item;
            // Latest means the row's ToDate equals the maximum ToDate among data2 rows with the
            // same customer and site. Example: rows for one pair ending in two consecutive months
            // leave only the later one latest. Every grid row comes from data2, so the group is
            // never empty and Max has a value.
            var isLatest = item.ToDate == data2.Where(x => x.CustomerId == item.CustomerId && x.SiteLocationId == item.SiteLocationId).Max(x => x.ToDate);
            // A row is locked if a later invoice exists for its customer and site, or if nothing
            // is owed. Locking disables delete and the payment/discount menu, while details and
            // print stay available.
            var isLocked = !isLatest || item.ClosingBalance == 0;

            AddIconButton(builder, 0, DetailsIcon, Color.Info, () => UpdateAsync(item));
            AddIconButton(builder, 10, PrintIcon, Color.Success, () => ReportAsync(item));
            AddIconButton(builder, 20, DeleteIcon, Color.Error, () => DeleteAsync(item), isLocked);

            builder.OpenComponent<MudMenu>(30);
            builder.AddAttribute(31, "Style", "display: initial !important");
            builder.AddAttribute(32, "Size", Size.Small);
            builder.AddAttribute(33, "Variant", Variant.Filled);
            builder.AddAttribute(34, "Color", Color.Primary);
            builder.AddAttribute(35, "Icon", MenuIcon);
            builder.AddAttribute(36, "Disabled", isLocked);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(menu =>
            {
                // Each item also carries the zero-balance test, so it is disabled even if the menu
                // itself becomes enabled.
                AddMenuItem(menu, 0, "Payment", () => PaymentClick(item), item.ClosingBalance == 0);
                AddMenuItem(menu, 10, "Discount", () => DiscountClick(item), item.ClosingBalance == 0);
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Same wrapping as AddIconButton; the text is rendered as plain content, not markup.
        /// </summary>
        private void AddMenuItem(RenderTreeBuilder builder, int sequence, string text, Action onClick, bool disabled)
        {
            builder.OpenComponent<MudMenuItem>(sequence);
            builder.AddAttribute(sequence + 1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(sequence + 2, "Disabled", disabled);
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows the four Display strings from the view model in coloured read-only boxes; the
        /// numeric totals behind them are set by OnInitializedAsync, Search and Reset.
        /// </summary>
        private void RenderTotals(RenderTreeBuilder builder)
        {
            AddTotalField(builder, 0, "background-color:#8acba67a;font-weight:700;font-size:14px;", "Total Amount", _centeringInvoiceVM.DisplayTotalAmount);
            AddTotalField(builder, 10, "background-color:#e0db95a1;font-weight:700;font-size:14px;", "Tax Amount", _centeringInvoiceVM.DisplayTaxAmount);
            AddTotalField(builder, 20, "background-color:#5069cb54;font-weight:700;font-size:14px;", "Total Payment", _centeringInvoiceVM.DisplayTotalPayment);
            AddTotalField(builder, 30, "background-color:#efd9d97a;font-weight:700;font-size:14px;", "Total Balance", _centeringInvoiceVM.DisplayTotalBalance);
        }

        /// <summary>
        /// Read-only text fields give the totals the outlined look of the filter inputs without
        /// letting them be edited.
        /// </summary>
        private void AddTotalField(RenderTreeBuilder builder, int sequence, string style, string label, string value)
        {
            builder.OpenComponent<MudTextField<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Style", style);
            builder.AddAttribute(sequence + 2, "ReadOnly", true);
            builder.AddAttribute(sequence + 3, "Margin", Margin.Dense);
            builder.AddAttribute(sequence + 4, "Label", label);
            builder.AddAttribute(sequence + 5, "Value", value);
            builder.AddAttribute(sequence + 6, "Variant", Variant.Outlined);
            builder.CloseComponent();
        }

        /// <summary>
        /// Absolute positioning with a dark background covers the surrounding paper with an
        /// indeterminate spinner while isVisible is true at render time.
        /// </summary>
        private void RenderOverlay(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<MudOverlay>(sequence);
            builder.AddAttribute(sequence + 1, "Visible", isVisible);
            builder.AddAttribute(sequence + 2, "Class", WideFlexClass);
            builder.AddAttribute(sequence + 3, "DarkBackground", true);
            builder.AddAttribute(sequence + 4, "Absolute", true);
            builder.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(0);
                overlay.AddAttribute(1, "Color", Color.Secondary);
                overlay.AddAttribute(2, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Text that matches none of Constants.DateFormats is ignored and FromDate stays as it was.
        /// A valid date at or after ToDate moves ToDate to one month later minus a day. Example: a
        /// start on the 1st gives the last day of that month; a start on the 15th gives the 14th of
        /// the next month.
        /// </summary>
        public void FromDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                _centeringInvoiceVM.FromDate = date;
                if (_centeringInvoiceVM.FromDate >= _centeringInvoiceVM.ToDate)
                {
                    _centeringInvoiceVM.ToDate = date.AddMonths(1).AddDays(-1);
                }
            }
        }

        /// <summary>
        /// Rejects a ToDate earlier than FromDate with a snackbar and keeps the old value; an equal
        /// date is accepted, and unparseable text is ignored.
        /// </summary>
        public void ToDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                if (_centeringInvoiceVM.FromDate > date)
                {
                    snackbar.Add("FromDate and ToDate Range wrong.!", Severity.Error);
                    return;
                }
                _centeringInvoiceVM.ToDate = date;
            }
        }

        /// <summary>
        /// Also used as the reload step after generate, delete, payment and discount. Each call
        /// reloads permissions and lists and resets the dates to the current month, but leaves the
        /// customer and site selections in the view model untouched.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            isVisible = true;
            // Day 1 of the current month by the local clock; adding a month and subtracting a day
            // then gives that month's last day for any month length.
            _centeringInvoiceVM.FromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            _centeringInvoiceVM.ToDate = _centeringInvoiceVM.FromDate.AddMonths(1).AddDays(-1);
            // These flags travel with the view model when it is posted for generation or
            // multi-print.
            _centeringInvoiceVM.IsMonthlyBill = true;
            _centeringInvoiceVM.IsTax = true;
            var getCustomerList = "api/DropDown/GetCustomerDD";
            customerDetails = await httpContext.GetListItems<DropDownDTO>(getCustomerList);
            var getCustomerSiteList = "api/DropDown/GetSiteLocationDD".Replace("{customerId}", _centeringInvoiceVM.CustomerId.ToString());
            customerSites = await httpContext.GetListItems<DropDownDTO>(getCustomerSiteList);
            var getMonthlyList = "api/CentringInvoice/GetMonthlyGSTListAsync";
            // The full list is fetched without filters; Search narrows it in memory afterwards.
            data = await httpContext.GetListItems<CenteringInvoiceDetails>(getMonthlyList);
            // From here both fields refer to the same list object until Search assigns a new one
            // to data.
            data2 = data;
            isVisible = false;
            // TotalAmount sums base amount, freight, cleaning, loading, unloading, repairing and
            // security deposit, with tax kept separate. Example: amount 1000, tax 180, advances
            // 500, discount 0 gives balance 1000 + 180 − 500 = 680.
            _centeringInvoiceVM.TotalAmount = data2.Sum(x => x.TotalAmount + x.TotalFreightCharges + x.TotalCleaningCharges + x.TotalLoadingCharges + x.TotalUnloadingCharges + x.TotalRepairingCharges + x.TotalSecurityDeposit);
            _centeringInvoiceVM.TaxAmount = data2.Sum(x => x.TaxAmount);
            _centeringInvoiceVM.TotalPayment = data2.Sum(x => x.TotalAdvance + x.TotalDiscount);
            _centeringInvoiceVM.TotalBalance = (_centeringInvoiceVM.TotalAmount + _centeringInvoiceVM.TaxAmount) - _centeringInvoiceVM.TotalPayment;

            // Needed because reloads started from async void handlers are not followed by an
            // automatic render once they finish.
            StateHasChanged();
        }

        /// <summary>
        /// Filters data2 in memory with no server call, so rows created elsewhere only show after a
        /// reload. A CustomerId or CustomerSiteId of 0 or less means no filter on that field.
        /// </summary>
        private void Search()
        {
            isVisible = true;
            // Containment test: a row passes only if its whole range lies inside the selected
            // range, so a row running from mid-month into the next month is excluded from a
            // one-month search.
            var filtered = data2.Where(x => x.FromDate >= _centeringInvoiceVM.FromDate && x.ToDate <= _centeringInvoiceVM.ToDate).ToList();
            if (_centeringInvoiceVM.CustomerId > 0)
            {
                filtered = filtered.Where(x => x.CustomerId == _centeringInvoiceVM.CustomerId).ToList();
            }
            if (_centeringInvoiceVM.CustomerSiteId > 0)
            {
                filtered = filtered.Where(x => x.SiteLocationId == _centeringInvoiceVM.CustomerSiteId).ToList();
            }
            // A new list goes into data while data2 keeps the full set, so Reset can restore it.
            data = filtered;
            _centeringInvoiceVM.TotalAmount = data.Sum(x => x.TotalAmount + x.TotalFreightCharges + x.TotalCleaningCharges + x.TotalLoadingCharges + x.TotalUnloadingCharges + x.TotalRepairingCharges + x.TotalSecurityDeposit);
            _centeringInvoiceVM.TaxAmount = data.Sum(x => x.TaxAmount);
            _centeringInvoiceVM.TotalPayment = data.Sum(x => x.TotalAdvance + x.TotalDiscount);
            _centeringInvoiceVM.TotalBalance = (_centeringInvoiceVM.TotalAmount + _centeringInvoiceVM.TaxAmount) - _centeringInvoiceVM.TotalPayment;
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Restores the grid to the full list and recomputes the totals; the filter values in the
        /// view model are left as they are.
        /// </summary>
        private void Reset()
        {
            isVisible = true;
            data = data2;
            _centeringInvoiceVM.TotalAmount = data.Sum(x => x.TotalAmount + x.TotalFreightCharges + x.TotalCleaningCharges + x.TotalLoadingCharges + x.TotalUnloadingCharges + x.TotalRepairingCharges + x.TotalSecurityDeposit);
            _centeringInvoiceVM.TaxAmount = data.Sum(x => x.TaxAmount);
            _centeringInvoiceVM.TotalPayment = data.Sum(x => x.TotalAdvance + x.TotalDiscount);
            _centeringInvoiceVM.TotalBalance = (_centeringInvoiceVM.TotalAmount + _centeringInvoiceVM.TaxAmount) - _centeringInvoiceVM.TotalPayment;
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Requires both a customer and a site before posting the whole view model, with dates,
        /// flags and selections, to the add endpoint. It then reloads, which resets the dates to
        /// the current month.
        /// </summary>
        private async void GenerateInvoice()
        {
            isVisible = true;
            if (_centeringInvoiceVM.CustomerId > 0 && _centeringInvoiceVM.CustomerSiteId > 0)
            {
                await httpContext.PostItem<CenteringInvoiceVM>(_centeringInvoiceVM, "api/CentringInvoice/AddAsync");
                await OnInitializedAsync();
            }
            else
            {
                snackbar.Add("Customer and Site Location Mandatory", Severity.Error);
            }
            isVisible = false;
        }

        /// <summary>
        /// Loads the taxpayer pending date ranges and shows them in a dialog. A picked entry fills
        /// customer, site and dates in the view model, so generation can follow directly.
        /// </summary>
        private async void NotGeneratorList()
        {
            isVisible = true;
            // The placeholder in the route is replaced with the literal true, asking for the
            // tax-payer list.
            var monthlyNonGneratorValues = await httpContext.GetListItems<PendingDateRangeDTO>("api/OutwardTransaction/GetMonthlyBillNotGeneratorListsAsync/{isTaxPayer}".Replace("{isTaxPayer}", "true"));
            isVisible = false;
            var parameters = new DialogParameters
            {
                {"list" ,monthlyNonGneratorValues },
            };
            var options = new DialogOptions()
            {
                FullScreen = false,
                MaxWidth = MaxWidth.ExtraLarge,
                CloseButton = true,
                CloseOnEscapeKey = true
            };
            var dialog = _dialogService.Show<MonthlyInvoiceNotGeneratorList>("GST Monthly invoice not generator upcoming or missing list", parameters, options);
            var result = await dialog.Result;
            // Data is null when the dialog closes without a selection, and then nothing is copied.
            if (result.Data != null)
            {
                var selected = result.Data as PendingDateRangeDTO;
                // These nullable fields are read with .Value, so a selection missing any of them
                // throws InvalidOperationException.
                _centeringInvoiceVM.CustomerId = selected.CustomerId.Value;
                _centeringInvoiceVM.CustomerSiteId = selected.SiteLocationId.Value;
                _centeringInvoiceVM.FromDate = selected.StartDate.Value;
                _centeringInvoiceVM.ToDate = selected.EndDate.Value;
                // Matches by Value to set the autocomplete's displayed entry; if the id is not in
                // the loaded list, FirstOrDefault gives null and the field shows empty.
                _centeringInvoiceVM.SelectedCustomerDetails = customerDetails.FirstOrDefault(x => x.Value == selected.CustomerId.Value);
                _centeringInvoiceVM.SelectedCustomerSites = customerSites.FirstOrDefault(x => x.Value == selected.SiteLocationId.Value);
                StateHasChanged();
            }
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Serializes the current filter model with Newtonsoft under the local storage key
        /// filterData. The write is awaited before navigating to the details route without an id.
        /// </summary>
        private async void InvoiceView()
        {
            isVisible = true;
            await localstorage.SaveStringAsync("filterData", JsonConvert.SerializeObject(_centeringInvoiceVM));
            NavigationHelper.NavigateTo("/transactions/invoicemonthlygst/details");
            isVisible = false;
            StateHasChanged();
        }

        private async void OnValidSubmit(EditContext context)
        {
            isVisible = true;

            StateHasChanged();
            isVisible = false;
        }

        /// <summary>
        /// The parameter is the selected DropDownDTO despite its name; its Value becomes
        /// CustomerId. A null argument would throw, and the site selection is not cleared.
        /// </summary>
        private async Task CustomerHasChanged(DropDownDTO customerId)
        {
            isVisible = true;
            _centeringInvoiceVM.CustomerId = customerId.Value;
            _centeringInvoiceVM.SelectedCustomerDetails = customerId;
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Formats Id with at least five zero-padded digits behind a leading space and does an
        /// ordinal, case-sensitive substring match. Example: Id 42 becomes " 00042", so "0004",
        /// "42" and " 000" all match.
        /// </summary>
        private Func<CenteringInvoiceDetails, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if ($" {string.Format("{0:00000}", x.Id)}".Contains(_searchString))
                return true;
            return false;
        };

        /// <summary>
        /// Navigates to the details route with the row's Id appended, unlike InvoiceView, which
        /// navigates without one.
        /// </summary>
        public async void UpdateAsync(CenteringInvoiceDetails e)
        {
            isVisible = true;
            NavigationHelper.NavigateTo($"/transactions/invoicemonthlygst/details/{e.Id.ToString()}");
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Fetches the row's PDF as an HttpFileDTO and passes its bytes to the jsDownloadFile
        /// JavaScript function under the name DraftCode-CustomerName-SiteName.pdf. Any failure in
        /// the fetch, name building or JS call shows one error snackbar.
        /// </summary>
        public async void ReportAsync(CenteringInvoiceDetails e)
        {
            isVisible = true;
            HttpFileDTO dTO = new HttpFileDTO();
            var url = "api/CentringInvoice/MonthlyGSTReportAsync/{id}".Replace("{id}", e.Id.ToString());
            try
            {
                dTO = await httpContext.GetItem<HttpFileDTO>(url);
                var fileName = string.Concat(e.DraftCode, "-", e.CustomerDetail.CustomerName, "-", e.SiteLocations.SiteName, ".pdf");
                await JS.InvokeVoidAsync("jsDownloadFile", fileName, dTO.FileData);
            }
            catch (Exception)
            {
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Posts the whole filter model to get one combined PDF for it and opens it in a new tab
        /// through jsOpenIntoNewTab. Nothing opens if the response or its FileData is null.
        /// </summary>
        public async void MultiReportAsync()
        {
            HttpFileDTO dTO = new HttpFileDTO();
            isVisible = true;
            var url = "api/CentringInvoice/GetMonthlyGSTMultipleInvoicePDFReport";
            var json = await httpContext.PostItem<CenteringInvoiceVM>(_centeringInvoiceVM, url);
            if (json != null)
            {
                // The post result is turned back into text and re-parsed with Newtonsoft to get
                // the file DTO.
                dTO = JsonConvert.DeserializeObject<HttpFileDTO>(json.ToString());
            }
            if (dTO?.FileData != null)
            {
                // The bytes are base64-encoded here, while ReportAsync hands FileData to
                // JavaScript unchanged.
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", dTO.FileName, Convert.ToBase64String(dTO.FileData));
            }
            isVisible = false;
            StateHasChanged();
        }

        public async void DeleteAsync(CenteringInvoiceDetails e)
        {
            // The message box returns null when dismissed, and GetValueOrDefault treats that like
            // Cancel.
            bool? result = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");

            if (result.GetValueOrDefault())
            {
                isVisible = true;
                var url = "api/CentringInvoice/DeleteAsync/{id}".Replace("{id}", e.Id.ToString());
                // Deletes by Id on the server, then reloads the whole page state so lists and
                // totals reflect the removal.
                await httpContext.DeleteItem(url);
                await OnInitializedAsync();
                isVisible = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Opens the payment dialog for the row. A returned VoucherDTO is posted to the vouchers
        /// endpoint and the page reloads, and a result of another type reaches the post as null
        /// through the as cast.
        /// </summary>
        public async void PaymentClick(CenteringInvoiceDetails e)
        {
            isVisible = true;
            var parameters = new DialogParameters
            {
               {"CenteringInvoiceDetails" ,e },
            };
            var dialog = _dialogService.Show<AddPayment>("Add Payment", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                await httpContext.PostItem<VoucherDTO>(result.Data as VoucherDTO, "api/Vouchers/AddAsync");
                snackbar.Add("Payment Created Successfully", Severity.Success);
                await OnInitializedAsync();
            }
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Same flow and endpoint as PaymentClick; only the dialog component and the success
        /// message differ.
        /// </summary>
        public async void DiscountClick(CenteringInvoiceDetails e)
        {
            isVisible = true;
            var parameters = new DialogParameters
            {
               {"CenteringInvoiceDetails" ,e },
            };
            var dialog = _dialogService.Show<AddDiscount>("Add Discount", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                await httpContext.PostItem<VoucherDTO>(result.Data as VoucherDTO, "api/Vouchers/AddAsync");
                snackbar.Add("Discount Created Successfully", Severity.Success);
                await OnInitializedAsync();
            }
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Uses System.Text.Json rather than Newtonsoft to record the clicked row and its index at
        /// the front of _events.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<CenteringInvoiceDetails> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<CenteringInvoiceDetails> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }

        /// <summary>
        /// Case-insensitive substring match on Text. Blank input returns the full list, and either
        /// way a new list is returned so the caller cannot change customerDetails.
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
        /// Same matching as CustomerSearch, over customerSites.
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
        /// Stores the site id and selection without calling StateHasChanged; the re-render comes
        /// from the EventCallback that wraps this handler.
        /// </summary>
        private async Task SiteLocationHasChanged(DropDownDTO siteLocation)
        {
            _centeringInvoiceVM.CustomerSiteId = siteLocation.Value;
            _centeringInvoiceVM.SelectedCustomerSites = siteLocation;
        }
    }
}
