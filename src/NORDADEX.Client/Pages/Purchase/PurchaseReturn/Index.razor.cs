/*
 * Shows the purchase returns fetched from the API in a searchable, paged grid. Each row can be
 * edited on another page, deleted after a confirmation dialog, or printed as a report that
 * JavaScript opens in a new tab. Invoiced rows that are still pending or partly paid can also take
 * a payment through a right-hand drawer that hosts AddPRPayment. OnInitializedAsync loads the
 * settings and then the list while a dark overlay is shown. Rendering is driven by shared fields:
 * Elements and _searchString feed the grid, openv3, MaterialDto, anchorv3, width and height drive
 * the drawer, and isVisible drives the overlay.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using System.Collections;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Purchase.PurchaseReturn
{
    /// <summary>
    /// Only users who pass authorization reach this page at the route below. The Add and edit
    /// buttons move to the sibling addorupdate route.
    /// </summary>
    [Authorize]
    [Route("/purchase/purchasereturn/index")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// The JavaScript runtime is used only by ReportAsync, which calls the jsOpenIntoNewTab
        /// function.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }
        /// <summary>
        /// CreateSalesAsync and UpdateSalesAsync use this to leave the page for the add or edit
        /// form.
        /// </summary>
        [Inject] Microsoft.AspNetCore.Components.NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Shows the success toast after a delete.
        /// </summary>
        [Inject] ISnackbar snackbar { get; set; }
        /// <summary>
        /// Wrapper for every API call on this page: GetItem for settings and reports, GetListItems
        /// for the grid, and DeleteItem. All of them take relative paths.
        /// </summary>
        [Inject] HttpClientBase httpContext { get; set; }
        /// <summary>
        /// Supplies the confirmation message box that DeleteAsync waits on before deleting.
        /// </summary>
        [Inject] IDialogService _dialogService { get; set; }
        private bool open;
        private bool openv2;
        /// <summary>
        /// openv3 decides whether the payment drawer is in the render tree at all. It is set by
        /// AddPayment and OpenDrawerv3, and set back through the drawer's OpenChanged callback.
        /// </summary>
        private bool openv3;
        private Anchor anchor;
        private Anchor anchorv2;
        /// <summary>
        /// anchorv3 is the side the payment drawer slides from. OpenDrawerv3 sets it before the
        /// drawer renders.
        /// </summary>
        private Anchor anchorv3;
        /// <summary>
        /// width and height get values only when OpenDrawerv3 receives Anchor.Right. Before that
        /// they are null.
        /// </summary>
        private string width;
        private string height;


        /// <summary>
        /// Breadcrumb trail passed to BlazePage. Both items link to "#", and the second item's icon
        /// is raw SVG path markup rather than a named icon constant.
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems = new()
    {
        new BreadcrumbItem("Home", "#", icon: Icons.Material.Filled.Home),
        new BreadcrumbItem("Purchase Return", "#",  icon: "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>"),
    };
        /// <summary>
        /// Starts as an empty object so the drawer never gets null before loading.
        /// OnInitializedAsync replaces it with the server's settings, which are then passed to
        /// AddPRPayment.
        /// </summary>
        public NORDADEX.Shared.DTO.SettingsViewModel settingsViewModel { get; set; } = new NORDADEX.Shared.DTO.SettingsViewModel();
        /// <summary>
        /// Rows shown in the grid. It starts as an empty list, so the grid (not the loading
        /// spinner) appears on first render. Each LoadData call replaces it with a new list.
        /// </summary>
        private IEnumerable<PurchaseReturnListDTO> Elements = new List<PurchaseReturnListDTO>();
        /// <summary>
        /// Event log that RowClicked and SelectedItemsChanged add to at index 0, so the newest
        /// entry comes first.
        /// </summary>
        private List<string> _events = new();
        /// <summary>
        /// Model handed to AddPRPayment in the drawer. AddPayment builds a new one for each row
        /// whose payment button is clicked.
        /// </summary>
        private PurhcaseReturnDTO MaterialDto { get; set; }

        /// <summary>
        /// Builds three siblings in order: the payment drawer (only while openv3 is true), the
        /// BlazePage holding the grid, and the loading overlay. The integer passed with each call
        /// is a fixed sequence number that Blazor uses to match elements between renders. Each one
        /// must stay unique and unchanged at its position, or diffing will rebuild or mismatch
        /// parts of the tree.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The drawer and its AddPRPayment child exist only while openv3 is true. Closing the
            // drawer removes the whole subtree, so the payment form is created fresh with the
            // current MaterialDto each time it opens.
            if (openv3)
            {
                __builder.OpenComponent<MudBlazor.MudDrawer>(0);
                __builder.AddAttribute(1, "Style", "background-color:white");
                __builder.AddAttribute(2, "Width", width);
                __builder.AddAttribute(3, "Height", height);
                __builder.AddAttribute(4, "Anchor", anchorv3);
                __builder.AddAttribute(5, "Elevation", 1);
                __builder.AddAttribute(6, "Variant", MudBlazor.DrawerVariant.Temporary);
                __builder.AddAttribute(7, "Open", openv3);
                // When the drawer reports a new Open value, this stores it in openv3 and
                // re-renders. A close therefore sets openv3 to false and drops the drawer from the
                // tree.
                __builder.AddAttribute(8, "OpenChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => openv3 = __value, openv3)));
                __builder.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    // The payment form receives the loaded settings and the MaterialDto prepared
                    // by AddPayment for the chosen row.
                    __builder2.OpenComponent<NORDADEX.Client.Pages.Purchase.PurchaseReturn.AddPRPayment>(10);
                    __builder2.AddAttribute(11, "settingsViewModel", settingsViewModel);
                    __builder2.AddAttribute(12, "model", MaterialDto);
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
            }
            // Page shell with the title and breadcrumbs. ToArray builds a new array from
            // _breadcrumbItems on every render.
            __builder.OpenComponent<NORDADEX.Client.Components.BlazePage>(13);
            __builder.AddAttribute(14, "Title", "Purchase Return");
            __builder.AddAttribute(15, "Breadcrumbs", _breadcrumbItems.ToArray());
            __builder.AddAttribute(16, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudBlazor.MudGrid>(17);
                __builder2.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudItem>(19);
                    __builder3.AddAttribute(20, "sm", 12);
                    __builder3.AddAttribute(21, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<NORDADEX.Client.Components.BlazePanel>(22);
                        // The count covers every loaded row, not the rows the search leaves
                        // visible. With 12 returns loaded and a search that matches 3, the title
                        // still reads "(12)". A null Elements shows 0.
                        __builder4.AddAttribute(23, "Title", $"Purchase Return ({Elements?.Count() ?? 0})");
                        __builder4.AddAttribute(24, "PanelActionsSpacing", 4);
                        __builder4.AddAttribute(25, "PanelActionsTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<MudBlazor.MudInput<string>>(26);
                            // Immediate makes the input raise ValueChanged on each keystroke
                            // rather than on blur, so the grid refilters as the user types.
                            __builder5.AddAttribute(27, "Immediate", true);
                            __builder5.AddAttribute(28, "Variant", MudBlazor.Variant.Outlined);
                            __builder5.AddAttribute(29, "Placeholder", "Type to search");
                            __builder5.AddAttribute(30, "Margin", MudBlazor.Margin.Dense);
                            __builder5.AddAttribute(31, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                            __builder5.AddAttribute(32, "Value", _searchString);
                            // Stores each typed value in _searchString. The re-render that follows
                            // runs _quickFilter against the new text.
                            __builder5.AddAttribute(33, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _searchString = __value, _searchString)));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(34, "\r\n                    ");
                            __builder5.OpenComponent<NORDADEX.Client.Components.BlazeButton>(35);
                            __builder5.AddAttribute(36, "Color", MudBlazor.Color.Info);
                            __builder5.AddAttribute(37, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
                            // Add goes to the create form through CreateSalesAsync. Nothing on
                            // this page is saved.
                            __builder5.AddAttribute(38, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new Func<Task>(CreateSalesAsync)));
                            __builder5.AddAttribute(39, "Text", "Add");
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.AddAttribute(40, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            // The spinner and "Loading Data" text show only while Elements is
                            // null. Because the field starts as an empty list, that happens only
                            // if a load stores null.
                            if (Elements == null)
                            {
                                __builder5.OpenComponent<MudBlazor.MudStack>(41);
                                __builder5.AddAttribute(42, "Class", "flex mx-auto opacity-60");
                                __builder5.AddAttribute(43, "Row", true);
                                __builder5.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.AddMarkupContent(45, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>\r\n                            ");
                                    __builder6.OpenComponent<MudBlazor.MudText>(46);
                                    __builder6.AddAttribute(47, "Class", "my-auto");
                                    __builder6.AddAttribute(48, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.AddContent(49, "Loading Data");
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            else
                            {
                                // The grid filters the loaded rows in the browser with
                                // _quickFilter. Paging is handled by the pager below, and no new
                                // API call is made when the search text changes.
                                __builder5.OpenComponent<MudBlazor.MudDataGrid<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>(50);
                                __builder5.AddAttribute(51, "Elevation", 0);
                                __builder5.AddAttribute(52, "Items", Elements);
                                __builder5.AddAttribute(53, "Filterable", false);
                                // Reading _quickFilter returns a lambda that reads _searchString
                                // only when it runs, so it always filters on the current text.
                                __builder5.AddAttribute(54, "QuickFilter", _quickFilter);
                                __builder5.AddAttribute(55, "SortMode", MudBlazor.SortMode.Multiple);
                                __builder5.AddAttribute(56, "Hideable", false);
                                __builder5.AddAttribute(57, "Hover", true);
                                __builder5.AddAttribute(58, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<MudBlazor.TemplateColumn<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>(59);
                                    __builder6.AddAttribute(60, "Title", "Amount");
                                    __builder6.AddAttribute(61, "Sortable", false);
                                    __builder6.AddAttribute(62, "Filterable", false);
                                    __builder6.AddAttribute(63, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>)((MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO> context) => (__builder7) => {
                                        // A zero TotalAmount leaves the Amount cell empty,
                                        // including the Payments line. For TotalAmount 1500 and
                                        // AmountPaid 500, the cell shows "₹ 1500" with "Payments:
                                        // ₹ 500" beneath it.
                                        if (context.Item.TotalAmount != 0M)
                                        {
                                            __builder7.OpenComponent<MudBlazor.MudText>(64);
                                            __builder7.AddAttribute(65, "Style", "text-align:end");
                                            __builder7.AddAttribute(66, "Class", "mud-td-column-bold");
                                            __builder7.AddAttribute(67, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                __builder8.AddMarkupContent(68, "₹&nbsp;");
                                                __builder8.AddContent(69, context.Item.TotalAmount);
                                            }
                                            ));
                                            __builder7.CloseComponent();
                                            __builder7.AddMarkupContent(70, " \r\n                                            ");
                                            __builder7.OpenComponent<MudBlazor.MudSpacer>(71);
                                            __builder7.CloseComponent();
                                            __builder7.AddMarkupContent(72, "\r\n                                            ");
                                            __builder7.OpenElement(73, "p");
                                            __builder7.AddAttribute(74, "style", "text-align:end;font-style: italic");
                                            __builder7.AddMarkupContent(75, "Payments:&nbsp;₹&nbsp;");
                                            __builder7.AddContent(76, context.Item.AmountPaid);
                                            __builder7.CloseElement();
                                        }
                                    }));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(77, "\r\n                                ");
                                    __builder6.OpenComponent<MudBlazor.TemplateColumn<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>(78);
                                    __builder6.AddAttribute(79, "Title", "Status");
                                    __builder6.AddAttribute(80, "Sortable", false);
                                    __builder6.AddAttribute(81, "Filterable", false);
                                    __builder6.AddAttribute(82, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>)((MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO> context) => (__builder7) => {
                                        // Maps PaymentStatus to a coloured label. PartialPaid
                                        // reuses the pending CSS class with its own text, and any
                                        // other enum value leaves the cell empty.
                                        if (context.Item.PaymentStatus == NORDADEX.Shared.Enum.PaymentStatusEnum.Pending)
                                        {
                                            __builder7.AddMarkupContent(83, "<div class=\"d-inline pa-2 mud-column-status-pending\">Pending</div>");
                                        }
                                        else if (context.Item.PaymentStatus == NORDADEX.Shared.Enum.PaymentStatusEnum.Paid)
                                        {
                                            __builder7.AddMarkupContent(84, "<div class=\"d-inline pa-2 mud-column-status-paid\">Paid</div>");
                                        }
                                        else if (context.Item.PaymentStatus == NORDADEX.Shared.Enum.PaymentStatusEnum.Cancelled)
                                        {
                                            __builder7.AddMarkupContent(85, "<div class=\"d-inline pa-2 mud-column-status-cancelled\">Cancelled</div>");
                                        }
                                        else if (context.Item.PaymentStatus == NORDADEX.Shared.Enum.PaymentStatusEnum.PartialPaid)
                                        {
                                            __builder7.AddMarkupContent(86, "<div class=\"d-inline pa-2 mud-column-status-pending\">Partial Paid</div>");
                                        }
                                    }));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(87, "\r\n                                ");
                                    __builder6.OpenComponent<MudBlazor.PropertyColumn<NORDADEX.Shared.DTO.PurchaseReturnListDTO, string>>(88);
                                    // Column titled "No" whose value is read from InvoiceNo.
                                    __builder6.AddAttribute(89, "Property", (System.Linq.Expressions.Expression<Func<NORDADEX.Shared.DTO.PurchaseReturnListDTO, string>>)(x => x.InvoiceNo));
                                    __builder6.AddAttribute(90, "Title", "No");
                                    __builder6.AddAttribute(91, "Sortable", false);
                                    __builder6.AddAttribute(92, "Filterable", false);
                                    __builder6.AddAttribute(93, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.AddContent(94, "#");
                                    }));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(95, "\r\n                                ");
                                    __builder6.OpenComponent<MudBlazor.TemplateColumn<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>(96);
                                    __builder6.AddAttribute(97, "Title", "Return Date");
                                    __builder6.AddAttribute(98, "Sortable", false);
                                    __builder6.AddAttribute(99, "Filterable", false);
                                    __builder6.AddAttribute(100, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>)((MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO> context) => (__builder7) => {
                                        __builder7.OpenElement(101, "p");
                                        __builder7.AddAttribute(102, "style", "font-weight:400;font-size:14px;");
                                        // SalesDate is nullable. When it is null, both lines of
                                        // this cell are empty. The second line uses a 12-hour
                                        // clock, so 14:05 prints as "02:05 PM" under a culture
                                        // whose PM designator is "PM".
                                        __builder7.AddContent(103, context.Item.SalesDate?.ToString("dd-MM-yyyy"));
                                        __builder7.CloseElement();
                                        __builder7.AddMarkupContent(104, "\r\n                                        ");
                                        __builder7.OpenComponent<MudBlazor.MudSpacer>(105);
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(106, "\r\n                                        ");
                                        __builder7.OpenElement(107, "p");
                                        __builder7.AddAttribute(108, "style", "font-style: italic");
                                        __builder7.AddContent(109, context.Item.SalesDate?.ToString("hh:mm tt"));
                                        __builder7.CloseElement();
                                    }));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(110, " \r\n                                ");
                                    __builder6.OpenComponent<MudBlazor.TemplateColumn<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>(111);
                                    __builder6.AddAttribute(112, "Title", "Vendor/Contact Number");
                                    __builder6.AddAttribute(113, "Sortable", false);
                                    __builder6.AddAttribute(114, "Filterable", false);
                                    __builder6.AddAttribute(115, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>)((MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO> context) => (__builder7) => {
                                        __builder7.OpenElement(116, "p");
                                        __builder7.AddAttribute(117, "style", "font-weight:400;font-size:14px;");
                                        // Vendor name on top with the contact number in italics
                                        // below it. These are the same two fields shown in this
                                        // column's title.
                                        __builder7.AddContent(118, context.Item.VendorName);
                                        __builder7.CloseElement();
                                        __builder7.AddMarkupContent(119, "\r\n                                        ");
                                        __builder7.OpenComponent<MudBlazor.MudSpacer>(120);
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(121, "\r\n                                        ");
                                        __builder7.OpenElement(122, "p");
                                        __builder7.AddAttribute(123, "style", "font-style: italic");
                                        __builder7.AddContent(124, context.Item.ContactNumber);
                                        __builder7.CloseElement();
                                    }));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(125, "  \r\n                                ");
                                    __builder6.OpenComponent<MudBlazor.TemplateColumn<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>(126);
                                    __builder6.AddAttribute(127, "Title", "Actions");
                                    __builder6.AddAttribute(128, "Sortable", false);
                                    // Replaces the plain header text with a centered "Actions"
                                    // label.
                                    __builder6.AddAttribute(129, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.HeaderContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>)((MudBlazor.HeaderContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO> context) => (__builder7) => {
                                        __builder7.OpenComponent<MudBlazor.MudStack>(130);
                                        __builder7.AddAttribute(131, "Class", "mx-auto");
                                        __builder7.AddAttribute(132, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                            __builder8.AddMarkupContent(133, "\r\n                                            Actions\r\n                                        ");
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                    }));
                                    __builder6.AddAttribute(134, "CellTemplate", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>)((MudBlazor.CellContext<NORDADEX.Shared.DTO.PurchaseReturnListDTO> context) => (__builder7) => {
                                        __builder7.OpenComponent<MudBlazor.MudStack>(135);
                                        __builder7.AddAttribute(136, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                            __builder8.OpenComponent<MudBlazor.MudStack>(137);
                                            __builder8.AddAttribute(138, "Class", "mx-auto");
                                            __builder8.AddAttribute(139, "Row", true);
                                            __builder8.AddAttribute(140, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder9) => {
                                                // The payment button appears only when the status is
                                                // Pending or PartialPaid and IsInvoice is true. The
                                                // edit, delete and report buttons that follow are
                                                // rendered for every row.
                                                if (context.Item.PaymentStatus == NORDADEX.Shared.Enum.PaymentStatusEnum.Pending || context.Item.PaymentStatus == NORDADEX.Shared.Enum.PaymentStatusEnum.PartialPaid)
                                                {
                                                    if (context.Item.IsInvoice)
                                                    {
                                                        __builder9.OpenComponent<MudBlazor.MudIconButton>(141);
                                                        __builder9.AddAttribute(142, "Size", MudBlazor.Size.Small);
                                                        __builder9.AddAttribute(143, "Variant", MudBlazor.Variant.Filled);
                                                        __builder9.AddAttribute(144, "Color", MudBlazor.Color.Warning);
                                                        __builder9.AddAttribute(145, "DropShadow", false);
                                                        __builder9.AddAttribute(146, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>");
                                                        // Each lambda captures its own context.Item, so a
                                                        // click acts on the row the button sits in.
                                                        __builder9.AddAttribute(147, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => AddPayment(context.Item)));
                                                        __builder9.AddAttribute(148, "Class", "my-auto");
                                                        __builder9.CloseComponent();
                                                    }
                                                }
                                                __builder9.OpenComponent<MudBlazor.MudIconButton>(149);
                                                // Edit goes to the form with this row's Id in the
                                                // URL.
                                                __builder9.AddAttribute(150, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => UpdateSalesAsync(context.Item)));
                                                __builder9.AddAttribute(151, "Size", MudBlazor.Size.Small);
                                                __builder9.AddAttribute(152, "Color", MudBlazor.Color.Success);
                                                __builder9.AddAttribute(153, "Variant", MudBlazor.Variant.Filled);
                                                __builder9.AddAttribute(154, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                                                __builder9.AddAttribute(155, "DropShadow", false);
                                                __builder9.AddAttribute(156, "Class", "my-auto");
                                                __builder9.CloseComponent();
                                                __builder9.AddMarkupContent(157, "\r\n\r\n                                                ");
                                                __builder9.OpenComponent<MudBlazor.MudIconButton>(158);
                                                // Delete asks for confirmation first and then
                                                // reloads the list.
                                                __builder9.AddAttribute(159, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                                                __builder9.AddAttribute(160, "Size", MudBlazor.Size.Small);
                                                __builder9.AddAttribute(161, "Color", MudBlazor.Color.Error);
                                                __builder9.AddAttribute(162, "Variant", MudBlazor.Variant.Filled);
                                                __builder9.AddAttribute(163, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                                                __builder9.AddAttribute(164, "DropShadow", false);
                                                __builder9.AddAttribute(165, "Class", "my-auto");
                                                __builder9.CloseComponent();
                                                __builder9.AddMarkupContent(166, "\r\n                                                ");
                                                __builder9.OpenComponent<MudBlazor.MudIconButton>(167);
                                                // Report fetches the generated file and opens it in
                                                // a new browser tab. The button's title text is
                                                // "DC".
                                                __builder9.AddAttribute(168, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ReportAsync(context.Item)));
                                                __builder9.AddAttribute(169, "Size", MudBlazor.Size.Small);
                                                __builder9.AddAttribute(170, "Variant", MudBlazor.Variant.Filled);
                                                __builder9.AddAttribute(171, "Color", MudBlazor.Color.Success);
                                                __builder9.AddAttribute(172, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>");
                                                __builder9.AddAttribute(173, "Title", "DC");
                                                __builder9.CloseComponent();
                                            }
                                            ));
                                            __builder8.CloseComponent();
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                    }));
                                    __builder6.CloseComponent();
                                }));
                                __builder5.AddAttribute(174, "PagerContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    // Pager with its default settings. It pages the rows left
                                    // after the quick filter.
                                    __builder6.OpenComponent<MudBlazor.MudDataGridPager<NORDADEX.Shared.DTO.PurchaseReturnListDTO>>(175);
                                    __builder6.CloseComponent();
                                }));
                                __builder5.CloseComponent();
                            }
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(176, "\r\n");
            // Covers its positioned container with a spinner while isVisible is true, during the
            // first load and during report generation.
            __builder.OpenComponent<MudBlazor.MudOverlay>(177);
            __builder.AddAttribute(178, "Visible", isVisible);
            __builder.AddAttribute(179, "DarkBackground", true);
            __builder.AddAttribute(180, "Absolute", true);
            __builder.AddAttribute(181, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudBlazor.MudProgressCircular>(182);
                __builder2.AddAttribute(183, "Color", MudBlazor.Color.Secondary);
                __builder2.AddAttribute(184, "Indeterminate", true);
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }


        /// <summary>
        /// ShowMessageBox returns a nullable bool. GetValueOrDefault turns cancel or null into
        /// false, so only an explicit "Delete!" goes on. If DeleteItem throws, the reload and the
        /// toast are skipped.
        /// </summary>
        private async Task DeleteAsync(PurchaseReturnListDTO e)
        {
            var result = await _dialogService.ShowMessageBox
            (
                "Delete Confirmation",
                "Deleting can not be undone!",
                yesText: "Delete!",
                cancelText: "Cancel"
            );
            if (result.GetValueOrDefault())
            {
                // The row Id replaces the {id} placeholder. For Id 42 the request path is
                // api/PurchaseReturn/DeleteAsync/42.
                await httpContext.DeleteItem("api/PurchaseReturn/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                // Reloads the whole list so the grid and the title count drop the deleted row. The
                // toast is added only after the reload finishes.
                await LoadData();
                snackbar.Add($"Record Deleted", Severity.Success);
            }
        }
        public async Task UpdateCustomerSiteAsync(NORDADEX.Shared.Models.Vendor e)
        {

        }
        /// <summary>
        /// The empty starting value lets _quickFilter pass every row until the user types.
        /// </summary>
        private string _searchString = "";
        private bool _sortNameByLength;
        /// <summary>
        /// Blank or whitespace-only text matches every row. Otherwise a row stays only if
        /// VendorName contains the text, ignoring case, so "acm" keeps a vendor named "Acme
        /// Traders". Invoice numbers and contact numbers are not searched.
        /// </summary>
        private Func<PurchaseReturnListDTO, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.VendorName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };



        /// <summary>
        /// Builds the drawer's model from the clicked row. Id becomes PurchaseReturnDetailId,
        /// SalesDate becomes DueDate, the totals are copied, and the payment date defaults to
        /// today's local date with no time part. The drawer then opens on the right.
        /// </summary>
        public async Task AddPayment(PurchaseReturnListDTO m)
        {
            openv3 = true;
            MaterialDto = new PurhcaseReturnDTO()
            {
                PurchaseReturnDetailId = m.Id,
                DueDate = m.SalesDate,
                TotalAmount = m.TotalAmount,
                AmountPayable = m.AmountPayable,
                PaymentMethodDTO = new PaymentMethodDTO()
                {
                    PaymentDate = DateTime.Now.Date
                }
            }; 
            // The Right anchor sets the drawer to 50% width and full height.
            OpenDrawerv3(Anchor.Right);

            // Requests a render so the drawer appears with the new MaterialDto.
            StateHasChanged();
        }
        /// <summary>
        /// Only Anchor.Right sets a size. Any other anchor keeps whatever width and height the
        /// fields already hold, which is null until a right-side open has happened.
        /// </summary>
        private void OpenDrawerv3(Anchor anchor)
        {
            openv3 = true;
            anchorv3 = anchor;

            if (anchor == Anchor.Right)
            {
                width = "50%";
                height = "100%";
            }
        }
        private HubConnection hubConnection;
        /// <summary>
        /// Drives the overlay's Visible attribute. OnInitializedAsync and ReportAsync turn it on
        /// around their requests.
        /// </summary>
        public bool isVisible = false;
        /// <summary>
        /// The first await yields a render with isVisible true, so the overlay shows while loading.
        /// Settings load before the list, one after the other. If either request throws, the lines
        /// after it do not run and isVisible stays true.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<NORDADEX.Shared.DTO.SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
            isVisible = false;
            // Requests a render so the overlay is hidden and the loaded rows appear.
            StateHasChanged();
        }
        /// <summary>
        /// Starts LoadData on the thread pool without waiting for it. The caller continues at once,
        /// and Elements changes whenever the request completes.
        /// </summary>
        private void CallLoadData()
        {
            Task.Run(async () =>
            {
                await LoadData();
            });

        }

        /// <summary>
        /// Replaces Elements with the server's list. It does not request a render itself, so its
        /// callers rely on the render that follows their own event or lifecycle step.
        /// </summary>
        protected async System.Threading.Tasks.Task LoadData()
        {
            Elements = await httpContext.GetListItems<PurchaseReturnListDTO>("api/PurchaseReturn/GetListAsync");
        }
        /// <summary>
        /// Adds an entry with the row index and the row serialized as JSON to the front of _events.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<NORDADEX.Shared.Models.CustomerDetail> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// Adds an entry with the whole selected set serialized as JSON to the front of _events.
        /// </summary>
        private void SelectedItemsChanged(HashSet<NORDADEX.Shared.Models.CustomerDetail> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }

        /// <summary>
        /// Navigates to the form without an Id, which is the create path.
        /// </summary>
        private async Task CreateSalesAsync()
        {
            NavigationHelper.NavigateTo($"/purchase/purchasereturn/addorupdate");

        }


        /// <summary>
        /// Navigates to the form with this row's Id appended, which is the edit path.
        /// </summary>
        public async Task UpdateSalesAsync(PurchaseReturnListDTO ee)
        {
            NavigationHelper.NavigateTo($"/purchase/purchasereturn/addorupdate/{ee.Id}");

        }

        /// <summary>
        /// Shows the overlay while the server builds the report for this row. The overlay is hidden
        /// and a render is requested before the JavaScript call, so the overlay is gone when the
        /// new tab opens. The file bytes are sent to jsOpenIntoNewTab as a Base64 string along with
        /// the file name.
        /// </summary>
        public async Task ReportAsync(PurchaseReturnListDTO e)
        {
            isVisible = true;
            var fileDto = await httpContext.GetItem<HttpFileDTO>("api/PurchaseReturn/ReportAsync/{id}".Replace("{id}", e.Id.ToString()));
            isVisible = false;
            StateHasChanged();
            await JS.InvokeVoidAsync("jsOpenIntoNewTab", fileDto.FileName, Convert.ToBase64String(fileDto.FileData));

        }
    }
}
