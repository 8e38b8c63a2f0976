/*
 * Builds the page for creating a quotation. On first load it fetches customers, item categories,
 * products, banks, notes, terms and signatures from the API and keeps them in memory, so every
 * autocomplete search runs locally. The user picks a customer and dates, narrows products by
 * category, enters a quantity and adds lines. Each added line gets tax figures from
 * TaxCalculation, and EventCallBackFromPartialView sums the lines into the quotation totals. The
 * three footer buttons set the draft, invoice and print flags, post the quotation with its lines,
 * fetch and open a report file when printing, and return to the quotation list.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Quotation.Quotation
{
    /// <summary>
    /// The route template has no {id} segment, so navigating to this address leaves id empty and
    /// the new-quotation branch of OnInitializedAsync runs.
    /// </summary>
    [Authorize]
    [Route("/quotation/quotation/addorupdate")]
    public class AddOrUpdate : ComponentBase
    {
        #region =================================== initialization ===================
        /// <summary>
        /// Only checked for emptiness in OnInitializedAsync. A non-empty value skips every lookup
        /// fetch and leaves both dates unset.
        /// </summary>
        [Parameter] public string id { get; set; }
        #endregion
        #region ================= Initialization ========
        [Inject] IJSRuntime JS { get; set; }
        [Inject] private ILocalStorage _localStorage { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// All API traffic on this page goes through this wrapper's GetListItems, GetItem and
        /// PostItem calls.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }

        /// <summary>
        /// Drives both spinner overlays. Handlers set it true before slow work and false
        /// afterwards; OnInitializedAsync's catch also clears it so a failed load does not leave
        /// the page covered.
        /// </summary>
        public bool isVisible;

        /// <summary>
        /// Three breadcrumb entries whose links are all "#", each carrying inline SVG path markup
        /// as its icon.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", "#", false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
            new BreadcrumbItem("Transaction", "#", false, "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
            new BreadcrumbItem("Quotation", "#", false, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>")
        };

        /// <summary>
        /// Form model bound to every header, lookup and total control. The EditForm validates it
        /// and Submit posts it. Because it starts as a new instance, the form can render before any
        /// data has loaded.
        /// </summary>
        [Parameter] public QuotationDTO quotationDTO { get; set; } = new QuotationDTO();
        /// <summary>
        /// Customer cache filled once on load. CustomerSearch filters this list in memory, so
        /// customers created after the page opened are not offered until it is loaded again.
        /// </summary>
        public List<CustomerDetail> customerDetails = new List<CustomerDetail>();
        /// <summary>
        /// Categories from the API plus a synthetic "All" entry with Id 0 that OnInitializedAsync
        /// adds; ItemCategoryHasChanged treats Id 0 as "no filter".
        /// </summary>
        private List<ItemCategory> ItemCategories = new List<ItemCategory>();
        /// <summary>
        /// Master product list, loaded once and never narrowed; tempItemDetails is rebuilt from it
        /// whenever the category changes.
        /// </summary>
        private List<ItemDetails> ItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Products currently offered by the product autocomplete, narrowed to the selected
        /// category by ItemCategoryHasChanged and searched by ItemSearch.
        /// </summary>
        private List<ItemDetails> tempItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Quotation lines built by AddItem. The same list instance is handed to PartialViewItems
        /// and is attached to quotationDTO just before posting.
        /// </summary>
        private List<QuotationItemDTO> QuotationItemDTOs = new List<QuotationItemDTO>();
        public List<BankDetails> banks { get; set; } = new List<BankDetails>();
        public List<Notes> Notes { get; set; } = new List<Notes>();
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new List<TermsAndConditions>();
        public List<Signatures> Signatures { get; set; } = new List<Signatures>();

        /// <summary>
        /// Picker state kept outside the DTO. SelectedItemCategory, SelectedItemDetail and Qty feed
        /// AddItem, and they are not cleared after a line is added.
        /// </summary>
        private ItemCategory SelectedItemCategory { get; set; }
        private ItemDetails SelectedItemDetail { get; set; }
        private decimal Qty { get; set; }
        #endregion

        #region ============================= layout ============================
        /// <summary>
        /// Writes the markup by hand with RenderTreeBuilder. Each local Build function renders one
        /// region with its own block of sequence numbers: 100s header, 200s item picker, 300s entry
        /// grid, 400s lookups, 500s totals, 600s summary grid, 700s footer. Blazor diffs renders by
        /// these numbers, so they must stay fixed literals that increase in source order within a
        /// builder. When inserting a control, take unused numbers from the region's block rather
        /// than reusing or renumbering existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Flex row class shared by the inner overlay and the header and item-picker papers;
            // the entry grid appends invoice-detail-paper, which the trailing style block styles.
            const string rowClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";
            const string summaryPaperClass = "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1";
            // SVG markup passed as the adornment icon to both date pickers.
            const string calendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

            // Child content for both overlays, so the two spinners look the same.
            void BuildSpinner(RenderTreeBuilder spinner)
            {
                spinner.OpenComponent<MudProgressCircular>(10);
                spinner.AddAttribute(11, "Color", Color.Secondary);
                spinner.AddAttribute(12, "Indeterminate", true);
                spinner.CloseComponent();
            }

            // Header row: quotation Id, read-only number, customer, both dates and reference, each
            // written straight into quotationDTO.
            void BuildHeaderFields(RenderTreeBuilder paper)
            {
                paper.OpenComponent<MudHidden>(100);
                paper.AddAttribute(101, "Value", quotationDTO.Id);
                // Keeps quotationDTO.Id bound through a hidden component; AddItem copies this Id
                // into each line's QuotationDetailId.
                paper.AddAttribute(102, "ValueChanged", EventCallback.Factory.Create<long>(this, value => quotationDTO.Id = value));
                paper.CloseComponent();

                paper.OpenComponent<MudTextField<string>>(103);
                paper.AddAttribute(104, "Margin", Margin.Dense);
                paper.AddAttribute(105, "Style", "width:250px;");
                paper.AddAttribute(106, "Variant", Variant.Outlined);
                paper.AddAttribute(107, "Adornment", Adornment.End);
                paper.AddAttribute(108, "Label", "Invoice No");
                // Has no ValueChanged handler, so DCode is display-only and the user cannot edit
                // it.
                paper.AddAttribute(109, "Value", quotationDTO.DCode);
                paper.AddAttribute(110, "ReadOnly", true);
                paper.CloseComponent();

                // Customer picker. Typing calls CustomerSearch against the cached list, a choice
                // goes through CustomerHasChanged, and Strict false lets typed text stay in the
                // box without matching an item.
                paper.OpenComponent<MudAutocomplete<CustomerDetail>>(111);
                paper.AddAttribute(112, "MaxItems", (int?)null);
                paper.AddAttribute(113, "Dense", true);
                paper.AddAttribute(114, "Variant", Variant.Outlined);
                paper.AddAttribute(115, "Adornment", Adornment.End);
                paper.AddAttribute(116, "AnchorOrigin", Origin.BottomCenter);
                paper.AddAttribute(117, "Margin", Margin.Dense);
                paper.AddAttribute(118, "Label", "Customers(s)");
                paper.AddAttribute(119, "Value", quotationDTO.CustomerDetail);
                paper.AddAttribute(120, "ValueChanged", EventCallback.Factory.Create<CustomerDetail>(this, CustomerHasChanged));
                paper.AddAttribute(121, "v", true);
                paper.AddAttribute(122, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CustomerDetail>>>(CustomerSearch));
                // Shows each customer as "Name (ContactNumber)". CustomerSearch matches name or
                // ContactPerson, so typing the number shown here does not find the customer.
                paper.AddAttribute(123, "ToStringFunc", new Func<CustomerDetail, string>(e => e == null ? null : e.CustomerName + " (" + e.ContactNumber + ")"));
                paper.AddAttribute(124, "Strict", false);
                paper.AddAttribute(125, "Clearable", true);
                // The clear button routes to ClearCustomerHasChanged, which stores a "-SELECT-"
                // placeholder instead of null.
                paper.AddAttribute(126, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearCustomerHasChanged));
                paper.CloseComponent();

                paper.OpenComponent<ValidationMessage<long?>>(127);
                // Shows any message the DataAnnotationsValidator reports for CustomerId under the
                // customer picker.
                paper.AddAttribute(128, "For", (Expression<Func<long?>>)(() => quotationDTO.CustomerId));
                paper.AddAttribute(129, "style", "color:red");
                paper.CloseComponent();

                paper.OpenComponent<MudDatePicker>(130);
                paper.AddAttribute(131, "Style", "width:200px;");
                paper.AddAttribute(132, "PickerVariant", PickerVariant.Dialog);
                paper.AddAttribute(133, "Margin", Margin.Dense);
                paper.AddAttribute(134, "Variant", Variant.Outlined);
                paper.AddAttribute(135, "Adornment", Adornment.End);
                paper.AddAttribute(136, "AdornmentIcon", calendarIcon);
                paper.AddAttribute(137, "Label", "Invoice Date");
                paper.AddAttribute(138, "Editable", true);
                // Dates are shown and typed as day/month/year because Editable allows typing as
                // well as picking from the dialog.
                paper.AddAttribute(139, "DateFormat", "dd/MM/yyyy");
                paper.AddAttribute(140, "Color", Color.Warning);
                paper.AddAttribute(141, "Date", quotationDTO.QuotationDate);
                paper.AddAttribute(142, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => quotationDTO.QuotationDate = value));
                paper.CloseComponent();

                paper.OpenComponent<MudDatePicker>(143);
                paper.AddAttribute(144, "Style", "width:200px;");
                paper.AddAttribute(145, "PickerVariant", PickerVariant.Dialog);
                paper.AddAttribute(146, "Margin", Margin.Dense);
                paper.AddAttribute(147, "Variant", Variant.Outlined);
                paper.AddAttribute(148, "Adornment", Adornment.End);
                paper.AddAttribute(149, "AdornmentIcon", calendarIcon);
                paper.AddAttribute(150, "Label", "Due Date");
                paper.AddAttribute(151, "Editable", true);
                paper.AddAttribute(152, "DateFormat", "dd/MM/yyyy");
                paper.AddAttribute(153, "Color", Color.Warning);
                paper.AddAttribute(154, "Date", quotationDTO.DueDate);
                paper.AddAttribute(155, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => quotationDTO.DueDate = value));
                paper.CloseComponent();

                paper.OpenComponent<MudTextField<string>>(156);
                paper.AddAttribute(157, "Margin", Margin.Dense);
                paper.AddAttribute(158, "Variant", Variant.Outlined);
                paper.AddAttribute(159, "Adornment", Adornment.End);
                paper.AddAttribute(160, "Label", "Reference");
                paper.AddAttribute(161, "Placeholder", "PO Number / Reference No");
                paper.AddAttribute(162, "Value", quotationDTO.Reference);
                paper.AddAttribute(163, "ValueChanged", EventCallback.Factory.Create<string>(this, value => quotationDTO.Reference = value));
                paper.CloseComponent();
            }

            // Item-picker row. Category narrows the product choices, and the button adds the
            // chosen product and Qty as a new line.
            void BuildItemPicker(RenderTreeBuilder paper)
            {
                paper.OpenComponent<MudAutocomplete<ItemCategory>>(200);
                paper.AddAttribute(201, "MaxItems", (int?)null);
                paper.AddAttribute(202, "Variant", Variant.Outlined);
                paper.AddAttribute(203, "Adornment", Adornment.End);
                paper.AddAttribute(204, "AnchorOrigin", Origin.BottomCenter);
                paper.AddAttribute(205, "Margin", Margin.Dense);
                paper.AddAttribute(206, "Label", "Category");
                paper.AddAttribute(207, "Value", SelectedItemCategory);
                // Changing the category also clears the selected product, so a product from
                // another category cannot stay selected.
                paper.AddAttribute(208, "ValueChanged", EventCallback.Factory.Create<ItemCategory>(this, ItemCategoryHasChanged));
                paper.AddAttribute(209, "v", true);
                paper.AddAttribute(210, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemCategory>>>(ItemCategorySearch));
                paper.AddAttribute(211, "ToStringFunc", new Func<ItemCategory, string>(e => e == null ? null : e.CategoryName ?? ""));
                paper.AddAttribute(212, "Strict", false);
                paper.AddAttribute(213, "Clearable", true);
                paper.AddAttribute(214, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemCategoryHasChanged));
                paper.CloseComponent();

                paper.OpenComponent<MudAutocomplete<ItemDetails>>(215);
                paper.AddAttribute(216, "MaxItems", (int?)null);
                paper.AddAttribute(217, "Variant", Variant.Outlined);
                paper.AddAttribute(218, "Adornment", Adornment.End);
                paper.AddAttribute(219, "AnchorOrigin", Origin.BottomCenter);
                paper.AddAttribute(220, "Margin", Margin.Dense);
                paper.AddAttribute(221, "Label", "Product/Service");
                paper.AddAttribute(222, "Value", SelectedItemDetail);
                // Only records the selection; nothing is added until the Add Item button runs
                // AddItem.
                paper.AddAttribute(223, "ValueChanged", EventCallback.Factory.Create<ItemDetails>(this, ItemHasChanged));
                paper.AddAttribute(224, "v", true);
                paper.AddAttribute(225, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemDetails>>>(ItemSearch));
                // Shows "ItemName-(CategoryName)"; the null-conditional leaves the bracket empty
                // for a product without a category.
                paper.AddAttribute(226, "ToStringFunc", new Func<ItemDetails, string>(e => e == null ? null : e.ItemName + "-(" + e.ItemCategory?.CategoryName + ")"));
                paper.AddAttribute(227, "Strict", false);
                paper.AddAttribute(228, "Clearable", true);
                paper.AddAttribute(229, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemHasChanged));
                paper.CloseComponent();

                paper.OpenComponent<MudNumericField<decimal>>(230);
                paper.AddAttribute(231, "Style", "width:150px;");
                // Immediate pushes Qty on each keystroke rather than on blur, so AddItem sees the
                // typed quantity even if the button is clicked straight away.
                paper.AddAttribute(232, "Immediate", true);
                paper.AddAttribute(233, "Variant", Variant.Outlined);
                paper.AddAttribute(234, "Adornment", Adornment.End);
                paper.AddAttribute(235, "Label", "Qty");
                paper.AddAttribute(236, "Margin", Margin.Dense);
                paper.AddAttribute(237, "Value", Qty);
                paper.AddAttribute(238, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Qty = value));
                paper.CloseComponent();

                paper.OpenComponent<MudButton>(239);
                paper.AddAttribute(240, "Variant", Variant.Filled);
                paper.AddAttribute(241, "Color", Color.Primary);
                // AddItem validates the selection and Qty, computes tax and appends a line; the
                // grid then re-renders with the new line.
                paper.AddAttribute(242, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                paper.AddAttribute(243, "Size", Size.Small);
                paper.AddAttribute(244, "ChildContent", (RenderFragment)(text => text.AddContent(245, "+ Add Item")));
                paper.CloseComponent();
            }

            // Full-width column holding the inner overlay, the header paper, the item picker and
            // the lines grid.
            void BuildEntryGrid(RenderTreeBuilder grid)
            {
                grid.OpenComponent<MudItem>(300);
                grid.AddAttribute(301, "xs", 12);
                grid.AddAttribute(302, "sm", 12);
                grid.AddAttribute(303, "md", 12);
                grid.AddAttribute(304, "ChildContent", (RenderFragment)(item =>
                {
                    // Overlay confined to this column (Absolute), bound to the same isVisible flag
                    // as the page-level overlay.
                    item.OpenComponent<MudOverlay>(305);
                    item.AddAttribute(306, "Visible", isVisible);
                    item.AddAttribute(307, "Class", rowClass);
                    item.AddAttribute(308, "DarkBackground", true);
                    item.AddAttribute(309, "Absolute", true);
                    item.AddAttribute(310, "ChildContent", (RenderFragment)BuildSpinner);
                    item.CloseComponent();

                    item.OpenComponent<MudItem>(311);
                    item.AddAttribute(312, "Class", rowClass + " invoice-detail-paper");
                    item.AddAttribute(313, "xs", 12);
                    item.AddAttribute(314, "sm", 12);
                    item.AddAttribute(315, "md", 12);
                    item.AddAttribute(316, "ChildContent", (RenderFragment)(section =>
                    {
                        section.OpenComponent<MudPaper>(317);
                        section.AddAttribute(318, "Class", rowClass + " invoice-detail-paper ");
                        section.AddAttribute(319, "ChildContent", (RenderFragment)BuildHeaderFields);
                        section.CloseComponent();
                    }));
                    item.CloseComponent();

                    item.OpenComponent<MudItem>(320);
                    item.AddAttribute(321, "Class", rowClass + " invoice-detail-paper");
                    item.AddAttribute(322, "xs", 12);
                    item.AddAttribute(323, "sm", 12);
                    item.AddAttribute(324, "md", 12);
                    item.AddAttribute(325, "ChildContent", (RenderFragment)(section =>
                    {
                        section.OpenComponent<MudPaper>(326);
                        section.AddAttribute(327, "Class", rowClass + " invoice-detail-paper");
                        section.AddAttribute(328, "ChildContent", (RenderFragment)BuildItemPicker);
                        section.CloseComponent();
                    }));
                    item.CloseComponent();

                    item.OpenComponent<MudItem>(329);
                    item.AddAttribute(330, "Class", rowClass + " invoice-detail-paper");
                    item.AddAttribute(331, "xs", 12);
                    item.AddAttribute(332, "sm", 12);
                    item.AddAttribute(333, "md", 12);
                    item.AddAttribute(334, "ChildContent", (RenderFragment)(section =>
                    {
                        // Lines grid. It receives the page's own QuotationItemDTOs list, so lines
                        // appended by AddItem appear there on the next render.
                        section.OpenComponent<PartialViewItems>(335);
                        section.AddAttribute(336, "LoadDatas", QuotationItemDTOs);
                        // Whenever the grid reports a change, totals are recomputed from the
                        // current lines.
                        section.AddAttribute(337, "OnChange", EventCallback.Factory.Create(this, EventCallBackFromPartialView));
                        section.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }

            // Note, terms and signature pickers. Each chosen object is stored whole on
            // quotationDTO, and each search runs against a list cached on load.
            void BuildLookups(RenderTreeBuilder paper)
            {
                paper.OpenComponent<MudAutocomplete<Notes>>(400);
                paper.AddAttribute(401, "MaxItems", (int?)null);
                paper.AddAttribute(402, "Dense", true);
                paper.AddAttribute(403, "Margin", Margin.Dense);
                paper.AddAttribute(404, "Clearable", true);
                paper.AddAttribute(405, "Class", "input-box-style");
                paper.AddAttribute(406, "Variant", Variant.Outlined);
                paper.AddAttribute(407, "Label", "Note");
                paper.AddAttribute(408, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Notes>>>(SearchNotes));
                paper.AddAttribute(409, "ToStringFunc", new Func<Notes, string>(e => e == null ? null : e.Note ?? ""));
                paper.AddAttribute(410, "Strict", false);
                // Three-line inputs so longer note and terms texts stay readable in the box.
                paper.AddAttribute(411, "Lines", 3);
                paper.AddAttribute(412, "Value", quotationDTO.Notes);
                paper.AddAttribute(413, "ValueChanged", EventCallback.Factory.Create<Notes>(this, value => quotationDTO.Notes = value));
                paper.CloseComponent();

                paper.OpenComponent<MudAutocomplete<TermsAndConditions>>(414);
                paper.AddAttribute(415, "MaxItems", (int?)null);
                paper.AddAttribute(416, "Dense", true);
                paper.AddAttribute(417, "Margin", Margin.Dense);
                paper.AddAttribute(418, "Clearable", true);
                paper.AddAttribute(419, "Class", "input-box-style");
                paper.AddAttribute(420, "Variant", Variant.Outlined);
                paper.AddAttribute(421, "Label", "Terms and conditions");
                paper.AddAttribute(422, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<TermsAndConditions>>>(SearchTerms));
                paper.AddAttribute(423, "ToStringFunc", new Func<TermsAndConditions, string>(e => e == null ? null : e.Description ?? ""));
                paper.AddAttribute(424, "Strict", false);
                paper.AddAttribute(425, "Lines", 3);
                paper.AddAttribute(426, "Value", quotationDTO.TermsAndConditions);
                paper.AddAttribute(427, "ValueChanged", EventCallback.Factory.Create<TermsAndConditions>(this, value => quotationDTO.TermsAndConditions = value));
                paper.CloseComponent();

                paper.OpenComponent<MudAutocomplete<Signatures>>(428);
                paper.AddAttribute(429, "MaxItems", (int?)null);
                paper.AddAttribute(430, "Dense", true);
                paper.AddAttribute(431, "Margin", Margin.Dense);
                paper.AddAttribute(432, "Clearable", true);
                paper.AddAttribute(433, "Class", "input-box-style");
                paper.AddAttribute(434, "Variant", Variant.Outlined);
                paper.AddAttribute(435, "Label", "Signature");
                paper.AddAttribute(436, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Signatures>>>(SearchSignatures));
                paper.AddAttribute(437, "ToStringFunc", new Func<Signatures, string>(e => e == null ? null : e.Signature ?? ""));
                paper.AddAttribute(438, "Strict", false);
                paper.AddAttribute(439, "Value", quotationDTO.Signatures);
                paper.AddAttribute(440, "ValueChanged", EventCallback.Factory.Create<Signatures>(this, value => quotationDTO.Signatures = value));
                paper.CloseComponent();
            }

            // Round-off switch and the read-only totals block computed by
            // EventCallBackFromPartialView.
            void BuildTotals(RenderTreeBuilder paper)
            {
                paper.OpenComponent<MudSwitch<bool>>(500);
                paper.AddAttribute(501, "Style", "font-size:12px;");
                paper.AddAttribute(502, "Size", Size.Small);
                paper.AddAttribute(503, "Color", Color.Success);
                paper.AddAttribute(504, "Label", "Round Off:");
                // A click on the switch recomputes totals; ValueChanged below is what actually
                // flips quotationDTO.IsRoundOff.
                paper.AddAttribute(505, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EventCallBackFromPartialView));
                paper.AddAttribute(506, "ThumbIconColor", Color.Success);
                paper.AddAttribute(507, "UncheckedColor", Color.Error);
                paper.AddAttribute(508, "Value", quotationDTO.IsRoundOff);
                paper.AddAttribute(509, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => quotationDTO.IsRoundOff = value));
                paper.CloseComponent();

                paper.OpenComponent<MudGrid>(510);
                paper.AddAttribute(511, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(512);
                    grid.AddAttribute(513, "xs", 12);
                    grid.AddAttribute(514, "sm", 6);
                    grid.AddAttribute(515, "Align", "Left");
                    grid.AddAttribute(516, "ChildContent", (RenderFragment)(labels =>
                    {
                        // Label order must match the value order in the next column: taxable, tax,
                        // round off, total (bold), discount.
                        labels.AddMarkupContent(517, "Taxable Amount:<br>\r\nTax Amount:<br>\r\nRound Off :<br>\r\n");
                        labels.OpenComponent<MudText>(518);
                        labels.AddAttribute(519, "Class", "mud-td-column-bold");
                        labels.AddAttribute(520, "ChildContent", (RenderFragment)(text => text.AddContent(521, "Total Amount:")));
                        labels.CloseComponent();
                        labels.AddMarkupContent(522, "<br>\r\nTotal Discount:\r\n");
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(523);
                    grid.AddAttribute(524, "xs", 12);
                    grid.AddAttribute(525, "sm", 6);
                    grid.AddAttribute(526, "Align", "Right");
                    grid.AddAttribute(527, "ChildContent", (RenderFragment)(values =>
                    {
                        // Each value is prefixed with a rupee sign and a non-breaking space, and
                        // the lines are separated by <br> to line up with the labels.
                        values.AddMarkupContent(528, "₹&nbsp;");
                        values.AddContent(529, quotationDTO.TaxableAmount);
                        values.AddMarkupContent(530, "<br>\r\n₹&nbsp;");
                        values.AddContent(531, quotationDTO.TotalTax);
                        values.AddMarkupContent(532, "<br>\r\n₹&nbsp;");
                        // Holds the negated round-off amount, so a positive adjustment from the
                        // helper shows as a negative figure here.
                        values.AddContent(533, quotationDTO.RoudOffAmount);
                        values.AddMarkupContent(534, "<br>\r\n");
                        values.OpenComponent<MudText>(535);
                        values.AddAttribute(536, "Class", "mud-td-column-bold");
                        values.AddAttribute(537, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddMarkupContent(538, "₹&nbsp;");
                            text.AddContent(539, quotationDTO.TotalAmount);
                        }));
                        values.CloseComponent();
                        values.AddMarkupContent(540, " <br>\r\n₹&nbsp;");
                        values.AddContent(541, quotationDTO.TotalDiscount);
                    }));
                    grid.CloseComponent();
                }));
                paper.CloseComponent();
            }

            // Two columns of width 4 on small screens and up: lookups on the left, totals on the
            // right.
            void BuildSummaryGrid(RenderTreeBuilder grid)
            {
                grid.OpenComponent<MudItem>(600);
                grid.AddAttribute(601, "xs", 12);
                grid.AddAttribute(602, "sm", 4);
                grid.AddAttribute(603, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudPaper>(604);
                    item.AddAttribute(605, "Elevation", 1);
                    item.AddAttribute(606, "Class", summaryPaperClass);
                    item.AddAttribute(607, "Style", "margin-right: -15px;  margin-bottom: 10px;margin-left: 8px;");
                    item.AddAttribute(608, "ChildContent", (RenderFragment)BuildLookups);
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(609);
                grid.AddAttribute(610, "xs", 12);
                grid.AddAttribute(611, "sm", 4);
                grid.AddAttribute(612, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudPaper>(613);
                    item.AddAttribute(614, "Elevation", 1);
                    item.AddAttribute(615, "Class", summaryPaperClass);
                    item.AddAttribute(616, "Style", "margin-right: 8px;  margin-bottom: 10px;margin-left: -22px;");
                    item.AddAttribute(617, "ChildContent", (RenderFragment)BuildTotals);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }

            // Footer buttons. Submit(1) saves as draft, Submit(2) saves as invoice and prints, and
            // Submit(3) saves as invoice without printing.
            void BuildFooter(RenderTreeBuilder footer)
            {
                footer.OpenComponent<MudButton>(700);
                footer.AddAttribute(701, "Variant", Variant.Outlined);
                footer.AddAttribute(702, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(1)));
                footer.AddAttribute(703, "Color", Color.Primary);
                footer.AddAttribute(704, "ChildContent", (RenderFragment)(text => text.AddContent(705, "Save as Draft")));
                footer.CloseComponent();

                footer.OpenComponent<MudButton>(706);
                footer.AddAttribute(707, "Variant", Variant.Outlined);
                footer.AddAttribute(708, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(2)));
                footer.AddAttribute(709, "Color", Color.Primary);
                footer.AddAttribute(710, "ChildContent", (RenderFragment)(text => text.AddContent(711, "Save and Print")));
                footer.CloseComponent();

                footer.OpenComponent<MudButton>(712);
                footer.AddAttribute(713, "Variant", Variant.Filled);
                footer.AddAttribute(714, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(3)));
                footer.AddAttribute(715, "Color", Color.Primary);
                footer.AddAttribute(716, "ChildContent", (RenderFragment)(text => text.AddContent(717, "Save")));
                footer.CloseComponent();
            }

            // Page shell: breadcrumbs and the EditForm inside a paper, then the page-level overlay
            // and the style block.
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MudBreadcrumbs>(2);
                page.AddAttribute(3, "Items", _breadcrumbItems);
                page.CloseComponent();

                page.OpenComponent<EditForm>(4);
                page.AddAttribute(5, "Model", quotationDTO);
                // The footer buttons call Submit through their own OnClick handlers.
                page.AddAttribute(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // Any click inside the form recomputes the totals through FormClick, which keeps
                // them current after edits made in the lines grid.
                page.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FormClick));
                page.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Enables DataAnnotations validation on quotationDTO, which the customer
                    // ValidationMessage depends on.
                    form.OpenComponent<DataAnnotationsValidator>(20);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(21);
                    form.AddAttribute(22, "ChildContent", (RenderFragment)BuildEntryGrid);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(23);
                    form.AddAttribute(24, "ChildContent", (RenderFragment)BuildSummaryGrid);
                    form.CloseComponent();

                    form.OpenComponent<MudPaper>(25);
                    form.AddAttribute(26, "Class", "fixed-footer");
                    form.AddAttribute(27, "Elevation", 4);
                    form.AddAttribute(28, "ChildContent", (RenderFragment)BuildFooter);
                    form.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();

            // Page-wide spinner overlay, shown together with the inner one whenever isVisible is
            // true.
            builder.OpenComponent<MudOverlay>(30);
            builder.AddAttribute(31, "Visible", isVisible);
            builder.AddAttribute(32, "DarkBackground", true);
            builder.AddAttribute(33, "Absolute", true);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)BuildSpinner);
            builder.CloseComponent();

            // Page-scoped CSS for the rounded invoice-detail-paper sections and the fixed-footer
            // bar that keeps the save buttons pinned near the bottom of the viewport.
            builder.AddMarkupContent(35, "<style>\r\n    .mud-input-label {\r\n    }\r\n\r\n    .invoice-detail-paper {\r\n        border-radius: 10px;\r\n    }\r\n\r\n    .invoice-header {\r\n        display: flex;\r\n        justify-content: space-between;\r\n        align-items: center;\r\n        margin-bottom: 1rem;\r\n    }\r\n\r\n    .invoice-section {\r\n        margin-bottom: 2rem;\r\n    }\r\n\r\n    .fixed-footer {\r\n        position: fixed;\r\n        bottom: 10px;\r\n        padding: 8px;\r\n        display: flex;\r\n        justify-content: end;\r\n        background-color: #f0090921;\r\n    }\r\n\r\n</style>");
        }
        #endregion

        #region ============================= methods ============================
        /// <summary>
        /// Loads every lookup list the pickers search, but only when id is empty. The calls run one
        /// after another, so the first failure jumps to the catch, later lists stay as they were,
        /// and the error text appears in the snackbar.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                isVisible = true;
                if (string.IsNullOrEmpty(id))
                {
                    // New quotations default both the quotation date and the due date to the
                    // current local time.
                    quotationDTO.QuotationDate = DateTime.Now;
                    quotationDTO.DueDate=DateTime.Now;


                    customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");

                    ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
                    // Adds the synthetic "All" category with Id 0, which ItemCategoryHasChanged
                    // and ClearItemCategoryHasChanged use to mean no filter.
                    ItemCategories.Add(new ItemCategory { Id = 0, BranchId = 0, CategoryName = "All", CompanyId = 0, CreatedAt = DateTime.Now, CreatedBy = 0, Description = "", IsActive = true, IsDeleted = false });
                    // Sorting by Id puts the "All" entry ahead of any category with a larger Id,
                    // and ItemCategorySearch's filtered branch keeps this order.
                    ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();

                    ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
                    // Both fields now point at the same list instance until ItemCategoryHasChanged
                    // assigns a new filtered or copied list.
                    tempItemDetails = ItemDetails;
                    
                    banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
                    // SortedBanks excludes the entry named "Cash" and orders the rest by account
                    // number; SelectedItemBank becomes that "Cash" entry, or null if none exists.
                    if (banks != null) SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
                    SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");


                    Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");
                    // Keeps only notes whose Type is "Quotation"; terms below are filtered the
                    // same way, while signatures are kept unfiltered.
                    Notes = Notes.Where(x => x.Type == "Quotation").ToList();

                    TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>("api/TermsAndConditions/GetListAsync");
                    TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Quotation").ToList();

                    Signatures = await httpContext.GetListItems<Signatures>("api/Signatures/GetListAsync");
                }
                // Renders with the loaded data; the overlay flag is cleared next and shows as
                // hidden in the render that follows the method's completion.
                StateHasChanged();
                isVisible = false;
            }
            catch (Exception ex) { isVisible = false; snackbar.Add(ex.Message, Severity.Error); }
        }

        /// <summary>
        /// The argument picks the flags: 1 sets IsDraft only, 2 sets IsInvoice and IsPrint, and 3
        /// sets IsInvoice only. Any other value leaves the flags as they were. Afterwards it posts
        /// and navigates to the quotation list.
        /// </summary>
        async void Submit(int i)
        {
            if (i == 1)
            {
                quotationDTO.IsDraft = true;
                quotationDTO.IsInvoice = false;
                quotationDTO.IsPrint = false;


            }
            else if (i == 2)
            {
                quotationDTO.IsInvoice = true;
                quotationDTO.IsPrint = true;
                quotationDTO.IsDraft = false;


            }
            else if (i == 3)
            {
                quotationDTO.IsInvoice = true;
                quotationDTO.IsPrint = false;
                quotationDTO.IsDraft = false;
            }
            // Attaches the page's line list so the post carries the lines together with the header
            // and totals.
            quotationDTO.QuotationItemDTOs = QuotationItemDTOs;
            // Posts the whole quotation; the response is used only when printing, to read back the
            // saved quotation.
            var result = await httpContext.PostItem<QuotationDTO>(quotationDTO, "api/Quotation/AddAsync");
            if (quotationDTO.IsPrint)
            {
                // Reads the post response through its string form as QuotationDetails, so that
                // ReportAsync gets the saved record's Id.
                var h = JsonConvert.DeserializeObject<QuotationDetails>(result.ToString());

                await ReportAsync(h);
                // Navigation waits until the report has been requested and handed to the browser.
                NavigationHelper.NavigateTo("/quotation/quotation/index", forceLoad: false, replace: false);
            }
            else
            {
                // Hides the overlay and renders before leaving for the quotation list.
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/quotation/quotation/index", forceLoad: false, replace: false);
            }
        }

        /// <summary>
        /// Fetches the report file for the saved quotation by Id, hides the overlay, then hands the
        /// file to the browser.
        /// </summary>
        public async Task ReportAsync(QuotationDetails salesDetails)
        {
            isVisible = true;
            var result = await httpContext.GetItem<HttpFileDTO>($"api/Quotation/ReportAsync/{salesDetails.Id}");
            isVisible = false;
            StateHasChanged();
            // Passes the file name and the file bytes as a Base64 string to the page's
            // jsOpenIntoNewTab JavaScript function.
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", result.FileName, Convert.ToBase64String(result.FileData));


        }
        #region ============================= Events ===========================
        private async void OnValidSubmit(EditContext context)
        {
        }

        /// <summary>
        /// Form-wide click handler; recomputing on every click keeps the totals current without
        /// hooking each control separately.
        /// </summary>
        public void FormClick()
        {

            EventCallBackFromPartialView();
        }
        #endregion

        #region Customer AutocomAdd Event
        /// <summary>
        /// Stores the chosen customer and copies its Id into CustomerId, the field the validation
        /// message watches. A null choice sets CustomerId to null.
        /// </summary>
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            quotationDTO.CustomerDetail = customerDetail;
            quotationDTO.CustomerId = customerDetail?.Id;
        }

        /// <summary>
        /// In-memory search: a blank query returns every customer sorted by name, and otherwise
        /// name or ContactPerson must contain the text, ignoring case, with results sorted by name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerDetails
                    .Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                    .OrderBy(x => x.CustomerName)
                   .ToList();
            }
            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }

        /// <summary>
        /// Instead of null, stores CustomerId 0 and a placeholder customer named "-SELECT-" with Id
        /// 0, toggling the overlay around the change.
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            quotationDTO.CustomerId = 0;
            quotationDTO.CustomerDetail = new CustomerDetail { Id = 0, CustomerName = "-SELECT-" };

            isVisible = false;
            StateHasChanged();
        }
        #endregion

        #region ItemCategory AutocomAdd Event
        /// <summary>
        /// Sets the category and clears the product. An Id above 0 narrows tempItemDetails to that
        /// category's products. Null or the "All" entry (Id 0) gives a fresh copy of every product.
        /// </summary>
        private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
        {
            SelectedItemCategory = itemCategory;
            SelectedItemDetail = null;
            if (itemCategory?.Id > 0)
            {
                tempItemDetails = ItemDetails.Where(x => x.ItemCategory.Id == itemCategory.Id).ToList();
            }
            else { tempItemDetails = ItemDetails.ToList(); }
        }

        /// <summary>
        /// A blank query lists all categories sorted by name. Otherwise matches on category name
        /// ignoring case and keeps list order, so "All" stays first when it matches.
        /// </summary>
        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return ItemCategories
                    .Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                   .ToList();
            }
            return ItemCategories.OrderBy(x => x.CategoryName).ToList();
        }

        /// <summary>
        /// Selects the "All" entry (Id 0). Only the selection changes here; tempItemDetails keeps
        /// whatever the previous category left in it.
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

        #region Item AutocomAdd Event
        /// <summary>
        /// Records the chosen product for AddItem; the parameter holds a product despite its name.
        /// </summary>
        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            SelectedItemDetail = itemCategory;
        }

        /// <summary>
        /// Searches only tempItemDetails, so results respect the selected category. A blank query
        /// returns them sorted by item name, and typed text keeps list order.
        /// </summary>
        private async Task<IEnumerable<ItemDetails>> ItemSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return tempItemDetails
                    .Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                   .ToList();
            }
            return tempItemDetails.OrderBy(x => x.ItemName).ToList();
        }

        private async Task ClearItemHasChanged()
        {
        }
        #endregion


        /// <summary>
        /// Does nothing when no product is selected. Otherwise it needs a product with Id above 0
        /// and a quantity above 0, and shows an error in the snackbar when either is missing.
        /// </summary>
        private async void AddItem()
        {
            if (SelectedItemDetail != null)
            {

                if (SelectedItemDetail.Id > 0 && Qty > 0)
                {

                    // Tax data comes from the selected product's Taxs object; its GST value feeds
                    // both the calculation and the stored line.
                    var Taxes = SelectedItemDetail.Taxs;

                    // TaxCalculation computes base, CGST, SGST, total and tax amounts from the
                    // selling price, quantity, GST rate and whether the price already includes
                    // tax.
                    var taxout = TaxCalculation.TaxCalculate(new()
                    {
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        GST = Taxes.GST,
                        Qty = Qty
                    });

                    // Appends a new line even when the same product is already listed. NetAmount
                    // holds the computed TotalAmount, and Total is TotalAmount plus TaxAmount.
                    // AmountWithTax is CGST plus SGST, discount starts at zero, and the raw
                    // selling price and tax-inclusion flag are kept for later recalculation.
                    QuotationItemDTOs.Add(new QuotationItemDTO
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id,
                        QuotationDetailId = quotationDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,

                        Amount = taxout.BaseAmount,
                        AmountWithTax = taxout.CGST + taxout.SGST,

                        DiscountTotalAmount = 0,
                        Total = taxout.TotalAmount + taxout.TaxAmount,
                        NetAmount = taxout.TotalAmount,
                        TaxAmount = taxout.TaxAmount,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        GST = Taxes.GST,
                    });

                    // Recomputes the quotation totals right away so the summary matches the new
                    // line.
                    EventCallBackFromPartialView();
                }
                else
                {
                    // Shown when the selected product has Id 0 or below, or Qty is zero or
                    // negative.
                    snackbar.Add("Item and Qty mandatory", Severity.Error);
                }


            }
        }

        /// <summary>
        /// Non-cash banks ordered by account number, filled in OnInitializedAsync.
        /// </summary>
        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }

        /// <summary>
        /// Bank entry named "Cash", chosen in OnInitializedAsync.
        /// </summary>
        private BankDetails SelectedItemBank { get; set; }

        #region  Billing table Call back
        /// <summary>
        /// Recomputes all totals from the lines. For example, if the lines' NetAmount sums to
        /// 100.00 and TaxAmount to 18.40, and the round-off helper returns 0.40, then TotalAmount
        /// becomes 118.00 and RoudOffAmount shows -0.40. With no lines, both sums are zero.
        /// </summary>
        public void EventCallBackFromPartialView()
        {

            // Taxable amount is the sum of each line's NetAmount, which AddItem took from
            // TaxCalculation's TotalAmount.
            quotationDTO.TaxableAmount = QuotationItemDTOs.Sum(x => x.NetAmount);
            quotationDTO.TotalTax = QuotationItemDTOs.Sum(x => x.TaxAmount);

            // The round-off helper gets the pre-rounding total (taxable plus tax) and the
            // IsRoundOff switch; only its RoundOffAmount is used.
            decimal roundoffamt = RoundOffCalculation.RoundOffCalculate(new()
            {
                IsRoundOff = quotationDTO.IsRoundOff,
                Value = quotationDTO.TaxableAmount + quotationDTO.TotalTax,
            }).RoundOffAmount;

            // Subtracts the round-off amount from the pre-rounding total.
            quotationDTO.TotalAmount = (quotationDTO.TaxableAmount + quotationDTO.TotalTax) - roundoffamt;

            // Stored negated so the figure in the totals column shows the adjustment with the sign
            // the user sees applied.
            quotationDTO.RoudOffAmount = -roundoffamt;
            quotationDTO.TotalDiscount = quotationDTO.TotalDiscount;
        }


        #region Notes
        private IOrderedEnumerable<Notes> SortedNotes { get; set; }

        /// <summary>
        /// A blank query lists all notes sorted by text. Otherwise keeps notes whose text contains
        /// the query ignoring case, in list order.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Notes
                    .Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                   .ToList();
            }
            return Notes.OrderBy(x => x.Note).ToList();
        }
        #endregion

        #region TermsAndConditions
        private IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }
        /// <summary>
        /// Same search rules as SearchNotes, applied to the Description of the cached terms.
        /// </summary>
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return TermsAndConditions
                    .Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                   .ToList();
            }
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }
        #endregion


        #region Signatures
        private IOrderedEnumerable<Signatures> SortedSignatures { get; set; }
        /// <summary>
        /// Same search rules as SearchNotes, applied to the Signature text of the unfiltered
        /// signature list.
        /// </summary>
        private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Signatures
                    .Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase))
                   .ToList();
            }
            return Signatures.OrderBy(x => x.Signature).ToList();
        }
        #endregion

        #endregion
        #endregion
    }
}
