/*
 * Renders and drives the edit page for one existing sales record, with the whole UI built in code
 * through a render tree instead of Razor markup. On initialization it loads the sale named by the
 * route id, plus the customer, category, item, bank, note, terms and signature lists, and then
 * works out the totals. The user changes the header fields and adds item lines through the
 * category, item and quantity row. Each change to the lines, the round-off switch or any click
 * inside the form runs EventCallBackFromPartialView, which rewrites the summary figures on
 * salesDTO. Footer buttons call Submit with a mode from 1 to 3; Submit sets the draft, invoice and
 * print flags, posts the sale, opens the report when printing and returns to the index. The shared
 * isVisible flag shows the busy overlays while requests run.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Sales.Sales
{
    /// <summary>
    /// The {id} segment of the route binds to the id parameter, and the Authorize attribute limits
    /// the page to authenticated users.
    /// </summary>
    [Authorize, Route("/sales/sales/addorupdate/{id}")]
    public class Update : ComponentBase
    {
        /// <summary>
        /// Kept as raw route text and pasted into the GetAsync URL in OnInitializedAsync;
        /// ReportAsync uses the loaded salesDTO.Id instead.
        /// </summary>
        [Parameter] public string id { get; set; }

        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// Shared busy flag read by both MudOverlay components, the page-wide one and the one over
        /// the details grid, so setting it dims both areas at once.
        /// </summary>
        public bool isVisible;

        /// <summary>
        /// Lookup lists filled in OnInitializedAsync; the Notes and TermsAndConditions lists keep
        /// only entries whose Type is "Sales", while Signatures keeps every entry.
        /// </summary>
        public List<BankDetails> banks { get; set; } = new List<BankDetails>();
        public List<Notes> Notes { get; set; } = new List<Notes>();
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new List<TermsAndConditions>();
        public List<Signatures> Signatures { get; set; } = new List<Signatures>();
       
        [Inject] private ILocalStorage _localStorage { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }

        /// <summary>
        /// Current selection in the item entry row; ItemCategoryHasChanged resets
        /// SelectedItemDetail to null so an item from another category cannot stay selected.
        /// </summary>
        private ItemCategory SelectedItemCategory { get; set; }
        private ItemDetails SelectedItemDetail { get; set; }
        /// <summary>
        /// Replaced by the server copy in OnInitializedAsync, so the EditForm, the header fields
        /// and the totals all read and write that loaded instance.
        /// </summary>
        [Parameter] public SalesDTO salesDTO { get; set; } = new SalesDTO();
        public List<CustomerDetail> customerDetails = new List<CustomerDetail>();
        /// <summary>
        /// Holds the fetched categories plus an "All" entry with Id 0, which the category filter
        /// treats as "no filter".
        /// </summary>
        List<ItemCategory> ItemCategories = new List<ItemCategory>();
        List<ItemDetails> ItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Item list that ItemSearch actually searches; it starts as the same list instance as
        /// ItemDetails and becomes a filtered copy once a category is chosen.
        /// </summary>
        List<ItemDetails> tempItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Line items of the sale, shown by PartialViewItems and summed into the totals; Submit
        /// copies this reference back to salesDTO.SalesItemDTOs before posting.
        /// </summary>
        List<SalesItemDTO> SalesItemDTOs = new List<SalesItemDTO>();
        /// <summary>
        /// Quantity typed in the entry row; AddItem only accepts values above zero.
        /// </summary>
        private decimal Qty { get; set; }
        /// <summary>
        /// Breadcrumb trail whose Sales entries use inline SVG path markup as icons; every href is
        /// "#".
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Sales", href: "#", icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
            new BreadcrumbItem("Sales", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>"),
        };

        /// <summary>
        /// Shared CSS class for the detail item wrappers and papers; invoice-detail-paper gets its
        /// rounded corners from PageStyle.
        /// </summary>
        private const string DetailClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1 invoice-detail-paper";
        private const string SummaryClass = "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1";
        private const string DateAdornmentIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        /// <summary>
        /// Raw style block that BuildRenderTree emits as markup, defining the paper radius and the
        /// fixed footer bar that holds the save buttons.
        /// </summary>
        private const string PageStyle = @"<style>
    .invoice-detail-paper {
        border-radius: 10px;
    }

    .invoice-header {
        display: flex;
        justify-content: space-between;
        align-items: center;
        margin-bottom: 1rem;
    }

    .invoice-section {
        margin-bottom: 2rem;
    }

    .fixed-footer {
        position: fixed;
        bottom: 10px;
        padding: 8px;
        display: flex;
        justify-content: end;
        background-color: #f0090921;
    }
</style>";

        #region Layout
        /// <summary>
        /// Top of the render tree: the page sits in a MudPaper, followed by a page-wide overlay
        /// with a spinner that shows while isVisible is true, then the style block. Sequence
        /// numbers are fixed literals so the diffing in Blazor can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            // Method-group conversions to RenderFragment let each section be a separate method
            // while still rendering as child content.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderPage);
            builder.CloseComponent();

            builder.OpenComponent<MudOverlay>(2);
            builder.AddAttribute(3, "Visible", isVisible);
            builder.AddAttribute(4, "DarkBackground", true);
            builder.AddAttribute(5, "Absolute", true);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderProgress);
            builder.CloseComponent();

            builder.AddMarkupContent(7, PageStyle);
        }

        /// <summary>
        /// Indeterminate spinner reused as the child content of both overlays.
        /// </summary>
        private void RenderProgress(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddAttribute(1, "Color", Color.Secondary);
            builder.AddAttribute(2, "Indeterminate", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Breadcrumbs above an EditForm bound to salesDTO; the form's onclick runs FormClick, so
        /// any click inside the form recomputes the totals.
        /// </summary>
        private void RenderPage(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBreadcrumbs>(0);
            builder.AddAttribute(1, "Items", _breadcrumbItems);
            builder.CloseComponent();

            builder.OpenComponent<EditForm>(2);
            builder.AddAttribute(3, "Model", salesDTO);
            // The valid-submit handler is wired here, while the footer buttons call Submit
            // directly from their OnClick.
            builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action<EditContext>(OnValidSubmit)));
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(FormClick)));
            // The EditContext argument is ignored and the same RenderForm method is returned for
            // every context.
            builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.CloseComponent();
        }

        /// <summary>
        /// DataAnnotationsValidator comes first so validation, including the CustomerId message,
        /// applies to the grids that follow; then the details grid, the summary grid and the fixed
        /// footer are rendered.
        /// </summary>
        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderDetailsGrid);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderSummaryGrid);
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(5);
            builder.AddAttribute(6, "Class", "fixed-footer");
            builder.AddAttribute(7, "Elevation", 4);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderFooter);
            builder.CloseComponent();
        }

        /// <summary>
        /// One full-width MudItem at every breakpoint that wraps all the detail sections.
        /// </summary>
        private void RenderDetailsGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 12);
            builder.AddAttribute(3, "md", 12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderDetails);
            builder.CloseComponent();
        }

        /// <summary>
        /// A second overlay bound to isVisible covers only this details area; below it come the
        /// invoice header, the entry row and the items list, each in a DetailItem, and the first
        /// two also in a DetailPaper.
        /// </summary>
        private void RenderDetails(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudOverlay>(0);
            builder.AddAttribute(1, "Visible", isVisible);
            builder.AddAttribute(2, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
            builder.AddAttribute(3, "DarkBackground", true);
            builder.AddAttribute(4, "Absolute", true);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderProgress);
            builder.CloseComponent();

            builder.AddContent(6, DetailItem(DetailPaper(RenderInvoiceHeader)));
            builder.AddContent(7, DetailItem(DetailPaper(RenderItemEntry)));
            builder.AddContent(8, DetailItem(RenderItemsList));
        }

        /// <summary>
        /// Wraps content in a full-width MudItem that uses DetailClass. It is static and returns a
        /// lambda, so it builds nothing until the fragment renders.
        /// </summary>
        private static RenderFragment DetailItem(RenderFragment content) => builder =>
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "Class", DetailClass);
            builder.AddAttribute(2, "xs", 12);
            builder.AddAttribute(3, "sm", 12);
            builder.AddAttribute(4, "md", 12);
            builder.AddAttribute(5, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps content in a MudPaper that uses DetailClass, which gives the rounded
        /// invoice-detail-paper look.
        /// </summary>
        private static RenderFragment DetailPaper(RenderFragment content) => builder =>
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Class", DetailClass);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        };

        private void RenderInvoiceHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(0);
            // Carries salesDTO.Id through the form; its callback writes any change back so the Id
            // is kept for UpdateAsync.
            builder.AddAttribute(1, "Value", salesDTO.Id);
            builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<long>(this, new Action<long>(value => salesDTO.Id = value)));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(3);
            builder.AddAttribute(4, "Margin", Margin.Dense);
            builder.AddAttribute(5, "Style", "width:250px;");
            builder.AddAttribute(6, "Variant", Variant.Outlined);
            builder.AddAttribute(7, "Adornment", Adornment.End);
            builder.AddAttribute(8, "Label", "Invoice No");
            // The invoice number shows DCode read-only and has no ValueChanged, so it cannot be
            // edited here.
            builder.AddAttribute(9, "Value", salesDTO.DCode);
            builder.AddAttribute(10, "ReadOnly", true);
            builder.CloseComponent();

            // Customer picker. CustomerSearch supplies the options, CustomerHasChanged stores the
            // choice, and the clear button runs ClearCustomerHasChanged.
            builder.OpenComponent<MudAutocomplete<CustomerDetail>>(11);
            builder.AddAttribute(12, "MaxItems", (int?)null);
            builder.AddAttribute(13, "Dense", true);
            builder.AddAttribute(14, "Variant", Variant.Outlined);
            builder.AddAttribute(15, "Adornment", Adornment.End);
            builder.AddAttribute(16, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(17, "Margin", Margin.Dense);
            builder.AddAttribute(18, "Label", "Customers(s)");
            builder.AddAttribute(19, "Value", salesDTO.CustomerDetail);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<CustomerDetail>(this, new Func<CustomerDetail, Task>(CustomerHasChanged)));
            builder.AddAttribute(21, "v", true);
            builder.AddAttribute(22, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CustomerDetail>>>(CustomerSearch));
            // Displays a customer as "Name (Contact)"; a null customer shows as null so the field
            // appears empty.
            builder.AddAttribute(23, "ToStringFunc", new Func<CustomerDetail, string>(e => e == null ? null : e.CustomerName + " (" + e.ContactNumber + ")"));
            builder.AddAttribute(24, "Strict", false);
            builder.AddAttribute(25, "Clearable", true);
            builder.AddAttribute(26, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearCustomerHasChanged)));
            builder.CloseComponent();

            // Shows validation errors for CustomerId, which CustomerHasChanged and
            // ClearCustomerHasChanged keep in step with the chosen customer.
            builder.OpenComponent<ValidationMessage<long?>>(27);
            builder.AddAttribute(28, "For", (Expression<Func<long?>>)(() => salesDTO.CustomerId));
            builder.AddAttribute(29, "style", "color:red");
            builder.CloseComponent();

            // The current date is captured when the fragment is built, and the lambda writes the
            // picked date back to the matching salesDTO property.
            builder.AddContent(30, DatePicker("Invoice Date", salesDTO.InvoiceDate, value => salesDTO.InvoiceDate = value));
            builder.AddContent(31, DatePicker("Due Date", salesDTO.DueDate, value => salesDTO.DueDate = value));

            builder.OpenComponent<MudTextField<string>>(32);
            builder.AddAttribute(33, "Margin", Margin.Dense);
            builder.AddAttribute(34, "Variant", Variant.Outlined);
            builder.AddAttribute(35, "Adornment", Adornment.End);
            builder.AddAttribute(36, "Label", "Reference");
            builder.AddAttribute(37, "Placeholder", "PO Number / Reference No");
            builder.AddAttribute(38, "Value", salesDTO.Reference);
            builder.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => salesDTO.Reference = value)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shared date picker: a dialog-style picker that also allows typing, shows dates as
        /// dd/MM/yyyy, and sends changes to the given setter through an EventCallback tied to this
        /// component.
        /// </summary>
        private RenderFragment DatePicker(string label, DateTime? date, Action<DateTime?> dateChanged) => builder =>
        {
            builder.OpenComponent<MudDatePicker>(0);
            builder.AddAttribute(1, "Style", "width:200px;");
            builder.AddAttribute(2, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(3, "Margin", Margin.Dense);
            builder.AddAttribute(4, "Variant", Variant.Outlined);
            builder.AddAttribute(5, "Adornment", Adornment.End);
            builder.AddAttribute(6, "AdornmentIcon", DateAdornmentIcon);
            builder.AddAttribute(7, "Label", label);
            builder.AddAttribute(8, "Editable", true);
            builder.AddAttribute(9, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(10, "Color", Color.Warning);
            builder.AddAttribute(11, "Date", date);
            builder.AddAttribute(12, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, dateChanged));
            builder.CloseComponent();
        };

        /// <summary>
        /// Entry row for a new line: category, item, quantity and an Add button. The category
        /// choice narrows the item search, and Add turns the selected item and Qty into a
        /// SalesItemDTO.
        /// </summary>
        private void RenderItemEntry(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudAutocomplete<ItemCategory>>(0);
            builder.AddAttribute(1, "MaxItems", (int?)null);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Adornment", Adornment.End);
            builder.AddAttribute(4, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(5, "Margin", Margin.Dense);
            builder.AddAttribute(6, "Label", "Category");
            builder.AddAttribute(7, "Value", SelectedItemCategory);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<ItemCategory>(this, new Func<ItemCategory, Task>(ItemCategoryHasChanged)));
            builder.AddAttribute(9, "v", true);
            builder.AddAttribute(10, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemCategory>>>(ItemCategorySearch));
            // The null check comes before the ?? so a null category shows as null and a missing
            // CategoryName shows as empty text.
            builder.AddAttribute(11, "ToStringFunc", new Func<ItemCategory, string>(e => e == null ? null : e.CategoryName ?? ""));
            builder.AddAttribute(12, "Strict", false);
            builder.AddAttribute(13, "Clearable", true);
            builder.AddAttribute(14, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearItemCategoryHasChanged)));
            builder.CloseComponent();

            builder.OpenComponent<MudAutocomplete<ItemDetails>>(15);
            builder.AddAttribute(16, "MaxItems", (int?)null);
            builder.AddAttribute(17, "Variant", Variant.Outlined);
            builder.AddAttribute(18, "Adornment", Adornment.End);
            builder.AddAttribute(19, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(20, "Margin", Margin.Dense);
            builder.AddAttribute(21, "Label", "Product/Service");
            builder.AddAttribute(22, "Value", SelectedItemDetail);
            builder.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<ItemDetails>(this, new Func<ItemDetails, Task>(ItemHasChanged)));
            builder.AddAttribute(24, "v", true);
            builder.AddAttribute(25, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemDetails>>>(ItemSearch));
            // Shows items as "ItemName-(CategoryName)"; the ?. leaves the brackets empty when an
            // item has no category.
            builder.AddAttribute(26, "ToStringFunc", new Func<ItemDetails, string>(e => e == null ? null : e.ItemName + "-(" + e.ItemCategory?.CategoryName + ")"));
            builder.AddAttribute(27, "Strict", false);
            builder.AddAttribute(28, "Clearable", true);
            builder.AddAttribute(29, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearItemHasChanged)));
            builder.CloseComponent();

            builder.OpenComponent<MudNumericField<decimal>>(30);
            builder.AddAttribute(31, "Style", "width:150px;");
            builder.AddAttribute(32, "HideSpinButtons", true);
            builder.AddAttribute(33, "Variant", Variant.Outlined);
            builder.AddAttribute(34, "Adornment", Adornment.End);
            builder.AddAttribute(35, "Label", "Qty");
            builder.AddAttribute(36, "Margin", Margin.Dense);
            builder.AddAttribute(37, "Value", Qty);
            // The quantity is only stored; nothing is computed until AddItem runs.
            builder.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<decimal>(this, new Action<decimal>(value => Qty = value)));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(39);
            builder.AddAttribute(40, "Variant", Variant.Filled);
            builder.AddAttribute(41, "Color", Color.Primary);
            // The button runs AddItem directly, outside form validation.
            builder.AddAttribute(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(AddItem)));
            builder.AddAttribute(43, "Size", Size.Small);
            builder.AddAttribute(44, "ChildContent", (RenderFragment)(text => text.AddContent(0, "+ Add Item")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Passes the same list instance SalesItemDTOs refers to; the child's OnChange recomputes
        /// the summary totals.
        /// </summary>
        private void RenderItemsList(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PartialViewItems>(0);
            builder.AddAttribute(1, "LoadDatas", SalesItemDTOs);
            builder.AddAttribute(2, "OnChange", EventCallback.Factory.Create(this, new Action(EventCallBackFromPartialView)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Three equal columns from the sm breakpoint up: remarks on the left, an empty spacer in
        /// the middle and totals on the right. On extra-small screens each takes the full width.
        /// </summary>
        private void RenderSummaryGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 4);
            builder.AddAttribute(3, "ChildContent", SummaryPaper("margin-right: -15px;  margin-bottom: 10px;margin-left: 8px;", RenderRemarks));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(4);
            builder.AddAttribute(5, "xs", 12);
            builder.AddAttribute(6, "sm", 4);
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(7);
            builder.AddAttribute(8, "xs", 12);
            builder.AddAttribute(9, "sm", 4);
            builder.AddAttribute(10, "ChildContent", SummaryPaper("margin-right: 8px;  margin-bottom: 10px;margin-left: -22px;", RenderTotals));
            builder.CloseComponent();
        }

        /// <summary>
        /// Low-elevation paper with SummaryClass plus a caller-given inline style, used to shift
        /// the two outer columns with negative margins.
        /// </summary>
        private static RenderFragment SummaryPaper(string style, RenderFragment content) => builder =>
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 1);
            builder.AddAttribute(2, "Class", SummaryClass);
            builder.AddAttribute(3, "Style", style);
            builder.AddAttribute(4, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// Note and Terms fields show 3 lines; Signature passes null so it keeps the default line
        /// count. Each writes its choice straight to salesDTO.
        /// </summary>
        private void RenderRemarks(RenderTreeBuilder builder)
        {
            builder.AddContent(0, RemarkAutocomplete<Notes>("Note", SearchNotes, e => e == null ? null : e.Note ?? "", 3,
                salesDTO.Notes, value => salesDTO.Notes = value));
            builder.AddContent(1, RemarkAutocomplete<TermsAndConditions>("Terms and conditions", SearchTerms, e => e == null ? null : e.Description ?? "", 3,
                salesDTO.TermsAndConditions, value => salesDTO.TermsAndConditions = value));
            builder.AddContent(2, RemarkAutocomplete<Signatures>("Signature", SearchSignatures, e => e == null ? null : e.Signature ?? "", null,
                salesDTO.Signatures, value => salesDTO.Signatures = value));
        }

        /// <summary>
        /// Generic autocomplete for the remark lookups. With ResetValueOnEmptyText, clearing the
        /// text also clears the bound value; Lines is only set when a count is given, and the
        /// skipped sequence number 11 does not shift the fixed numbers after it.
        /// </summary>
        private RenderFragment RemarkAutocomplete<T>(string label, Func<string, CancellationToken, Task<IEnumerable<T>>> search, Func<T, string> toText, int? lines, T value, Action<T> valueChanged) => builder =>
        {
            builder.OpenComponent<MudAutocomplete<T>>(0);
            builder.AddAttribute(1, "MaxItems", (int?)null);
            builder.AddAttribute(2, "Dense", true);
            builder.AddAttribute(3, "Margin", Margin.Dense);
            builder.AddAttribute(4, "ResetValueOnEmptyText", true);
            builder.AddAttribute(5, "Class", "input-box-style");
            builder.AddAttribute(6, "Variant", Variant.Outlined);
            builder.AddAttribute(7, "Label", label);
            builder.AddAttribute(8, "SearchFunc", search);
            builder.AddAttribute(9, "ToStringFunc", toText);
            builder.AddAttribute(10, "Strict", false);
            if (lines.HasValue)
            {
                builder.AddAttribute(11, "Lines", lines.Value);
            }
            builder.AddAttribute(12, "Value", value);
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<T>(this, valueChanged));
            builder.CloseComponent();
        };

        /// <summary>
        /// Round-off switch and totals. The switch's onclick also recomputes the totals, so the
        /// round-off figure follows the toggle.
        /// </summary>
        private void RenderTotals(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSwitch<bool>>(0);
            builder.AddAttribute(1, "Style", "font-size:12px;");
            builder.AddAttribute(2, "Size", Size.Small);
            builder.AddAttribute(3, "Color", Color.Success);
            builder.AddAttribute(4, "Label", "Round Off:");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(EventCallBackFromPartialView)));
            builder.AddAttribute(6, "ThumbIconColor", Color.Success);
            builder.AddAttribute(7, "UncheckedColor", Color.Error);
            builder.AddAttribute(8, "Value", salesDTO.IsRoundOff);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => salesDTO.IsRoundOff = value)));
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(10);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderTotalsGrid);
            builder.CloseComponent();
        }

        /// <summary>
        /// Labels and amounts are two side-by-side columns aligned only by their &lt;br&gt; breaks,
        /// so both must keep the same five rows in the same order: taxable, tax, round off, total
        /// (bold), discount.
        /// </summary>
        private void RenderTotalsGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "sm", 6);
            builder.AddAttribute(3, "Align", "Left");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(labels =>
            {
                labels.AddMarkupContent(0, "Taxable Amount:<br>Tax Amount:<br>Round Off :<br>");
                labels.OpenComponent<MudText>(1);
                labels.AddAttribute(2, "Class", "mud-td-column-bold");
                labels.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Total Amount:")));
                labels.CloseComponent();
                labels.AddMarkupContent(4, "<br>Total Discount:");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(5);
            builder.AddAttribute(6, "xs", 12);
            builder.AddAttribute(7, "sm", 6);
            builder.AddAttribute(8, "Align", "Right");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(amounts =>
            {
                // Each amount is prefixed with the rupee sign and a non-breaking space and shown
                // with the default formatting of its value.
                amounts.AddMarkupContent(0, "₹&nbsp;");
                amounts.AddContent(1, salesDTO.TaxableAmount);
                amounts.AddMarkupContent(2, "<br>₹&nbsp;");
                amounts.AddContent(3, salesDTO.TotalTax);
                amounts.AddMarkupContent(4, "<br>₹&nbsp;");
                amounts.AddContent(5, salesDTO.RoudOffAmount);
                amounts.AddMarkupContent(6, "<br>");
                amounts.OpenComponent<MudText>(7);
                amounts.AddAttribute(8, "Class", "mud-td-column-bold");
                amounts.AddAttribute(9, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddMarkupContent(0, "₹&nbsp;");
                    text.AddContent(1, salesDTO.TotalAmount);
                }));
                amounts.CloseComponent();
                amounts.AddMarkupContent(10, " <br>₹&nbsp;");
                amounts.AddContent(11, salesDTO.TotalDiscount);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The Save as Draft button (mode 1) only appears while the sale is not yet an invoice;
        /// Save and Print (mode 2) and Save (mode 3) are always shown.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            if (!salesDTO.IsInvoice)
            {
                builder.AddContent(0, FooterButton("Save as Draft", Variant.Outlined, 1));
            }
            builder.AddContent(1, FooterButton("Save and Print", Variant.Outlined, 2));
            builder.AddContent(2, FooterButton("Save", Variant.Filled, 3));
        }

        /// <summary>
        /// The mode is captured by the closure, so each button calls Submit with its own fixed
        /// number.
        /// </summary>
        private RenderFragment FooterButton(string text, Variant variant, int mode) => builder =>
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Variant", variant);
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => Submit(mode))));
            builder.AddAttribute(3, "Color", Color.Primary);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
        };
        #endregion

        /// <summary>
        /// Loads in a fixed order and shows the overlay throughout. Any exception skips the
        /// remaining loads, hides the overlay and shows the message in a snackbar, leaving the page
        /// with whatever was loaded so far.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                isVisible = true;
                // The route id is inserted as text into the URL; the returned sale replaces
                // salesDTO, and its item list becomes the working line list.
                var sd = await httpContext.GetItem<SalesDTO>("api/Sales/GetAsync/{id}".Replace("{id}", id));
                this.salesDTO = sd;
                SalesItemDTOs = sd.SalesItemDTOs;

                customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");

                ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
                // Adds a synthetic "All" category with Id 0. Ordering by Id then places it before
                // any category with a positive Id.
                ItemCategories.Add(new ItemCategory() { Id = 0, BranchId = 0, CategoryName = "All", CompanyId = 0, CreatedAt = DateTime.Now, CreatedBy = 0, Description = "", IsActive = true, IsDeleted = false });
                ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();

                ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
                // Both fields now point to one list; the category filter later gives
                // tempItemDetails its own copy through ToList.
                tempItemDetails = ItemDetails;

                banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
                if (banks != null)
                {
                    // The non-Cash banks are ordered by account number for the bank search, and
                    // the "Cash" entry becomes the default selected bank.
                    SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
                }
                SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");
               
                Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");
                Notes = Notes.Where(x => x.Type == "Sales").ToList();

                TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>("api/TermsAndConditions/GetListAsync");
                TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Sales").ToList();

                Signatures = await httpContext.GetListItems<Signatures>("api/Signatures/GetListAsync");

                // Computes the summary totals from the loaded lines before the first full render
                // with data.
                EventCallBackFromPartialView();

                isVisible = false;

            }
            catch (Exception ex)
            {
                isVisible = false;
                snackbar.Add(ex.Message, Severity.Error);
            }
        }

        /// <summary>
        /// Mode 1 saves a draft, mode 2 saves as an invoice and prints, and mode 3 saves as an
        /// invoice without printing; any other value leaves the flags as they are.
        /// </summary>
        private async void Submit(int i)
        {
            isVisible = true;
            if (i == 1)
            {
                this.salesDTO.IsDraft = true;
                this.salesDTO.IsInvoice = false;
                this.salesDTO.IsPrint = false;
            }
            else if (i == 2)
            {
                this.salesDTO.IsInvoice = true;
                this.salesDTO.IsPrint = true;
                this.salesDTO.IsDraft = false;
            }
            else if (i == 3)
            {
                this.salesDTO.IsInvoice = true;
                this.salesDTO.IsPrint = false;
                this.salesDTO.IsDraft = false;
            }

            // The working list is copied to the DTO so the posted sale carries every line added on
            // this page.
            this.salesDTO.SalesItemDTOs = this.SalesItemDTOs;


            try
            {
                // On failure the overlay is hidden, the error is shown and the method returns, so
                // the user stays on the page with their edits.
                await httpContext.PostItem<SalesDTO>(salesDTO, "api/Sales/UpdateAsync");
            }
            catch (Exception ex)
            {
                isVisible = false;
                snackbar.Add(ex.Message, Severity.Error);
                StateHasChanged();
                return;
            }

            // Only when printing is the report fetched and opened before navigating back;
            // ReportAsync hides the overlay itself.
            if (salesDTO.IsPrint)
            {
                await ReportAsync(salesDTO);

                NavigationHelper.NavigateTo("/sales/sales/index", false, false);
            }
            else
            {
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/sales/sales/index", false, false);
            }
        }
        /// <summary>
        /// Fetches the report file for the sale's Id, base64-encodes its bytes and passes the file
        /// name and data to the jsOpenIntoNewTab JavaScript function, then clears the busy state
        /// and re-renders.
        /// </summary>
        public async Task ReportAsync(SalesDTO e)
        {
            isVisible = true;
            var data = await httpContext.GetItem<HttpFileDTO>("api/Sales/ReportAsync/{id}".Replace("{id}",e.Id.ToString()));

            await JS.InvokeVoidAsync("jsOpenIntoNewTab",data.FileName,Convert.ToBase64String(data.FileData));
            isVisible = false;
            StateHasChanged();
        }
        private async void OnValidSubmit(EditContext context)
        {

        }

        /// <summary>
        /// Runs on any click inside the form, so totals stay current after edits made in child
        /// components.
        /// </summary>
        public void FormClick()
        {
            EventCallBackFromPartialView();
        }

        #region CustomersAutoComplete
        /// <summary>
        /// Stores the chosen customer and its Id; a null choice sets CustomerId to 0.
        /// </summary>
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            salesDTO.CustomerDetail = customerDetail;
            salesDTO.CustomerId = customerDetail?.Id ?? 0;
        }
        /// <summary>
        /// With text, returns customers whose CustomerName or ContactPerson contains it, ignoring
        /// case; with empty or whitespace text, returns all customers. Both results are sorted by
        /// name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerDetails.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase)
                || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();
            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }
        /// <summary>
        /// Instead of leaving the customer null, puts a placeholder "-SELECT-" customer with Id 0
        /// in place and sets CustomerId to 0.
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            salesDTO.CustomerId = 0;
            salesDTO.CustomerDetail = new CustomerDetail() { Id = 0, CustomerName = "-SELECT-" };
            isVisible = false;
            StateHasChanged();
        }
        #endregion

        #region Item Category AutoComplete
        /// <summary>
        /// Selecting a category with Id above 0 limits the item search to that category. The "All"
        /// entry (Id 0) or a null value restores the full item list. Either way the item choice is
        /// cleared.
        /// </summary>
        private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
        {
            SelectedItemCategory = itemCategory;
            SelectedItemDetail = null;
            if (itemCategory != null && itemCategory.Id > 0)
            {
                tempItemDetails = ItemDetails.Where(x => x.ItemCategory.Id == itemCategory.Id).ToList();
            }
            else
            {
                tempItemDetails = ItemDetails.ToList();
            }
        }
        /// <summary>
        /// Typed text filters by category name without sorting; empty text returns every category
        /// sorted by name, so "All" then takes its alphabetical place.
        /// </summary>
        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return ItemCategories.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return ItemCategories.OrderBy(x => x.CategoryName).ToList();
        }
        /// <summary>
        /// Clearing selects the Id 0 "All" entry rather than leaving the category null.
        /// </summary>
        private async Task ClearItemCategoryHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            SelectedItemCategory = ItemCategories.FirstOrDefault(x => x.Id == 0);
            isVisible = false;
            StateHasChanged();
        }
        #endregion

        #region Item Autocomplete
        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            SelectedItemDetail = itemCategory;
        }
        /// <summary>
        /// Searches only tempItemDetails, so the results follow the current category filter; only
        /// the unfiltered case is sorted by name.
        /// </summary>
        private async Task<IEnumerable<ItemDetails>> ItemSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return tempItemDetails.Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return tempItemDetails.OrderBy(x => x.ItemName).ToList();
        }
        private async Task ClearItemHasChanged()
        {
           
        }
        /// <summary>
        /// A null selection does nothing. A selected item needs a positive Id and a Qty above zero;
        /// otherwise an error is shown.
        /// </summary>
        private async void AddItem()
        {
           
            if (SelectedItemDetail != null)
            {
                if (SelectedItemDetail.Id > 0 && Qty > 0)
                {
                    var tax = SelectedItemDetail.Taxs;
                    // Tax for the whole line comes from the item's selling price, its
                    // tax-inclusive flag, the GST of its tax and the entered quantity.
                    var taxAmountOutput = TaxCalculation.TaxCalculate(new TaxAmountInput()
                    {
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        GST = tax.GST,
                        Qty = Qty
                    });

                    // Calculation
                    SalesItemDTOs.Add(new SalesItemDTO
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id,
                        SalesDetailId = this.salesDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,
                        
                        Amount = taxAmountOutput.BaseAmount,
                        AmountWithTax = taxAmountOutput.CGST + taxAmountOutput.SGST,
                        DiscountTotalAmount = 0,
                        Total = taxAmountOutput.TotalAmount + taxAmountOutput.TaxAmount,

                        NetAmount = taxAmountOutput.TotalAmount,
                        TaxAmount = taxAmountOutput.TaxAmount,

                        BaseAmount = SelectedItemDetail.SellingPrice,
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        GST = tax.GST
                    });

                    // Recomputes the totals at once so the summary includes the new line.
                    EventCallBackFromPartialView();
                }
                else
                {
                    snackbar.Add("Item and Qty mandatory", Severity.Error);
                }
              
            }
        }

        #endregion
       
        #region Banks Auto complete
        /// <summary>
        /// Built in OnInitializedAsync from the non-Cash banks ordered by account number; it stays
        /// null if the bank list was null.
        /// </summary>
        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        private BankDetails SelectedItemBank { get; set; }
        /// <summary>
        /// With empty text, the choice depends on whether PaymentMode is "Cash"; typed text matches
        /// account numbers of non-Cash banks, ignoring case.
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            if (string.IsNullOrEmpty(value))
            {
                if (this.salesDTO.PaymentMode != "Cash")
                {
                    return SortedBanks.Where(x => x.BankName != "Cash");
                }
                else
                {
                    return SortedBanks.Where(x => x.BankName == "Cash");
                }
            }

            return SortedBanks.Where(x => x.BankName != "Cash" && x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }
        #endregion

        /// <summary>
        /// Taxable amount and tax are summed from the lines. The round-off helper is applied to
        /// their sum, the result is subtracted to give the total, and the negated amount is shown
        /// as the round-off. For example, with lines worth 1000 net plus 180.40 tax and a returned
        /// RoundOffAmount of 0.40, the total is 1180.00 and RoudOffAmount is -0.40.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            salesDTO.TaxableAmount = SalesItemDTOs.Sum(x => x.NetAmount);
            salesDTO.TotalTax = SalesItemDTOs.Sum(x => x.TaxAmount);
            
            var roundOff = RoundOffCalculation.RoundOffCalculate(new RoundOffInput()
            {
                IsRoundOff = salesDTO.IsRoundOff,
                Value = salesDTO.TaxableAmount + salesDTO.TotalTax
            });

            salesDTO.TotalAmount = salesDTO.TaxableAmount + salesDTO.TotalTax - roundOff.RoundOffAmount;
            salesDTO.RoudOffAmount = -roundOff.RoundOffAmount;

            salesDTO.TotalDiscount = salesDTO.TotalDiscount;
        }

        #region Note, TermsAndConditions,Signature - Auto complete

        private IOrderedEnumerable<Notes> SortedNotes { get; set; }
        /// <summary>
        /// Typed text matches note text, ignoring case; empty text returns all sales notes sorted
        /// by text.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return Notes.OrderBy(x => x.Note).ToList();
        }

        private IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }
        /// <summary>
        /// Same pattern as SearchNotes, but over the Description of the sales terms.
        /// </summary>
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return TermsAndConditions.Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }

        private IOrderedEnumerable<Signatures> SortedSignatures { get; set; }
        /// <summary>
        /// Same pattern over Signature text; this list was not filtered by Type when loaded.
        /// </summary>
        private async Task<IEnumerable<NORDADEX.Shared.Models.Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return Signatures.OrderBy(x => x.Signature).ToList();
        }

        #endregion
    }
}
