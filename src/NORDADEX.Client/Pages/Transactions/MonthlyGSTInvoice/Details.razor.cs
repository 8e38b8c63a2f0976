/*
 * Shows one or several centring invoices as read-only detail tables, with the item rows grouped by
 * material and each invoice's charge totals underneath. With an `id` in the route it fetches a
 * single invoice by GET. Without one it reads a stored period filter from local storage and POSTs
 * it to get a list of invoices. Both paths fill `_centringInvoiceDTO` and `centeringInvoiceVM`.
 * The markup is then built by hand through `RenderTreeBuilder` helpers: the first invoice feeds
 * the customer card, the view model feeds the period card, and every invoice in the list gets its
 * own table.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.ViewModels;
using HttpClient = NORDADEX.Client.Services.HttpClientBase;

namespace NORDADEX.Client.Pages.Transactions.MonthlyGSTInvoice
{



    [Authorize]
    [Route("/transactions/invoicemonthlygst/details/{id}")]
    [Route("/transactions/invoicemonthlygst/details")]
    public class Details : ComponentBase
    {

        private string _searchString;



        private string _base64 { get; set; }


        /// <summary>
        /// Filled only by the first route; when the second route is used it stays empty and
        /// initialisation takes the monthly filter path.
        /// </summary>
        [Parameter]
        public string id { get; set; }

        private bool success;


        private bool isVisible;

        private bool isReadOnly;


        [Inject]
        private ILocalStorage localstorage { get; set; }

        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private HttpClient httpContext { get; set; }
        /// <summary>
        /// Groups each table's rows by MaterialName, so every material gets its own header row (the
        /// key) and footer row (its summed Total), with no expand or collapse control.
        /// </summary>
        private TableGroupDefinition<CentringInvoiceItemDetailDTO> _groupDefinition = new()
        {
            GroupName = "",
            Indentation = false,
            Expandable = false,
            Selector = (e) => e.MaterialName
        };

        /// <summary>
        /// Starts with two entries; OnInitializedAsync appends one disabled third entry whose label
        /// depends on which route was used. Icons are given as inline SVG path markup.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
{
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Invoice", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>")
        };

        /// <summary>
        /// Flattened list of item details across all loaded invoices; the tables themselves read
        /// each invoice's own detail list rather than this one.
        /// </summary>
        private List<CentringInvoiceItemDetailDTO> data = new List<CentringInvoiceItemDetailDTO>();

        /// <summary>
        /// Drives the layout: one table per entry, and the first entry supplies the customer and
        /// site names shown in the header card.
        /// </summary>
        private List<CentringInvoiceDTO> _centringInvoiceDTO = new();

        /// <summary>
        /// Source of the period card; replaced wholesale on the filter path and partly overwritten
        /// from the fetched invoice on the id path.
        /// </summary>
        private CenteringInvoiceVM centeringInvoiceVM = new CenteringInvoiceVM();

        /// <summary>
        /// Fifteen titles; this count must match the fifteen col elements, the colspan "15" used by
        /// group and footer cells, and the fifteen cells emitted per row, since cells line up with
        /// headers by position only.
        /// </summary>
        private static readonly string[] _headerTitles =
        {
            "Taken Date", "Code", "Taken", "Return Date", "Code", "Return", "Bill Qty", "Balance Qty",
            "Days", "Per Day Rate", "Taxable Amount", "Gst", "CGST", "SGST", "Total"
        };

        /// <summary>
        /// Blazor renders once while this awaits and again when it finishes, so the first paint
        /// shows empty lists and default dates until the data arrives.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;

            if (!string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new("Details", null, disabled: true, icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,3H5C3.89,3,3,3.9,3,5v14c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.11,3,19,3z M19,19H5V7h14V19z M13.5,13 c0,0.83-0.67,1.5-1.5,1.5s-1.5-0.67-1.5-1.5c0-0.83,0.67-1.5,1.5-1.5S13.5,12.17,13.5,13z M12,9c-2.73,0-5.06,1.66-6,4 c0.94,2.34,3.27,4,6,4s5.06-1.66,6-4C17.06,10.66,14.73,9,12,9z M12,15.5c-1.38,0-2.5-1.12-2.5-2.5c0-1.38,1.12-2.5,2.5-2.5 c1.38,0,2.5,1.12,2.5,2.5C14.5,14.38,13.38,15.5,12,15.5z\"/></g>"));
                // The inner expression replaces the placeholder in the literal "{id}" with the
                // route value, so the path simply ends with it; for example an id of 42 gives
                // api/CentringInvoice/GetAsync/42.
                var result = await httpContext.GetItem<CentringInvoiceDTO>($@"api/CentringInvoice/GetAsync/{ "{id}".Replace("{id}", id) }");
                // The single invoice is wrapped into the list so the rendering code can treat both
                // load paths the same way.
                _centringInvoiceDTO.Add(result);
                data = result.CentringInvoiceItemDetailDTOs;
                // On this path the period card shows the fetched invoice's own dates.
                centeringInvoiceVM.FromDate = result.FromDate;
                centeringInvoiceVM.ToDate = result.ToDate;
            }
            else
            {
                // Expects the "filterData" entry to hold a CenteringInvoiceVM as JSON; the
                // deserialized object replaces the field and also becomes the POST body below.
                centeringInvoiceVM = JsonConvert.DeserializeObject<CenteringInvoiceVM>(await localstorage.GetStringAsync("filterData"));
                _breadcrumbItems.Add(new("Monthly Invoice View", null, disabled: true, icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,3H5C3.89,3,3,3.9,3,5v14c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.11,3,19,3z M19,19H5V7h14V19z M13.5,13 c0,0.83-0.67,1.5-1.5,1.5s-1.5-0.67-1.5-1.5c0-0.83,0.67-1.5,1.5-1.5S13.5,12.17,13.5,13z M12,9c-2.73,0-5.06,1.66-6,4 c0.94,2.34,3.27,4,6,4s5.06-1.66,6-4C17.06,10.66,14.73,9,12,9z M12,15.5c-1.38,0-2.5-1.12-2.5-2.5c0-1.38,1.12-2.5,2.5-2.5 c1.38,0,2.5,1.12,2.5,2.5C14.5,14.38,13.38,15.5,12,15.5z\"/></g>"));

                // The response is turned back into text and deserialized as a list. When it is
                // null the field keeps its empty list, so no tables render and the customer lines
                // show only their labels.
                var result = await httpContext.PostItem(centeringInvoiceVM, $"api/CentringInvoice/GetMonthlyInvoiceDetails");
                if (result != null)
                {
                    _centringInvoiceDTO = JsonConvert.DeserializeObject<List<CentringInvoiceDTO>>(result.ToString());
                }

                // Appends to data, which starts empty when the component is created, so the list
                // holds exactly the rows of the invoices loaded here.
                foreach (var x in _centringInvoiceDTO)
                {
                    data.AddRange(x.CentringInvoiceItemDetailDTOs);
                }
            }
        // Requests a re-render so the loaded invoices and dates replace the empty first paint.
        StateHasChanged();
        }

        /// <summary>
        /// Top-level markup: breadcrumbs, then a full-width container holding the grid, then a
        /// style block defining the group and footer cell classes that the table helpers below
        /// refer to by name.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBreadcrumbs>(0);
            builder.AddAttribute(1, "Items", _breadcrumbItems);
            builder.CloseComponent();
            builder.OpenComponent<MudContainer>(2);
            builder.AddAttribute(3, "Class", "mt-4 px-2");
            builder.AddAttribute(4, "MaxWidth", MaxWidth.False);
            // The method group is passed as the container's child content, so the grid is built
            // only when MudContainer renders it.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderGrid);
            builder.CloseComponent();
            builder.AddMarkupContent(6, "<style>\r\n    .mud-table-cell-custom-group {\r\n        font-weight: 500;\r\n    }\r\n\r\n    .mud-table-cell-custom-group-footer {\r\n        padding-bottom: 50px;\r\n        text-align: right;\r\n    }\r\n</style>");
        }

        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderGridItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// Two cards sit side by side from the sm breakpoint up and stack on extra-small screens
        /// (xs 12). Below them, each invoice gets a full-width item holding its table.
        /// </summary>
        private void RenderGridItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 6);
            builder.AddAttribute(3, "md", 6);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper => RenderPaper(paper, RenderCustomer)));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(5);
            builder.AddAttribute(6, "xs", 12);
            builder.AddAttribute(7, "sm", 6);
            builder.AddAttribute(8, "md", 6);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(paper => RenderPaper(paper, RenderPeriod)));
            builder.CloseComponent();

            foreach (var item in _centringInvoiceDTO)
            {
                builder.OpenComponent<MudItem>(10);
                builder.AddAttribute(11, "xs", 12);
                builder.AddAttribute(12, "sm", 12);
                builder.AddAttribute(13, "md", 12);
                // The lambda captures the foreach variable, which is fresh on each iteration, so
                // each table is bound to its own invoice.
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(table => RenderInvoiceTable(table, item)));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudItem>(15);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps header card content in an elevated paper with a fixed height, so the customer and
        /// period cards render at the same size.
        /// </summary>
        private static void RenderPaper(RenderTreeBuilder builder, RenderFragment content)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 2);
            builder.AddAttribute(2, "Class", "pa-4");
            builder.AddAttribute(3, "Style", "height: 100px;");
            builder.AddAttribute(4, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one left-aligned MudText line; the text is captured by the child fragment and
        /// rendered as plain content.
        /// </summary>
        private static void RenderLeftText(RenderTreeBuilder builder, string text)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Align", Align.Left);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Only the first invoice is consulted. If the list is empty the null-conditional gives
        /// null, and concatenating null leaves just the label, e.g. "Name : ".
        /// </summary>
        private void RenderCustomer(RenderTreeBuilder builder)
        {
            RenderLeftText(builder, "To :");
            RenderLeftText(builder, "Name : " + _centringInvoiceDTO.FirstOrDefault()?.CustomerName);
            RenderLeftText(builder, "SiteName : " + _centringInvoiceDTO.FirstOrDefault()?.SiteLocationName);
        }

        private void RenderPeriod(RenderTreeBuilder builder)
        {
            // Dates are formatted day-month-year with two-digit day and month and a four-digit
            // year, separated by hyphens.
            RenderLeftText(builder, "FromDate :" + centeringInvoiceVM.FromDate.ToString("dd-MM-yyyy"));
            RenderLeftText(builder, "ToDate : " + centeringInvoiceVM.ToDate.ToString("dd-MM-yyyy"));
        }

        /// <summary>
        /// Builds one MudTable per invoice, fed with that invoice's detail rows and grouped by the
        /// shared definition. The toolbar and footer lambdas capture the invoice so each table
        /// shows its own draft code and totals. The column, header, row and group templates are
        /// static and shared by all tables.
        /// </summary>
        private void RenderInvoiceTable(RenderTreeBuilder builder, CentringInvoiceDTO item)
        {
            builder.OpenComponent<MudTable<CentringInvoiceItemDetailDTO>>(0);
            builder.AddAttribute(1, "Hover", true);
            builder.AddAttribute(2, "Breakpoint", Breakpoint.Sm);
            builder.AddAttribute(3, "Items", item.CentringInvoiceItemDetailDTOs);
            builder.AddAttribute(4, "FixedHeader", true);
            builder.AddAttribute(5, "GroupBy", _groupDefinition);
            builder.AddAttribute(6, "GroupHeaderStyle", "background-color:var(--mud-palette-background-grey)");
            builder.AddAttribute(7, "GroupFooterClass", "mb-4");
            builder.AddAttribute(8, "Dense", true);
            builder.AddAttribute(9, "MultiSelection", false);
            builder.AddAttribute(10, "ToolBarContent", (RenderFragment)(toolbar => RenderToolBar(toolbar, item)));
            builder.AddAttribute(11, "ColGroup", (RenderFragment)RenderColumnGroup);
            builder.AddAttribute(12, "HeaderContent", (RenderFragment)RenderHeader);
            builder.AddAttribute(13, "GroupHeaderTemplate", (RenderFragment<TableGroupData<object, CentringInvoiceItemDetailDTO>>)RenderGroupHeader);
            builder.AddAttribute(14, "RowTemplate", (RenderFragment<CentringInvoiceItemDetailDTO>)RenderRow);
            builder.AddAttribute(15, "GroupFooterTemplate", (RenderFragment<TableGroupData<object, CentringInvoiceItemDetailDTO>>)RenderGroupFooter);
            builder.AddAttribute(16, "FooterContent", (RenderFragment)(footer => RenderFooter(footer, item)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Toolbar title reads as the from date, a slash, the to date, then the draft code in
        /// parentheses; MudSpacer pushes anything after it to the right.
        /// </summary>
        private static void RenderToolBar(RenderTreeBuilder builder, CentringInvoiceDTO item)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(0, item.FromDate.ToString("dd-MM-yyyy"));
                title.AddContent(1, " / ");
                title.AddContent(2, item.ToDate.ToString("dd-MM-yyyy"));
                title.AddContent(3, " (");
                title.AddContent(4, item.DraftCode);
                title.AddContent(5, ")");
            }));
            builder.CloseComponent();
            builder.OpenComponent<MudSpacer>(2);
            builder.CloseComponent();
        }

        private static void RenderColumnGroup(RenderTreeBuilder builder)
        {
            // One col element per column, fifteen in all, matching the header titles.
            builder.AddMarkupContent(0, "<col><col><col><col><col><col><col><col><col><col><col><col><col><col><col>");
        }

        private static void RenderHeader(RenderTreeBuilder builder)
        {
            foreach (var title in _headerTitles)
            {
                builder.OpenComponent<MudTh>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(header => header.AddContent(0, title)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Group header cell spans all fifteen columns and shows the group key, which is the
        /// MaterialName chosen by the group selector.
        /// </summary>
        private static RenderFragment RenderGroupHeader(TableGroupData<object, CentringInvoiceItemDetailDTO> context)
        {
            return builder =>
            {
                builder.OpenComponent<MudTh>(0);
                builder.AddAttribute(1, "Class", "mud-table-cell-custom-group");
                builder.AddAttribute(2, "colspan", "15");
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(header => header.AddContent(0, $"{context.Key}")));
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Emits fifteen cells in header order. DataLabel is what MudTable shows beside each value
        /// when a row is stacked below the Sm breakpoint.
        /// </summary>
        private static RenderFragment RenderRow(CentringInvoiceItemDetailDTO context)
        {
            return builder =>
            {
                AddCell(builder, "SupplyDate", context.SupplyDate.ToString("dd-MM-yyyy"), false);
                AddCell(builder, "SupplyCode", context.SupplyCode, false);
                AddCell(builder, "SQty", context.SQty, false);
                AddCell(builder, "SupplyReturnDate", context.SupplyReturnDate.ToString("dd-MM-yyyy"), false);
                AddCell(builder, "Supply Return Code", context.SupplyReturnCode, false);
                AddCell(builder, "IQty", context.IQty, true);
                AddCell(builder, "Qty", context.Qty, true);
                // Falls back to Qty when IQty is zero; for example IQty 0 and Qty 12 shows 12,
                // while IQty 5 shows 5.
                AddCell(builder, "Position", context.IQty == decimal.Zero ? context.Qty : context.IQty, true);
                AddCell(builder, "TotalDays", context.TotalDays, true);
                AddCell(builder, "PerDayRate", context.PerDayRate, true);
                AddCell(builder, "Taxable Amount", context.TaxableAmount, true);
                // The GST rate is shown with a percent sign appended, e.g. 18 becomes "18 %".
                AddCell(builder, "Gst", $"{context.GST} %", true);
                AddCell(builder, "CGST", context.CGST, true);
                AddCell(builder, "SGST", context.SGST, true);
                AddCell(builder, "Total", context.Total, true);
            };
        }

        /// <summary>
        /// Right alignment is requested for the numeric columns. Skipping sequence 1 for
        /// left-aligned cells is harmless because each sequence number stays tied to the same
        /// source position.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, string label, object value, bool alignRight)
        {
            builder.OpenComponent<MudTd>(0);
            if (alignRight)
            {
                builder.AddAttribute(1, "Style", "text-align: right");
            }
            builder.AddAttribute(2, "DataLabel", label);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, value)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sums Total over the rows of one material group; for example rows of 100.50 and 49.50
        /// show "Material Rent: 150.00".
        /// </summary>
        private static RenderFragment RenderGroupFooter(TableGroupData<object, CentringInvoiceItemDetailDTO> context)
        {
            return builder =>
            {
                builder.OpenComponent<MudTh>(0);
                builder.AddAttribute(1, "Class", "mud-table-cell-custom-group mud-table-cell-custom-group-footer");
                builder.AddAttribute(2, "colspan", "15");
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(footer =>
                {
                    footer.AddContent(0, "Material Rent: ");
                    footer.AddContent(1, context.Items.Sum(e => e.Total));
                }));
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Single footer cell spanning the full table width, holding the invoice's charge
        /// breakdown.
        /// </summary>
        private static void RenderFooter(RenderTreeBuilder builder, CentringInvoiceDTO item)
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "Class", "mud-table-cell-custom-group mud-table-cell-custom-group-footer");
            builder.AddAttribute(2, "colspan", "15");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(totals => RenderTotals(totals, item)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes the invoice's charge breakdown as text separated by markup line breaks and rules.
        /// Most figures come straight from the DTO, but Total Amount is computed here. Balance
        /// Amount shows ClosingBalance as received.
        /// </summary>
        private static void RenderTotals(RenderTreeBuilder builder, CentringInvoiceDTO item)
        {
            builder.AddMarkupContent(0, "Opening Balance: ");
            builder.AddContent(1, item.OpeningBalance);
            builder.AddMarkupContent(2, " <br><hr>Material Rent: ");
            builder.AddContent(3, item.TotalAmount);
            builder.AddMarkupContent(4, "<br>Total Freight Charges: ");
            builder.AddContent(5, item.TotalFreightCharges);
            builder.AddMarkupContent(6, " <br>Total Loading Charges: ");
            builder.AddContent(7, item.TotalLoadingCharges);
            builder.AddMarkupContent(8, " <br>Total UnLoading Charges: ");
            builder.AddContent(9, item.TotalUnloadingCharges);
            builder.AddMarkupContent(10, " <br>Total Repairing Charges: ");
            builder.AddContent(11, item.TotalRepairingCharges);
            builder.AddMarkupContent(12, " <br>Total Cleaning Charges: ");
            builder.AddContent(13, item.TotalCleaningCharges);
            builder.AddMarkupContent(14, " <br>");
            // Each additional charge line appears only when its value is non-zero, labelled by its
            // paired key.
            if (item.AdditionalChargeValue1 != decimal.Zero)
            {
                AddAdditionalCharge(builder, 15, item.AdditionalChargeKey1, item.AdditionalChargeValue1);
            }
            if (item.AdditionalChargeValue2 != decimal.Zero)
            {
                AddAdditionalCharge(builder, 16, item.AdditionalChargeKey2, item.AdditionalChargeValue2);
            }
            builder.AddMarkupContent(17, "<hr>Material Tax Amount:");
            builder.AddContent(18, item.TaxAmount);
            builder.AddMarkupContent(19, "<br>Total Amount: ");
            // Adds the opening balance, freight, loading, unloading, repairing and cleaning
            // charges and material rent; tax, additional charges, advance and discount are not
            // included. For example, an opening of 100, rent of 500 and freight of 50 with other
            // charges zero gives 650.
            builder.AddContent(20, item.OpeningBalance + item.TotalFreightCharges + item.TotalLoadingCharges + item.TotalUnloadingCharges + item.TotalRepairingCharges + item.TotalCleaningCharges + item.TotalAmount);
            builder.AddMarkupContent(21, " <br>Total Advance: ");
            builder.AddContent(22, item.TotalAdvance);
            builder.AddMarkupContent(23, " <br>Total Discount: ");
            builder.AddContent(24, item.TotalDiscount);
            builder.AddMarkupContent(25, " <br><hr>Balance Amount: ");
            builder.AddContent(26, item.ClosingBalance);
            builder.AddMarkupContent(27, " <br>");
        }

        /// <summary>
        /// Renders one "key : value" line. The attribute sequence is offset by 100, so the calls
        /// with 15 and 16 use 115 and 116 and stay clear of the 0 to 27 range used in RenderTotals.
        /// </summary>
        private static void AddAdditionalCharge(RenderTreeBuilder builder, int sequence, string key, decimal value)
        {
            builder.OpenComponent<MudText>(sequence);
            builder.AddAttribute(sequence + 100, "ChildContent", (RenderFragment)(charge =>
            {
                charge.AddContent(0, key);
                charge.AddContent(1, " : ");
                charge.AddContent(2, value);
                charge.AddMarkupContent(3, "<br>");
            }));
            builder.CloseComponent();
        }
    }
}
