/*
 * Builds a Blazor page for entering a sales invoice, drawing its whole form by hand in
 * BuildRenderTree rather than from markup. OnInitializedAsync loads the customer, category, item,
 * bank, note, terms and signature lists once, and the autocomplete search callbacks then filter
 * those in-memory lists. Chosen values are written straight into salesDTO through ValueChanged
 * lambdas. AddItem prices the selected item through TaxCalculation and appends a line to
 * SalesItemDTOs, a list it shares with the PartialViewItems child; EventCallBackFromPartialView
 * then sums those lines into the invoice totals. The footer buttons call Submit, which sets the
 * draft, invoice and print flags, attaches the lines and posts the invoice, then may fetch a
 * report before returning to the sales index.
 */
#nullable disable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.Models;
using NORDADEX.Client.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.DTO;
using Microsoft.JSInterop;
using Newtonsoft.Json;

namespace NORDADEX.Client.Pages.Sales.Sales
{
    /// <summary>
    /// Only authenticated users can open this page, at a fixed route with no route parameter. The
    /// id parameter can therefore only be set by a parent component that renders this page and
    /// passes it in.
    /// </summary>
    [Authorize]
    [Route("/sales/sales/addorupdate")]
    public class AddOrUpdate : ComponentBase
    {

        /// <summary>
        /// When id is null or empty, OnInitializedAsync fills in default dates and loads every
        /// lookup list. When id has a value, that whole block is skipped, so the lists stay empty
        /// and the searches find nothing.
        /// </summary>
        [Parameter]
        public string id { get; set; }

        /// <summary>
        /// The EditForm model and the object that is finally posted. Every input reads its value
        /// from here and writes changes straight back, and RenderPayment also sets BankAccounts on
        /// it while rendering.
        /// </summary>
        [Parameter]
        public SalesDTO salesDTO { get; set; } = new();

        /// <summary>
        /// Filled once during initialisation. CustomerSearch filters this list on each keystroke,
        /// so customers created after the page loads do not appear until it is reloaded.
        /// </summary>
        public List<CustomerDetail> customerDetails = new();


        /// <summary>
        /// All bank entries, including the one whose BankName is "Cash". RenderPayment picks from
        /// the non-Cash entries or the Cash entry, depending on the payment mode.
        /// </summary>
        public List<BankDetails> banks { get; set; } = new();
        /// <summary>
        /// Only entries whose Type is "Sales" are kept after loading. SearchNotes draws from this
        /// list.
        /// </summary>
        public List<Notes> Notes { get; set; } = new();
        /// <summary>
        /// Filtered to Type "Sales" after loading, in the same way as Notes. SearchTerms draws from
        /// this list.
        /// </summary>
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new();
        /// <summary>
        /// Loaded without any type filter, unlike Notes and TermsAndConditions.
        /// </summary>
        public List<Signatures> Signatures { get; set; } = new();


        /// <summary>
        /// Controls both loading overlays. Because RenderOverlay reads this flag only while
        /// building the tree, changing it has no visible effect until the next render.
        /// </summary>
        public bool isVisible = false;
        /// <summary>
        /// The loaded categories plus a made-up "All" entry with Id 0. ClearItemCategoryHasChanged
        /// selects that entry, and ItemCategoryHasChanged treats it as "no filter".
        /// </summary>
        List<ItemCategory> ItemCategories = new();

        private ItemCategory SelectedItemCategory { get; set; }

        /// <summary>
        /// The full item list. tempItemDetails is the subset for the current category, and
        /// ItemSearch reads only that subset.
        /// </summary>
        List<ItemDetails> ItemDetails = new();
        /// <summary>
        /// During loading this is set to the same list object as ItemDetails.
        /// ItemCategoryHasChanged later replaces it with a new list, either filtered or a plain
        /// copy.
        /// </summary>
        List<ItemDetails> tempItemDetails = new();
        private ItemDetails SelectedItemDetail { get; set; }
        /// <summary>
        /// The quantity for the next line to add. AddItem rejects zero or negative values and does
        /// not reset this field, so the next item uses the same quantity unless the user changes
        /// it.
        /// </summary>
        private decimal Qty { get; set; }
        /// <summary>
        /// The invoice lines. This same list object is passed to PartialViewItems as LoadDatas,
        /// summed by EventCallBackFromPartialView, and attached to salesDTO in Submit.
        /// </summary>
        List<SalesItemDTO> SalesItemDTOs = new();

        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Every API call on this page goes through this client: GetListItems during loading,
        /// PostItem when saving and GetItem when fetching the report.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }

