/*
 * Edits an existing purchase record. On initialization it fetches the purchase named by the route
 * id, along with the vendor, item category, item, bank, note, terms and signature lists. It then
 * holds the loaded DTO and its line list in fields that the hand-built render tree binds to.
 * Header inputs write straight into salesDTO, while the category and item pickers, the Qty field
 * and the Add Item button append computed lines to SalesItemDTOs, which the PPartialViewItems grid
 * receives by reference. Adding a line, the grid's OnChange, any click inside the form and the end
 * of loading each call EventCallBackFromPartialView, which rebuilds the totals from the lines.
 * Submit stamps the draft, invoice and print flags, posts the DTO with its lines, can open the
 * generated report in a new tab through JavaScript, and returns to the purchase list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Net.Http.Json;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Purchase.Purchase
{
    using Shared = NORDADEX.Shared;
    /// <summary>
    /// Requires an authenticated user. The {id} route segment fills the id parameter, which
    /// OnInitializedAsync puts into the fetch URL; Submit posts to the update endpoint.
    /// </summary>
    [Authorize]
    [Route("/purchase/purchase/addorupdate/{id}")]
    public class Update : ComponentBase
    {
        /// <summary>
        /// Starts as an empty DTO so the first render, which happens while OnInitializedAsync is
        /// still awaiting its fetch, can bind every property without null checks. Once loading
        /// succeeds, the loaded purchase replaces it, so any value a parent passed in is
        /// overwritten.
        /// </summary>
        [Parameter]
        public PurhcaseDTO salesDTO { get; set; } = new PurhcaseDTO();
        /// <summary>
        /// Static trail shown above the form; each icon string is SVG path markup drawn by
        /// MudBreadcrumbs.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
            new BreadcrumbItem("Purchase", href: "#", icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
        };

        /// <summary>
        /// Vendor list loaded once at start. CustomerSearch filters it in memory, so vendors added
        /// elsewhere after the page opened are not offered until the page is reloaded.
        /// </summary>
        public List<NORDADEX.Shared.Models.Vendor> customerDetails = new List<NORDADEX.Shared.Models.Vendor>();
        /// <summary>
        /// Holds the loaded categories plus an extra "All" entry with Id 0, which
        /// OnInitializedAsync places first and ClearItemCategoryHasChanged looks up by that Id.
        /// </summary>
        List<ItemCategory> ItemCategories = new List<ItemCategory>();
        /// <summary>
        /// Holds every item as loaded. tempItemDetails is the subset that ItemSearch offers,
        /// narrowed by ItemCategoryHasChanged; right after loading, both fields refer to the same
        /// list.
        /// </summary>
        List<ItemDetails> ItemDetails = new List<ItemDetails>();
        List<ItemDetails> tempItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Purchase lines being edited. The same list object goes to the grid and, on save, into
        /// salesDTO.PurhcaseItemDTOs, so rows appended by AddItem appear in the grid on the next
        /// render and are included in the post.
        /// </summary>
        List<PurhcaseItemDTO> SalesItemDTOs = new List<PurhcaseItemDTO>();
        public List<BankDetails> banks { get; set; } = new List<BankDetails>();
        /// <summary>
        /// Notes and TermsAndConditions are narrowed after loading to entries whose Type is
        /// "Purchase"; Signatures are kept as loaded.
        /// </summary>
        public List<Notes> Notes { get; set; } = new List<Notes>();
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new List<TermsAndConditions>();
        public List<Signatures> Signatures { get; set; } = new List<Signatures>();
        /// <summary>
        /// Shows both spinner overlays while true. It only takes effect on the next render, so a
        /// handler that sets it and then awaits lets the spinner appear during the wait.
        /// </summary>
        public bool isVisible;

        /// <summary>
        /// Route value kept as a string and substituted as is into the GetAsync path.
        /// </summary>
        [Parameter]
        public string id { get; set; }

        /// <summary>
        /// Picker state for building a new line. It is not part of salesDTO and is never posted.
        /// Qty starts at 0, which AddItem rejects until the user enters a positive amount.
        /// </summary>
        private ItemCategory SelectedItemCategory { get; set; }
        private ItemDetails SelectedItemDetail { get; set; }
        private decimal Qty { get; set; }

        [Inject]
        private ILocalStorage _localStorage { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        /// <summary>
        /// Used for every API call here: GetItem and GetListItems for reads, and PostItem for the
        /// save, each with a relative API path.
        /// </summary>
        [Inject]
        private HttpClientBase httpContext { get; set; }

        /// <summary>
        /// Builds the markup by hand with RenderTreeBuilder: a MudPaper holding breadcrumbs and an
        /// EditForm bound to salesDTO, then a page-level overlay and an inline style block. Each
        /// nested RenderFragment lambda gets its own builder. The integer passed to each Open and
        /// Add call is the sequence number the renderer uses to match frames between renders, so
        /// keep them fixed literals that increase within each fragment, and give new elements
        /// numbers not already used in their fragment.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // SVG markup used as the AdornmentIcon of both date pickers.
            var calendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
            // Shared CSS classes for the three full-width sections; invoice-detail-paper is
            // defined in the style block emitted at the end.
            var sectionClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1 invoice-detail-paper";

            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MudBreadcrumbs>(2);
                page.AddAttribute(3, "Items", _breadcrumbItems);
                page.CloseComponent();

                page.OpenComponent<EditForm>(4);
                // The form's EditContext is built from this object. Because OnInitializedAsync
                // replaces salesDTO, the form receives a new Model after loading, and EditForm
                // creates a fresh EditContext when the Model instance changes.
                page.AddAttribute(5, "Model", salesDTO);
                page.AddAttribute(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // onclick is not an EditForm parameter, so EditForm passes it on to the rendered
                // form element as an extra attribute. Any click inside the form, including on
                // pickers, the grid and footer buttons, therefore runs FormClick and recomputes
                // the totals.
                page.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FormClick));
                page.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Validates salesDTO against its data annotation attributes; the
                    // ValidationMessage further down shows the messages recorded for VendorId.
                    form.OpenComponent<DataAnnotationsValidator>(10);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(11);
                    form.AddAttribute(12, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(13);
                        grid.AddAttribute(14, "xs", 12);
                        grid.AddAttribute(15, "sm", 12);
                        grid.AddAttribute(16, "md", 12);
                        grid.AddAttribute(17, "ChildContent", (RenderFragment)(column =>
                        {
                            // Spinner overlay inside the first section; Absolute keeps it
                            // positioned within its container. The second overlay, built after the
                            // form, reads the same isVisible flag.
                            column.OpenComponent<MudOverlay>(20);
                            column.AddAttribute(21, "Visible", isVisible);
                            column.AddAttribute(22, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
                            column.AddAttribute(23, "DarkBackground", true);
                            column.AddAttribute(24, "Absolute", true);
                            column.AddAttribute(25, "ChildContent", (RenderFragment)(overlay =>
                            {
                                overlay.OpenComponent<MudProgressCircular>(26);
                                overlay.AddAttribute(27, "Color", Color.Secondary);
                                overlay.AddAttribute(28, "Indeterminate", true);
                                overlay.CloseComponent();
                            }));
                            column.CloseComponent();

                            // First section: purchase number, vendor, dates and reference, all
                            // read from or written to salesDTO.
                            column.OpenComponent<MudItem>(30);
                            column.AddAttribute(31, "Class", sectionClass);
                            column.AddAttribute(32, "xs", 12);
                            column.AddAttribute(33, "sm", 12);
                            column.AddAttribute(34, "md", 12);
                            column.AddAttribute(35, "ChildContent", (RenderFragment)(headerItem =>
                            {
                                headerItem.OpenComponent<MudPaper>(36);
                                headerItem.AddAttribute(37, "Class", sectionClass + " ");
                                headerItem.AddAttribute(38, "ChildContent", (RenderFragment)(header =>
                                {
                                    header.OpenComponent<MudHidden>(40);
                                    header.AddAttribute(41, "Value", salesDTO.Id);
                                    header.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<long>(this, (long value) => { salesDTO.Id = value; }));
                                    header.CloseComponent();

                                    header.OpenComponent<MudTextField<string>>(43);
                                    header.AddAttribute(44, "Margin", Margin.Dense);
                                    header.AddAttribute(45, "Style", "width:250px;");
                                    header.AddAttribute(46, "Variant", Variant.Outlined);
                                    header.AddAttribute(47, "Adornment", Adornment.End);
                                    header.AddAttribute(48, "Label", "Purchase No");
                                    // Displays DCode; with ReadOnly set and no ValueChanged
                                    // handler, this field never changes it.
                                    header.AddAttribute(49, "Value", salesDTO.DCode);
                                    header.AddAttribute(50, "ReadOnly", true);
                                    header.CloseComponent();

                                    header.OpenComponent<MudAutocomplete<NORDADEX.Shared.Models.Vendor>>(51);
                                    header.AddAttribute(52, "MaxItems", (int?)null);
                                    header.AddAttribute(53, "Dense", true);
                                    header.AddAttribute(54, "Variant", Variant.Outlined);
                                    header.AddAttribute(55, "Adornment", Adornment.End);
                                    header.AddAttribute(56, "AnchorOrigin", Origin.BottomCenter);
                                    header.AddAttribute(57, "Margin", Margin.Dense);
                                    header.AddAttribute(58, "Label", "Customers(s)");
                                    header.AddAttribute(59, "Value", salesDTO.Vendor);
                                    // Selecting a vendor sets both salesDTO.Vendor and
                                    // salesDTO.VendorId through CustomerHasChanged.
                                    header.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<NORDADEX.Shared.Models.Vendor>(this, CustomerHasChanged));
                                    header.AddAttribute(61, "v", true);
                                    // CustomerSearch filters the preloaded vendor list rather than
                                    // calling the server on each keystroke.
                                    header.AddAttribute(62, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<NORDADEX.Shared.Models.Vendor>>>(CustomerSearch));
                                    // Display text is the name followed by the phone in
                                    // parentheses; a vendor named "Vendor A" with phone 12345
                                    // shows as "Vendor A (12345)".
                                    header.AddAttribute(63, "ToStringFunc", new Func<NORDADEX.Shared.Models.Vendor, string>(e => e == null ? null : e.Name + " (" + e.PhoneNumber + ")"));
                                    header.AddAttribute(64, "Strict", false);
                                    header.AddAttribute(65, "Clearable", true);
                                    // The clear button runs ClearCustomerHasChanged, which leaves
                                    // a placeholder vendor with Id 0 rather than null.
                                    header.AddAttribute(66, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearCustomerHasChanged));
                                    header.CloseComponent();

                                    header.OpenComponent<ValidationMessage<long?>>(67);
                                    // Ties the message to VendorId, the property
                                    // CustomerHasChanged and ClearCustomerHasChanged set.
                                    header.AddAttribute(68, "For", (Expression<Func<long?>>)(() => salesDTO.VendorId));
                                    header.AddAttribute(69, "style", "color:red");
                                    header.CloseComponent();

                                    header.OpenComponent<MudDatePicker>(70);
                                    header.AddAttribute(71, "Style", "width:200px;");
                                    header.AddAttribute(72, "PickerVariant", PickerVariant.Dialog);
                                    header.AddAttribute(73, "Margin", Margin.Dense);
                                    header.AddAttribute(74, "Variant", Variant.Outlined);
                                    header.AddAttribute(75, "Adornment", Adornment.End);
                                    header.AddAttribute(76, "AdornmentIcon", calendarIcon);
                                    header.AddAttribute(77, "Label", "Purchase Date");
                                    header.AddAttribute(78, "Editable", true);
                                    // Editable lets the user type a date. Typed text is read with
                                    // this day-first pattern, so the first two digits are the day
                                    // and the next two the month.
                                    header.AddAttribute(79, "DateFormat", "dd/MM/yyyy");
                                    header.AddAttribute(80, "Color", Color.Warning);
                                    header.AddAttribute(81, "Date", salesDTO.InvoiceDate);
                                    // InvoiceDate is nullable, so clearing the picker stores null.
                                    header.AddAttribute(82, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => { salesDTO.InvoiceDate = value; }));
                                    header.CloseComponent();

                                    header.OpenComponent<MudDatePicker>(83);
                                    header.AddAttribute(84, "Style", "width:200px;");
                                    header.AddAttribute(85, "PickerVariant", PickerVariant.Dialog);
                                    header.AddAttribute(86, "Margin", Margin.Dense);
                                    header.AddAttribute(87, "Variant", Variant.Outlined);
                                    header.AddAttribute(88, "Adornment", Adornment.End);
                                    header.AddAttribute(89, "AdornmentIcon", calendarIcon);
                                    header.AddAttribute(90, "Label", "Due Date");
                                    header.AddAttribute(91, "Editable", true);
                                    header.AddAttribute(92, "DateFormat", "dd/MM/yyyy");
                                    header.AddAttribute(93, "Color", Color.Warning);
                                    header.AddAttribute(94, "Date", salesDTO.DueDate);
                                    // DueDate is bound the same way and is independent of
                                    // InvoiceDate; nothing here checks their order.
                                    header.AddAttribute(95, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => { salesDTO.DueDate = value; }));
                                    header.CloseComponent();

                                    header.OpenComponent<MudTextField<string>>(96);
                                    header.AddAttribute(97, "Margin", Margin.Dense);
                                    header.AddAttribute(98, "Variant", Variant.Outlined);
                                    header.AddAttribute(99, "Adornment", Adornment.End);
                                    header.AddAttribute(100, "Label", "Reference");
                                    header.AddAttribute(101, "Placeholder", "PO Number / Reference No");
                                    header.AddAttribute(102, "Value", salesDTO.Reference);
                                    // Free-text reference written straight to salesDTO.Reference
                                    // on change.
                                    header.AddAttribute(103, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { salesDTO.Reference = value; }));
                                    header.CloseComponent();
                                }));
                                headerItem.CloseComponent();
                            }));
                            column.CloseComponent();

                            // Second section: controls for building a new line. Their state lives
                            // in SelectedItemCategory, SelectedItemDetail and Qty, not in
                            // salesDTO.
                            column.OpenComponent<MudItem>(110);
                            column.AddAttribute(111, "Class", sectionClass);
                            column.AddAttribute(112, "xs", 12);
                            column.AddAttribute(113, "sm", 12);
                            column.AddAttribute(114, "md", 12);
                            column.AddAttribute(115, "ChildContent", (RenderFragment)(pickerItem =>
                            {
                                pickerItem.OpenComponent<MudPaper>(116);
                                pickerItem.AddAttribute(117, "Class", sectionClass);
                                pickerItem.AddAttribute(118, "ChildContent", (RenderFragment)(picker =>
                                {
                                    picker.OpenComponent<MudAutocomplete<ItemCategory>>(120);
                                    picker.AddAttribute(121, "MaxItems", (int?)null);
                                    picker.AddAttribute(122, "Variant", Variant.Outlined);
                                    picker.AddAttribute(123, "Adornment", Adornment.End);
                                    picker.AddAttribute(124, "AnchorOrigin", Origin.BottomCenter);
                                    picker.AddAttribute(125, "Margin", Margin.Dense);
                                    picker.AddAttribute(126, "Label", "Category");
                                    picker.AddAttribute(127, "Value", SelectedItemCategory);
                                    // Changing the category clears the picked item and narrows
                                    // tempItemDetails; see ItemCategoryHasChanged.
                                    picker.AddAttribute(128, "ValueChanged", EventCallback.Factory.Create<ItemCategory>(this, ItemCategoryHasChanged));
                                    picker.AddAttribute(129, "v", true);
                                    picker.AddAttribute(130, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemCategory>>>(ItemCategorySearch));
                                    // Shows CategoryName, or an empty string when a category has
                                    // none.
                                    picker.AddAttribute(131, "ToStringFunc", new Func<ItemCategory, string>(e => e == null ? null : e.CategoryName ?? ""));
                                    picker.AddAttribute(132, "Strict", false);
                                    picker.AddAttribute(133, "Clearable", true);
                                    picker.AddAttribute(134, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemCategoryHasChanged));
                                    picker.CloseComponent();

                                    picker.OpenComponent<MudAutocomplete<ItemDetails>>(135);
                                    picker.AddAttribute(136, "MaxItems", (int?)null);
                                    picker.AddAttribute(137, "Variant", Variant.Outlined);
                                    picker.AddAttribute(138, "Adornment", Adornment.End);
                                    picker.AddAttribute(139, "AnchorOrigin", Origin.BottomCenter);
                                    picker.AddAttribute(140, "Margin", Margin.Dense);
                                    picker.AddAttribute(141, "Label", "Product/Service");
                                    picker.AddAttribute(142, "Value", SelectedItemDetail);
                                    picker.AddAttribute(143, "ValueChanged", EventCallback.Factory.Create<ItemDetails>(this, ItemHasChanged));
                                    picker.AddAttribute(144, "v", true);
                                    picker.AddAttribute(145, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemDetails>>>(ItemSearch));
                                    // Shows the item name with its category in parentheses, for
                                    // example "Bolt-(Hardware)". An item without a category
                                    // renders as "Bolt-()", because the null-conditional yields
                                    // null and null concatenates as empty text.
                                    picker.AddAttribute(146, "ToStringFunc", new Func<ItemDetails, string>(e => e == null ? null : e.ItemName + "-(" + e.ItemCategory?.CategoryName + ")"));
                                    picker.AddAttribute(147, "Strict", false);
                                    picker.AddAttribute(148, "Clearable", true);
                                    picker.AddAttribute(149, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemHasChanged));
                                    picker.CloseComponent();

                                    picker.OpenComponent<MudNumericField<decimal>>(150);
                                    picker.AddAttribute(151, "Style", "width:150px;");
                                    picker.AddAttribute(152, "HideSpinButtons", true);
                                    picker.AddAttribute(153, "Variant", Variant.Outlined);
                                    picker.AddAttribute(154, "Adornment", Adornment.End);
                                    picker.AddAttribute(155, "Label", "Qty");
                                    picker.AddAttribute(156, "Margin", Margin.Dense);
                                    picker.AddAttribute(157, "Value", Qty);
                                    // Stores the typed quantity in Qty. AddItem reads it, and
                                    // nothing resets it after an add.
                                    picker.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (decimal value) => { Qty = value; }));
                                    picker.CloseComponent();

                                    picker.OpenComponent<MudButton>(160);
                                    picker.AddAttribute(161, "Variant", Variant.Filled);
                                    picker.AddAttribute(162, "Color", Color.Primary);
                                    // Runs AddItem, which appends a computed line to SalesItemDTOs
                                    // and re-totals.
                                    picker.AddAttribute(163, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                                    picker.AddAttribute(164, "Size", Size.Small);
                                    picker.AddAttribute(165, "ChildContent", (RenderFragment)(button => button.AddContent(166, "+ Add Item")));
                                    picker.CloseComponent();
                                }));
                                pickerItem.CloseComponent();
                            }));
                            column.CloseComponent();

                            // Third section: the grid of existing lines.
                            column.OpenComponent<MudItem>(170);
                            column.AddAttribute(171, "Class", sectionClass);
                            column.AddAttribute(172, "xs", 12);
                            column.AddAttribute(173, "sm", 12);
                            column.AddAttribute(174, "md", 12);
                            column.AddAttribute(175, "ChildContent", (RenderFragment)(itemsItem =>
                            {
                                itemsItem.OpenComponent<PPartialViewItems>(176);
                                // The grid receives the line list itself, not a copy. OnChange is
                                // wired to EventCallBackFromPartialView, so whenever the grid
                                // raises it the totals are rebuilt from that same list.
                                itemsItem.AddAttribute(177, "LoadDatas", SalesItemDTOs);
                                itemsItem.AddAttribute(178, "OnChange", EventCallback.Factory.Create(this, EventCallBackFromPartialView));
                                itemsItem.CloseComponent();
                            }));
                            column.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Second row in three columns at sm and up: notes, terms and signature on the
                    // left, an empty spacer in the middle, totals on the right.
                    form.OpenComponent<MudGrid>(180);
                    form.AddAttribute(181, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(182);
                        grid.AddAttribute(183, "xs", 12);
                        grid.AddAttribute(184, "sm", 4);
                        grid.AddAttribute(185, "ChildContent", (RenderFragment)(textsItem =>
                        {
                            textsItem.OpenComponent<MudPaper>(186);
                            textsItem.AddAttribute(187, "Elevation", 1);
                            textsItem.AddAttribute(188, "Class", "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1");
                            textsItem.AddAttribute(189, "Style", "margin-right: -15px;  margin-bottom: 10px;margin-left: 8px;");
                            textsItem.AddAttribute(190, "ChildContent", (RenderFragment)(texts =>
                            {
                                texts.OpenComponent<MudAutocomplete<Notes>>(191);
                                texts.AddAttribute(192, "MaxItems", (int?)null);
                                texts.AddAttribute(193, "Dense", true);
                                texts.AddAttribute(194, "Margin", Margin.Dense);
                                texts.AddAttribute(195, "Clearable", true);
                                texts.AddAttribute(196, "Class", "input-box-style");
                                texts.AddAttribute(197, "Variant", Variant.Outlined);
                                texts.AddAttribute(198, "Label", "Note");
                                texts.AddAttribute(199, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Notes>>>(SearchNotes));
                                texts.AddAttribute(200, "ToStringFunc", new Func<Notes, string>(e => e == null ? null : e.Note ?? ""));
                                texts.AddAttribute(201, "Strict", false);
                                texts.AddAttribute(202, "Lines", 3);
                                texts.AddAttribute(203, "Value", salesDTO.Notes);
                                // Selecting a note stores the whole Notes object on
                                // salesDTO.Notes; the field displays its Note text. Terms and
                                // signature below work the same way with their own objects.
                                texts.AddAttribute(204, "ValueChanged", EventCallback.Factory.Create<Notes>(this, (Notes value) => { salesDTO.Notes = value; }));
                                texts.CloseComponent();

                                texts.OpenComponent<MudAutocomplete<TermsAndConditions>>(205);
                                texts.AddAttribute(206, "MaxItems", (int?)null);
                                texts.AddAttribute(207, "Dense", true);
                                texts.AddAttribute(208, "Margin", Margin.Dense);
                                texts.AddAttribute(209, "Clearable", true);
                                texts.AddAttribute(210, "Class", "input-box-style");
                                texts.AddAttribute(211, "Variant", Variant.Outlined);
                                texts.AddAttribute(212, "Label", "Terms and conditions");
                                texts.AddAttribute(213, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<TermsAndConditions>>>(SearchTerms));
                                texts.AddAttribute(214, "ToStringFunc", new Func<TermsAndConditions, string>(e => e == null ? null : e.Description ?? ""));
                                texts.AddAttribute(215, "Strict", false);
                                texts.AddAttribute(216, "Lines", 3);
                                texts.AddAttribute(217, "Value", salesDTO.TermsAndConditions);
                                texts.AddAttribute(218, "ValueChanged", EventCallback.Factory.Create<TermsAndConditions>(this, (TermsAndConditions value) => { salesDTO.TermsAndConditions = value; }));
                                texts.CloseComponent();

                                texts.OpenComponent<MudAutocomplete<Signatures>>(219);
                                texts.AddAttribute(220, "MaxItems", (int?)null);
                                texts.AddAttribute(221, "Dense", true);
                                texts.AddAttribute(222, "Margin", Margin.Dense);
                                texts.AddAttribute(223, "Clearable", true);
                                texts.AddAttribute(224, "Class", "input-box-style");
                                texts.AddAttribute(225, "Variant", Variant.Outlined);
                                texts.AddAttribute(226, "Label", "Signature");
                                texts.AddAttribute(227, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Signatures>>>(SearchSignatures));
                                texts.AddAttribute(228, "ToStringFunc", new Func<Signatures, string>(e => e == null ? null : e.Signature ?? ""));
                                texts.AddAttribute(229, "Strict", false);
                                texts.AddAttribute(230, "Value", salesDTO.Signatures);
                                texts.AddAttribute(231, "ValueChanged", EventCallback.Factory.Create<Signatures>(this, (Signatures value) => { salesDTO.Signatures = value; }));
                                texts.CloseComponent();
                            }));
                            textsItem.CloseComponent();
                        }));
                        grid.CloseComponent();

                        // Empty middle column; it keeps the totals panel in the right third of the
                        // row.
                        grid.OpenComponent<MudItem>(233);
                        grid.AddAttribute(234, "xs", 12);
                        grid.AddAttribute(235, "sm", 4);
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(237);
                        grid.AddAttribute(238, "xs", 12);
                        grid.AddAttribute(239, "sm", 4);
                        grid.AddAttribute(240, "ChildContent", (RenderFragment)(totalsItem =>
                        {
                            totalsItem.OpenComponent<MudPaper>(241);
                            totalsItem.AddAttribute(242, "Elevation", 1);
                            totalsItem.AddAttribute(243, "Class", "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1");
                            totalsItem.AddAttribute(244, "Style", "margin-right: 8px;  margin-bottom: 10px;margin-left: -22px;");
                            totalsItem.AddAttribute(245, "ChildContent", (RenderFragment)(totals =>
                            {
                                totals.OpenComponent<MudSwitch<bool>>(246);
                                totals.AddAttribute(247, "Style", "font-size:12px;");
                                totals.AddAttribute(248, "Size", Size.Small);
                                totals.AddAttribute(249, "Color", Color.Success);
                                totals.AddAttribute(250, "Label", "Round Off:");
                                // Besides storing IsRoundOff through ValueChanged, clicks on the
                                // switch call EventCallBackFromPartialView, which reads IsRoundOff
                                // when computing the round-off amount.
                                totals.AddAttribute(251, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EventCallBackFromPartialView));
                                totals.AddAttribute(252, "ThumbIconColor", Color.Success);
                                totals.AddAttribute(253, "UncheckedColor", Color.Error);
                                totals.AddAttribute(254, "Value", salesDTO.IsRoundOff);
                                totals.AddAttribute(255, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { salesDTO.IsRoundOff = value; }));
                                totals.CloseComponent();

                                totals.OpenComponent<MudGrid>(257);
                                totals.AddAttribute(258, "ChildContent", (RenderFragment)(amounts =>
                                {
                                    amounts.OpenComponent<MudItem>(259);
                                    amounts.AddAttribute(260, "xs", 12);
                                    amounts.AddAttribute(261, "sm", 6);
                                    amounts.AddAttribute(262, "Align", "Left");
                                    amounts.AddAttribute(263, "ChildContent", (RenderFragment)(labels =>
                                    {
                                        // These label rows must line up one to one with the value
                                        // rows in the right column: taxable, tax, round off, total
                                        // (bold), discount.
                                        labels.AddMarkupContent(264, "Taxable Amount:<br>Tax Amount:<br>Round Off :<br>");
                                        labels.OpenComponent<MudText>(265);
                                        labels.AddAttribute(266, "Class", "mud-td-column-bold");
                                        labels.AddAttribute(267, "ChildContent", (RenderFragment)(text => text.AddContent(268, "Total Amount:")));
                                        labels.CloseComponent();
                                        labels.AddMarkupContent(269, "<br>Total Discount:");
                                    }));
                                    amounts.CloseComponent();

                                    amounts.OpenComponent<MudItem>(271);
                                    amounts.AddAttribute(272, "xs", 12);
                                    amounts.AddAttribute(273, "sm", 6);
                                    amounts.AddAttribute(274, "Align", "Right");
                                    amounts.AddAttribute(275, "ChildContent", (RenderFragment)(values =>
                                    {
                                        // Each value is prefixed with a rupee sign and a
                                        // non-breaking space as raw markup, while the numbers are
                                        // added as text content.
                                        values.AddMarkupContent(276, "₹&nbsp;");
                                        values.AddContent(277, salesDTO.TaxableAmount);
                                        values.AddMarkupContent(278, "<br>₹&nbsp;");
                                        values.AddContent(279, salesDTO.TotalTax);
                                        values.AddMarkupContent(280, "<br>₹&nbsp;");
                                        // Shows RoudOffAmount with the sign
                                        // EventCallBackFromPartialView gave it, negative when the
                                        // calculation removed an amount.
                                        values.AddContent(281, salesDTO.RoudOffAmount);
                                        values.AddMarkupContent(282, "<br>");
                                        values.OpenComponent<MudText>(283);
                                        values.AddAttribute(284, "Class", "mud-td-column-bold");
                                        values.AddAttribute(285, "ChildContent", (RenderFragment)(text =>
                                        {
                                            text.AddMarkupContent(286, "₹&nbsp;");
                                            // TotalAmount already has the round-off applied.
                                            text.AddContent(287, salesDTO.TotalAmount);
                                        }));
                                        values.CloseComponent();
                                        values.AddMarkupContent(288, " <br>₹&nbsp;");
                                        values.AddContent(289, salesDTO.TotalDiscount);
                                    }));
                                    amounts.CloseComponent();
                                }));
                                totals.CloseComponent();
                            }));
                            totalsItem.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Footer kept at the bottom by the fixed-footer class; its buttons call Submit
                    // directly through OnClick.
                    form.OpenComponent<MudPaper>(290);
                    form.AddAttribute(291, "Class", "fixed-footer");
                    form.AddAttribute(292, "Elevation", 4);
                    form.AddAttribute(293, "ChildContent", (RenderFragment)(footer =>
                    {
                        // Save as Draft is offered only while the loaded purchase is not an
                        // invoice, so a purchase already saved as an invoice cannot be turned back
                        // into a draft from this page.
                        if (!salesDTO.IsInvoice)
                        {
                            footer.OpenComponent<MudButton>(294);
                            footer.AddAttribute(295, "Variant", Variant.Outlined);
                            // Each lambda passes the mode number Submit switches on: 1 draft, 2
                            // save and print, 3 save.
                            footer.AddAttribute(296, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(1)));
                            footer.AddAttribute(297, "Color", Color.Primary);
                            footer.AddAttribute(298, "ChildContent", (RenderFragment)(button => button.AddContent(299, "Save as Draft")));
                            footer.CloseComponent();
                        }
                        footer.OpenComponent<MudButton>(300);
                        footer.AddAttribute(301, "Variant", Variant.Outlined);
                        footer.AddAttribute(302, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(2)));
                        footer.AddAttribute(303, "Color", Color.Primary);
                        footer.AddAttribute(304, "ChildContent", (RenderFragment)(button => button.AddContent(305, "Save and Print")));
                        footer.CloseComponent();

                        footer.OpenComponent<MudButton>(307);
                        footer.AddAttribute(308, "Variant", Variant.Filled);
                        footer.AddAttribute(309, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(3)));
                        footer.AddAttribute(310, "Color", Color.Primary);
                        footer.AddAttribute(311, "ChildContent", (RenderFragment)(button => button.AddContent(312, "Save")));
                        footer.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();

            // Page-level overlay, shown together with the section overlay whenever isVisible is
            // true.
            builder.OpenComponent<MudOverlay>(314);
            builder.AddAttribute(315, "Visible", isVisible);
            builder.AddAttribute(316, "DarkBackground", true);
            builder.AddAttribute(317, "Absolute", true);
            builder.AddAttribute(318, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(319);
                overlay.AddAttribute(320, "Color", Color.Secondary);
                overlay.AddAttribute(321, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();

            // fixed-footer keeps the save buttons 10px above the bottom of the viewport;
            // invoice-detail-paper rounds the section papers.
            builder.AddMarkupContent(323, @"<style>
    .mud-input-label {
    }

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

</style>");
        }

        /// <summary>
        /// Loads everything one awaited request after another. Blazor renders once when the first
        /// await yields, so setting isVisible first makes that render show the spinner. If any
        /// request throws, the catch hides the spinner and shows the exception message in a
        /// snackbar; lists loaded before the failure keep their data and the rest stay as their
        /// initial empty lists.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                isVisible = true;
                // The route id replaces the {id} placeholder in the path text.
                var saleInfo = await httpContext.GetItem<PurhcaseDTO>("api/Purchase/GetAsync/{id}".Replace("{id}", id));                
                salesDTO = saleInfo;
                // From here on, SalesItemDTOs and salesDTO.PurhcaseItemDTOs refer to the same list
                // object.
                SalesItemDTOs = saleInfo.PurhcaseItemDTOs;
                customerDetails = await httpContext.GetListItems<NORDADEX.Shared.Models.Vendor>("api/Vendor/GetListAsync");
                ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
                // Adds a pseudo category "All" with Id 0. ItemCategoryHasChanged treats an Id not
                // above 0 as no filter, and ClearItemCategoryHasChanged reselects this entry by Id
                // 0.
                ItemCategories.Add(new ItemCategory { Id = 0, BranchId = 0, CategoryName = "All", CompanyId = 0, CreatedAt = DateTime.Now, CreatedBy = 0, Description = "", IsActive = true, IsDeleted = false });
                // Sorting by Id puts "All" before any category with a positive Id. This order
                // survives in filtered category searches, because ItemCategorySearch sorts by name
                // only when the search text is empty.
                ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();
                ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
                // No category is chosen yet, so item search starts over the full list.
                tempItemDetails = ItemDetails;
                banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
                if (banks != null)
                {
                    SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
                }
                SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");
                Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");
                // Keeps only notes whose Type equals "Purchase"; the comparison is exact and
                // case-sensitive.
                Notes = Notes.Where(x => x.Type == "Purchase").ToList();
                TermsAndConditions = await httpContext.GetListItems<Shared.Models.TermsAndConditions>("api/TermsAndConditions/GetListAsync");
                // Same Type filter for terms; signatures on the next line are not filtered.
                TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Purchase").ToList();
                Signatures = await httpContext.GetListItems<Shared.Models.Signatures>("api/Signatures/GetListAsync");
                // Recomputes the totals from the loaded lines, so the figures shown come from the
                // lines rather than from the totals stored on the DTO.
                EventCallBackFromPartialView();
                isVisible = false;
            }
            catch (Exception ee)
            {
                isVisible = false;
                snackbar.Add(ee.Message, Severity.Error);
            }
        }
        /// <summary>
        /// Sets status flags for the chosen mode: 1 marks a draft, 2 an invoice to print, 3 an
        /// invoice without printing; any other number leaves the flags as loaded. It then attaches
        /// the current lines, posts the whole DTO to the update endpoint and returns to the
        /// purchase list. It is async void and is called from a void lambda, so the click handler
        /// returns at the first await; Blazor re-renders at that point, which is when the spinner
        /// set here appears.
        /// </summary>
        private async void Submit(int i)
        {
            isVisible = true;
            if (i == 1)
            {
                salesDTO.IsDraft = true;
                salesDTO.IsInvoice = false;
                salesDTO.IsPrint = false;
            }
            else if (i == 2)
            {
                salesDTO.IsInvoice = true;
                salesDTO.IsPrint = true;
                salesDTO.IsDraft = false;
            }
            else if (i == 3)
            {
                salesDTO.IsInvoice = true;
                salesDTO.IsPrint = false;
                salesDTO.IsDraft = false;
            }
            // Attaches the lines just before posting so rows added since loading are included.
            salesDTO.PurhcaseItemDTOs = SalesItemDTOs;
            await httpContext.PostItem<PurhcaseDTO>(salesDTO, "api/Purchase/UpdateAsync");
            // When printing, the report is fetched and opened before navigating away; ReportAsync
            // hides the spinner itself.
            if (salesDTO.IsPrint)
            {
                await ReportAsync(salesDTO);
                NavigationHelper.NavigateTo("/purchase/purchase/index");
            }
            else
            {
                // Hides the spinner and requests a render before leaving for the list page.
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/purchase/purchase/index");
            }
        }

        [Inject]
        IJSRuntime JS { get; set; }
        /// <summary>
        /// Requests the generated report for e.Id and receives a file name and bytes. It passes
        /// both, with the bytes base64-encoded, to the JavaScript function jsOpenIntoNewTab, which
        /// must exist on the host page. It relies on e carrying its saved Id, which holds here
        /// because the page edits a loaded purchase.
        /// </summary>
        public async Task ReportAsync(PurhcaseDTO e)
        {
            isVisible = true;
            var result = await httpContext.GetItem<HttpFileDTO>("api/Purchase/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
            // Base64 turns each 3 bytes into 4 characters, so a 300,000-byte file crosses to
            // JavaScript as a 400,000-character string.
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", result.FileName, Convert.ToBase64String(result.FileData));
            isVisible = false;
            StateHasChanged();
        }
        private async void OnValidSubmit(EditContext context)
        {
        }
        /// <summary>
        /// Runs on every click inside the form through the onclick attribute on EditForm. It only
        /// recomputes the totals and never saves.
        /// </summary>
        public void FormClick() {            
            EventCallBackFromPartialView();
        }

        /// <summary>
        /// Keeps Vendor and VendorId in step. A null selection gives a null VendorId, whereas
        /// ClearCustomerHasChanged sets 0 and a placeholder vendor.
        /// </summary>
        private async Task CustomerHasChanged(NORDADEX.Shared.Models.Vendor customerDetail)
        {
            salesDTO.Vendor = customerDetail;
            salesDTO.VendorId = customerDetail?.Id;
        }

        /// <summary>
        /// Empty or whitespace text lists every vendor sorted by name. Otherwise it keeps vendors
        /// whose Name or PhoneNumber contains the text, ignoring case, then sorts by name; typing
        /// "450" finds any vendor whose phone contains 450.
        /// </summary>
        private async Task<IEnumerable<NORDADEX.Shared.Models.Vendor>> CustomerSearch(string value, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(value))
                return customerDetails.OrderBy(x => x.Name).ToList();

            return customerDetails
               .Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.PhoneNumber.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Replaces the vendor with a placeholder whose Id is 0 and Name "-SELECT-", and sets
        /// VendorId to 0 rather than null. With PhoneNumber unset, ToStringFunc renders it as
        /// "-SELECT- ()".
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            salesDTO.VendorId = 0;
            salesDTO.Vendor = new NORDADEX.Shared.Models.Vendor { Id = 0, Name = "-SELECT-" };
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Records the category and drops any item already picked, so a stale item from another
        /// category cannot be added. It then rebuilds tempItemDetails: a category with Id above 0
        /// keeps items whose ItemCategory.Id matches, while "All" (Id 0) or a null category gives
        /// every item. For null, itemCategory?.Id &gt; 0 compares null with 0, which is false in
        /// C#, so the else branch runs.
        /// </summary>
        private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
        {
            SelectedItemCategory = itemCategory;
            SelectedItemDetail = null;
            if (itemCategory?.Id > 0)
            {
                tempItemDetails = ItemDetails.Where(x => x.ItemCategory.Id == itemCategory.Id).ToList();
            }
            else
            {
                tempItemDetails = ItemDetails.ToList();
            }
        }

        /// <summary>
        /// Empty text returns every category sorted by name. Typed text returns name matches,
        /// ignoring case, in the stored Id order; typing "al" lists "All" first because its Id 0
        /// sorts ahead of positive Ids.
        /// </summary>
        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(value))
                return ItemCategories.OrderBy(x => x.CategoryName).ToList();

            return ItemCategories
               .Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }

        /// <summary>
        /// Puts the category picker back on the "All" entry. It does not itself rebuild
        /// tempItemDetails or clear SelectedItemDetail.
        /// </summary>
        private async Task ClearItemCategoryHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            SelectedItemCategory = ItemCategories.FirstOrDefault(x => x.Id == 0);
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Stores the picked item for AddItem to read.
        /// </summary>
        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            SelectedItemDetail = itemCategory;
        }

        /// <summary>
        /// Searches tempItemDetails, so results follow the chosen category. Empty text sorts by
        /// ItemName; typed text matches names, ignoring case, without sorting.
        /// </summary>
        private async Task<IEnumerable<ItemDetails>> ItemSearch(string value, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(value))
                return tempItemDetails.OrderBy(x => x.ItemName).ToList();

            return tempItemDetails
               .Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }

        private async Task ClearItemHasChanged()
        {

        }
        /// <summary>
        /// Turns the picked item and Qty into a purchase line. With no item picked it does nothing;
        /// an item Id of 0 or less, or a Qty of 0 or less, shows an error snackbar instead. Tax
        /// figures come from TaxCalculation.TaxCalculate, fed with the item's purchase price, its
        /// price-includes-tax flag, its GST rate and Qty. The pickers and Qty keep their values
        /// afterwards, so clicking again appends a second identical line.
        /// </summary>
        private async void AddItem()
        {
            if (SelectedItemDetail != null)
            {
                if (SelectedItemDetail.Id > 0 && Qty > 0m)
                {
                    var tax = SelectedItemDetail.Taxs;
                    var taxAmountOutput = TaxCalculation.TaxCalculate(new TaxAmountInput { IsInclude = SelectedItemDetail.IsPurchasePriceWithTax, BaseAmount = SelectedItemDetail.PurchasePrice, GST = tax.GST, Qty = Qty });

                    // Amount takes the calculated base, NetAmount the calculated TotalAmount,
                    // Total that plus TaxAmount, and AmountWithTax the CGST plus SGST parts.
                    // BaseAmount keeps the unmodified purchase price, and discount starts at 0.
                    // PurchaseDetailId ties the line to the loaded purchase's Id.
                    SalesItemDTOs.Add(new PurhcaseItemDTO { TaxId = SelectedItemDetail.TaxId, ItemId = SelectedItemDetail.Id, PurchaseDetailId = salesDTO.Id, ItemName = SelectedItemDetail.ItemName, Quantity = Qty, Amount = taxAmountOutput.BaseAmount, AmountWithTax = taxAmountOutput.CGST + taxAmountOutput.SGST, DiscountTotalAmount = 0, Total = taxAmountOutput.TotalAmount + taxAmountOutput.TaxAmount, NetAmount = taxAmountOutput.TotalAmount, TaxAmount = taxAmountOutput.TaxAmount, BaseAmount = SelectedItemDetail.PurchasePrice, IsInclude = SelectedItemDetail.IsPurchasePriceWithTax, GST = tax.GST });

                    // Re-totals so the totals panel includes the new line on the next render.
                    EventCallBackFromPartialView();
                }
                else
                {
                    snackbar.Add("Item and Qty mandatory", Severity.Error);
                }
            }
        }

        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        private BankDetails SelectedItemBank { get; set; }

        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            if (string.IsNullOrEmpty(value))
            {
                if (salesDTO.PaymentMode != "Cash")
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

        /// <summary>
        /// Rebuilds the header totals from the lines. Taxable amount is the sum of NetAmount and
        /// total tax the sum of TaxAmount; RoundOffCalculate receives their sum together with the
        /// IsRoundOff flag. Its RoundOffAmount is subtracted to give TotalAmount and stored negated
        /// in RoudOffAmount, so taxable plus tax plus RoudOffAmount equals TotalAmount. For
        /// example, lines netting 100.00 with tax 18.40 and a returned round-off of 0.40 give
        /// TotalAmount 118.00 and RoudOffAmount -0.40. An empty line list gives 0 for both sums.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            salesDTO.TaxableAmount = SalesItemDTOs.Sum(x => x.NetAmount);
            salesDTO.TotalTax = SalesItemDTOs.Sum(x => x.TaxAmount);
            var roundOffAmount = RoundOffCalculation.RoundOffCalculate(new RoundOffInput { IsRoundOff = salesDTO.IsRoundOff, Value = (salesDTO.TaxableAmount + salesDTO.TotalTax) }).RoundOffAmount;
            salesDTO.TotalAmount = salesDTO.TaxableAmount + salesDTO.TotalTax - roundOffAmount;
            salesDTO.RoudOffAmount = -roundOffAmount;
            salesDTO.TotalDiscount = salesDTO.TotalDiscount;
        }

        private IOrderedEnumerable<Notes> SortedNotes { get; set; }

        /// <summary>
        /// Offers only the Purchase-type notes kept at load. Typed text matches Note, ignoring
        /// case, in stored order; empty text lists all of them sorted by Note.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Notes
               .Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Notes.OrderBy(x => x.Note).ToList();
        }
        private IOrderedEnumerable<Shared.Models.TermsAndConditions> SortedTerms { get; set; }
        /// <summary>
        /// Same pattern for terms, matching and sorting on Description over the Purchase-type
        /// entries kept at load.
        /// </summary>
        private async Task<IEnumerable<Shared.Models.TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return TermsAndConditions
               .Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }
        private IOrderedEnumerable<Shared.Models.Signatures> SortedSignatures { get; set; }
        /// <summary>
        /// Same pattern for signatures, matching and sorting on Signature; these were not filtered
        /// by Type when loaded.
        /// </summary>
        private async Task<IEnumerable<Shared.Models.Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Signatures
               .Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Signatures.OrderBy(x => x.Signature).ToList();
        }
    }
}
