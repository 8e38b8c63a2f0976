/*
 * Shows monthly invoice details as a MudBlazor page whose render tree is built by hand instead of
 * from Razor markup. On initialization it either loads one invoice by the route id or posts a
 * filter read from local storage and receives a list of invoices. Both paths fill
 * _centringInvoiceDTO, which drives rendering. BuildRenderTree draws breadcrumbs, a customer card,
 * a period card, and then one grouped table per invoice. Each table has per-material subtotals and
 * a footer summary of charges and balances. Sequence numbers in each builder method are spaced so
 * that sibling frames never share a number within one method.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Generic;
using NORDADEX.Client.Services;
using NORDADEX.Client.Shared;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.ViewModels;

namespace NORDADEX.Client.Pages.Transactions.MonthlyInvoice
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Route("/transactions/monthlyinvoice/details/{id}")]
    [Route("/transactions/monthlyinvoice/details")]
    public class Details : ComponentBase
    {
        #region Variables
        private string _searchString;
        private bool success;
        #endregion

        #region Variables
        /// <summary>
        /// Starts with two fixed crumbs; OnInitializedAsync appends a third, disabled crumb that
        /// names whichever load path was taken.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
    {
         new BreadcrumbItem("Home", href: "#",  icon: Icons.Material.Filled.Home),
          new BreadcrumbItem("Invoice", href: "#", icon: Icons.Material.Filled.ArrowCircleRight),
    };
        #endregion

        #region Parameter
        private string _base64 { get; set; }
        /// <summary>
        /// Route value; when it is null or empty, the page loads through the saved filter instead
        /// of by a single invoice.
        /// </summary>
        [Parameter]
        public string id { get; set; }
        #endregion

        private bool isVisible;
        private bool isReadOnly;

        #region Event 
        /// <summary>
        /// Event to fetch initial data...
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The id path wraps the one fetched invoice into _centringInvoiceDTO, so the rendering
            // code handles a single invoice and a filtered list the same way.
            isVisible = true;
            if (!string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Details", href: null, disabled: true, icon: Icons.Material.Filled.Preview));
                // fetch invoice by given id

                CentringInvoiceDTO c = await httpContext.GetItem<CentringInvoiceDTO>("api/CentringInvoice/GetAsync/{id}".Replace("{id}", id));
                // Adding to the list, not replacing it, lets RenderGridItems loop over one invoice
                // exactly as it would over many.
                _centringInvoiceDTO.Add(c);

                data = c.CentringInvoiceItemDetailDTOs;
                // The period card reads its dates from centeringInvoiceVM, so the invoice's own
                // range is copied there to fill that card on this path.
                centeringInvoiceVM.FromDate = c.FromDate;
                centeringInvoiceVM.ToDate = c.ToDate;
            }
            else
            {
                // The filter path reads the JSON string stored under "filterData" in local storage
                // and deserializes it into the filter view model, which also supplies the period
                // card's dates.
                centeringInvoiceVM = Newtonsoft.Json.JsonConvert.DeserializeObject<CenteringInvoiceVM>(await localstorage.GetStringAsync("filterData"));
                _breadcrumbItems.Add(new BreadcrumbItem("Monthly Invoice View", href: null, disabled: true, icon: Icons.Material.Filled.Preview));
                // The filter is posted as the request body, and the response is parsed below as a
                // JSON array of invoices.
                var result = await httpContext.PostItem(centeringInvoiceVM, $"api/CentringInvoice/GetMonthlyInvoiceDetails");
                // When the post returns null, _centringInvoiceDTO stays the empty list from its
                // initializer, so the loop below adds nothing and the page shows no tables.
                if (result != null)
                {
                    // deserialize
                    _centringInvoiceDTO = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CentringInvoiceDTO>>(result.ToString());
                }

                // Flattens the item rows of every returned invoice into data, in invoice order.
                foreach (var x in _centringInvoiceDTO)
                {
                    data.AddRange(x.CentringInvoiceItemDetailDTOs);
                }

            }
            // Requests a render once the awaited loads have filled the fields used by the render
            // methods.
            StateHasChanged();

        }
        #endregion

        #region Dependancy Injection
        [Inject]
        private ILocalStorage localstorage { get; set; }

        /// <summary>
        /// Snackbar 
        /// </summary>
        [Inject]
        private ISnackbar snackbar { get; set; }

        /// <summary>
        /// Dialog service...
        /// </summary>
        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

        #endregion


        /// <summary>
        /// Groups each table's rows by MaterialName, with no indentation and no collapse toggle, so
        /// every group's header, rows and footer stay visible.
        /// </summary>
        TableGroupDefinition<CentringInvoiceItemDetailDTO> _groupDefinition = new()
        {
            GroupName = "",
            Indentation = false,
            Expandable = false,
            Selector = (e) => e.MaterialName
        };

        /// <summary>
        /// Item rows across all loaded invoices; each table binds its own invoice's list, not this
        /// one.
        /// </summary>
        private System.Collections.Generic.List<CentringInvoiceItemDetailDTO> data = new System.Collections.Generic.List<CentringInvoiceItemDetailDTO>();
        private System.Collections.Generic.List<CentringInvoiceDTO> _centringInvoiceDTO = new System.Collections.Generic.List<CentringInvoiceDTO>();
        private CenteringInvoiceVM centeringInvoiceVM = new CenteringInvoiceVM();

        #region Layout
        /// <summary>
        /// Day-month-year format used for every date shown on the page, for example 05-03-2024.
        /// </summary>
        private const string DateFormat = "dd-MM-yyyy";
        /// <summary>
        /// Newline and indentation inserted as whitespace markup between sibling cells and
        /// elements.
        /// </summary>
        private const string RowSeparator = "\r\n                        ";
        private const string FooterCellClass = "mud-table-cell-custom-group mud-table-cell-custom-group-footer";

        /// <summary>
        /// Eleven column titles; this count must match the eleven cells in RenderRow and the
        /// colspan of "11" in RenderWideHeaderCell, or the header, rows and group cells fall out of
        /// alignment.
        /// </summary>
        private static readonly string[] HeaderTitles =
        {
            "Taken Date", "Code", "Taken", "Return Date", "Code", "Return",
            "Bill Qty", "Balance Qty", "Days", "Per Day Rate", "Total"
        };

        /// <summary>
        /// One &lt;col&gt; element per header title, joined by RowSeparator, giving eleven columns
        /// for the table's ColGroup.
        /// </summary>
        private static readonly string ColumnGroupMarkup = string.Join(RowSeparator, Enumerable.Repeat("<col>", HeaderTitles.Length));

        /// <summary>
        /// Defines the two CSS classes used by the group header cells, the group footers and the
        /// summary footer: the footer class right-aligns and pads the bottom.
        /// </summary>
        private const string StyleMarkup =
            "<style>\r\n" +
            "    .mud-table-cell-custom-group {\r\n" +
            "        font-weight: 500;\r\n" +
            "    }\r\n\r\n" +
            "    .mud-table-cell-custom-group-footer {\r\n" +
            "        padding-bottom: 50px;\r\n" +
            "        text-align: right;\r\n" +
            "    }\r\n" +
            "</style>";

        /// <summary>
        /// Emits the breadcrumbs, then a full-width container whose content is the grid, then the
        /// style block, with sequence numbers 0 to 8 in order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBreadcrumbs>(0);
            builder.AddAttribute(1, "Items", _breadcrumbItems);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n");
            builder.OpenComponent<MudContainer>(3);
            builder.AddAttribute(4, "Class", "mt-4 px-2");
            builder.AddAttribute(5, "MaxWidth", MaxWidth.False);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderGrid);
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\r\n\r\n\r\n\r\n");
            builder.AddMarkupContent(8, StyleMarkup);
        }

        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderGridItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// RenderGridItem uses sequence through sequence+4, so calls start at 0, 20 and 30, with
        /// markup at 10 and the trailing item at 40, to keep their frame numbers apart. Example:
        /// the period card uses 20 to 24.
        /// </summary>
        private void RenderGridItems(RenderTreeBuilder builder)
        {
            RenderGridItem(builder, 0, 6, RenderCustomerPaper);
            builder.AddMarkupContent(10, "\r\n        ");
            RenderGridItem(builder, 20, 6, RenderPeriodPaper);
            // Every table is emitted with the same sequence 30; Blazor diffs these repeated frames
            // by position within the loop.
            foreach (var item in _centringInvoiceDTO)
            {
                RenderGridItem(builder, 30, 12, RenderInvoiceTable(item));
            }
            builder.OpenComponent<MudItem>(40);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps content in a MudItem that is full width on extra-small screens and has the given
        /// column width on sm and md. For example, width 6 gives half of a twelve-column row, and
        /// 12 gives a full row.
        /// </summary>
        private static void RenderGridItem(RenderTreeBuilder builder, int sequence, int width, RenderFragment content)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddAttribute(sequence + 1, "xs", 12);
            builder.AddAttribute(sequence + 2, "sm", width);
            builder.AddAttribute(sequence + 3, "md", width);
            builder.AddAttribute(sequence + 4, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Card with fixed elevation, padding and a 100px height, shared by the customer and period
        /// cards.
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
        /// Uses three sequence numbers starting at the given one, so callers space consecutive
        /// texts 20 apart with separator markup at the value between them.
        /// </summary>
        private static void RenderLeftText(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenComponent<MudText>(sequence);
            builder.AddAttribute(sequence + 1, "Align", Align.Left);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(b => b.AddContent(0, text)));
            builder.CloseComponent();
        }

        private void RenderCustomerPaper(RenderTreeBuilder builder)
        {
            RenderPaper(builder, b =>
            {
                // Customer and site come from the first invoice only; when the list is empty, the
                // null-conditional leaves the name parts blank instead of throwing.
                var first = _centringInvoiceDTO.FirstOrDefault();
                RenderLeftText(b, 0, "To :");
                b.AddMarkupContent(10, "\r\n                ");
                RenderLeftText(b, 20, "Name : " + first?.CustomerName);
                b.AddMarkupContent(30, "\r\n                ");
                RenderLeftText(b, 40, "SiteName : " + first?.SiteLocationName);
            });
        }

        private void RenderPeriodPaper(RenderTreeBuilder builder)
        {
            RenderPaper(builder, b =>
            {
                // Dates come from the view model, either copied from the fetched invoice or
                // deserialized from the stored filter.
                RenderLeftText(b, 0, "FromDate :" + centeringInvoiceVM.FromDate.ToString(DateFormat));
                b.AddMarkupContent(10, "\r\n                ");
                RenderLeftText(b, 20, "ToDate : " + centeringInvoiceVM.ToDate.ToString(DateFormat));
            });
        }

        /// <summary>
        /// Returns a fragment that closes over one invoice, so each table binds that invoice's
        /// rows, toolbar and summary rather than shared page state.
        /// </summary>
        private RenderFragment RenderInvoiceTable(CentringInvoiceDTO item) => builder =>
        {
            builder.OpenComponent<MudTable<CentringInvoiceItemDetailDTO>>(0);
            builder.AddAttribute(1, "Hover", true);
            builder.AddAttribute(2, "Breakpoint", Breakpoint.Sm);
            builder.AddAttribute(3, "Items", item.CentringInvoiceItemDetailDTOs);
            builder.AddAttribute(4, "Striped", true);
            builder.AddAttribute(5, "GroupBy", _groupDefinition);
            builder.AddAttribute(6, "GroupHeaderStyle", "background-color:var(--mud-palette-background-grey)");
            builder.AddAttribute(7, "GroupFooterClass", "mb-4");
            builder.AddAttribute(8, "Dense", true);
            builder.AddAttribute(9, "MultiSelection", false);
            // Lambdas are used here because RenderToolBar and RenderSummary need the invoice as an
            // extra argument beyond the builder.
            builder.AddAttribute(10, "ToolBarContent", (RenderFragment)(b => RenderToolBar(b, item)));
            builder.AddAttribute(11, "ColGroup", (RenderFragment)(b => b.AddMarkupContent(0, ColumnGroupMarkup)));
            builder.AddAttribute(12, "HeaderContent", (RenderFragment)RenderHeader);
            builder.AddAttribute(13, "GroupHeaderTemplate", (RenderFragment<TableGroupData<object, CentringInvoiceItemDetailDTO>>)RenderGroupHeader);
            builder.AddAttribute(14, "RowTemplate", (RenderFragment<CentringInvoiceItemDetailDTO>)RenderRow);
            builder.AddAttribute(15, "GroupFooterTemplate", (RenderFragment<TableGroupData<object, CentringInvoiceItemDetailDTO>>)RenderGroupFooter);
            builder.AddAttribute(16, "FooterContent", (RenderFragment)(b => RenderSummary(b, item)));
            builder.CloseComponent();
        };

        /// <summary>
        /// Toolbar reads "from / to (draft code)", followed by a spacer. For example: 01-03-2024 /
        /// 31-03-2024 (code).
        /// </summary>
        private static void RenderToolBar(RenderTreeBuilder builder, CentringInvoiceDTO item)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b =>
            {
                b.AddContent(0, item.FromDate.ToString(DateFormat));
                b.AddContent(1, " / ");
                b.AddContent(2, item.ToDate.ToString(DateFormat));
                b.AddContent(3, " (");
                b.AddContent(4, item.DraftCode);
                b.AddContent(5, ")");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(2, RowSeparator);
            builder.OpenComponent<MudSpacer>(3);
            builder.CloseComponent();
        }

        private static void RenderHeader(RenderTreeBuilder builder)
        {
            // A separator goes before every cell except the first, so whitespace appears only
            // between header cells.
            for (int i = 0; i < HeaderTitles.Length; i++)
            {
                if (i > 0)
                {
                    builder.AddMarkupContent(0, RowSeparator);
                }
                // Copying into a loop-local means each ChildContent lambda captures its own title;
                // capturing i instead would make every lambda read the final value of i, which is
                // past the array's end.
                var title = HeaderTitles[i];
                builder.OpenComponent<MudTh>(1);
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(b => b.AddContent(0, title)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// The group key is the MaterialName selected by _groupDefinition, shown as a full-width
        /// bold header cell.
        /// </summary>
        private static RenderFragment RenderGroupHeader(TableGroupData<object, CentringInvoiceItemDetailDTO> group) => builder =>
        {
            RenderWideHeaderCell(builder, "mud-table-cell-custom-group", b => b.AddContent(0, $"{group.Key}"));
        };

        /// <summary>
        /// Shows the per-material subtotal as the sum of Total over that group's rows. For example,
        /// rows with totals 120 and 80 show "Material Rent: 200".
        /// </summary>
        private static RenderFragment RenderGroupFooter(TableGroupData<object, CentringInvoiceItemDetailDTO> group) => builder =>
        {
            RenderWideHeaderCell(builder, FooterCellClass, b =>
            {
                b.AddContent(0, "Material Rent: ");
                b.AddContent(1, group.Items.Sum(e => e.Total));
            });
        };

        /// <summary>
        /// Spans all eleven columns so the group header, group footer and summary each occupy one
        /// full-width cell.
        /// </summary>
        private static void RenderWideHeaderCell(RenderTreeBuilder builder, string cssClass, RenderFragment content)
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "Class", cssClass);
            builder.AddAttribute(2, "colspan", "11");
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds eleven cells in header order; DataLabel supplies the column name that MudTable
        /// shows beside each value when the table collapses below the Sm breakpoint.
        /// </summary>
        private static RenderFragment RenderRow(CentringInvoiceItemDetailDTO row) => builder =>
        {
            // Quantity and money columns from IQty onward are right-aligned; dates, codes and SQty
            // stay left-aligned.
            var cells = new (string Label, object Value, bool AlignRight)[]
            {
                ("SupplyDate", row.SupplyDate.ToString(DateFormat), false),
                ("SupplyCode", row.SupplyCode, false),
                ("SQty", row.SQty, false),
                ("SupplyReturnDate", row.SupplyReturnDate.ToString(DateFormat), false),
                ("Supply Return Code", row.SupplyReturnCode, false),
                ("IQty", row.IQty, true),
                ("Qty", row.Qty, true),
                ("Position", row.IQty == 0 ? row.Qty : row.IQty, true),
                ("TotalDays", row.TotalDays, true),
                ("PerDayRate", row.PerDayRate, true),
                ("Total", row.Total, true),
            };

            for (int i = 0; i < cells.Length; i++)
            {
                if (i > 0)
                {
                    builder.AddMarkupContent(0, RowSeparator);
                }
                // As in RenderHeader, the loop-local copy makes each cell's lambda capture its own
                // value instead of the loop index.
                var cell = cells[i];
                builder.OpenComponent<MudTd>(1);
                if (cell.AlignRight)
                {
                    builder.AddAttribute(2, "Style", "text-align: right");
                }
                builder.AddAttribute(3, "DataLabel", cell.Label);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddContent(0, cell.Value)));
                builder.CloseComponent();
            }
        };

        private static void RenderSummary(RenderTreeBuilder builder, CentringInvoiceDTO item)
        {
            // Total Amount is the sum of the opening balance, every charge, the material rent and
            // the round-off. For example, 100 + 20 + 0 + 0 + 0 + 0 + 500 + 0.5 = 620.5. Advance
            // and discount are not part of this sum.
            var grandTotal = item.OpeningBalance + item.TotalFreightCharges + item.TotalLoadingCharges
                + item.TotalUnloadingCharges + item.TotalRepairingCharges + item.TotalCleaningCharges
                + item.TotalAmount + item.RoundOffValue;

            RenderWideHeaderCell(builder, FooterCellClass, b =>
            {
                b.AddMarkupContent(0, "\r\n                            Opening Balance: ");
                b.AddContent(1, item.OpeningBalance);
                b.AddMarkupContent(2, " <br>\r\n                            <hr>\r\n                            Material Rent: ");
                b.AddContent(3, item.TotalAmount);
                b.AddMarkupContent(4, "<br>\r\n                            Total Freight Charges: ");
                b.AddContent(5, item.TotalFreightCharges);
                b.AddMarkupContent(6, " <br>\r\n                            Total Loading Charges: ");
                b.AddContent(7, item.TotalLoadingCharges);
                b.AddMarkupContent(8, " <br>\r\n                            Total UnLoading Charges: ");
                b.AddContent(9, item.TotalUnloadingCharges);
                b.AddMarkupContent(10, " <br>\r\n                            Total Repairing Charges: ");
                b.AddContent(11, item.TotalRepairingCharges);
                b.AddMarkupContent(12, " <br>\r\n                            Total Cleaning Charges: ");
                b.AddContent(13, item.TotalCleaningCharges);
                b.AddMarkupContent(14, " <br>\r\n                            <hr>\r\n                            Round Off: ");
                b.AddContent(15, item.RoundOffValue);
                b.AddMarkupContent(16, " <br>\r\n                            Total Amount: ");
                b.AddContent(17, grandTotal);
                b.AddMarkupContent(18, " <br>\r\n                            Total Advance: ");
                b.AddContent(19, item.TotalAdvance);
                b.AddMarkupContent(20, " <br>\r\n                            Total Discount: ");
                b.AddContent(21, item.TotalDiscount);
                b.AddMarkupContent(22, " <br>\r\n                            <hr>\r\n\r\n                           \r\n                            Balance Amount: ");
                // The balance line shows ClosingBalance as the DTO supplies it; it is not computed
                // here from the grand total, advance or discount.
                b.AddContent(23, item.ClosingBalance);
                b.AddMarkupContent(24, " <br>");
            });
        }
        #endregion
    }
}