        /// <summary>
        /// Three breadcrumb entries, each pointing to "#" and not disabled, with inline SVG path
        /// markup as the icon argument.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new BreadcrumbItem("Home", "#", false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
            new BreadcrumbItem("Transaction", "#", false, "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
            new BreadcrumbItem("Sales", "#", false, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>")
        };

        /// <summary>
        /// Inline SVG markup, used as the adornment icon on both date pickers.
        /// </summary>
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        /// <summary>
        /// Inline SVG markup, used as the adornment icon on the Paid Amount field.
        /// </summary>
        private const string RupeeIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>";

        /// <summary>
        /// Written as raw markup at the very end of the render tree. It defines the rounded panel
        /// corners, the header and section spacing, and the fixed-footer rule that keeps the save
        /// buttons pinned near the bottom of the viewport.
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

        /// <summary>
        /// Flex layout classes shared by the two top panels, the items panel and the inner overlay.
        /// </summary>
        private const string PanelClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";
        /// <summary>
        /// Like PanelClass but with a smaller gap and no centring. Used by the three summary panels
        /// at the bottom of the form.
        /// </summary>
        private const string SummaryPanelClass = "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1";

        //LAYOUT

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tree is a paper holding the breadcrumbs and the EditForm. The form holds a top
            // grid (overlay, invoice header, item entry, line list) and a bottom grid (notes,
            // payment, totals), followed by the footer. Sequence numbers are fixed literals so the
            // renderer can match frames between renders; when editing, keep each literal tied to
            // its own position in the code and do not compute them.
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MudBreadcrumbs>(2);
                page.AddAttribute(3, "Items", _breadcrumbItems);
                page.CloseComponent();

                page.OpenComponent<EditForm>(5);
                page.AddAttribute(6, "Model", salesDTO);
                // Saving is driven by the footer buttons, which call Submit directly. This handler
                // runs only if the form itself is submitted.
                page.AddAttribute(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // EditForm passes unknown attributes through to its form element, so any click
                // inside the form runs FormClick and recomputes the totals. This keeps the totals
                // current after edits made in the child line list.
                page.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FormClick));
                // The EditContext argument is not used inside the form body; the field bindings
                // all go through salesDTO.
                page.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Runs the DataAnnotations rules on salesDTO, which the ValidationMessage for
                    // CustomerId displays.
                    form.OpenComponent<DataAnnotationsValidator>(10);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(12);
                    form.AddAttribute(13, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(14);
                        grid.AddAttribute(15, "xs", 12);
                        grid.AddAttribute(16, "sm", 12);
                        grid.AddAttribute(17, "md", 12);
                        grid.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                        {
                            // This overlay is absolute and carries PanelClass, so it covers only
                            // the top panel area instead of the whole page.
                            RenderOverlay(item, PanelClass);
                            RenderInvoiceDetails(item);
                            RenderItemEntry(item);

                            item.OpenComponent<MudItem>(168);
                            item.AddAttribute(169, "Class", PanelClass + " invoice-detail-paper");
                            item.AddAttribute(170, "xs", 12);
                            item.AddAttribute(171, "sm", 12);
                            item.AddAttribute(172, "md", 12);
                            item.AddAttribute(173, "ChildContent", (RenderFragment)(items =>
                            {
                                // PartialViewItems receives the same list object that AddItem
                                // appends to, so new lines show up without copying. Its OnChange
                                // recomputes the totals.
                                items.OpenComponent<PartialViewItems>(174);
                                items.AddAttribute(175, "LoadDatas", SalesItemDTOs);
                                items.AddAttribute(176, "OnChange", EventCallback.Factory.Create(this, EventCallBackFromPartialView));
                                items.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Three columns, each sm=4: notes, payment and totals.
                    form.OpenComponent<MudGrid>(178);
                    form.AddAttribute(179, "ChildContent", (RenderFragment)(grid =>
                    {
                        RenderNotes(grid);
                        RenderPayment(grid);
                        RenderTotals(grid);
                    }));
                    form.CloseComponent();

                    RenderFooter(form);
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();

            // A second overlay outside the main paper, with no extra class. Both overlays follow
            // the same isVisible flag.
            RenderOverlay(builder, null);
            builder.AddMarkupContent(421, PageStyle);
        }

        /// <summary>
        /// Emits a dark, absolutely positioned MudOverlay with an indeterminate spinner. When
        /// cssClass is null, the Class attribute is left out entirely rather than set to null.
        /// </summary>
        private void RenderOverlay(RenderTreeBuilder builder, string cssClass)
        {
            builder.OpenComponent<MudOverlay>(0);
            builder.AddAttribute(1, "Visible", isVisible);
            if (cssClass != null)
            {
                builder.AddAttribute(2, "Class", cssClass);
            }
            builder.AddAttribute(3, "DarkBackground", true);
            builder.AddAttribute(4, "Absolute", true);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(6);
                overlay.AddAttribute(7, "Color", Color.Secondary);
                overlay.AddAttribute(8, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the invoice header panel: the hidden Id, the read-only invoice number, the
        /// customer picker with its validation message, the invoice and due dates, and the
        /// reference field.
        /// </summary>
        private void RenderInvoiceDetails(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(29);
            builder.AddAttribute(30, "Class", PanelClass + " invoice-detail-paper");
            builder.AddAttribute(31, "xs", 12);
            builder.AddAttribute(32, "sm", 12);
            builder.AddAttribute(33, "md", 12);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(35);
                item.AddAttribute(36, "Class", PanelClass + " invoice-detail-paper ");
                item.AddAttribute(37, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudHidden>(38);
                    // Carries salesDTO.Id through the form and writes it back if the hidden
                    // component reports a change.
                    paper.AddAttribute(39, "Value", salesDTO.Id);
                    paper.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<long>(this, value => salesDTO.Id = value));
                    paper.CloseComponent();

                    paper.OpenComponent<MudTextField<string>>(42);
                    paper.AddAttribute(43, "Margin", Margin.Dense);
                    paper.AddAttribute(44, "Style", "width:250px;");
                    paper.AddAttribute(45, "Variant", Variant.Outlined);
                    paper.AddAttribute(46, "Adornment", Adornment.End);
                    paper.AddAttribute(47, "Label", "Invoice No");
                    // Display only, with no ValueChanged, so DCode is never edited on this page.
                    paper.AddAttribute(48, "Value", salesDTO.DCode);
                    paper.AddAttribute(49, "ReadOnly", true);
                    paper.CloseComponent();

                    paper.OpenComponent<MudAutocomplete<CustomerDetail>>(51);
                    paper.AddAttribute(52, "MaxItems", (int?)null);
                    paper.AddAttribute(53, "Dense", true);
                    paper.AddAttribute(54, "Variant", Variant.Outlined);
                    paper.AddAttribute(55, "Adornment", Adornment.End);
                    paper.AddAttribute(56, "AnchorOrigin", Origin.BottomCenter);
                    paper.AddAttribute(57, "Margin", Margin.Dense);
                    paper.AddAttribute(58, "Label", "Customers(s)");
                    // Value shows salesDTO.CustomerDetail, while CustomerHasChanged keeps
                    // CustomerId in step with it for validation and posting.
                    paper.AddAttribute(59, "Value", salesDTO.CustomerDetail);
                    paper.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<CustomerDetail>(this, CustomerHasChanged));
                    paper.AddAttribute(61, "v", true);
                    paper.AddAttribute(62, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CustomerDetail>>>(CustomerSearch));
                    // Shows "Name (ContactNumber)"; a null customer shows no text. For example,
                    // the placeholder set by ClearCustomerHasChanged has no ContactNumber, so it
                    // shows "-SELECT- ()".
                    paper.AddAttribute(63, "ToStringFunc", new Func<CustomerDetail, string>(e => e != null ? e.CustomerName + " (" + e.ContactNumber + ")" : null));
                    paper.AddAttribute(64, "Strict", false);
                    paper.AddAttribute(65, "Clearable", true);
                    paper.AddAttribute(66, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearCustomerHasChanged));
                    paper.CloseComponent();

                    // Shows DataAnnotations errors for CustomerId. That property is set only from
                    // the chosen customer's Id, never typed in directly.
                    paper.OpenComponent<ValidationMessage<long?>>(68);
                    paper.AddAttribute(69, "For", (Expression<Func<long?>>)(() => salesDTO.CustomerId));
                    paper.AddAttribute(70, "style", "color:red");
                    paper.CloseComponent();

                    paper.OpenComponent<MudDatePicker>(72);
                    paper.AddAttribute(73, "Style", "width:200px;");
                    paper.AddAttribute(74, "PickerVariant", PickerVariant.Dialog);
                    paper.AddAttribute(75, "Margin", Margin.Dense);
                    paper.AddAttribute(76, "Variant", Variant.Outlined);
                    paper.AddAttribute(77, "Adornment", Adornment.End);
                    paper.AddAttribute(78, "AdornmentIcon", CalendarIcon);
                    paper.AddAttribute(79, "Label", "Invoice Date");
                    paper.AddAttribute(80, "Editable", true);
                    paper.AddAttribute(81, "DateFormat", "dd/MM/yyyy");
                    paper.AddAttribute(82, "Color", Color.Warning);
                    // A new invoice starts with both dates set to the current time in
                    // OnInitializedAsync. Typed dates are read using the dd/MM/yyyy format.
                    paper.AddAttribute(83, "Date", salesDTO.InvoiceDate);
                    paper.AddAttribute(84, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => salesDTO.InvoiceDate = value));
                    paper.CloseComponent();

                    paper.OpenComponent<MudDatePicker>(86);
                    paper.AddAttribute(87, "Style", "width:200px;");
                    paper.AddAttribute(88, "PickerVariant", PickerVariant.Dialog);
                    paper.AddAttribute(89, "Margin", Margin.Dense);
                    paper.AddAttribute(90, "Variant", Variant.Outlined);
                    paper.AddAttribute(91, "Adornment", Adornment.End);
                    paper.AddAttribute(92, "AdornmentIcon", CalendarIcon);
                    paper.AddAttribute(93, "Label", "Due Date");
                    paper.AddAttribute(94, "Editable", true);
                    paper.AddAttribute(95, "DateFormat", "dd/MM/yyyy");
                    paper.AddAttribute(96, "Color", Color.Warning);
                    paper.AddAttribute(97, "Date", salesDTO.DueDate);
                    paper.AddAttribute(98, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => salesDTO.DueDate = value));
                    paper.CloseComponent();

                    paper.OpenComponent<MudTextField<string>>(100);
                    paper.AddAttribute(101, "Margin", Margin.Dense);
                    paper.AddAttribute(102, "Variant", Variant.Outlined);
                    paper.AddAttribute(103, "Adornment", Adornment.End);
                    paper.AddAttribute(104, "Label", "Reference");
                    paper.AddAttribute(105, "Placeholder", "PO Number / Reference No");
                    paper.AddAttribute(106, "Value", salesDTO.Reference);
                    paper.AddAttribute(107, "ValueChanged", EventCallback.Factory.Create<string>(this, value => salesDTO.Reference = value));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the line-entry panel. Picking a category narrows the product search, and the
        /// product, the quantity and the Add button together feed AddItem.
        /// </summary>
        private void RenderItemEntry(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(109);
            builder.AddAttribute(110, "Class", PanelClass + " invoice-detail-paper");
            builder.AddAttribute(111, "xs", 12);
            builder.AddAttribute(112, "sm", 12);
            builder.AddAttribute(113, "md", 12);
            builder.AddAttribute(114, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(115);
                item.AddAttribute(116, "Class", PanelClass + " invoice-detail-paper");
                item.AddAttribute(117, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudAutocomplete<ItemCategory>>(118);
                    paper.AddAttribute(119, "MaxItems", (int?)null);
                    paper.AddAttribute(120, "Variant", Variant.Outlined);
                    paper.AddAttribute(121, "Adornment", Adornment.End);
                    paper.AddAttribute(122, "AnchorOrigin", Origin.BottomCenter);
                    paper.AddAttribute(123, "Margin", Margin.Dense);
                    paper.AddAttribute(124, "Label", "Category");
                    // SelectedItemCategory only affects which items ItemSearch offers; it is never
                    // copied into salesDTO.
                    paper.AddAttribute(125, "Value", SelectedItemCategory);
                    paper.AddAttribute(126, "ValueChanged", EventCallback.Factory.Create<ItemCategory>(this, ItemCategoryHasChanged));
                    paper.AddAttribute(127, "v", true);
                    paper.AddAttribute(128, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemCategory>>>(ItemCategorySearch));
                    paper.AddAttribute(129, "ToStringFunc", new Func<ItemCategory, string>(e => e != null ? e.CategoryName ?? "" : null));
                    paper.AddAttribute(130, "Strict", false);
                    paper.AddAttribute(131, "Clearable", true);
                    paper.AddAttribute(132, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemCategoryHasChanged));
                    paper.CloseComponent();

                    paper.OpenComponent<MudAutocomplete<ItemDetails>>(134);
                    paper.AddAttribute(135, "MaxItems", (int?)null);
                    paper.AddAttribute(136, "Variant", Variant.Outlined);
                    paper.AddAttribute(137, "Adornment", Adornment.End);
                    paper.AddAttribute(138, "AnchorOrigin", Origin.BottomCenter);
                    paper.AddAttribute(139, "Margin", Margin.Dense);
                    paper.AddAttribute(140, "Label", "Product/Service");
                    paper.AddAttribute(141, "Value", SelectedItemDetail);
                    paper.AddAttribute(142, "ValueChanged", EventCallback.Factory.Create<ItemDetails>(this, ItemHasChanged));
                    paper.AddAttribute(143, "v", true);
                    paper.AddAttribute(144, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemDetails>>>(ItemSearch));
                    // Shows "ItemName-(CategoryName)". The null-conditional leaves the brackets
                    // empty when an item has no category loaded.
                    paper.AddAttribute(145, "ToStringFunc", new Func<ItemDetails, string>(e => e != null ? e.ItemName + "-(" + e.ItemCategory?.CategoryName + ")" : null));
                    paper.AddAttribute(146, "Strict", false);
                    paper.AddAttribute(147, "Clearable", true);
                    paper.AddAttribute(148, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemHasChanged));
                    paper.CloseComponent();

                    paper.OpenComponent<MudNumericField<decimal>>(150);
                    paper.AddAttribute(151, "Style", "width:150px;");
                    paper.AddAttribute(152, "HideSpinButtons", true);
                    paper.AddAttribute(153, "Variant", Variant.Outlined);
                    paper.AddAttribute(154, "Adornment", Adornment.End);
                    paper.AddAttribute(155, "Label", "Qty");
                    paper.AddAttribute(156, "Margin", Margin.Dense);
                    // Qty lives on the page rather than on salesDTO, and AddItem copies it into
                    // the new line.
                    paper.AddAttribute(157, "Value", Qty);
                    paper.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Qty = value));
                    paper.CloseComponent();

                    paper.OpenComponent<MudButton>(160);
                    paper.AddAttribute(161, "Variant", Variant.Filled);
                    paper.AddAttribute(162, "Color", Color.Primary);
                    // Adds a line using the current item and quantity. MudButton does not submit
                    // the form by default, so this click does not trigger OnValidSubmit.
                    paper.AddAttribute(163, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                    paper.AddAttribute(164, "Size", Size.Small);
                    paper.AddAttribute(165, "ChildContent", (RenderFragment)(button => button.AddContent(166, "+ Add Item")));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders three autocompletes that write the chosen Notes, TermsAndConditions and
        /// Signatures objects straight into salesDTO. The first two show three lines of text.
        /// </summary>
        private void RenderNotes(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(180);
            builder.AddAttribute(181, "xs", 12);
            builder.AddAttribute(182, "sm", 4);
            builder.AddAttribute(183, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(184);
                item.AddAttribute(185, "Elevation", 1);
                item.AddAttribute(186, "Class", SummaryPanelClass);
                item.AddAttribute(187, "Style", "margin-right: -15px;  margin-bottom: 10px;margin-left: 8px;");
                item.AddAttribute(188, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudAutocomplete<Notes>>(189);
                    paper.AddAttribute(190, "MaxItems", (int?)null);
                    paper.AddAttribute(191, "Dense", true);
                    paper.AddAttribute(192, "Margin", Margin.Dense);
                    paper.AddAttribute(193, "Clearable", true);
                    paper.AddAttribute(194, "Class", "input-box-style");
                    paper.AddAttribute(195, "Variant", Variant.Outlined);
                    paper.AddAttribute(196, "Label", "Note");
                    paper.AddAttribute(197, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Notes>>>(SearchNotes));
                    paper.AddAttribute(198, "ToStringFunc", new Func<Notes, string>(e => e != null ? e.Note ?? "" : null));
                    paper.AddAttribute(199, "Strict", false);
                    paper.AddAttribute(200, "Lines", 3);
                    paper.AddAttribute(201, "Value", salesDTO.Notes);
                    paper.AddAttribute(202, "ValueChanged", EventCallback.Factory.Create<Notes>(this, value => salesDTO.Notes = value));
                    paper.CloseComponent();

                    paper.OpenComponent<MudAutocomplete<TermsAndConditions>>(204);
                    paper.AddAttribute(205, "MaxItems", (int?)null);
                    paper.AddAttribute(206, "Dense", true);
                    paper.AddAttribute(207, "Margin", Margin.Dense);
                    paper.AddAttribute(208, "Clearable", true);
                    paper.AddAttribute(209, "Class", "input-box-style");
                    paper.AddAttribute(210, "Variant", Variant.Outlined);
                    paper.AddAttribute(211, "Label", "Terms and conditions");
                    paper.AddAttribute(212, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<TermsAndConditions>>>(SearchTerms));
                    paper.AddAttribute(213, "ToStringFunc", new Func<TermsAndConditions, string>(e => e != null ? e.Description ?? "" : null));
                    paper.AddAttribute(214, "Strict", false);
                    paper.AddAttribute(215, "Lines", 3);
                    paper.AddAttribute(216, "Value", salesDTO.TermsAndConditions);
                    paper.AddAttribute(217, "ValueChanged", EventCallback.Factory.Create<TermsAndConditions>(this, value => salesDTO.TermsAndConditions = value));
                    paper.CloseComponent();

                    paper.OpenComponent<MudAutocomplete<Signatures>>(219);
                    paper.AddAttribute(220, "MaxItems", (int?)null);
                    paper.AddAttribute(221, "Dense", true);
                    paper.AddAttribute(222, "Margin", Margin.Dense);
                    paper.AddAttribute(223, "Clearable", true);
                    paper.AddAttribute(224, "Class", "input-box-style");
                    paper.AddAttribute(225, "Variant", Variant.Outlined);
                    paper.AddAttribute(226, "Label", "Signature");
                    paper.AddAttribute(227, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Signatures>>>(SearchSignatures));
                    paper.AddAttribute(228, "ToStringFunc", new Func<Signatures, string>(e => e != null ? e.Signature ?? "" : null));
                    paper.AddAttribute(229, "Strict", false);
                    paper.AddAttribute(230, "Value", salesDTO.Signatures);
                    paper.AddAttribute(231, "ValueChanged", EventCallback.Factory.Create<Signatures>(this, value => salesDTO.Signatures = value));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the payment panel. Which inputs appear depends on salesDTO.PaymentMode and
        /// salesDTO.IsFullPaid as they stand at render time, so changing either value re-shapes the
        /// panel on the next render.
        /// </summary>
        private void RenderPayment(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(233);
            builder.AddAttribute(234, "xs", 12);
            builder.AddAttribute(235, "sm", 4);
            builder.AddAttribute(236, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(237);
                item.AddAttribute(238, "Elevation", 1);
                item.AddAttribute(239, "Class", SummaryPanelClass);
                item.AddAttribute(240, "Style", "margin-right: 8px;  margin-bottom: 10px;");
                item.AddAttribute(241, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudSwitch<bool>>(242);
                    paper.AddAttribute(243, "Style", "font-size:12px;");
                    paper.AddAttribute(244, "Size", Size.Small);
                    paper.AddAttribute(245, "Color", Color.Success);
                    paper.AddAttribute(246, "UncheckedColor", Color.Info);
                    paper.AddAttribute(247, "Label", "Is Full Paid");
                    paper.AddAttribute(248, "Value", salesDTO.IsFullPaid);
                    paper.AddAttribute(249, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => salesDTO.IsFullPaid = value));
                    paper.CloseComponent();

                    paper.OpenComponent<MudGrid>(251);
                    paper.AddAttribute(252, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(253);
                        grid.AddAttribute(254, "xs", 12);
                        grid.AddAttribute(255, "sm", 12);
                        grid.AddAttribute(256, "md", 12);
                        grid.AddAttribute(257, "ChildContent", (RenderFragment)(fields =>
                        {
                            fields.OpenComponent<MudSelect<string>>(258);
                            fields.AddAttribute(259, "Margin", Margin.Dense);
                            fields.AddAttribute(260, "MultiSelection", false);
                            fields.AddAttribute(261, "Variant", Variant.Outlined);
                            fields.AddAttribute(262, "Adornment", Adornment.End);
                            fields.AddAttribute(263, "Label", "Payment Mode");
                            fields.AddAttribute(264, "Value", salesDTO.PaymentMode);
                            fields.AddAttribute(265, "ValueChanged", EventCallback.Factory.Create<string>(this, value => salesDTO.PaymentMode = value));
                            fields.AddAttribute(266, "ChildContent", (RenderFragment)(options =>
                            {
                                // The first argument is the stored value and the second is the
                                // text shown. For example, choosing "UPI" stores "Bank", "Card"
                                // stores "Check" and "Net" stores "NetBanking", so code that
                                // compares PaymentMode must use the stored values.
                                RenderPaymentOption(options, "Cash", "Cash");
                                RenderPaymentOption(options, "Bank", "UPI");
                                RenderPaymentOption(options, "Check", "Card");
                                RenderPaymentOption(options, "NetBanking", "Net");
                                RenderPaymentOption(options, "Cheque", "Cheque");
                                RenderPaymentOption(options, "EMI", "EMI");
                            }));
                            fields.CloseComponent();

                            fields.OpenComponent<MudSpacer>(297);
                            fields.CloseComponent();

                            // Any mode other than exactly "Cash", including an unset one, shows
                            // the bank account picker.
                            if (salesDTO.PaymentMode != "Cash")
                            {
                                // Default accounts sort first because true orders after false in
                                // descending order. If the current BankAccounts is null or not
                                // among these accounts (for example, the Cash entry left over
                                // after switching from Cash to Bank), it is replaced by the first
                                // one. If no non-Cash account exists, BankAccounts is left
                                // unchanged.
                                var accounts = banks.Where(x => x.BankName != "Cash").OrderByDescending(x => x.IsDefault).ToList();
                                if (accounts.Any() && !accounts.Any(x => x.Id == salesDTO.BankAccounts?.Id))
                                {
                                    salesDTO.BankAccounts = accounts.FirstOrDefault();
                                }

                                fields.OpenComponent<MudAutocomplete<BankDetails>>(298);
                                fields.AddAttribute(299, "MaxItems", (int?)null);
                                fields.AddAttribute(300, "Dense", true);
                                fields.AddAttribute(301, "Margin", Margin.Dense);
                                fields.AddAttribute(302, "Clearable", true);
                                fields.AddAttribute(303, "Class", "input-box-style");
                                fields.AddAttribute(304, "Variant", Variant.Outlined);
                                fields.AddAttribute(305, "Label", "Select");
                                fields.AddAttribute(306, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<BankDetails>>>(SearchBanks));
                                // Shows "BankName-(AccountNo)".
                                fields.AddAttribute(307, "ToStringFunc", new Func<BankDetails, string>(e => e != null ? e.BankName + "-(" + e.AccountNo + ")" : null));
                                fields.AddAttribute(308, "Strict", false);
                                fields.AddAttribute(309, "Value", salesDTO.BankAccounts);
                                fields.AddAttribute(310, "ValueChanged", EventCallback.Factory.Create<BankDetails>(this, value => salesDTO.BankAccounts = value));
                                fields.CloseComponent();

                                fields.OpenComponent<MudSpacer>(312);
                                fields.CloseComponent();
                            }
                            else
                            {
                                // In Cash mode the account is forced to the bank entry named
                                // "Cash" on every render, or to null if there is no such entry.
                                salesDTO.BankAccounts = banks.FirstOrDefault(x => x.BankName == "Cash");
                            }

                            // Paid Amount is hidden when the invoice is marked fully paid, but
                            // salesDTO.PaymentAmount keeps any value entered earlier.
                            if (!salesDTO.IsFullPaid)
                            {
                                fields.OpenComponent<MudNumericField<decimal>>(313);
                                fields.AddAttribute(314, "Margin", Margin.Dense);
                                fields.AddAttribute(315, "IconSize", Size.Small);
                                fields.AddAttribute(316, "Class", "input-box-style");
                                fields.AddAttribute(317, "Adornment", Adornment.Start);
                                fields.AddAttribute(318, "Placeholder", "₹");
                                fields.AddAttribute(319, "Variant", Variant.Outlined);
                                fields.AddAttribute(320, "HideSpinButtons", true);
                                fields.AddAttribute(321, "AdornmentIcon", RupeeIcon);
                                fields.AddAttribute(322, "Label", "Paid Amount");
                                fields.AddAttribute(323, "Value", salesDTO.PaymentAmount);
                                fields.AddAttribute(324, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => salesDTO.PaymentAmount = value));
                                fields.CloseComponent();
                            }

                            fields.OpenComponent<MudTextField<string>>(325);
                            fields.AddAttribute(326, "Margin", Margin.Dense);
                            fields.AddAttribute(327, "Class", "input-box-style");
                            fields.AddAttribute(328, "Variant", Variant.Outlined);
                            fields.AddAttribute(329, "Adornment", Adornment.Start);
                            fields.AddAttribute(330, "Label", "Description");
                            fields.AddAttribute(331, "Value", salesDTO.PaymentDescription);
                            fields.AddAttribute(332, "ValueChanged", EventCallback.Factory.Create<string>(this, value => salesDTO.PaymentDescription = value));
                            fields.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one MudSelectItem, keeping the stored value separate from the displayed text. Its
        /// sequence numbers start at 0 inside each call's own frame.
        /// </summary>
        private void RenderPaymentOption(RenderTreeBuilder builder, string value, string text)
        {
            builder.OpenComponent<MudSelectItem<string>>(0);
            builder.AddAttribute(1, "Value", value);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(option => option.AddContent(3, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the round-off switch and a two-column summary. The labels and values are lined
        /// up only by matching &lt;br&gt; breaks, so adding or removing a row means changing both
        /// columns together.
        /// </summary>
        private void RenderTotals(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(334);
            builder.AddAttribute(335, "xs", 12);
            builder.AddAttribute(336, "sm", 4);
            builder.AddAttribute(337, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(338);
                item.AddAttribute(339, "Elevation", 1);
                item.AddAttribute(340, "Class", SummaryPanelClass);
                item.AddAttribute(341, "Style", "margin-right: 8px;  margin-bottom: 10px;margin-left: -22px;");
                item.AddAttribute(342, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudSwitch<bool>>(343);
                    paper.AddAttribute(344, "Style", "font-size:12px;");
                    paper.AddAttribute(345, "Size", Size.Small);
                    paper.AddAttribute(346, "Color", Color.Success);
                    paper.AddAttribute(347, "Label", "Round Off:");
                    // Besides ValueChanged storing the flag, the switch has an onclick that
                    // recomputes the totals. Because EventCallBackFromPartialView reads
                    // salesDTO.IsRoundOff, the totals reflect the new flag only after a
                    // recalculation that runs once ValueChanged has stored it.
                    paper.AddAttribute(348, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EventCallBackFromPartialView));
                    paper.AddAttribute(349, "ThumbIconColor", Color.Success);
                    paper.AddAttribute(350, "UncheckedColor", Color.Error);
                    paper.AddAttribute(351, "Value", salesDTO.IsRoundOff);
                    paper.AddAttribute(352, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => salesDTO.IsRoundOff = value));
                    paper.CloseComponent();

                    paper.OpenComponent<MudGrid>(354);
                    paper.AddAttribute(355, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(356);
                        grid.AddAttribute(357, "xs", 12);
                        grid.AddAttribute(358, "sm", 6);
                        grid.AddAttribute(359, "Align", "Left");
                        grid.AddAttribute(360, "ChildContent", (RenderFragment)(labels =>
                        {
                            // The label order (Taxable, Tax, Round Off, Total in bold, Total
                            // Discount) must match the value order in the right-hand column.
                            labels.AddMarkupContent(361, "Taxable Amount:<br>Tax Amount:<br>Round Off :<br>");
                            labels.OpenComponent<MudText>(362);
                            labels.AddAttribute(363, "Class", "mud-td-column-bold");
                            labels.AddAttribute(364, "ChildContent", (RenderFragment)(text => text.AddContent(365, "Total Amount:")));
                            labels.CloseComponent();
                            labels.AddMarkupContent(366, "<br>Total Discount:");
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(368);
                        grid.AddAttribute(369, "xs", 12);
                        grid.AddAttribute(370, "sm", 6);
                        grid.AddAttribute(371, "Align", "Right");
                        grid.AddAttribute(372, "ChildContent", (RenderFragment)(values =>
                        {
                            values.AddMarkupContent(373, "₹&nbsp;");
                            // The values are printed with the default formatting of their type and
                            // are not rounded or formatted here.
                            values.AddContent(374, salesDTO.TaxableAmount);
                            values.AddMarkupContent(375, "<br>₹&nbsp;");
                            values.AddContent(376, salesDTO.TotalTax);
                            values.AddMarkupContent(377, "<br>₹&nbsp;");
                            values.AddContent(378, salesDTO.RoudOffAmount);
                            values.AddMarkupContent(379, "<br>");
                            values.OpenComponent<MudText>(380);
                            values.AddAttribute(381, "Class", "mud-td-column-bold");
                            values.AddAttribute(382, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddMarkupContent(383, "₹&nbsp;");
                                text.AddContent(384, salesDTO.TotalAmount);
                            }));
                            values.CloseComponent();
                            values.AddMarkupContent(385, " <br>₹&nbsp;");
                            values.AddContent(386, salesDTO.TotalDiscount);
                        }));
                        grid.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// A fixed footer with three buttons. Each one calls Submit with a code that decides how
        /// the invoice is flagged.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(387);
            builder.AddAttribute(388, "Class", "fixed-footer");
            builder.AddAttribute(389, "Elevation", 4);
            builder.AddAttribute(390, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<MudButton>(391);
                footer.AddAttribute(392, "Variant", Variant.Outlined);
                // Code 1 saves as a draft: IsDraft is set, and IsInvoice and IsPrint are cleared.
                footer.AddAttribute(393, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(1)));
                footer.AddAttribute(394, "Color", Color.Primary);
                footer.AddAttribute(395, "ChildContent", (RenderFragment)(button => button.AddContent(396, "Save as Draft")));
                footer.CloseComponent();

                footer.OpenComponent<MudButton>(398);
                footer.AddAttribute(399, "Variant", Variant.Outlined);
                // Code 2 saves as an invoice and sets IsPrint, so Submit then fetches and opens
                // the report.
                footer.AddAttribute(400, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(2)));
                footer.AddAttribute(401, "Color", Color.Primary);
                footer.AddAttribute(402, "ChildContent", (RenderFragment)(button => button.AddContent(403, "Save and Print")));
                footer.CloseComponent();

                footer.OpenComponent<MudButton>(405);
                footer.AddAttribute(406, "Variant", Variant.Filled);
                // Code 3 saves as an invoice without printing.
                footer.AddAttribute(407, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(3)));
                footer.AddAttribute(408, "Color", Color.Primary);
                footer.AddAttribute(409, "ChildContent", (RenderFragment)(button => button.AddContent(410, "Save")));
                footer.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Blazor renders the page once the first awaited call yields, so the overlay shown by
        /// isVisible appears while the lists load. Loading runs in order, so if any request throws,
        /// the remaining lists are not loaded and the error message is shown in a snackbar.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                isVisible = true;
                if (string.IsNullOrEmpty(id))
                {

                    salesDTO.InvoiceDate = DateTime.Now;
                    salesDTO.DueDate = DateTime.Now;
                    customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");

                    ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
                    // Adds a made-up "All" category with Id 0. Sorting by Id then places it ahead
                    // of every category with a positive Id, so it heads the list.
                    ItemCategories.Add(new ItemCategory { Id = 0, BranchId = 0, CategoryName = "All", CompanyId = 0, CreatedAt = DateTime.Now, CreatedBy = 0, Description = "", IsActive = true, IsDeleted = false });
                    ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();

                    ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
                    // This assigns the same list object, not a copy, so until a category is chosen
                    // ItemSearch works on the full item list.
                    tempItemDetails = ItemDetails;


                    banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");

                    if (banks is not null)
                    {
                        // Builds a deferred, ordered query over the non-Cash accounts sorted by
                        // AccountNo. Because it is evaluated on each enumeration, it always reads
                        // the banks list as it is at that moment.
                        SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
                    }
                    
                    // Stores the entry named "Cash", or null if there is none.
                    SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");

                    Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");
                    Notes = Notes.Where(x => x.Type == "Sales").ToList();

                    TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>("api/TermsAndConditions/GetListAsync");
                    TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Sales").ToList();

                    Signatures = await httpContext.GetListItems<Signatures>("api/Signatures/GetListAsync");
                }
                // The render queued here still shows the overlay. Clearing isVisible afterwards
                // takes effect in the render Blazor performs once OnInitializedAsync completes.
                StateHasChanged();
                isVisible = false;
            }
            catch (Exception ex)
            {
                isVisible = false;
                snackbar.Add("Unable to load data: " + ex.Message, Severity.Error);
            }
        }

        /// <summary>
        /// async void, so the button's callback does not wait for the save to finish. For codes
        /// other than 1, 2 or 3, the three flags keep whatever values they already had.
        /// </summary>
        private async void Submit(int i)
        {
            if (i == 1) {
                salesDTO.IsDraft = true;
                salesDTO.IsInvoice = false;
                salesDTO.IsPrint = false;
            }
            else if (i == 2) {
                salesDTO.IsInvoice = true;
                salesDTO.IsPrint = true;
                salesDTO.IsDraft = false;
            }
            else if (i == 3) {
                salesDTO.IsInvoice = true;
                salesDTO.IsPrint = false;
                salesDTO.IsDraft = false;
            }
           
            // Attaches the page's line list to the DTO just before posting, so lines added through
            // AddItem are included in the request.
            salesDTO.SalesItemDTOs = SalesItemDTOs;

            var result = await httpContext.PostItem(salesDTO, "api/Sales/AddAsync");

            if (salesDTO.IsPrint)
            {
                // For a printed save, the post result is turned back into text and parsed as a
                // SalesDetails; its Id is what ReportAsync uses to fetch the report. Navigation to
                // the index happens only after the report has been requested.
                await ReportAsync(JsonConvert.DeserializeObject<SalesDetails>(result.ToString()));
                NavigationHelper.NavigateTo("/sales/sales/index");
            }
            else {
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/sales/sales/index");
            }
            
        }


        [Inject]
        private IJSRuntime JS { get; set; }
        /// <summary>
        /// Replaces the {id} placeholder with the saved invoice Id, fetches the file, hides the
        /// overlay, and then passes the file name and the Base64 text of its bytes to the
        /// JavaScript function jsOpenIntoNewTab.
        /// </summary>
        public async Task ReportAsync(SalesDetails e)
        {
            isVisible = true;
            var data = await httpContext.GetItem<HttpFileDTO>("api/Sales/ReportAsync/{id}".Replace("{id}", e.Id.ToString())); ;
            isVisible = false;
            StateHasChanged();
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", data.FileName, Convert.ToBase64String(data.FileData));

        }

        private async void OnValidSubmit(EditContext context)
        {
        }
        /// <summary>
        /// Bound to the form's onclick, so any click inside the form refreshes the totals from the
        /// current lines.
        /// </summary>
        public void FormClick()
        {
            EventCallBackFromPartialView();
        }

        [Inject] private ILocalStorage _localStorage { get; set; }

        //CUSTOMER

        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            // Keeps the selected object and its Id together. Passing null, as when the field is
            // emptied, sets CustomerId to null as well.
            salesDTO.CustomerDetail = customerDetail;
            salesDTO.CustomerId = customerDetail?.Id;
        }

        /// <summary>
        /// Matches case-insensitively on CustomerName or ContactPerson, even though the displayed
        /// text uses ContactNumber. Results are sorted by name in both branches; for example, "ram"
        /// matches both "Ram Traders" and a customer whose contact person is "Sriram".
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerDetails.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();
            }
            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }

        private async Task ClearCustomerHasChanged()
        {
            // Sets CustomerId to 0 rather than null, and installs a placeholder customer with Id 0
            // and the name "-SELECT-" so the field shows that text instead of going blank.
            isVisible = true;
            StateHasChanged();
            salesDTO.CustomerId = 0;
            salesDTO.CustomerDetail = new CustomerDetail { Id = 0, CustomerName = "-SELECT-" };
            isVisible = false;
            StateHasChanged();
        }


        //ItemCategory

        private async Task ItemCategoryHasChanged(ItemCategory itemCategory)
        {
            // Choosing a category clears the product already picked, so a product from another
            // category cannot stay selected.
            SelectedItemCategory = itemCategory;
            SelectedItemDetail = null;
            // A positive Id filters the items by their category Id; for example, choosing the
            // category with Id 3 leaves only items whose ItemCategory.Id is 3. Null or the "All"
            // entry (Id 0) restores a copy of the full list.
            if (itemCategory?.Id > 0)
            {
                tempItemDetails = ItemDetails.Where(x => x.ItemCategory.Id == itemCategory.Id).ToList();
            }
            else { 
                  tempItemDetails = ItemDetails.ToList();
            }
        }

        /// <summary>
        /// Typed text filters categories case-insensitively but keeps the loaded order, which is by
        /// Id. An empty box returns every category sorted by name, including "All".
        /// </summary>
        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (!string.IsNullOrWhiteSpace(value))
            {
                return ItemCategories.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }

            return ItemCategories.OrderBy(x => x.CategoryName).ToList();

        }
        private async Task ClearItemCategoryHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            // Only the selection is changed here, to the "All" entry. tempItemDetails keeps the
            // filter applied by the last ItemCategoryHasChanged call.
            SelectedItemCategory = ItemCategories.FirstOrDefault(x => x.Id == 0);
            isVisible = false;
            StateHasChanged();
        }

        //ItemDetail
        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            // The parameter is the chosen product, despite its name. Null is stored as-is, which
            // makes AddItem do nothing.
            SelectedItemDetail = itemCategory;
        }

        /// <summary>
        /// Searches only tempItemDetails, so results are limited to the selected category. Filtered
        /// results keep the loaded order, while an empty box returns the items sorted by name.
        /// </summary>
        private async Task<IEnumerable<ItemDetails>> ItemSearch(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (!string.IsNullOrWhiteSpace(value))
            {
                return tempItemDetails.Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }

            return tempItemDetails.OrderBy(x => x.ItemName).ToList();
        }

        private async Task ClearItemHasChanged()
        {
           
        }

        /// <summary>
        /// async void, called directly by the Add button. If no product is selected it returns
        /// silently; a product with a non-positive Id or a quantity of zero or less raises a
        /// snackbar error instead.
        /// </summary>
        private async void AddItem()
        {
            if (SelectedItemDetail != null)
            {
                 
                if(SelectedItemDetail.Id > 0 && Qty > 0)
                {
                    // The item's tax record supplies the GST rate. TaxCalculate is given whether
                    // the selling price already includes tax, the unit selling price and the
                    // quantity, and returns the amounts that are copied into the line below.
                    var tax = SelectedItemDetail.Taxs;
                    var output = TaxCalculation.TaxCalculate(new TaxAmountInput
                    {
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        GST = tax.GST,
                        Qty = Qty,
                    });

                    // Each click appends a new line, even for a product already on the invoice. As
                    // a trace, if TaxCalculate returned TotalAmount 100 and TaxAmount 18, the line
                    // would get NetAmount 100, TaxAmount 18 and Total 118, while AmountWithTax
                    // holds CGST plus SGST.
                    SalesItemDTOs.Add(new SalesItemDTO
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id,
                        SalesDetailId = salesDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,
                        Amount = output.BaseAmount,
                        AmountWithTax = output.CGST + output.SGST,
                        DiscountTotalAmount = 0,
                        Total = output.TotalAmount + output.TaxAmount,
                        NetAmount = output.TotalAmount,
                        TaxAmount = output.TaxAmount,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        GST = tax.GST
                    });
                    // Recomputes the invoice totals straight away so the summary panel includes
                    // the new line.
                    EventCallBackFromPartialView();
                }
                else { this.snackbar.Add("Item and Qty mandatory", Severity.Error);}
            }
        }


        //PAYMENT

        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        private BankDetails SelectedItemBank { get; set; }

        /// <summary>
        /// With an empty box, non-Cash payment modes list the non-Cash accounts. Typed text matches
        /// case-insensitively against AccountNo only, never against BankName; for example, "1234"
        /// returns every non-Cash account whose number contains "1234".
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            if (string.IsNullOrEmpty(value))
            {
                if(salesDTO.PaymentMode != "Cash")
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
        /// Recomputes all invoice totals from SalesItemDTOs; with no lines, both sums are 0. It is
        /// called after adding a line, on the child's OnChange, on the round-off switch and on any
        /// click in the form, so it must stay cheap and free of side effects beyond these fields.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            salesDTO.TaxableAmount = SalesItemDTOs.Sum(x => x.NetAmount);
            salesDTO.TotalTax = SalesItemDTOs.Sum(x => x.TaxAmount);

            // The value to round is taxable amount plus tax. As a trace, with 100.00 and 18.40 the
            // value is 118.40; if RoundOffCalculate returned 0.40, TotalAmount would become 118.00
            // and RoudOffAmount -0.40.
            var roundOff = RoundOffCalculation.RoundOffCalculate(new RoundOffInput
            {
                IsRoundOff = salesDTO.IsRoundOff,
                Value = salesDTO.TaxableAmount + salesDTO.TotalTax
            });

            salesDTO.TotalAmount = (salesDTO.TaxableAmount + salesDTO.TotalTax) - roundOff.RoundOffAmount;
            // Stored with its sign flipped, so the displayed round-off is the amount taken off the
            // total.
            salesDTO.RoudOffAmount = -roundOff.RoundOffAmount;
            // Discount is not derived from the lines; TotalDiscount keeps whatever value it
            // already had.
            salesDTO.TotalDiscount = salesDTO.TotalDiscount;
        }

        //NOTES
        private IOrderedEnumerable<Notes> SortedNotes { get; set; }

        /// <summary>
        /// Searches the Notes list, already limited to Sales entries, case-insensitively on the
        /// note text. Filtered results keep the loaded order, while an empty box returns all notes
        /// sorted by text.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Notes.OrderBy(x => x.Note).ToList();
        }


        //TERMS
        private IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }

        /// <summary>
        /// Works the same way as SearchNotes, but over the Sales terms and matching on Description.
        /// </summary>
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (!string.IsNullOrWhiteSpace(value))
            {
                return TermsAndConditions.Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }

        //SIGNATURES
        private IOrderedEnumerable<Signatures> SortedSignatures { get; set; }

        /// <summary>
        /// Works the same way as SearchNotes, but over all loaded signatures and matching on the
        /// Signature text.
        /// </summary>
        private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return Signatures.OrderBy(x => x.Signature).ToList();
        }
    }
}
