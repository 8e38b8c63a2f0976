/*
 * Loads the customer list once, fetches per-customer report rows from the server, and shows them
 * in a MudBlazor table with an autocomplete filter and a PDF button. On start the customer list is
 * loaded first, then the rows are fetched with the request's CustomerId still unset. Choosing or
 * clearing a customer updates the shared accountReportRequest and fetches the rows again. The PDF
 * button sends a separate request with the same CustomerId, shows an overlay while waiting, then
 * passes the returned file to JavaScript or shows the server's message. The markup is built in
 * BuildRenderTree with fixed sequence numbers.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.Net;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using MudBlazor;

namespace NORDADEX.Client.Pages.Report
{
    [Route("/report/customerwise")]
    public class CustomerWise : ComponentBase
    {
       
        [Inject] IJSRuntime? JS { get; set; }
        [Inject] HttpClientBase httpContext { get; set; }
        [Inject] ISnackbar snackbar { get; set; }
        /// <summary>
        /// Drives the MudOverlay spinner; GenerateReport sets it to true only while it waits for
        /// the server.
        /// </summary>
        private bool isVisible = false;
        /// <summary>
        /// Shared filter state: CustomerHasChanged writes CustomerId, FilterData posts the whole
        /// object, and GenerateReport copies only CustomerId from it.
        /// </summary>
        private AccountReportRequest accountReportRequest = new AccountReportRequest();
        /// <summary>
        /// Bound to the table's Items and replaced as a whole on each FilterData call.
        /// </summary>
        private List<CustomerWiseDTO> _allData = new List<CustomerWiseDTO>();
        /// <summary>
        /// Fetched once at initialization; CustomerSearch filters this in-memory copy, so later
        /// searches make no server calls.
        /// </summary>
        private List<CustomerDetail> customerList = new List<CustomerDetail>();
        protected override async Task OnInitializedAsync()
        {
            // Customers are loaded before the first FilterData so the autocomplete has items as
            // soon as the page renders with data.
            customerList = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            await FilterData();
            StateHasChanged();
        }
        /// <summary>
        /// Receives null when the autocomplete is cleared, so the null-conditional sets CustomerId
        /// to null rather than throwing. The value is also stored in selectedCustomerDetails
        /// because the autocomplete's Value is bound to that property.
        /// </summary>
        private async void CustomerHasChanged(CustomerDetail customerDetail)
        {
            accountReportRequest.CustomerId = customerDetail?.Id;
            selectedCustomerDetails = customerDetail;
            await FilterData();
            // The handler is async void, so the EventCallback's automatic render runs at the first
            // await, before the new rows arrive. This call renders again after FilterData has
            // replaced _allData.
            StateHasChanged();
        }
        /// <summary>
        /// A blank or whitespace-only value returns every customer sorted by name. Otherwise a
        /// customer matches when the text appears anywhere in CustomerName or ContactPerson,
        /// ignoring case. For example, "trad" matches a customer named "Global Trading", and the
        /// matches are also sorted by name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerList.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase)
                || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();
            return customerList.OrderBy(x => x.CustomerName).ToList();
        }
        /// <summary>
        /// The table's Loading indicator reads _loading, so the indicator appears only if a render
        /// happens while the post is still pending.
        /// </summary>
        private async Task FilterData()
        {
            _loading = true;
            var response = await httpContext.PostItem(accountReportRequest, "api/AccountReports/GetAllCustomerAsync");
            // The response is turned into its JSON text and deserialized into a new list that
            // replaces the previous rows.
            _allData = JsonConvert.DeserializeObject<List<CustomerWiseDTO>>(response.ToString());
            _loading = false;
        }
        /// <summary>
        /// Builds a fresh request holding only CustomerId and ReportType "Customer", so no other
        /// field of accountReportRequest is sent. The overlay flag is set and rendered before the
        /// await so the spinner is visible while the report is produced.
        /// </summary>
        private async void GenerateReport()
        {
            isVisible = true;
            StateHasChanged();
            HttpFileDTO result = JsonConvert.DeserializeObject<HttpFileDTO>((await httpContext.PostItem(new AccountReportRequest()
            {
                CustomerId = accountReportRequest.CustomerId,
                ReportType = "Customer"
            }, "api/AccountReports/GetReport")).ToString());
            // Cleared before the status check, so the overlay hides whether a file or a warning
            // follows.
            isVisible = false;
            if (result.StatusCode == HttpStatusCode.OK)
            {
                // The file bytes are base64-encoded so they can cross JS interop as a string,
                // together with the file name, to the JavaScript function jsOpenIntoNewTab.
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", result.FileName, Convert.ToBase64String(result.FileData));
            }
            else
            {
                // For any status other than OK, no file is opened and the server's message is
                // shown as a warning.
                snackbar.Add(result.Message, Severity.Warning);
            }
            StateHasChanged();
        }
        /// <summary>
        /// Each sequence number is a literal tied to its call site. Blazor's diffing compares
        /// frames by these numbers, so new elements need new unique numbers and existing ones must
        /// not be computed or reused.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudPaper>(0);
            __builder.AddAttribute(1, "Elevation", 0);
            __builder.AddAttribute(2, "Class", "flex flex-col pa-4 rounded-lg");
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(4);
                paper.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudText>(6);
                    stack.AddAttribute(7, "Class", "input-box-style2");
                    stack.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, "Customers")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudStack>(10);
                    stack.AddAttribute(11, "Row", true);
                    stack.AddAttribute(12, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<MudAutocomplete<CustomerDetail>>(13);
                        // A null MaxItems removes the autocomplete's default limit, so every
                        // customer returned by CustomerSearch is listed.
                        row.AddAttribute(14, "MaxItems", (int?)null);
                        row.AddAttribute(15, "Variant", Variant.Outlined);
                        row.AddAttribute(16, "Adornment", Adornment.End);
                        row.AddAttribute(17, "AnchorOrigin", Origin.BottomCenter);
                        row.AddAttribute(18, "Margin", Margin.Dense);
                        row.AddAttribute(19, "Label", "Customers(s)");
                        // Value and ValueChanged form a manual binding: the component shows
                        // selectedCustomerDetails, and CustomerHasChanged writes it back.
                        row.AddAttribute(20, "Value", selectedCustomerDetails);
                        row.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<CustomerDetail>(this, CustomerHasChanged));
                        row.AddAttribute(22, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CustomerDetail>>>(CustomerSearch));
                        // Shows a customer as name plus number in parentheses, for example "Acme
                        // (98765)". Null gives null, which leaves the box empty after clearing.
                        row.AddAttribute(23, "ToStringFunc", new Func<CustomerDetail, string>(e => e != null ? e.CustomerName + " (" + e.ContactNumber + ")" : null));
                        row.AddAttribute(24, "Strict", false);
                        row.CloseComponent();

                        row.OpenComponent<BlazeButton>(25);
                        row.AddAttribute(26, "Color", Color.Error);
                        // Starts the report for whatever CustomerId is currently in
                        // accountReportRequest.
                        row.AddAttribute(27, "OnClick", EventCallback.Factory.Create(this, GenerateReport));
                        row.AddAttribute(28, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v4c0 1.1.9 2 2 2h2v2c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2v-2h2c1.1 0 2-.9 2-2v-4c0-1.66-1.34-3-3-3zm-4 11H9c-.55 0-1-.45-1-1v-4h8v4c0 .55-.45 1-1 1zm4-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-2-9H7c-.55 0-1 .45-1 1v2c0 .55.45 1 1 1h10c.55 0 1-.45 1-1V4c0-.55-.45-1-1-1z\"/>");
                        row.AddAttribute(29, "Text", "Pdf");
                        row.CloseComponent();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<MudTable<CustomerWiseDTO>>(30);
                    // Both values come from FilterData; the table reflects them on the next
                    // render.
                    stack.AddAttribute(31, "Loading", _loading);
                    stack.AddAttribute(32, "Items", _allData);
                    stack.AddAttribute(33, "Dense", true);
                    stack.AddAttribute(34, "Hover", true);
                    stack.AddAttribute(35, "Height", "350px;");
                    stack.AddAttribute(36, "FixedHeader", true);
                    stack.AddAttribute(37, "FixedFooter", true);
                    stack.AddAttribute(38, "HeaderContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<MudTh>(39);
                        header.AddAttribute(40, "ChildContent", (RenderFragment)(th => th.AddContent(41, "Customer Name")));
                        header.CloseComponent();
                        header.OpenComponent<MudTh>(42);
                        header.AddAttribute(43, "ChildContent", (RenderFragment)(th => th.AddContent(44, "Contact Number")));
                        header.CloseComponent();
                        header.OpenComponent<MudTh>(45);
                        header.AddAttribute(46, "ChildContent", (RenderFragment)(th => th.AddContent(47, "Contact Person")));
                        header.CloseComponent();
                        header.OpenComponent<MudTh>(48);
                        header.AddAttribute(49, "ChildContent", (RenderFragment)(th => th.AddContent(50, "GST")));
                        header.CloseComponent();
                        header.OpenComponent<MudTh>(51);
                        header.AddAttribute(52, "ChildContent", (RenderFragment)(th => th.AddContent(53, "NetAmount")));
                        header.CloseComponent();
                    }));
                    // Produces one row per CustomerWiseDTO with five cells in the same order as
                    // the five header cells above.
                    stack.AddAttribute(54, "RowTemplate", (RenderFragment<CustomerWiseDTO>)(context => cells =>
                    {
                        cells.OpenComponent<MudTd>(55);
                        cells.AddAttribute(56, "ChildContent", (RenderFragment)(td => td.AddContent(57, context.CustomerName)));
                        cells.CloseComponent();
                        cells.OpenComponent<MudTd>(58);
                        cells.AddAttribute(59, "ChildContent", (RenderFragment)(td => td.AddContent(60, context.ContactNumber)));
                        cells.CloseComponent();
                        cells.OpenComponent<MudTd>(61);
                        cells.AddAttribute(62, "ChildContent", (RenderFragment)(td => td.AddContent(63, context.ContactPerson)));
                        cells.CloseComponent();
                        cells.OpenComponent<MudTd>(64);
                        cells.AddAttribute(65, "ChildContent", (RenderFragment)(td => td.AddContent(66, context.GST)));
                        cells.CloseComponent();
                        cells.OpenComponent<MudTd>(67);
                        cells.AddAttribute(68, "Style", "text-align:start");
                        cells.AddAttribute(69, "Class", "mud-td-column-bold");
                        cells.AddAttribute(70, "ChildContent", (RenderFragment)(td =>
                        {
                            // Adds the rupee sign, then NetAmount with exactly two decimals. For
                            // example, 1234.5 becomes "₹1234.50", with no thousands separator and
                            // the current culture's decimal mark.
                            td.AddMarkupContent(71, "₹");
                            td.AddContent(72, context.NetAmount.ToString("0.00"));
                        }));
                        cells.CloseComponent();
                    }));
                    // Five empty footer cells match the five columns, so the fixed footer lines up
                    // with the table but shows no totals.
                    stack.AddAttribute(73, "FooterContent", (RenderFragment)(footer =>
                    {
                        footer.OpenComponent<MudTh>(74);
                        footer.CloseComponent();
                        footer.OpenComponent<MudTh>(75);
                        footer.CloseComponent();
                        footer.OpenComponent<MudTh>(76);
                        footer.CloseComponent();
                        footer.OpenComponent<MudTh>(77);
                        footer.CloseComponent();
                        footer.OpenComponent<MudTh>(78);
                        footer.CloseComponent();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<MudStack>(79);
                    stack.AddAttribute(80, "Row", true);
                    stack.AddAttribute(81, "Class", "flex");
                    stack.AddAttribute(82, "ChildContent", (RenderFragment)(bottom =>
                    {
                        bottom.OpenComponent<MudStack>(83);
                        bottom.AddAttribute(84, "Spacing", 0);
                        bottom.AddAttribute(85, "Class", "my-auto");
                        bottom.AddAttribute(86, "AlignItems", (AlignItems?)AlignItems.Start);
                        bottom.CloseComponent();
                    }));
                    stack.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            __builder.CloseComponent();

            // Covers its container with a dark background and an indeterminate spinner while
            // isVisible is true.
            __builder.OpenComponent<MudOverlay>(87);
            __builder.AddAttribute(88, "Visible", isVisible);
            __builder.AddAttribute(89, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
            __builder.AddAttribute(90, "DarkBackground", true);
            __builder.AddAttribute(91, "Absolute", true);
            __builder.AddAttribute(92, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(93);
                overlay.AddAttribute(94, "Color", Color.Secondary);
                overlay.AddAttribute(95, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            __builder.CloseComponent();
        }
        /// <summary>
        /// Set by FilterData and read only by the table's Loading attribute.
        /// </summary>
        bool _loading { get; set; }
        /// <summary>
        /// Holds the customer shown in the autocomplete; it is null until a customer is chosen and
        /// again after the selection is cleared.
        /// </summary>
        CustomerDetail? selectedCustomerDetails { get; set; }
    }
}
