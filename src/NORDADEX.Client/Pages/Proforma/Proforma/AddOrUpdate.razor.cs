/*
 * Builds and runs a proforma entry form as a Blazor component whose markup is written by hand with
 * a RenderTreeBuilder, and posts the result to the API. When no id is given, OnInitializedAsync
 * fetches customers, item categories, items, banks, notes, terms and signatures once into
 * in-memory lists, and the autocomplete search functions then filter those lists locally. Choosing
 * a category narrows tempItemDetails, which the product search reads. AddItem computes tax for the
 * chosen item and quantity, appends a line to ProformaItemDTOs, then calls
 * EventCallBackFromPartialView to recompute the header totals; form clicks, the round-off switch
 * and the items partial view's OnChange run the same recompute. The three footer buttons call
 * Submit with a mode that sets the draft, invoice and print flags, post proformaDTO with its
 * lines, optionally fetch and open a report, then navigate to the index page. A single isVisible
 * flag drives both spinner overlays.
 */
using System.Linq.Expressions;
using FluentValidation;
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
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Proforma.Proforma
{
    /// <summary>
    /// The route template has no parameter segment, so navigating to this address alone never fills
    /// id.
    /// </summary>
    [Authorize]
    [Route("/proforma/proforma/addorupdate")]
    public class AddOrUpdate : ComponentBase
    {
        #region Parameters

        /// <summary>
        /// A null or empty id makes OnInitializedAsync set default dates and load every lookup
        /// list. Any other value skips all loading, and the lists stay empty.
        /// </summary>
        [Parameter] public string? id { get; set; }

        #endregion

        #region Component
 
        /// <summary>
        /// Shared by both MudOverlay spinners through their Visible attribute. A change shows only
        /// on the next render, so code that toggles it calls StateHasChanged or relies on the
        /// render that follows an event handler.
        /// </summary>
        public bool isVisible = false;

        #endregion

        #region Datas

        /// <summary>
        /// This is the EditForm model. The header fields, the note, terms and signature pickers and
        /// the round-off switch write into it through ValueChanged lambdas,
        /// EventCallBackFromPartialView writes the totals into it, and Submit posts it.
        /// </summary>
        [Parameter] public ProformaDTO proformaDTO { get; set; } = new ProformaDTO();
        /// <summary>
        /// Holds the full customer list, fetched once; CustomerSearch filters it in memory on each
        /// keystroke.
        /// </summary>
        public List<CustomerDetail> customerDetails = new List<CustomerDetail>();
        /// <summary>
        /// After loading, this holds the fetched categories plus a synthetic "All" entry with Id 0.
        /// ItemCategoryHasChanged treats Id 0 as "no filter".
        /// </summary>
        private List<ItemCategory> ItemCategories = new List<ItemCategory>();
        /// <summary>
        /// The master item list. Filtering always builds a new list into tempItemDetails, so this
        /// one keeps every item.
        /// </summary>
        private List<ItemDetails> ItemDetails = new List<ItemDetails>();
        /// <summary>
        /// ItemSearch reads this list. Right after loading it is the same instance as ItemDetails;
        /// ItemCategoryHasChanged replaces it with a fresh list via ToList.
        /// </summary>
        private List<ItemDetails> tempItemDetails = new List<ItemDetails>();

        /// <summary>
        /// The lines of the proforma. The same list instance is handed to PartialViewItems as
        /// LoadDatas, so changes that component makes to the list are seen here. Submit attaches it
        /// to proformaDTO, and all totals are sums over it.
        /// </summary>
        private List<ProformaItemDTO> ProformaItemDTOs = new List<ProformaItemDTO>();

        /*Selection*/
        private ItemCategory? SelectedItemCategory { get; set; }
        /// <summary>
        /// Cleared on every category change, so a product from a previously chosen category cannot
        /// remain selected.
        /// </summary>
        private ItemDetails? SelectedItemDetail { get; set; }
        /// <summary>
        /// Quantity for the next line. AddItem rejects zero or negative values and does not reset
        /// it after adding.
        /// </summary>
        private decimal Qty { get; set; }

        /// <summary>
        /// Filled at load; SortedBanks and SelectedItemBank are derived from it in
        /// OnInitializedAsync.
        /// </summary>
        public List<BankDetails> banks { get; set; } = new List<BankDetails>();
        /// <summary>
        /// Only entries whose Type equals "Proform" are kept after loading; the comparison is exact
        /// and case-sensitive.
        /// </summary>
        public List<Notes> Notes { get; set; } = new List<Notes>();
        /// <summary>
        /// Filtered at load to Type "Proform" in the same way as Notes.
        /// </summary>
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new List<TermsAndConditions>();
        /// <summary>
        /// Loaded without a type filter; SearchSignatures offers every entry.
        /// </summary>
        public List<Signatures> Signatures { get; set; } = new List<Signatures>();

        #endregion
        #region Data And Method

        /// <summary>
        /// A fixed breadcrumb trail. Every href is "#", and the second and third icons are raw SVG
        /// markup strings passed straight to MudBreadcrumbs.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new BreadcrumbItem("Home", href: "#", icon:
                Icons.Material.Filled.Home),
            new BreadcrumbItem("Transaction", href: "#", icon:
                "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
            new BreadcrumbItem("Proforma", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>")
        };

        [Inject] private NORDADEX.Helper.Utilities.ILocalStorage _localStorage { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// A wrapper used for every API call on this page: GetListItems for lookups, PostItem for
        /// saving and GetItem for the report file.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }

        #endregion

        #region Constructor

        #endregion
        #region Layout
        /// <summary>
        /// The sequence numbers are literal constants because Blazor's diffing matches frames by
        /// them. Each must stay tied to its source position, so they must never be computed or
        /// reused for a different frame. The outer MudPaper holds the breadcrumbs and the EditForm.
        /// The form holds a validator, a grid with the header, item picker and line list, a second
        /// grid with the extras and totals, and a fixed button footer. A page-level overlay and a
        /// style block follow the form.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Shared as the AdornmentIcon of both date pickers.
            var calendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
            // Shared layout classes. invoice-detail-paper is defined in the style block added at
            // the end of the render tree.
            var detailClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1 invoice-detail-paper";

            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudBreadcrumbs>(2);
                paper.AddAttribute(3, "Items", _breadcrumbItems);
                paper.CloseComponent();

                paper.OpenComponent<EditForm>(5);
                paper.AddAttribute(6, "Model", proformaDTO);
                paper.AddAttribute(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // EditForm splats unmatched attributes onto its form element, so this onclick
                // fires for any click inside the form and recomputes totals through FormClick.
                paper.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FormClick));
                // EditForm passes its EditContext to this fragment. The fragment ignores it and
                // binds every input directly to proformaDTO members.
                paper.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Validates proformaDTO by its data annotations on the EditContext that
                    // EditForm cascades; the CustomerId ValidationMessage further down shows
                    // messages from it.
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
                            item.OpenComponent<MudOverlay>(19);
                            // Because Absolute is true, this overlay covers only its containing
                            // grid item. It follows the same isVisible flag as the page-level
                            // overlay.
                            item.AddAttribute(20, "Visible", isVisible);
                            item.AddAttribute(21, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
                            item.AddAttribute(22, "DarkBackground", true);
                            item.AddAttribute(23, "Absolute", true);
                            item.AddAttribute(24, "ChildContent", (RenderFragment)(overlay =>
                            {
                                overlay.OpenComponent<MudProgressCircular>(25);
                                overlay.AddAttribute(26, "Color", Color.Secondary);
                                overlay.AddAttribute(27, "Indeterminate", true);
                                overlay.CloseComponent();
                            }));
                            item.CloseComponent();

                            /*Header*/
                            item.OpenComponent<MudItem>(29);
                            item.AddAttribute(30, "Class", detailClass);
                            item.AddAttribute(31, "xs", 12);
                            item.AddAttribute(32, "sm", 12);
                            item.AddAttribute(33, "md", 12);
                            item.AddAttribute(34, "ChildContent", (RenderFragment)(headerItem =>
                            {
                                headerItem.OpenComponent<MudPaper>(35);
                                headerItem.AddAttribute(36, "Class", detailClass + " ");
                                headerItem.AddAttribute(37, "ChildContent", (RenderFragment)(header =>
                                {
                                    header.OpenComponent<MudHidden>(38);
                                    header.AddAttribute(39, "Value", proformaDTO.Id);
                                    header.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<long>(this, value => proformaDTO.Id = value));
                                    header.CloseComponent();

                                    header.OpenComponent<MudTextField<string>>(42);
                                    header.AddAttribute(43, "Margin", Margin.Dense);
                                    header.AddAttribute(44, "Style", "width:250px;");
                                    header.AddAttribute(45, "Variant", Variant.Outlined);
                                    header.AddAttribute(46, "Adornment", Adornment.End);
                                    header.AddAttribute(47, "Label", "Invoice No");
                                    // No ValueChanged is wired and the field is read-only, so
                                    // DCode is only displayed, never edited.
                                    header.AddAttribute(48, "Value", proformaDTO.DCode);
                                    header.AddAttribute(49, "ReadOnly", true);
                                    header.CloseComponent();

                                    header.OpenComponent<MudAutocomplete<CustomerDetail>>(51);
                                    header.AddAttribute(52, "MaxItems", (int?)null);
                                    header.AddAttribute(53, "Dense", true);
                                    header.AddAttribute(54, "Variant", Variant.Outlined);
                                    header.AddAttribute(55, "Adornment", Adornment.End);
                                    header.AddAttribute(56, "AnchorOrigin", Origin.BottomCenter);
                                    header.AddAttribute(57, "Margin", Margin.Dense);
                                    header.AddAttribute(58, "Label", "Customers(s)");
                                    // The autocomplete shows the CustomerDetail object, while
                                    // CustomerHasChanged also copies its Id into CustomerId, the
                                    // field that validation watches.
                                    header.AddAttribute(59, "Value", proformaDTO.CustomerDetail);
                                    header.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<CustomerDetail>(this, CustomerHasChanged));
                                    header.AddAttribute(61, "v", true);
                                    header.AddAttribute(62, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CustomerDetail>>>(CustomerSearch));
                                    // Shows "Name (ContactNumber)". A null item yields null text,
                                    // which leaves the input empty.
                                    header.AddAttribute(63, "ToStringFunc", new Func<CustomerDetail, string>(e => e == null ? null : e.CustomerName + " (" + e.ContactNumber + ")"));
                                    // With Strict false the dropdown still lists items when the
                                    // typed text equals the selected item's string.
                                    header.AddAttribute(64, "Strict", false);
                                    header.AddAttribute(65, "Clearable", true);
                                    // The clear button routes to ClearCustomerHasChanged, which
                                    // puts a placeholder customer in place of null.
                                    header.AddAttribute(66, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearCustomerHasChanged));
                                    header.CloseComponent();

                                    header.OpenComponent<ValidationMessage<long?>>(68);
                                    // This points at CustomerId rather than CustomerDetail. It
                                    // therefore reports errors on the Id that CustomerHasChanged
                                    // and ClearCustomerHasChanged set.
                                    header.AddAttribute(69, "For", (Expression<Func<long?>>)(() => proformaDTO.CustomerId));
                                    header.AddAttribute(70, "style", "color:red");
                                    header.CloseComponent();

                                    header.OpenComponent<MudDatePicker>(72);
                                    header.AddAttribute(73, "Style", "width:200px;");
                                    header.AddAttribute(74, "PickerVariant", PickerVariant.Dialog);
                                    header.AddAttribute(75, "Margin", Margin.Dense);
                                    header.AddAttribute(76, "Variant", Variant.Outlined);
                                    header.AddAttribute(77, "Adornment", Adornment.End);
                                    header.AddAttribute(78, "AdornmentIcon", calendarIcon);
                                    header.AddAttribute(79, "Label", "Invoice Date");
                                    // Editable lets the user type the date as well as pick it;
                                    // typed text is parsed with the dd/MM/yyyy format given below.
                                    header.AddAttribute(80, "Editable", true);
                                    header.AddAttribute(81, "DateFormat", "dd/MM/yyyy");
                                    header.AddAttribute(82, "Color", Color.Warning);
                                    header.AddAttribute(83, "Date", proformaDTO.ProformaDate);
                                    // Writes the picked date straight into the model. A new
                                    // proforma starts with DateTime.Now, set in
                                    // OnInitializedAsync.
                                    header.AddAttribute(84, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => proformaDTO.ProformaDate = value));
                                    header.CloseComponent();

                                    header.OpenComponent<MudDatePicker>(86);
                                    header.AddAttribute(87, "Style", "width:200px;");
                                    header.AddAttribute(88, "PickerVariant", PickerVariant.Dialog);
                                    header.AddAttribute(89, "Margin", Margin.Dense);
                                    header.AddAttribute(90, "Variant", Variant.Outlined);
                                    header.AddAttribute(91, "Adornment", Adornment.End);
                                    header.AddAttribute(92, "AdornmentIcon", calendarIcon);
                                    header.AddAttribute(93, "Label", "Due Date");
                                    header.AddAttribute(94, "Editable", true);
                                    header.AddAttribute(95, "DateFormat", "dd/MM/yyyy");
                                    header.AddAttribute(96, "Color", Color.Warning);
                                    header.AddAttribute(97, "Date", proformaDTO.DueDate);
                                    header.AddAttribute(98, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => proformaDTO.DueDate = value));
                                    header.CloseComponent();

                                    header.OpenComponent<MudTextField<string>>(100);
                                    header.AddAttribute(101, "Margin", Margin.Dense);
                                    header.AddAttribute(102, "Variant", Variant.Outlined);
                                    header.AddAttribute(103, "Adornment", Adornment.End);
                                    header.AddAttribute(104, "Label", "Reference");
                                    header.AddAttribute(105, "Placeholder", "PO Number / Reference No");
                                    header.AddAttribute(106, "Value", proformaDTO.Reference);
                                    // Reference is free text with no validation attached here.
                                    header.AddAttribute(107, "ValueChanged", EventCallback.Factory.Create<string>(this, value => proformaDTO.Reference = value));
                                    header.CloseComponent();
                                }));
                                headerItem.CloseComponent();
                            }));
                            item.CloseComponent();

                            /*Item selection*/
                            item.OpenComponent<MudItem>(109);
                            item.AddAttribute(110, "Class", detailClass);
                            item.AddAttribute(111, "xs", 12);
                            item.AddAttribute(112, "sm", 12);
                            item.AddAttribute(113, "md", 12);
                            item.AddAttribute(114, "ChildContent", (RenderFragment)(selectionItem =>
                            {
                                selectionItem.OpenComponent<MudPaper>(115);
                                selectionItem.AddAttribute(116, "Class", detailClass);
                                selectionItem.AddAttribute(117, "ChildContent", (RenderFragment)(selection =>
                                {
                                    selection.OpenComponent<MudAutocomplete<ItemCategory>>(118);
                                    selection.AddAttribute(119, "MaxItems", (int?)null);
                                    selection.AddAttribute(120, "Variant", Variant.Outlined);
                                    selection.AddAttribute(121, "Adornment", Adornment.End);
                                    selection.AddAttribute(122, "AnchorOrigin", Origin.BottomCenter);
                                    selection.AddAttribute(123, "Margin", Margin.Dense);
                                    selection.AddAttribute(124, "Label", "Category");
                                    selection.AddAttribute(125, "Value", SelectedItemCategory);
                                    // Changing the category narrows tempItemDetails and clears the
                                    // chosen product.
                                    selection.AddAttribute(126, "ValueChanged", EventCallback.Factory.Create<ItemCategory>(this, ItemCategoryHasChanged));
                                    selection.AddAttribute(127, "v", true);
                                    selection.AddAttribute(128, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemCategory>>>(ItemCategorySearch));
                                    // A null category gives null text; a missing CategoryName
                                    // gives an empty string.
                                    selection.AddAttribute(129, "ToStringFunc", new Func<ItemCategory, string>(e => e == null ? null : e.CategoryName ?? ""));
                                    selection.AddAttribute(130, "Strict", false);
                                    selection.AddAttribute(131, "Clearable", true);
                                    selection.AddAttribute(132, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemCategoryHasChanged));
                                    selection.CloseComponent();

                                    selection.OpenComponent<MudAutocomplete<ItemDetails>>(134);
                                    selection.AddAttribute(135, "MaxItems", (int?)null);
                                    selection.AddAttribute(136, "Variant", Variant.Outlined);
                                    selection.AddAttribute(137, "Adornment", Adornment.End);
                                    selection.AddAttribute(138, "AnchorOrigin", Origin.BottomCenter);
                                    selection.AddAttribute(139, "Margin", Margin.Dense);
                                    selection.AddAttribute(140, "Label", "Product/Service");
                                    selection.AddAttribute(141, "Value", SelectedItemDetail);
                                    selection.AddAttribute(142, "ValueChanged", EventCallback.Factory.Create<ItemDetails>(this, ItemHasChanged));
                                    selection.AddAttribute(143, "v", true);
                                    // Searches only tempItemDetails, so the product list reflects
                                    // the category chosen above.
                                    selection.AddAttribute(144, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemDetails>>>(ItemSearch));
                                    // Shows "ItemName-(CategoryName)". An item without a category
                                    // renders as "ItemName-()".
                                    selection.AddAttribute(145, "ToStringFunc", new Func<ItemDetails, string>(e => e == null ? null : e.ItemName + "-(" + e.ItemCategory?.CategoryName + ")"));
                                    selection.AddAttribute(146, "Strict", false);
                                    selection.AddAttribute(147, "Clearable", true);
                                    selection.AddAttribute(148, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemHasChanged));
                                    selection.CloseComponent();

                                    selection.OpenComponent<MudNumericField<decimal>>(150);
                                    selection.AddAttribute(151, "Style", "width:150px;");
                                    selection.AddAttribute(152, "HideSpinButtons", true);
                                    selection.AddAttribute(153, "Variant", Variant.Outlined);
                                    selection.AddAttribute(154, "Adornment", Adornment.End);
                                    selection.AddAttribute(155, "Label", "Qty");
                                    selection.AddAttribute(156, "Margin", Margin.Dense);
                                    selection.AddAttribute(157, "Value", Qty);
                                    // ValueChanged stores the number in Qty, which AddItem reads
                                    // when the button is clicked.
                                    selection.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Qty = value));
                                    selection.CloseComponent();

                                    selection.OpenComponent<MudButton>(160);
                                    selection.AddAttribute(161, "Variant", Variant.Filled);
                                    selection.AddAttribute(162, "Color", Color.Primary);
                                    // AddItem contains no await, so the new line and the
                                    // recomputed totals are already in place when the render that
                                    // follows this click runs.
                                    selection.AddAttribute(163, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                                    selection.AddAttribute(164, "Size", Size.Small);
                                    selection.AddAttribute(165, "ChildContent", (RenderFragment)(button => button.AddContent(166, "+ Add Item")));
                                    selection.CloseComponent();
                                }));
                                selectionItem.CloseComponent();
                            }));
                            item.CloseComponent();

                            /*Item list*/
                            item.OpenComponent<MudItem>(168);
                            item.AddAttribute(169, "Class", detailClass);
                            item.AddAttribute(170, "xs", 12);
                            item.AddAttribute(171, "sm", 12);
                            item.AddAttribute(172, "md", 12);
                            item.AddAttribute(173, "ChildContent", (RenderFragment)(listItem =>
                            {
                                listItem.OpenComponent<PartialViewItems>(174);
                                // Passes the same list instance, not a copy. OnChange wires the
                                // partial view back to the totals recompute.
                                listItem.AddAttribute(175, "LoadDatas", ProformaItemDTOs);
                                listItem.AddAttribute(176, "OnChange", EventCallback.Factory.Create(this, EventCallBackFromPartialView));
                                listItem.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(178);
                    form.AddAttribute(179, "ChildContent", (RenderFragment)(grid =>
                    {
                        /*Note, terms and signature*/
                        grid.OpenComponent<MudItem>(180);
                        grid.AddAttribute(181, "xs", 12);
                        grid.AddAttribute(182, "sm", 4);
                        grid.AddAttribute(183, "ChildContent", (RenderFragment)(footerItem =>
                        {
                            footerItem.OpenComponent<MudPaper>(184);
                            footerItem.AddAttribute(185, "Elevation", 1);
                            footerItem.AddAttribute(186, "Class", "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1");
                            footerItem.AddAttribute(187, "Style", "margin-right: -15px;  margin-bottom: 10px;margin-left: 8px;");
                            footerItem.AddAttribute(188, "ChildContent", (RenderFragment)(extras =>
                            {
                                extras.OpenComponent<MudAutocomplete<Notes>>(189);
                                extras.AddAttribute(190, "MaxItems", (int?)null);
                                extras.AddAttribute(191, "Dense", true);
                                extras.AddAttribute(192, "Margin", Margin.Dense);
                                // ResetValueOnEmptyText makes erasing the text set Value to null,
                                // so ValueChanged then stores null in proformaDTO.Notes.
                                extras.AddAttribute(193, "ResetValueOnEmptyText", true);
                                extras.AddAttribute(194, "Class", "input-box-style");
                                extras.AddAttribute(195, "Variant", Variant.Outlined);
                                extras.AddAttribute(196, "Label", "Note");
                                extras.AddAttribute(197, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Notes>>>(SearchNotes));
                                extras.AddAttribute(198, "ToStringFunc", new Func<Notes, string>(e => e == null ? null : e.Note ?? ""));
                                extras.AddAttribute(199, "Strict", false);
                                // Three lines let longer note text show in the input.
                                extras.AddAttribute(200, "Lines", 3);
                                extras.AddAttribute(201, "Value", proformaDTO.Notes);
                                extras.AddAttribute(202, "ValueChanged", EventCallback.Factory.Create<Notes>(this, value => proformaDTO.Notes = value));
                                extras.CloseComponent();

                                extras.OpenComponent<MudAutocomplete<TermsAndConditions>>(204);
                                extras.AddAttribute(205, "MaxItems", (int?)null);
                                extras.AddAttribute(206, "Dense", true);
                                extras.AddAttribute(207, "Margin", Margin.Dense);
                                extras.AddAttribute(208, "ResetValueOnEmptyText", true);
                                extras.AddAttribute(209, "Class", "input-box-style");
                                extras.AddAttribute(210, "Variant", Variant.Outlined);
                                extras.AddAttribute(211, "Label", "Terms and conditions");
                                extras.AddAttribute(212, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<TermsAndConditions>>>(SearchTerms));
                                extras.AddAttribute(213, "ToStringFunc", new Func<TermsAndConditions, string>(e => e == null ? null : e.Description ?? ""));
                                extras.AddAttribute(214, "Strict", false);
                                extras.AddAttribute(215, "Lines", 3);
                                extras.AddAttribute(216, "Value", proformaDTO.TermsAndConditions);
                                // Stores the chosen terms entry in the model; erasing the text
                                // stores null, as with the note field.
                                extras.AddAttribute(217, "ValueChanged", EventCallback.Factory.Create<TermsAndConditions>(this, value => proformaDTO.TermsAndConditions = value));
                                extras.CloseComponent();

                                extras.OpenComponent<MudAutocomplete<Signatures>>(219);
                                extras.AddAttribute(220, "MaxItems", (int?)null);
                                extras.AddAttribute(221, "Dense", true);
                                extras.AddAttribute(222, "Margin", Margin.Dense);
                                extras.AddAttribute(223, "ResetValueOnEmptyText", true);
                                extras.AddAttribute(224, "Class", "input-box-style");
                                extras.AddAttribute(225, "Variant", Variant.Outlined);
                                extras.AddAttribute(226, "Label", "Signature");
                                extras.AddAttribute(227, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Signatures>>>(SearchSignatures));
                                extras.AddAttribute(228, "ToStringFunc", new Func<Signatures, string>(e => e == null ? null : e.Signature ?? ""));
                                extras.AddAttribute(229, "Strict", false);
                                extras.AddAttribute(230, "Value", proformaDTO.Signatures);
                                // Stores the chosen signature entry in the model; it is saved with
                                // the proforma on Submit.
                                extras.AddAttribute(231, "ValueChanged", EventCallback.Factory.Create<Signatures>(this, value => proformaDTO.Signatures = value));
                                extras.CloseComponent();
                            }));
                            footerItem.CloseComponent();
                        }));
                        grid.CloseComponent();

                        /*Totals*/
                        grid.OpenComponent<MudItem>(233);
                        grid.AddAttribute(234, "xs", 12);
                        grid.AddAttribute(235, "sm", 4);
                        grid.AddAttribute(236, "ChildContent", (RenderFragment)(totalsItem =>
                        {
                            totalsItem.OpenComponent<MudPaper>(237);
                            totalsItem.AddAttribute(238, "Elevation", 1);
                            totalsItem.AddAttribute(239, "Class", "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1");
                            totalsItem.AddAttribute(240, "Style", "margin-right: 8px;  margin-bottom: 10px;margin-left: -22px;");
                            totalsItem.AddAttribute(241, "ChildContent", (RenderFragment)(totals =>
                            {
                                totals.OpenComponent<MudSwitch<bool>>(242);
                                totals.AddAttribute(243, "Style", "font-size:12px;");
                                totals.AddAttribute(244, "Size", Size.Small);
                                totals.AddAttribute(245, "Color", Color.Success);
                                totals.AddAttribute(246, "Label", "Round Off:");
                                // A click here runs the totals recompute directly. Because the
                                // switch sits inside the form, the form-wide onclick runs it too.
                                totals.AddAttribute(247, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EventCallBackFromPartialView));
                                totals.AddAttribute(248, "ThumbIconColor", Color.Success);
                                totals.AddAttribute(249, "UncheckedColor", Color.Error);
                                totals.AddAttribute(250, "Value", proformaDTO.IsRoundOff);
                                // Stores the flag that EventCallBackFromPartialView passes to
                                // RoundOffCalculation as IsRoundOff.
                                totals.AddAttribute(251, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => proformaDTO.IsRoundOff = value));
                                totals.CloseComponent();

                                totals.OpenComponent<MudGrid>(253);
                                totals.AddAttribute(254, "ChildContent", (RenderFragment)(totalsGrid =>
                                {
                                    totalsGrid.OpenComponent<MudItem>(255);
                                    totalsGrid.AddAttribute(256, "xs", 12);
                                    totalsGrid.AddAttribute(257, "sm", 6);
                                    totalsGrid.AddAttribute(258, "Align", "Left");
                                    totalsGrid.AddAttribute(259, "ChildContent", (RenderFragment)(labels =>
                                    {
                                        // The labels are separated by br tags so each row lines up
                                        // with the matching amount in the right-hand column:
                                        // taxable, tax, round off, bold total, then discount.
                                        labels.AddMarkupContent(260, "\r\n                            Taxable Amount:<br>\r\n                            Tax Amount:<br>\r\n                            Round Off :<br>\r\n                            ");
                                        labels.OpenComponent<MudText>(261);
                                        labels.AddAttribute(262, "Class", "mud-td-column-bold");
                                        labels.AddAttribute(263, "ChildContent", (RenderFragment)(text => text.AddContent(264, "Total Amount:")));
                                        labels.CloseComponent();
                                        labels.AddMarkupContent(265, "<br>\r\n                            Total Discount:\r\n                        ");
                                    }));
                                    totalsGrid.CloseComponent();

                                    totalsGrid.OpenComponent<MudItem>(267);
                                    totalsGrid.AddAttribute(268, "xs", 12);
                                    totalsGrid.AddAttribute(269, "sm", 6);
                                    totalsGrid.AddAttribute(270, "Align", "Right");
                                    totalsGrid.AddAttribute(271, "ChildContent", (RenderFragment)(amounts =>
                                    {
                                        amounts.AddMarkupContent(272, "\r\n                            ₹&nbsp;");
                                        // Each amount is rendered through AddContent, which writes
                                        // the decimal's ToString text, so it carries no fixed
                                        // number of decimal places.
                                        amounts.AddContent(273, proformaDTO.TaxableAmount);
                                        amounts.AddMarkupContent(274, "<br>\r\n                            ₹&nbsp;");
                                        amounts.AddContent(275, proformaDTO.TotalTax);
                                        amounts.AddMarkupContent(276, "<br>\r\n                            ₹&nbsp;");
                                        amounts.AddContent(277, proformaDTO.RoudOffAmount);
                                        amounts.AddMarkupContent(278, "<br>\r\n                            ");
                                        amounts.OpenComponent<MudText>(279);
                                        amounts.AddAttribute(280, "Class", "mud-td-column-bold");
                                        amounts.AddAttribute(281, "ChildContent", (RenderFragment)(text =>
                                        {
                                            text.AddMarkupContent(282, "\r\n                                ₹&nbsp;");
                                            text.AddContent(283, proformaDTO.TotalAmount);
                                        }));
                                        amounts.CloseComponent();
                                        amounts.AddMarkupContent(284, " <br>\r\n                            ₹&nbsp;");
                                        amounts.AddContent(285, proformaDTO.TotalDiscount);
                                    }));
                                    totalsGrid.CloseComponent();
                                }));
                                totals.CloseComponent();
                            }));
                            totalsItem.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    /*Footer buttons*/
                    form.OpenComponent<MudPaper>(286);
                    // fixed-footer, defined in the style block below, pins this paper to the
                    // bottom of the viewport.
                    form.AddAttribute(287, "Class", "fixed-footer");
                    form.AddAttribute(288, "Elevation", 4);
                    form.AddAttribute(289, "ChildContent", (RenderFragment)(footer =>
                    {
                        footer.OpenComponent<MudButton>(290);
                        footer.AddAttribute(291, "Variant", Variant.Outlined);
                        // Mode 1 saves as draft: no invoice and no print.
                        footer.AddAttribute(292, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(1)));
                        footer.AddAttribute(293, "Color", Color.Primary);
                        footer.AddAttribute(294, "ChildContent", (RenderFragment)(button => button.AddContent(295, "Save as Draft")));
                        footer.CloseComponent();

                        footer.OpenComponent<MudButton>(297);
                        footer.AddAttribute(298, "Variant", Variant.Outlined);
                        // Mode 2 saves as an invoice, then fetches and opens its report.
                        footer.AddAttribute(299, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(2)));
                        footer.AddAttribute(300, "Color", Color.Primary);
                        footer.AddAttribute(301, "ChildContent", (RenderFragment)(button => button.AddContent(302, "Save and Print")));
                        footer.CloseComponent();

                        footer.OpenComponent<MudButton>(304);
                        footer.AddAttribute(305, "Variant", Variant.Filled);
                        // Mode 3 saves as an invoice without printing.
                        footer.AddAttribute(306, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(3)));
                        footer.AddAttribute(307, "Color", Color.Primary);
                        footer.AddAttribute(308, "ChildContent", (RenderFragment)(button => button.AddContent(309, "Save")));
                        footer.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudOverlay>(311);
            // Both overlays read isVisible, so they appear and disappear together.
            builder.AddAttribute(312, "Visible", isVisible);
            builder.AddAttribute(313, "DarkBackground", true);
            builder.AddAttribute(314, "Absolute", true);
            builder.AddAttribute(315, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(316);
                overlay.AddAttribute(317, "Color", Color.Secondary);
                overlay.AddAttribute(318, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();

            // Defines the classes used above, including invoice-detail-paper and fixed-footer, as
            // a style element rendered with the page.
            builder.AddMarkupContent(320, "<style>\r\n    .mud-input-label {\r\n        /*   background-color:transparent;\r\n                                                                                    margin-top: -13px;\r\n                                                                                    font-size: 18px;\r\n                                                                                    font-weight: bold; */\r\n    }\r\n\r\n    .invoice-detail-paper {\r\n        /*  background-color: #e9f2fe; */\r\n        border-radius: 10px;\r\n    }\r\n\r\n    .invoice-header {\r\n        display: flex;\r\n        justify-content: space-between;\r\n        align-items: center;\r\n        margin-bottom: 1rem;\r\n    }\r\n\r\n    .invoice-section {\r\n        margin-bottom: 2rem;\r\n    }\r\n\r\n    .fixed-footer {\r\n        position: fixed;\r\n        bottom: 10px;\r\n        padding: 8px;\r\n        display: flex;\r\n        justify-content: end;\r\n        background-color: #f0090921;\r\n    }\r\n\r\n</style>");
        }
        #endregion
        #region Methods
        /// <summary>
        /// Loads data only for a new proforma. Blazor renders once when this method first awaits
        /// and again after it completes, so flag changes here show at those points.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Set before the first await so the render Blazor performs at that await already
                // shows the spinner.
                isVisible = true;
                if (string.IsNullOrEmpty(id))
                {
                    proformaDTO.ProformaDate = DateTime.Now;
                    proformaDTO.DueDate = DateTime.Now;
                    customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
                    ItemCategories = await httpContext.GetListItems<ItemCategory>("api/ItemCategory/GetListAsync");
                    // Adds the Id 0 "All" entry. Ordering by Id then places it ahead of every
                    // category with a positive Id.
                    ItemCategories.Add( new ItemCategory { Id = 0,BranchId=0,CategoryName="All",CompanyId=0, CreatedAt=DateTime.Now,CreatedBy=0,Description="",IsActive=true, IsDeleted=false});                   
                   ItemCategories= ItemCategories.OrderBy(x=>x.Id).ToList();
                    ItemDetails = await httpContext.GetListItems<ItemDetails>("api/ItemDetails/GetListAsync");
                    // Both fields now refer to the same list instance until a category change
                    // replaces tempItemDetails.
                    tempItemDetails = ItemDetails;
                    banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
                    // SortedBanks excludes the "Cash" entry and orders the rest by AccountNo.
                    if (banks != null) SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
                    // Picks the entry named exactly "Cash", or null when none exists.
                    SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");

                    Notes = await httpContext.GetListItems<Notes>("api/Notes/GetListAsync");
                    // Keeps only entries whose Type is exactly "Proform"; other types never reach
                    // SearchNotes.
                    Notes = Notes.Where(x => x.Type=="Proform").ToList();
                    TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>("api/TermsAndConditions/GetListAsync");
                    TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Proform").ToList();
                    Signatures = await httpContext.GetListItems<Signatures>("api/Signatures/GetListAsync");
                }
                StateHasChanged();
                // The render Blazor runs after this method returns picks up false and hides the
                // overlays.
                isVisible = false;
            }
            catch (Exception ex)
            {
                // A failed request stops the remaining loads. Lists fetched before the failure
                // keep their data, and the exception message appears in a snackbar.
                isVisible = false;
                snackbar.Add(ex.Message, MudBlazor.Severity.Error);
            }
        }
        /// <summary>
        /// Maps the button mode to the three flags, then posts. For example, i = 2 gives IsInvoice
        /// true, IsPrint true and IsDraft false. A mode other than 1, 2 or 3 leaves the flags as
        /// they were.
        /// </summary>
        private async void Submit(int i)
        {
            //API Call

            if (i == 1)
            {
                proformaDTO.IsDraft = true;
                proformaDTO.IsInvoice = false;
                proformaDTO.IsPrint = false;
            }
            else if (i == 2)
            {
                proformaDTO.IsInvoice = true;
                proformaDTO.IsPrint = true;
                proformaDTO.IsDraft = false;
            }
            else if (i == 3)
            {
                proformaDTO.IsInvoice = true;
                proformaDTO.IsPrint = false;
                proformaDTO.IsDraft = false;
            }
            // Attaches the current lines so they are sent in the same request as the header.
            proformaDTO.ProformaItemDTOs = ProformaItemDTOs;
            var deSerializedObject = await httpContext.PostItem<ProformaDTO>(proformaDTO, "api/Proforma/AddAsync");
            if (proformaDTO.IsPrint)
            {
                // The value PostItem returns is turned back into JSON text with ToString and read
                // as ProformaDetails. Its Id selects which report to fetch.
                var report = JsonConvert.DeserializeObject<ProformaDetails>(deSerializedObject.ToString());
                await ReportAsync(report);
                NavigationHelper.NavigateTo("/proforma/proforma/index", false, false);
            }
            else {
                // On the non-print path the spinner is cleared and a render is queued before
                // leaving the page.
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/proforma/proforma/index", false, false);
            }
            

        }

        [Inject] private IJSRuntime JS { get; set; }
        /// <summary>
        /// Builds the report address by substituting the Id, so Id 42 gives
        /// "api/ProformaSALES/ReportAsync/42". It then Base64-encodes the returned bytes and hands
        /// them with the file name to the JavaScript function jsOpenIntoNewTab.
        /// </summary>
        public async Task ReportAsync(ProformaDetails proformaDetails)
        {
            isVisible = true;
            var httpFileDTO = await httpContext.GetItem<HttpFileDTO>("api/ProformaSALES/ReportAsync/{id}".Replace("{id}", proformaDetails.Id.ToString()));
            // The spinner is cleared and a render queued before the JavaScript call, so the
            // overlay is gone while the tab opens.
            isVisible = false;
            StateHasChanged();
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", httpFileDTO.FileName, System.Convert.ToBase64String(httpFileDTO.FileData));
        }

        private async void OnValidSubmit(EditContext context)
        {

        }
        /// <summary>
        /// Wired to the EditForm's onclick, so any click in the form refreshes the totals from the
        /// current lines.
        /// </summary>
        public void FormClick()
        {
            EventCallBackFromPartialView();
        }
        /// <summary>
        /// Keeps the selected object and its Id together. A null selection sets CustomerId to null
        /// through the ?. operator.
        /// </summary>
        private async Task CustomerHasChanged(CustomerDetail customerDetail)
        {
            proformaDTO.CustomerDetail = customerDetail;
            proformaDTO.CustomerId = customerDetail?.Id;
        }
        /// <summary>
        /// Matches the typed text as a case-insensitive substring of CustomerName or ContactPerson,
        /// but not of ContactNumber, even though the display string shows the number. For example,
        /// "tex" matches "Textiles Ltd". Blank input returns every customer sorted by name.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return customerDetails.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.ContactPerson.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.CustomerName).ToList();
            return customerDetails.OrderBy(x => x.CustomerName).ToList();
        }
        /// <summary>
        /// Replaces the selection with a placeholder customer of Id 0 named "-SELECT-" and sets
        /// CustomerId to 0. Through the customer ToStringFunc, the field then reads "-SELECT- ()".
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            proformaDTO.CustomerId = 0;
            proformaDTO.CustomerDetail = new CustomerDetail() { Id = 0, CustomerName = "-SELECT-" };
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// A category with Id above 0 keeps only items whose ItemCategory.Id matches; Id 3, for
        /// example, keeps the items of category 3. The Id 0 "All" entry, or a null category (where
        /// the lifted comparison gives false), copies the whole item list instead.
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
        /// Filtered results keep the list's Id order, so a matching "All" entry comes first. Blank
        /// input sorts every category by name, which places "All" alphabetically.
        /// </summary>
        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return ItemCategories.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return ItemCategories.OrderBy(x => x.CategoryName).ToList();
        }
        /// <summary>
        /// Reselects the Id 0 "All" entry from the loaded categories, or null if it is absent.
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
        /// Stores the chosen item; AddItem reads it when the add button is clicked.
        /// </summary>
        private async Task ItemHasChanged(ItemDetails itemCategory)
        {
            SelectedItemDetail = itemCategory;
        }
        /// <summary>
        /// Searches only the current category's subset by ItemName, case-insensitively. Blank input
        /// lists that subset sorted by name.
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
        /// With no product selected, this does nothing. With a product but an Id or Qty that is not
        /// positive, it shows an error. Otherwise it computes tax for the unit price and quantity
        /// and appends one line. Adding the same product twice creates two separate lines.
        /// </summary>
        private async void AddItem()
        {
            if (SelectedItemDetail != null)
            {
                if (SelectedItemDetail.Id > 0 && Qty > 0)
                {
                    // The tax record of the item supplies the GST rate passed to the calculation
                    // and stored on the line.
                    var tax = SelectedItemDetail.Taxs;
                    // IsInclude tells TaxCalculate whether SellingPrice already contains tax. Qty
                    // is passed so the result covers the whole line, not one unit.
                    var taxableMethods =   TaxCalculation.TaxCalculate(new TaxAmountInput
                    {
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        GST = tax.GST,
                        Qty = Qty
                    });
                    // NetAmount takes the calculated TotalAmount and Total adds TaxAmount to it.
                    // AmountWithTax holds the sum of the CGST and SGST parts. The header totals
                    // read NetAmount and TaxAmount.
                    ProformaItemDTOs.Add(new ProformaItemDTO
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id,
                        ProformaDetailId = proformaDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,
                        Amount = taxableMethods.BaseAmount,
                        AmountWithTax = taxableMethods.CGST + taxableMethods.SGST,
                        DiscountTotalAmount = 0,
                        Total = taxableMethods.TotalAmount + taxableMethods.TaxAmount,
                        NetAmount = taxableMethods.TotalAmount,
                        TaxAmount = taxableMethods.TaxAmount,
                        BaseAmount = SelectedItemDetail.SellingPrice,
                        IsInclude = SelectedItemDetail.IsSellingPriceWithTax,
                        GST = tax.GST
                    });
                    // Recomputes the header totals right away so the totals panel matches the new
                    // line.
                    EventCallBackFromPartialView();
                }
                else
                {
                    snackbar.Add("Item and Qty mandatory", MudBlazor.Severity.Error);
                }
            }
        }
        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        private BankDetails SelectedItemBank { get; set; }

        /// <summary>
        /// Sums every line, then applies round-off. For example, NetAmounts of 100 and 250.50 with
        /// TaxAmounts of 18 and 45.09 give TaxableAmount 350.50, TotalTax 63.09 and a value of
        /// 413.59. If RoundOffCalculate returned 0.59, TotalAmount would be 413.00 and
        /// RoudOffAmount -0.59. An empty list gives zero sums.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            proformaDTO.TaxableAmount = ProformaItemDTOs.Sum(x => x.NetAmount);
            proformaDTO.TotalTax = ProformaItemDTOs.Sum(x => x.TaxAmount);
            // Only RoundOffAmount from the calculation is used. It is subtracted from the total
            // and stored negated as the displayed round-off.
            var methods = RoundOffCalculation.RoundOffCalculate(new() { IsRoundOff = proformaDTO.IsRoundOff, Value = proformaDTO.TaxableAmount + proformaDTO.TotalTax }).RoundOffAmount;
            proformaDTO.TotalAmount = proformaDTO.TaxableAmount + proformaDTO.TotalTax - methods;
            proformaDTO.RoudOffAmount = -methods;
            proformaDTO.TotalDiscount = proformaDTO.TotalDiscount;
        }
        private IOrderedEnumerable<Notes> SortedNotes { get; set; }
        /// <summary>
        /// Matches the typed text as a case-insensitive substring of Note. Blank input returns
        /// every note sorted by its text.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return Notes.OrderBy(x => x.Note).ToList();
        }
        private IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }
        /// <summary>
        /// Matches the typed text as a case-insensitive substring of Description. Blank input
        /// returns every entry sorted by Description.
        /// </summary>
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return TermsAndConditions.Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return TermsAndConditions.OrderBy(x => x.Description).ToList();
        }
        private IOrderedEnumerable<Signatures> SortedSignatures { get; set; }
        /// <summary>
        /// Matches the typed text as a case-insensitive substring of Signature. Blank input returns
        /// every signature sorted by its text.
        /// </summary>
        private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return Signatures.OrderBy(x => x.Signature).ToList();
        }
        #endregion
    }
}
