/*
 * Edits an existing purchase return on a Blazor page whose markup is built directly in C#.
 * OnInitializedAsync fetches the return named by the route id along with the vendor, category,
 * item, bank, note, terms and signature lists, and BuildRenderTree binds the form fields straight
 * onto salesDTO. Line rows live in SalesItemDTOs, which AddItem appends to and PRPartialViewItems
 * receives as LoadDatas. When a row is added, the form is clicked or the partial view signals a
 * change, EventCallBackFromPartialView re-derives the taxable, tax, round-off and total figures on
 * salesDTO from those rows. The footer buttons call Submit, which sets the draft, invoice and
 * print flags, copies the rows onto salesDTO, posts it to the update endpoint and optionally opens
 * a report before returning to the index page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Helper.Utilities;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Purchase.PurchaseReturn
{
    /// <summary>
    /// Only authenticated users reach this page. The {id} route segment is bound to the id
    /// parameter and spliced into the load URL.
    /// </summary>
    [Authorize]
    [Route("/purchase/purchasereturn/addorupdate/{id}")]
    public class Update : ComponentBase
    {
        /// <summary>
        /// Holds the return being edited. The initializer gives the first render a non-null object
        /// to read, because BuildRenderTree dereferences salesDTO before OnInitializedAsync
        /// replaces it with the fetched record.
        /// </summary>
        [Parameter] public PurhcaseReturnDTO salesDTO { get; set; } = new PurhcaseReturnDTO();
        /// <summary>
        /// Full vendor list, loaded once at start-up. CustomerSearch filters it in memory, so
        /// typing in the vendor picker makes no request.
        /// </summary>
        public List<Vendor> customerDetails = new List<Vendor>();


        [Inject] private ILocalStorage? _localStorage { get; set; }
        /// <summary>
        /// Used to report load errors and the message AddItem shows when an item or quantity is
        /// rejected.
        /// </summary>
        [Inject] private ISnackbar? snackbar { get; set; }
        [Inject] private IDialogService? _dialogService { get; set; }
        [Inject] private NavigationManager? NavigationHelper { get; set; }
        /// <summary>
        /// HTTP wrapper that performs every load and save call on this page, through GetItem,
        /// GetListItems and PostItem.
        /// </summary>
        [Inject] private HttpClientBase? httpContext { get; set; }
        /// <summary>
        /// Static breadcrumb trail shown at the top of the paper. The second entry's icon is raw
        /// SVG path markup rather than a named icon.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Purchase Return", href: "#", icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
        };

        /// <summary>
        /// SVG markup used as the adornment icon of both date pickers.
        /// </summary>
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        /// <summary>
        /// Route value, kept as a string. It is inserted verbatim into the GetAsync URL and is not
        /// parsed to a number here.
        /// </summary>
        [Parameter] public string id { get; set; }

        /// <summary>
        /// All bank accounts. OnInitializedAsync derives SortedBanks and the default
        /// SelectedItemBank from this list.
        /// </summary>
        public List<BankDetails> banks { get; set; } = new List<BankDetails>();
        /// <summary>
        /// After loading, holds only notes whose Type is exactly 'Purchase Return'.
        /// TermsAndConditions is filtered the same way, while Signatures keeps every entry.
        /// </summary>
        public List<Notes> Notes { get; set; } = new List<Notes>();
        public List<TermsAndConditions> TermsAndConditions { get; set; } = new List<TermsAndConditions>();
        public List<Signatures> Signatures { get; set; } = new List<Signatures>();

        /// <summary>
        /// Category choices for the picker. This list includes a synthetic 'All' entry with Id 0,
        /// appended during initialization.
        /// </summary>
        private List<ItemCategory> ItemCategories = new List<ItemCategory>();
        private ItemCategory SelectedItemCategory { get; set; }
        /// <summary>
        /// ItemDetails is the complete item list. tempItemDetails is the subset currently offered
        /// by ItemSearch, narrowed when a category with Id above zero is chosen. Right after
        /// loading, both fields point to the same list instance.
        /// </summary>
        private List<ItemDetails> ItemDetails = new List<ItemDetails>();
        private List<ItemDetails> tempItemDetails = new List<ItemDetails>();
        /// <summary>
        /// Item and quantity entered in the picker row. AddItem reads both and leaves them
        /// unchanged afterwards, so pressing the button again adds another identical row.
        /// </summary>
        private ItemDetails SelectedItemDetail { get; set; }
        private decimal Qty { get; set; }


        /// <summary>
        /// Drives both loading overlays. Code that sets it true for slow work must set it false
        /// again, or the spinner stays over the page.
        /// </summary>
        public bool isVisible = false;
        /// <summary>
        /// Line rows of the return. The same list instance is bound to PRPartialViewItems as
        /// LoadDatas and is copied onto salesDTO only in Submit. The totals and the save therefore
        /// read this list rather than the DTO's own collection.
        /// </summary>
        private List<PurhcaseReturnItemDTO> SalesItemDTOs = new List<PurhcaseReturnItemDTO>();

        /// <summary>
        /// Builds the page by hand with RenderTreeBuilder. Each sequence number is a fixed literal
        /// tied to its position, so Blazor's diff can match frames between renders. When adding
        /// frames, give them new unique numbers rather than renumbering, and keep numbers fixed
        /// inside conditional branches such as the optional draft button.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudBreadcrumbs>(2);
                paper.AddAttribute(3, "Items", _breadcrumbItems);
                paper.CloseComponent();

                // The form's model is salesDTO, so DataAnnotationsValidator checks attributes on
                // that object and the ValidationMessage below reports errors for VendorId. Any
                // click inside the form runs FormClick, which recomputes the totals, so values
                // changed inside the item list are picked up on the next click.
                paper.OpenComponent<EditForm>(5);
                paper.AddAttribute(6, "Model", salesDTO);
                paper.AddAttribute(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                paper.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FormClick));
                paper.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(10);
                    form.CloseComponent();

                    // First grid: overlay, header fields, item picker row and the line-item table,
                    // each in a full-width MudItem.
                    form.OpenComponent<MudGrid>(12);
                    form.AddAttribute(13, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(14);
                        grid.AddAttribute(15, "xs", 12);
                        grid.AddAttribute(16, "sm", 12);
                        grid.AddAttribute(17, "md", 12);
                        grid.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                        {
                            // Inner spinner covering the top grid while isVisible is true. A
                            // second, page-level overlay further down uses the same flag.
                            item.OpenComponent<MudOverlay>(19);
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

                            item.OpenComponent<MudItem>(29);
                            item.AddAttribute(30, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1 invoice-detail-paper");
                            item.AddAttribute(31, "xs", 12);
                            item.AddAttribute(32, "sm", 12);
                            item.AddAttribute(33, "md", 12);
                            item.AddAttribute(34, "ChildContent", (RenderFragment)(header =>
                            {
                                header.OpenComponent<MudPaper>(35);
                                header.AddAttribute(36, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1 invoice-detail-paper ");
                                header.AddAttribute(37, "ChildContent", (RenderFragment)(fields =>
                                {
                                    fields.OpenComponent<MudHidden>(38);
                                    fields.AddAttribute(39, "Value", salesDTO.Id);
                                    fields.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<long>(this, value => salesDTO.Id = value));
                                    fields.CloseComponent();

                                    // Shows DCode read-only, so the code cannot be edited from
                                    // this page.
                                    fields.OpenComponent<MudTextField<string>>(42);
                                    fields.AddAttribute(43, "Margin", Margin.Dense);
                                    fields.AddAttribute(44, "Style", "width:250px;");
                                    fields.AddAttribute(45, "Variant", Variant.Outlined);
                                    fields.AddAttribute(46, "Adornment", Adornment.End);
                                    fields.AddAttribute(47, "Label", "Purchase No");
                                    fields.AddAttribute(48, "Value", salesDTO.DCode);
                                    fields.AddAttribute(49, "ReadOnly", true);
                                    fields.CloseComponent();

                                    // Vendor picker. MaxItems null lifts the result cap, so every
                                    // match from CustomerSearch is listed. Picking a vendor goes
                                    // through CustomerHasChanged, which keeps Vendor and VendorId
                                    // in step; the clear button runs ClearCustomerHasChanged
                                    // instead.
                                    fields.OpenComponent<MudAutocomplete<Vendor>>(51);
                                    fields.AddAttribute(52, "MaxItems", (int?)null);
                                    fields.AddAttribute(53, "Dense", true);
                                    fields.AddAttribute(54, "Variant", Variant.Outlined);
                                    fields.AddAttribute(55, "Adornment", Adornment.End);
                                    fields.AddAttribute(56, "AnchorOrigin", Origin.BottomCenter);
                                    fields.AddAttribute(57, "Margin", Margin.Dense);
                                    fields.AddAttribute(58, "Label", "Vendor(s)");
                                    fields.AddAttribute(59, "Value", salesDTO.Vendor);
                                    fields.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<Vendor>(this, CustomerHasChanged));
                                    fields.AddAttribute(61, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Vendor>>>(CustomerSearch));
                                    // Displays 'Name (Phone)', and a null vendor maps to null
                                    // text. If PhoneNumber is null, concatenation contributes
                                    // nothing, so the placeholder set on clear would read
                                    // '-SELECT- ()'.
                                    fields.AddAttribute(62, "ToStringFunc", new Func<Vendor, string>(e => e == null ? null : e.Name + " (" + e.PhoneNumber + ")"));
                                    fields.AddAttribute(63, "Strict", false);
                                    fields.AddAttribute(64, "Clearable", true);
                                    fields.AddAttribute(65, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearCustomerHasChanged));
                                    fields.CloseComponent();

                                    // Shows validation errors recorded against salesDTO.VendorId,
                                    // in red beside the vendor picker.
                                    fields.OpenComponent<ValidationMessage<long?>>(67);
                                    fields.AddAttribute(68, "For", (System.Linq.Expressions.Expression<Func<long?>>)(() => salesDTO.VendorId));
                                    fields.AddAttribute(69, "style", "color:red");
                                    fields.CloseComponent();

                                    // Invoice date picker. Editable lets the user type a date in
                                    // dd/MM/yyyy form as well as pick one, and each change writes
                                    // straight into salesDTO.InvoiceDate. The due date picker
                                    // below works the same way on DueDate.
                                    fields.OpenComponent<MudDatePicker>(71);
                                    fields.AddAttribute(72, "Style", "width:200px;");
                                    fields.AddAttribute(73, "PickerVariant", PickerVariant.Dialog);
                                    fields.AddAttribute(74, "Margin", Margin.Dense);
                                    fields.AddAttribute(75, "Variant", Variant.Outlined);
                                    fields.AddAttribute(76, "Adornment", Adornment.End);
                                    fields.AddAttribute(77, "AdornmentIcon", CalendarIcon);
                                    fields.AddAttribute(78, "Label", "Purchase Date");
                                    fields.AddAttribute(79, "Editable", true);
                                    fields.AddAttribute(80, "DateFormat", "dd/MM/yyyy");
                                    fields.AddAttribute(81, "Color", Color.Warning);
                                    fields.AddAttribute(82, "Date", salesDTO.InvoiceDate);
                                    fields.AddAttribute(83, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => salesDTO.InvoiceDate = value));
                                    fields.CloseComponent();

                                    fields.OpenComponent<MudDatePicker>(85);
                                    fields.AddAttribute(86, "Style", "width:200px;");
                                    fields.AddAttribute(87, "PickerVariant", PickerVariant.Dialog);
                                    fields.AddAttribute(88, "Margin", Margin.Dense);
                                    fields.AddAttribute(89, "Variant", Variant.Outlined);
                                    fields.AddAttribute(90, "Adornment", Adornment.End);
                                    fields.AddAttribute(91, "AdornmentIcon", CalendarIcon);
                                    fields.AddAttribute(92, "Label", "Due Date");
                                    fields.AddAttribute(93, "Editable", true);
                                    fields.AddAttribute(94, "DateFormat", "dd/MM/yyyy");
                                    fields.AddAttribute(95, "Color", Color.Warning);
                                    fields.AddAttribute(96, "Date", salesDTO.DueDate);
                                    fields.AddAttribute(97, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => salesDTO.DueDate = value));
                                    fields.CloseComponent();

                                    // Free-text reference, written straight into
                                    // salesDTO.Reference on every change.
                                    fields.OpenComponent<MudTextField<string>>(99);
                                    fields.AddAttribute(100, "Margin", Margin.Dense);
                                    fields.AddAttribute(101, "Variant", Variant.Outlined);
                                    fields.AddAttribute(102, "Adornment", Adornment.End);
                                    fields.AddAttribute(103, "Label", "Reference");
                                    fields.AddAttribute(104, "Placeholder", "PO Number / Reference No");
                                    fields.AddAttribute(105, "Value", salesDTO.Reference);
                                    fields.AddAttribute(106, "ValueChanged", EventCallback.Factory.Create<string>(this, value => salesDTO.Reference = value));
                                    fields.CloseComponent();
                                }));
                                header.CloseComponent();
                            }));
                            item.CloseComponent();

                            item.OpenComponent<MudItem>(108);
                            item.AddAttribute(109, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1 invoice-detail-paper");
                            item.AddAttribute(110, "xs", 12);
                            item.AddAttribute(111, "sm", 12);
                            item.AddAttribute(112, "md", 12);
                            item.AddAttribute(113, "ChildContent", (RenderFragment)(picker =>
                            {
                                picker.OpenComponent<MudPaper>(114);
                                picker.AddAttribute(115, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1 invoice-detail-paper");
                                picker.AddAttribute(116, "ChildContent", (RenderFragment)(fields =>
                                {
                                    // Category filter. Choosing a category narrows the item picker
                                    // through ItemCategoryHasChanged. The ToStringFunc maps null
                                    // to an empty string, so a cleared picker shows no text.
                                    fields.OpenComponent<MudAutocomplete<ItemCategory>>(117);
                                    fields.AddAttribute(118, "MaxItems", (int?)null);
                                    fields.AddAttribute(119, "Variant", Variant.Outlined);
                                    fields.AddAttribute(120, "Adornment", Adornment.End);
                                    fields.AddAttribute(121, "AnchorOrigin", Origin.BottomCenter);
                                    fields.AddAttribute(122, "Margin", Margin.Dense);
                                    fields.AddAttribute(123, "Label", "Category");
                                    fields.AddAttribute(124, "Value", SelectedItemCategory);
                                    fields.AddAttribute(125, "ValueChanged", EventCallback.Factory.Create<ItemCategory>(this, ItemCategoryHasChanged));
                                    fields.AddAttribute(126, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemCategory>>>(ItemCategorySearch));
                                    fields.AddAttribute(127, "ToStringFunc", new Func<ItemCategory, string>(e => e?.CategoryName ?? ""));
                                    fields.AddAttribute(128, "Strict", false);
                                    fields.AddAttribute(129, "Clearable", true);
                                    fields.AddAttribute(130, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemCategoryHasChanged));
                                    fields.CloseComponent();

                                    // Item picker fed by ItemSearch over tempItemDetails. The
                                    // display text appends the category name in parentheses, which
                                    // is blank when the item has no category.
                                    fields.OpenComponent<MudAutocomplete<ItemDetails>>(132);
                                    fields.AddAttribute(133, "MaxItems", (int?)null);
                                    fields.AddAttribute(134, "Variant", Variant.Outlined);
                                    fields.AddAttribute(135, "Adornment", Adornment.End);
                                    fields.AddAttribute(136, "AnchorOrigin", Origin.BottomCenter);
                                    fields.AddAttribute(137, "Margin", Margin.Dense);
                                    fields.AddAttribute(138, "Label", "Product/Service");
                                    fields.AddAttribute(139, "Value", SelectedItemDetail);
                                    fields.AddAttribute(140, "ValueChanged", EventCallback.Factory.Create<ItemDetails>(this, ItemHasChanged));
                                    fields.AddAttribute(141, "v", true);
                                    fields.AddAttribute(142, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemDetails>>>(ItemSearch));
                                    fields.AddAttribute(143, "ToStringFunc", new Func<ItemDetails, string>(e => e == null ? null : e.ItemName + "-(" + e.ItemCategory?.CategoryName + ")"));
                                    fields.AddAttribute(144, "Strict", false);
                                    fields.AddAttribute(145, "Clearable", true);
                                    fields.AddAttribute(146, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearItemHasChanged));
                                    fields.CloseComponent();

                                    // Quantity for the next row. Spin buttons are hidden, and the
                                    // value is only stored here until AddItem uses it.
                                    fields.OpenComponent<MudNumericField<decimal>>(148);
                                    fields.AddAttribute(149, "Style", "width:150px;");
                                    fields.AddAttribute(150, "HideSpinButtons", true);
                                    fields.AddAttribute(151, "Variant", Variant.Outlined);
                                    fields.AddAttribute(152, "Adornment", Adornment.End);
                                    fields.AddAttribute(153, "Label", "Qty");
                                    fields.AddAttribute(154, "Margin", Margin.Dense);
                                    fields.AddAttribute(155, "Value", Qty);
                                    fields.AddAttribute(156, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Qty = value));
                                    fields.CloseComponent();

                                    // Appends the chosen item and quantity as a new row through
                                    // AddItem.
                                    fields.OpenComponent<MudButton>(158);
                                    fields.AddAttribute(159, "Variant", Variant.Filled);
                                    fields.AddAttribute(160, "Color", Color.Primary);
                                    fields.AddAttribute(161, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                                    fields.AddAttribute(162, "Size", Size.Small);
                                    fields.AddAttribute(163, "ChildContent", (RenderFragment)(button => button.AddContent(164, "+ Add Item")));
                                    fields.CloseComponent();
                                }));
                                picker.CloseComponent();
                            }));
                            item.CloseComponent();

                            item.OpenComponent<MudItem>(166);
                            item.AddAttribute(167, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1 invoice-detail-paper");
                            item.AddAttribute(168, "xs", 12);
                            item.AddAttribute(169, "sm", 12);
                            item.AddAttribute(170, "md", 12);
                            item.AddAttribute(171, "ChildContent", (RenderFragment)(items =>
                            {
                                // Renders and edits the line rows. OnChange is wired to
                                // EventCallBackFromPartialView, so the totals block is recomputed
                                // whenever the partial view raises it.
                                items.OpenComponent<PRPartialViewItems>(172);
                                items.AddAttribute(173, "LoadDatas", SalesItemDTOs);
                                items.AddAttribute(174, "OnChange", EventCallback.Factory.Create(this, EventCallBackFromPartialView));
                                items.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Second grid, split into three thirds: pickers for note, terms and signature,
                    // an empty spacer, and the totals.
                    form.OpenComponent<MudGrid>(176);
                    form.AddAttribute(177, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(178);
                        grid.AddAttribute(179, "xs", 12);
                        grid.AddAttribute(180, "sm", 4);
                        grid.AddAttribute(181, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudPaper>(182);
                            item.AddAttribute(183, "Elevation", 1);
                            item.AddAttribute(184, "Class", "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1");
                            item.AddAttribute(185, "Style", "margin-right: -15px;  margin-bottom: 10px;margin-left: 8px;");
                            item.AddAttribute(186, "ChildContent", (RenderFragment)(fields =>
                            {
                                // The note, terms and signature pickers bind whole objects onto
                                // salesDTO.Notes, TermsAndConditions and Signatures. Their search
                                // lists were loaded, and for notes and terms filtered by type,
                                // during initialization.
                                fields.OpenComponent<MudAutocomplete<Notes>>(187);
                                fields.AddAttribute(188, "MaxItems", (int?)null);
                                fields.AddAttribute(189, "Dense", true);
                                fields.AddAttribute(190, "Margin", Margin.Dense);
                                fields.AddAttribute(191, "Clearable", true);
                                fields.AddAttribute(192, "Class", "input-box-style");
                                fields.AddAttribute(193, "Variant", Variant.Outlined);
                                fields.AddAttribute(194, "Label", "Note");
                                fields.AddAttribute(195, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Notes>>>(SearchNotes));
                                fields.AddAttribute(196, "ToStringFunc", new Func<Notes, string>(e => e?.Note ?? ""));
                                fields.AddAttribute(197, "Strict", false);
                                fields.AddAttribute(198, "Lines", 3);
                                fields.AddAttribute(199, "Value", salesDTO.Notes);
                                fields.AddAttribute(200, "ValueChanged", EventCallback.Factory.Create<Notes>(this, value => salesDTO.Notes = value));
                                fields.CloseComponent();

                                fields.OpenComponent<MudAutocomplete<TermsAndConditions>>(202);
                                fields.AddAttribute(203, "MaxItems", (int?)null);
                                fields.AddAttribute(204, "Dense", true);
                                fields.AddAttribute(205, "Margin", Margin.Dense);
                                fields.AddAttribute(206, "Clearable", true);
                                fields.AddAttribute(207, "Class", "input-box-style");
                                fields.AddAttribute(208, "Variant", Variant.Outlined);
                                fields.AddAttribute(209, "Label", "Terms and conditions");
                                fields.AddAttribute(210, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<TermsAndConditions>>>(SearchTerms));
                                fields.AddAttribute(211, "ToStringFunc", new Func<TermsAndConditions, string>(e => e?.Description ?? ""));
                                fields.AddAttribute(212, "Strict", false);
                                fields.AddAttribute(213, "Lines", 3);
                                fields.AddAttribute(214, "Value", salesDTO.TermsAndConditions);
                                fields.AddAttribute(215, "ValueChanged", EventCallback.Factory.Create<TermsAndConditions>(this, value => salesDTO.TermsAndConditions = value));
                                fields.CloseComponent();

                                fields.OpenComponent<MudAutocomplete<Signatures>>(217);
                                fields.AddAttribute(218, "MaxItems", (int?)null);
                                fields.AddAttribute(219, "Dense", true);
                                fields.AddAttribute(220, "Margin", Margin.Dense);
                                fields.AddAttribute(221, "Clearable", true);
                                fields.AddAttribute(222, "Class", "input-box-style");
                                fields.AddAttribute(223, "Variant", Variant.Outlined);
                                fields.AddAttribute(224, "Label", "Signature");
                                fields.AddAttribute(225, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Signatures>>>(SearchSignatures));
                                fields.AddAttribute(226, "ToStringFunc", new Func<Signatures, string>(e => e?.Signature ?? ""));
                                fields.AddAttribute(227, "Strict", false);
                                fields.AddAttribute(228, "Value", salesDTO.Signatures);
                                fields.AddAttribute(229, "ValueChanged", EventCallback.Factory.Create<Signatures>(this, value => salesDTO.Signatures = value));
                                fields.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        // Empty spacer column that keeps the totals in the right third of the row.
                        grid.OpenComponent<MudItem>(231);
                        grid.AddAttribute(232, "xs", 12);
                        grid.AddAttribute(233, "sm", 4);
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(235);
                        grid.AddAttribute(236, "xs", 12);
                        grid.AddAttribute(237, "sm", 4);
                        grid.AddAttribute(238, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudPaper>(239);
                            item.AddAttribute(240, "Elevation", 1);
                            item.AddAttribute(241, "Class", "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1");
                            item.AddAttribute(242, "Style", "margin-right: 8px;  margin-bottom: 10px;margin-left: -22px;");
                            item.AddAttribute(243, "ChildContent", (RenderFragment)(totals =>
                            {
                                // Round-off toggle. ValueChanged stores the flag on
                                // salesDTO.IsRoundOff, and the onclick handler recomputes the
                                // totals so the round-off line can follow the switch.
                                totals.OpenComponent<MudSwitch<bool>>(244);
                                totals.AddAttribute(245, "Style", "font-size:12px;");
                                totals.AddAttribute(246, "Size", Size.Small);
                                totals.AddAttribute(247, "Color", Color.Success);
                                totals.AddAttribute(248, "Label", "Round Off:");
                                totals.AddAttribute(249, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EventCallBackFromPartialView));
                                totals.AddAttribute(250, "ThumbIconColor", Color.Success);
                                totals.AddAttribute(251, "UncheckedColor", Color.Error);
                                totals.AddAttribute(252, "Value", salesDTO.IsRoundOff);
                                totals.AddAttribute(253, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => salesDTO.IsRoundOff = value));
                                totals.CloseComponent();

                                totals.OpenComponent<MudGrid>(255);
                                totals.AddAttribute(256, "ChildContent", (RenderFragment)(rows =>
                                {
                                    rows.OpenComponent<MudItem>(257);
                                    rows.AddAttribute(258, "xs", 12);
                                    rows.AddAttribute(259, "sm", 6);
                                    rows.AddAttribute(260, "Align", "Left");
                                    rows.AddAttribute(261, "ChildContent", (RenderFragment)(labels =>
                                    {
                                        // Left-column labels. Their order must match the value
                                        // column on the right: taxable, tax, round off, total (in
                                        // bold) and discount.
                                        labels.AddMarkupContent(262, "\r\n                            Taxable Amount:<br>\r\n                            Tax Amount:<br>\r\n                            Round Off :<br>\r\n                            ");
                                        labels.OpenComponent<MudText>(263);
                                        labels.AddAttribute(264, "Class", "mud-td-column-bold");
                                        labels.AddAttribute(265, "ChildContent", (RenderFragment)(text => text.AddContent(266, "Total Amount:")));
                                        labels.CloseComponent();
                                        labels.AddMarkupContent(267, "<br>\r\n                            Total Discount:\r\n                        ");
                                    }));
                                    rows.CloseComponent();

                                    rows.OpenComponent<MudItem>(269);
                                    rows.AddAttribute(270, "xs", 12);
                                    rows.AddAttribute(271, "sm", 6);
                                    rows.AddAttribute(272, "Align", "Right");
                                    rows.AddAttribute(273, "ChildContent", (RenderFragment)(values =>
                                    {
                                        // Values are written as raw decimals after a rupee sign,
                                        // in the same order as the labels. RoudOffAmount holds the
                                        // negated adjustment, so a total lowered by 0.40 shows
                                        // -0.40 here.
                                        values.AddMarkupContent(274, "\r\n                            ₹&nbsp;");
                                        values.AddContent(275, salesDTO.TaxableAmount);
                                        values.AddMarkupContent(276, "<br>\r\n                            ₹&nbsp;");
                                        values.AddContent(277, salesDTO.TotalTax);
                                        values.AddMarkupContent(278, "<br>\r\n                            ₹&nbsp;");
                                        values.AddContent(279, salesDTO.RoudOffAmount);
                                        values.AddMarkupContent(280, "<br>\r\n                            ");
                                        values.OpenComponent<MudText>(281);
                                        values.AddAttribute(282, "Class", "mud-td-column-bold");
                                        values.AddAttribute(283, "ChildContent", (RenderFragment)(text =>
                                        {
                                            text.AddMarkupContent(284, "\r\n                                ₹&nbsp;");
                                            text.AddContent(285, salesDTO.TotalAmount);
                                        }));
                                        values.CloseComponent();
                                        values.AddMarkupContent(286, " <br>\r\n                            ₹&nbsp;");
                                        values.AddContent(287, salesDTO.TotalDiscount);
                                    }));
                                    rows.CloseComponent();
                                }));
                                totals.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Footer bar with the save buttons. Each button calls Submit directly through
                    // OnClick rather than submitting the form.
                    form.OpenComponent<MudPaper>(288);
                    form.AddAttribute(289, "Class", "fixed-footer");
                    form.AddAttribute(290, "Elevation", 4);
                    form.AddAttribute(291, "ChildContent", (RenderFragment)(footer =>
                    {
                        // A return already saved as an invoice loses the draft option, leaving
                        // only the two invoice-producing buttons. The lambdas pass 1, 2 or 3 to
                        // Submit to pick the mode.
                        if (!salesDTO.IsInvoice)
                        {
                            footer.OpenComponent<MudButton>(292);
                            footer.AddAttribute(293, "Variant", Variant.Outlined);
                            footer.AddAttribute(294, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(1)));
                            footer.AddAttribute(295, "Color", Color.Primary);
                            footer.AddAttribute(296, "ChildContent", (RenderFragment)(button => button.AddContent(297, "Save as Draft")));
                            footer.CloseComponent();
                        }
                        footer.OpenComponent<MudButton>(298);
                        footer.AddAttribute(299, "Variant", Variant.Outlined);
                        footer.AddAttribute(300, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(2)));
                        footer.AddAttribute(301, "Color", Color.Primary);
                        footer.AddAttribute(302, "ChildContent", (RenderFragment)(button => button.AddContent(303, "Save and Print")));
                        footer.CloseComponent();

                        footer.OpenComponent<MudButton>(305);
                        footer.AddAttribute(306, "Variant", Variant.Filled);
                        footer.AddAttribute(307, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(3)));
                        footer.AddAttribute(308, "Color", Color.Primary);
                        footer.AddAttribute(309, "ChildContent", (RenderFragment)(button => button.AddContent(310, "Save")));
                        footer.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();

            // Page-level spinner bound to the same isVisible flag as the inner overlay.
            builder.OpenComponent<MudOverlay>(312);
            builder.AddAttribute(313, "Visible", isVisible);
            builder.AddAttribute(314, "DarkBackground", true);
            builder.AddAttribute(315, "Absolute", true);
            builder.AddAttribute(316, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenComponent<MudProgressCircular>(317);
                overlay.AddAttribute(318, "Color", Color.Secondary);
                overlay.AddAttribute(319, "Indeterminate", true);
                overlay.CloseComponent();
            }));
            builder.CloseComponent();

            // Inline styles for the page. The .fixed-footer rule pins the button bar near the
            // bottom of the viewport, and .invoice-detail-paper rounds the section corners.
            builder.AddMarkupContent(321, "<style>\r\n    .mud-input-label {\r\n        /*   background-color:transparent;\r\n                                                                                            margin-top: -13px;\r\n                                                                                            font-size: 18px;\r\n                                                                                            font-weight: bold; */\r\n    }\r\n\r\n    .invoice-detail-paper {\r\n        /*  background-color: #e9f2fe; */\r\n        border-radius: 10px;\r\n    }\r\n\r\n    .invoice-header {\r\n        display: flex;\r\n        justify-content: space-between;\r\n        align-items: center;\r\n        margin-bottom: 1rem;\r\n    }\r\n\r\n    .invoice-section {\r\n        margin-bottom: 2rem;\r\n    }\r\n\r\n    .fixed-footer {\r\n        position: fixed;\r\n        bottom: 10px;\r\n        padding: 8px;\r\n        display: flex;\r\n        justify-content: end;\r\n        background-color: #f0090921;\r\n    }\r\n\r\n</style>");
        }

        /// <summary>
        /// Loads the record and all lookup lists one after another. The first await yields, letting
        /// Blazor render the default salesDTO with the overlay shown. Any exception stops the
        /// remaining loads, hides the overlay and shows the message in a snackbar. Lists not loaded
        /// by then keep their empty initial values.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                isVisible = true;
                // The interpolated string contains a literal {id} because the braces are doubled,
                // and Replace then substitutes the route value, so id '42' gives
                // 'api/PurchaseReturn/GetAsync/42'. A null result makes the next line throw, which
                // the catch block reports.
                var res = await httpContext.GetItem<PurhcaseReturnDTO>($"api/PurchaseReturn/GetAsync/{{id}}".Replace("{id}", id));
                this.salesDTO = res;

                // Rows are taken from the fetched record and become the working list for the
                // partial view and the totals.
                SalesItemDTOs = res.PurhcaseReturnItemDTOs;

                customerDetails = await httpContext.GetListItems<Vendor>($"api/Vendor/GetListAsync");

                ItemCategories = await httpContext.GetListItems<ItemCategory>($"api/ItemCategory/GetListAsync");
                // Adds the 'All' pseudo category with Id 0. ItemCategoryHasChanged treats Id 0 as
                // no filter.
                ItemCategories.Add(new ItemCategory { Id = 0, BranchId = 0, CategoryName = "All", CompanyId = 0, CreatedAt = DateTime.Now, CreatedBy = 0, Description = "", IsActive = true, IsDeleted = false });

                // Sorting by Id puts 'All' first when real ids are positive: ids 3 and 1 plus the
                // new 0 become 0, 1, 3. The blank-text search later re-sorts by name instead.
                ItemCategories = ItemCategories.OrderBy(x => x.Id).ToList();

                ItemDetails = await httpContext.GetListItems<ItemDetails>($"api/ItemDetails/GetListAsync");
                // Starts with no category filter. Both fields reference the same list until a
                // category change gives tempItemDetails a new list.
                tempItemDetails = ItemDetails;

                banks = await httpContext.GetListItems<BankDetails>($"api/BankDetails/GetListAsync");
                if (banks != null)
                {
                    // SortedBanks keeps the non-Cash accounts, ordered by AccountNo. It stays
                    // unset when the bank list comes back null.
                    SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
                }
                // Defaults the selected bank to the entry named exactly 'Cash', or to null when
                // there is none.
                SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");

                Notes = await httpContext.GetListItems<Notes>($"api/Notes/GetListAsync");
                // Only entries whose Type is exactly 'Purchase Return' are offered. The comparison
                // is case-sensitive, and the terms list below is filtered the same way.
                Notes = Notes.Where(x => x.Type == "Purchase Return").ToList();

                TermsAndConditions = await httpContext.GetListItems<TermsAndConditions>($"api/TermsAndConditions/GetListAsync");
                TermsAndConditions = TermsAndConditions.Where(x => x.Type == "Purchase Return").ToList();

                // Signatures are kept unfiltered.
                Signatures = await httpContext.GetListItems<Signatures>($"api/Signatures/GetListAsync");
                // Recomputes the totals from the loaded rows, so the summary reflects the rows
                // rather than the totals stored with the record.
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
        /// Saves the return in one of three modes chosen by the footer button: 1 is a draft, 2 an
        /// invoice that is also printed, and 3 an invoice without printing. Any other value leaves
        /// the flags as they were. The rows are copied onto the DTO just before posting, because
        /// edits accumulate only in SalesItemDTOs.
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
            this.salesDTO.PurhcaseReturnItemDTOs = SalesItemDTOs;


            // Posts the whole DTO, header and rows, to the update endpoint. The print branch below
            // runs only after this call completes.
            await httpContext.PostItem(salesDTO, $"api/PurchaseReturn/UpdateAsync");

            // Printing fetches and opens the report before navigating, and ReportAsync clears the
            // overlay itself. The other branch clears the overlay here before leaving for the
            // index page.
            if (salesDTO.IsPrint)
            {
                await ReportAsync(salesDTO);
                NavigationHelper.NavigateTo("/purchase/purchasereturn/index", false, false);
            }
            else
            {
                isVisible = false;
                StateHasChanged();
                NavigationHelper.NavigateTo("/purchase/purchasereturn/index", false, false);
            }
        }

        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// Requests the generated report file for the return's Id and encodes its bytes as Base64.
        /// It then passes the file name and that text to the JavaScript function jsOpenIntoNewTab.
        /// The overlay stays up for the duration of both calls.
        /// </summary>
        public async Task ReportAsync(PurhcaseReturnDTO e)
        {
            isVisible = true;
            var res = await httpContext.GetItem<HttpFileDTO>($"api/PurchaseReturn/ReportAsync/{{id}}".Replace("{id}", e.Id.ToString()));
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", res.FileName, Convert.ToBase64String(res.FileData));
            isVisible = false;
            StateHasChanged();
        }
        private async void OnValidSubmit(EditContext context)
        {
        }

        /// <summary>
        /// Bound to clicks anywhere in the form, so the totals refresh after edits that raise no
        /// event of their own.
        /// </summary>
        public void FormClick()
        {
            EventCallBackFromPartialView();
        }
        /// <summary>
        /// Keeps the vendor object and its id together. A null vendor sets VendorId to 0.
        /// </summary>
        private async Task CustomerHasChanged(Vendor customerDetail)
        {
            salesDTO.Vendor = customerDetail;
            salesDTO.VendorId = customerDetail?.Id ?? 0;
        }

        /// <summary>
        /// Filters vendors in memory by name or phone number, case-insensitively, and sorts the
        /// matches by name. Blank input lists every vendor by name. Vendors need a non-null Name
        /// and PhoneNumber, since Contains is called on both.
        /// </summary>
        private async Task<IEnumerable<Vendor>> CustomerSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return customerDetails.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase) || x.PhoneNumber.Contains(value, StringComparison.InvariantCultureIgnoreCase)).OrderBy(x => x.Name).ToList();
            }
            else
            {
                return customerDetails.OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// Replaces the vendor with a placeholder object that has Id 0 and the name '-SELECT-', and
        /// resets VendorId to 0, rather than leaving the vendor null.
        /// </summary>
        private async Task ClearCustomerHasChanged()
        {
            isVisible = true;
            StateHasChanged();
            salesDTO.VendorId = 0;
            salesDTO.Vendor = new Vendor { Id = 0, Name = "-SELECT-" };
            isVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Switching category always clears the chosen item, because that item might not belong to
        /// the new subset. A category with Id above 0 keeps only items whose ItemCategory.Id
        /// matches. Null or the Id 0 'All' entry restores a copy of the full list. Items need a
        /// non-null ItemCategory when a filter applies.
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
        /// Matches category names case-insensitively and keeps list order. Blank input returns
        /// every category sorted by name, so 'All' appears in its alphabetical position.
        /// </summary>
        private async Task<IEnumerable<ItemCategory>> ItemCategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return ItemCategories.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            else
            {
                return ItemCategories.OrderBy(x => x.CategoryName).ToList();
            }
        }

        /// <summary>
        /// Selects the Id 0 'All' entry added during initialization, instead of leaving the picker
        /// empty.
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
        /// Only records the selection. No price or tax work happens until AddItem runs.
        /// </summary>
        private async Task ItemHasChanged(ItemDetails itemCategory)
        {

            SelectedItemDetail = itemCategory;

        }

        /// <summary>
        /// Searches only tempItemDetails, so results stay within the chosen category. Matches keep
        /// list order, and blank input is sorted by item name.
        /// </summary>
        private async Task<IEnumerable<ItemDetails>> ItemSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return tempItemDetails.Where(x => x.ItemName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            else
            {
                return tempItemDetails.OrderBy(x => x.ItemName).ToList();
            }
        }

        private async Task ClearItemHasChanged()
        {
        }
        /// <summary>
        /// Builds one row from the selected item and quantity. With no item selected nothing
        /// happens, while an item with Id 0 or a quantity of 0 or less gives the error snackbar
        /// instead. Amounts come from TaxCalculation.TaxCalculate, using the item's purchase price,
        /// whether that price includes tax, its GST rate and the quantity.
        /// </summary>
        private async void AddItem()
        {
            if (SelectedItemDetail != null)
            {
                if (SelectedItemDetail.Id > 0 && Qty > 0)
                {
                    var taxs = SelectedItemDetail.Taxs;
                    var x = TaxCalculation.TaxCalculate(new TaxAmountInput
                    {

                        IsInclude = SelectedItemDetail.IsPurchasePriceWithTax,
                        BaseAmount = SelectedItemDetail.PurchasePrice,
                        GST = taxs.GST,
                        Qty = Qty,
                    });
                    // Fields are mapped from the calculation result: NetAmount is its TotalAmount,
                    // Total adds TaxAmount on top, and AmountWithTax holds the sum of the CGST and
                    // SGST parts. The row is linked to the header through salesDTO.Id and also
                    // stores the raw price, inclusion flag and GST rate. Adding the same item
                    // twice gives two separate rows.
                    SalesItemDTOs.Add(new PurhcaseReturnItemDTO
                    {
                        TaxId = SelectedItemDetail.TaxId,
                        ItemId = SelectedItemDetail.Id,
                        PurchaseReturnDetailId = salesDTO.Id,
                        ItemName = SelectedItemDetail.ItemName,
                        Quantity = Qty,
                        Amount = x.BaseAmount,
                        AmountWithTax = x.CGST + x.SGST,
                        DiscountTotalAmount = 0,
                        Total = x.TotalAmount + x.TaxAmount,
                        NetAmount = x.TotalAmount,
                        TaxAmount = x.TaxAmount,
                        BaseAmount = SelectedItemDetail.PurchasePrice,
                        IsInclude = SelectedItemDetail.IsPurchasePriceWithTax,
                        GST = taxs.GST,
                    });

                    // Refreshes the summary so the new row is counted straight away.
                    EventCallBackFromPartialView();
                }
                else
                {
                    snackbar.Add($"Item and Qty mandatory", Severity.Error);
                }
            }
        }

        /// <summary>
        /// Non-Cash accounts ordered by AccountNo, filled once during initialization.
        /// </summary>
        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        private BankDetails SelectedItemBank { get; set; }
        /// <summary>
        /// Offers bank accounts by payment mode. With empty input, a mode other than 'Cash' lists
        /// the non-Cash accounts, and 'Cash' lists the entries named 'Cash'. Typed text matches
        /// account numbers of non-Cash accounts only, case-insensitively.
        /// </summary>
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
        /// Derives the summary from SalesItemDTOs. The taxable amount is the sum of row NetAmount
        /// and the tax is the sum of row TaxAmount. RoundOffCalculation returns an adjustment for
        /// their sum, which is subtracted from the total. For example, 100.00 taxable and 18.40 tax
        /// give 118.40; if the helper returned 0.40, the total would be 118.00 and RoudOffAmount
        /// -0.40. An empty row list gives zero for both sums.
        /// </summary>
        public void EventCallBackFromPartialView()
        {
            salesDTO.TaxableAmount = SalesItemDTOs.Sum(x => x.NetAmount);
            salesDTO.TotalTax = SalesItemDTOs.Sum(x => x.TaxAmount);
            decimal roundOffAmount = RoundOffCalculation.RoundOffCalculate(new RoundOffInput
            {
                IsRoundOff = salesDTO.IsRoundOff,
                Value = salesDTO.TaxableAmount + salesDTO.TotalTax
            }).RoundOffAmount;
            salesDTO.TotalAmount = salesDTO.TaxableAmount + salesDTO.TotalTax - roundOffAmount;
            salesDTO.RoudOffAmount = -roundOffAmount;
            salesDTO.TotalDiscount = salesDTO.TotalDiscount;
        }
        private IOrderedEnumerable<Notes> SortedNotes { get; set; }
        /// <summary>
        /// Case-insensitive substring match on the note text, in list order, or all notes sorted by
        /// text when the input is blank. The terms and signature searches below follow the same
        /// pattern.
        /// </summary>
        private async Task<IEnumerable<Notes>> SearchNotes(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Notes.Where(x => x.Note.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            else
            {
                return Notes.OrderBy(x => x.Note).ToList();
            }
        }

        private IOrderedEnumerable<TermsAndConditions> SortedTerms { get; set; }
        /// <summary>
        /// Matches on Description, the same field the terms picker displays.
        /// </summary>
        private async Task<IEnumerable<TermsAndConditions>> SearchTerms(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return TermsAndConditions.Where(x => x.Description.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            else
            {
                return TermsAndConditions.OrderBy(x => x.Description).ToList();
            }
        }

        private IOrderedEnumerable<Signatures> SortedSignatures { get; set; }
        /// <summary>
        /// Matches on the Signature text. This list was not filtered by type during loading.
        /// </summary>
        private async Task<IEnumerable<Signatures>> SearchSignatures(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return Signatures.Where(x => x.Signature.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            else
            {
                return Signatures.OrderBy(x => x.Signature).ToList();
            }
        }
    }
}
