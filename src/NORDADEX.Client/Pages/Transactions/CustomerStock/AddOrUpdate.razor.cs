/*
 * A Blazor page, built in code rather than markup, creates, edits or deletes one outward stock
 * transaction and its material lines through an HTTP API. OnInitializedAsync picks the mode from
 * the route values. It then loads the transaction when an id is given, fills the customer,
 * material and site lookups, and seeds defaults. BuildRenderTree binds most inputs straight to
 * InOutwardDetailDTO. Material, quantity and rate are held in separate fields until AddItem copies
 * them into the _items list. The `button` text is both the submit caption and the switch that
 * OnValidSubmit uses to choose POST, PUT or DELETE before navigating back to the index page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Pages.Masters.Customers;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using System.IO;
using NORDADEX.Shared;
using System.Globalization;

namespace NORDADEX.Client.Pages.Transactions.CustomerStock
{
    /// <summary>
    /// Three routes select the mode: no id means create, an id means edit, and delete/id means
    /// delete. The {delete} segment accepts any text, but only the exact word "delete" switches to
    /// delete mode; any other word falls through to edit mode.
    /// </summary>
    [Authorize]
    [Route("/transactions/customerstock/addorupdate/{id}")]
    [Route("/transactions/customerstock/addorupdate")]
    [Route("/transactions/customerstock/addorupdate/{delete}/{id}")]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// Flex utility classes shared by every form row and by the loading overlay, so each row
        /// centres and wraps its fields with a gap between them.
        /// </summary>
        private const string RowClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";
        /// <summary>
        /// Inline SVG content strings passed to MudBlazor icon parameters, which render a string
        /// icon as SVG markup.
        /// </summary>
        private const string TextIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M2.5,4v3h5v12h3V7h5V4H2.5z M21.5,9h-9v3h3v7h3v-7h3V9z\"/></g></g></g>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        private const string ContactsIcon = "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>";
        private const string AmountIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
        private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
        private const string StockIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>";

        /// <summary>
        /// snackbar and NavigationHelper are declared nullable and always called with ?., while
        /// _dialogService and httpContext are used directly.
        /// </summary>
        [Inject]
        private ISnackbar? snackbar { get; set; }
        [Inject]
        private IDialogService _dialogService { get; set; }
        [Inject]
        protected NavigationManager? NavigationHelper { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }
        /// <summary>
        /// Starts as an empty DTO for create mode; in edit or delete mode OnInitializedAsync
        /// replaces it with the copy fetched from the server, so any value set by a parent is
        /// overwritten there.
        /// </summary>
        [Parameter]
        public InOutwardDetailDTO? InOutwardDetailDTO { get; set; } = new InOutwardDetailDTO();
        bool success;

        /// <summary>
        /// isVisible shows the spinner overlay while OnInitializedAsync runs; isReadOnly is handed
        /// to the item list and becomes true only in delete mode.
        /// </summary>
        bool isVisible = false;
        bool isReadOnly = false;
        /// <summary>
        /// Route value kept as a string and spliced into the API paths with Replace, for example id
        /// "15" gives "api/OutwardTransaction/GetAsync/15".
        /// </summary>
        [Parameter]
        public string? id { get; set; }
        [Parameter]
        public string? delete { get; set; }
        /// <summary>
        /// Lookup lists that feed the three selects; they start empty, so the first render before
        /// loading finishes shows no options.
        /// </summary>
        private List<CustomerDetail> customerDetails = new List<CustomerDetail>();
        private List<SiteLocations> customerSites = new List<SiteLocations>();
        private List<MeterialMaster> meterialMasters = new List<MeterialMaster>();
        /// <summary>
        /// Lines of the transaction; in edit or delete mode this becomes the same List instance as
        /// the loaded DTO's InOutwardItemDTOs, so AddItem appends to the DTO's list directly.
        /// </summary>
        private List<InOutwardItemDTO> _items = new List<InOutwardItemDTO>();
        /// <summary>
        /// Two fixed crumbs; OnInitializedAsync appends a third that names the mode (Create, Edit
        /// or Delete).
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", "#", false, icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Customer Stock", "#", false, icon: StockIcon)
        };
        /// <summary>
        /// Current entry of the material row, kept outside the DTO until AddItem copies it; the
        /// values are not reset afterwards, so the row keeps showing the last entry.
        /// </summary>
        long MaterialId;
        decimal Qty = 0;
        decimal Rate = 0;

        /// <summary>
        /// Sequence numbers are literal and rise in source order because Blazor diffs the tree by
        /// them; each must stay fixed to its source position, and any new element needs numbers
        /// that collide with none already used. Each nested lambda gets the builder for its own
        /// subtree (paper, form, grid, content, row, options).
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudBreadcrumbs>(2);
                paper.AddAttribute(3, "Items", _breadcrumbItems);
                paper.CloseComponent();

                // EditForm calls OnValidSubmit only after DataAnnotationsValidator finds no errors
                // on the DTO; the material, quantity and rate fields are not part of the model, so
                // they are not validated here.
                paper.OpenComponent<EditForm>(4);
                paper.AddAttribute(5, "Model", InOutwardDetailDTO);
                paper.AddAttribute(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                paper.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(8);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(9);
                    form.AddAttribute(10, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(11);
                        grid.AddAttribute(12, "xs", 12);
                        grid.AddAttribute(13, "sm", 12);
                        grid.AddAttribute(14, "md", 12);
                        grid.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                        {
                            // Dark overlay with an endless spinner, placed absolutely over the
                            // grid item while isVisible is true during loading.
                            content.OpenComponent<MudOverlay>(16);
                            content.AddAttribute(17, "Visible", isVisible);
                            content.AddAttribute(18, "Class", RowClass);
                            content.AddAttribute(19, "DarkBackground", true);
                            content.AddAttribute(20, "Absolute", true);
                            content.AddAttribute(21, "ChildContent", (RenderFragment)(overlay =>
                            {
                                overlay.OpenComponent<MudProgressCircular>(22);
                                overlay.AddAttribute(23, "Color", Color.Secondary);
                                overlay.AddAttribute(24, "Indeterminate", true);
                                overlay.CloseComponent();
                            }));
                            content.CloseComponent();

                            content.OpenComponent<MudItem>(25);
                            content.AddAttribute(26, "Class", RowClass);
                            content.AddAttribute(27, "xs", 12);
                            content.AddAttribute(28, "sm", 12);
                            content.AddAttribute(29, "md", 12);
                            content.AddAttribute(30, "ChildContent", (RenderFragment)(row =>
                            {
                                // Carries OutwardDetailId through Value and a long ValueChanged
                                // callback, so it round-trips with the form.
                                row.OpenComponent<MudHidden>(31);
                                row.AddAttribute(32, "Value", InOutwardDetailDTO.OutwardDetailId);
                                row.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<long>(this, value => InOutwardDetailDTO.OutwardDetailId = value));
                                row.CloseComponent();

                                // DCode is displayed read-only with no ValueChanged, so the user
                                // cannot change it from this page.
                                row.OpenComponent<MudTextField<string>>(34);
                                row.AddAttribute(35, "Margin", Margin.Dense);
                                row.AddAttribute(36, "Variant", Variant.Outlined);
                                row.AddAttribute(37, "Adornment", Adornment.End);
                                row.AddAttribute(38, "AdornmentIcon", TextIcon);
                                row.AddAttribute(39, "Label", "No");
                                row.AddAttribute(40, "Value", InOutwardDetailDTO.DCode);
                                row.AddAttribute(41, "ReadOnly", true);
                                row.CloseComponent();

                                // Two-way binding by hand: Value reads the DTO and the
                                // ValueChanged lambda writes it back; the EventCallback then
                                // re-renders, so the new value flows into Value again.
                                row.OpenComponent<MudTextField<string>>(42);
                                row.AddAttribute(43, "Margin", Margin.Dense);
                                row.AddAttribute(44, "Variant", Variant.Outlined);
                                row.AddAttribute(45, "Adornment", Adornment.End);
                                row.AddAttribute(46, "AdornmentIcon", TextIcon);
                                row.AddAttribute(47, "Label", "Ref No");
                                row.AddAttribute(48, "Value", InOutwardDetailDTO.DcNo);
                                row.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.DcNo = value));
                                row.CloseComponent();

                                // Editable lets the user type a date; TextChanged hands the raw
                                // text to DateChanged, which only stores a parsed value.
                                // OutwardDate is cast to DateTime? because that is the type the
                                // picker's Date parameter takes.
                                row.OpenComponent<MudDatePicker>(50);
                                row.AddAttribute(51, "PickerVariant", PickerVariant.Dialog);
                                row.AddAttribute(52, "Margin", Margin.Dense);
                                row.AddAttribute(53, "Variant", Variant.Outlined);
                                row.AddAttribute(54, "Adornment", Adornment.End);
                                row.AddAttribute(55, "AdornmentIcon", CalendarIcon);
                                row.AddAttribute(56, "Label", "Outward Date");
                                row.AddAttribute(57, "Editable", true);
                                row.AddAttribute(58, "DateFormat", "dd/MM/yyyy");
                                row.AddAttribute(59, "Date", (DateTime?)InOutwardDetailDTO.OutwardDate);
                                row.AddAttribute(60, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
                                row.CloseComponent();

                                // Due Date takes DueDate as it is; its text goes to
                                // DueDateChanged, which clears the date on short or unparseable
                                // input.
                                row.OpenComponent<MudDatePicker>(61);
                                row.AddAttribute(62, "PickerVariant", PickerVariant.Dialog);
                                row.AddAttribute(63, "Margin", Margin.Dense);
                                row.AddAttribute(64, "Variant", Variant.Outlined);
                                row.AddAttribute(65, "Adornment", Adornment.End);
                                row.AddAttribute(66, "AdornmentIcon", CalendarIcon);
                                row.AddAttribute(67, "Label", "Due Date");
                                row.AddAttribute(68, "Editable", true);
                                row.AddAttribute(69, "DateFormat", "dd/MM/yyyy");
                                row.AddAttribute(70, "Date", InOutwardDetailDTO.DueDate);
                                row.AddAttribute(71, "TextChanged", EventCallback.Factory.Create<string>(this, DueDateChanged));
                                row.CloseComponent();
                            }));
                            content.CloseComponent();

                            content.OpenComponent<MudItem>(72);
                            content.AddAttribute(73, "Class", RowClass);
                            content.AddAttribute(74, "xs", 12);
                            content.AddAttribute(75, "sm", 12);
                            content.AddAttribute(76, "md", 12);
                            content.AddAttribute(77, "ChildContent", (RenderFragment)(row =>
                            {
                                // Choosing a customer runs CustomerHasChanged, which stores the id
                                // and replaces the site list with that customer's sites.
                                row.OpenComponent<MudSelect<long>>(78);
                                row.AddAttribute(79, "Margin", Margin.Dense);
                                row.AddAttribute(80, "Label", "Customers(s)");
                                row.AddAttribute(81, "MultiSelection", false);
                                row.AddAttribute(82, "Variant", Variant.Outlined);
                                row.AddAttribute(83, "Adornment", Adornment.End);
                                row.AddAttribute(84, "AdornmentIcon", ContactsIcon);
                                row.AddAttribute(85, "Value", InOutwardDetailDTO.CustomerId);
                                row.AddAttribute(86, "ValueChanged", EventCallback.Factory.Create<long>(this, CustomerHasChanged));
                                row.AddAttribute(87, "Validation", new Func<long>(() => InOutwardDetailDTO.CustomerId));
                                row.AddAttribute(88, "ChildContent", (RenderFragment)(options =>
                                {
                                    foreach (CustomerDetail customer in customerDetails)
                                    {
                                        // Every option reuses sequence numbers 89–92 because each
                                        // item comes from the same source position; the foreach
                                        // variable is fresh on each pass, so each text lambda
                                        // shows its own customer's name.
                                        options.OpenComponent<MudSelectItem<long>>(89);
                                        options.AddAttribute(90, "Value", customer.Id);
                                        options.AddAttribute(91, "ChildContent", (RenderFragment)(text => text.AddContent(92, customer.CustomerName)));
                                        options.CloseComponent();
                                    }
                                }));
                                row.CloseComponent();

                                // Opens the customer dialog; after a save, the customer list is
                                // reloaded through LoadData.
                                row.OpenComponent<MudIconButton>(93);
                                row.AddAttribute(94, "Icon", AddIcon);
                                row.AddAttribute(95, "Size", Size.Small);
                                row.AddAttribute(96, "Variant", Variant.Filled);
                                row.AddAttribute(97, "Color", Color.Secondary);
                                row.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CreateCustomerAsync()));
                                row.CloseComponent();

                                // Site options come from customerSites, which may hold only the
                                // placeholder entry with Id 0 and the text "-SELECT-" when the
                                // customer has no sites.
                                row.OpenComponent<MudSelect<long>>(99);
                                row.AddAttribute(100, "Margin", Margin.Dense);
                                row.AddAttribute(101, "Label", "Sites (s)");
                                row.AddAttribute(102, "MultiSelection", false);
                                row.AddAttribute(103, "Variant", Variant.Outlined);
                                row.AddAttribute(104, "Adornment", Adornment.End);
                                row.AddAttribute(105, "AdornmentIcon", ContactsIcon);
                                row.AddAttribute(106, "Validation", new Func<long>(() => InOutwardDetailDTO.SiteLocationId));
                                row.AddAttribute(107, "Value", InOutwardDetailDTO.SiteLocationId);
                                row.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<long>(this, value => InOutwardDetailDTO.SiteLocationId = value));
                                row.AddAttribute(109, "ChildContent", (RenderFragment)(options =>
                                {
                                    foreach (SiteLocations sites in customerSites)
                                    {
                                        options.OpenComponent<MudSelectItem<long>>(110);
                                        options.AddAttribute(111, "Value", sites.Id);
                                        options.AddAttribute(112, "ChildContent", (RenderFragment)(text => text.AddContent(113, sites.SiteName)));
                                        options.CloseComponent();
                                    }
                                }));
                                row.CloseComponent();

                                // Opens the site dialog; after a save, the sites are reloaded for
                                // the customer now selected.
                                row.OpenComponent<MudIconButton>(114);
                                row.AddAttribute(115, "Icon", AddIcon);
                                row.AddAttribute(116, "Size", Size.Small);
                                row.AddAttribute(117, "Variant", Variant.Filled);
                                row.AddAttribute(118, "Color", Color.Secondary);
                                row.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CreateAsync()));
                                row.CloseComponent();

                                // Lists the DataAnnotations messages from the form's EditContext.
                                row.OpenComponent<ValidationSummary>(120);
                                row.CloseComponent();
                            }));
                            content.CloseComponent();

                            content.OpenComponent<MudItem>(121);
                            content.AddAttribute(122, "Class", RowClass);
                            content.AddAttribute(123, "xs", 12);
                            content.AddAttribute(124, "sm", 12);
                            content.AddAttribute(125, "md", 12);
                            content.AddAttribute(126, "ChildContent", (RenderFragment)(row =>
                            {
                                // Freight and loading charges are decimals bound straight to the
                                // DTO, so they are sent with the transaction on submit.
                                row.OpenComponent<MudTextField<decimal>>(127);
                                row.AddAttribute(128, "Margin", Margin.Dense);
                                row.AddAttribute(129, "Variant", Variant.Outlined);
                                row.AddAttribute(130, "Adornment", Adornment.End);
                                row.AddAttribute(131, "AdornmentIcon", AmountIcon);
                                row.AddAttribute(132, "Label", "FreightCharges");
                                row.AddAttribute(133, "Class", "form-control");
                                row.AddAttribute(134, "Value", InOutwardDetailDTO.FreightCharges);
                                row.AddAttribute(135, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => InOutwardDetailDTO.FreightCharges = value));
                                row.CloseComponent();

                                row.OpenComponent<MudTextField<decimal>>(136);
                                row.AddAttribute(137, "Margin", Margin.Dense);
                                row.AddAttribute(138, "Variant", Variant.Outlined);
                                row.AddAttribute(139, "Adornment", Adornment.End);
                                row.AddAttribute(140, "AdornmentIcon", AmountIcon);
                                row.AddAttribute(141, "Label", "LoadingCharges");
                                row.AddAttribute(142, "Value", InOutwardDetailDTO.LoadingCharges);
                                row.AddAttribute(143, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => InOutwardDetailDTO.LoadingCharges = value));
                                row.CloseComponent();

                                row.OpenComponent<MudTextField<string>>(144);
                                row.AddAttribute(145, "Margin", Margin.Dense);
                                row.AddAttribute(146, "Variant", Variant.Outlined);
                                row.AddAttribute(147, "Adornment", Adornment.End);
                                row.AddAttribute(148, "AdornmentIcon", TextIcon);
                                row.AddAttribute(149, "Label", "Lorry No");
                                row.AddAttribute(150, "Value", InOutwardDetailDTO.LrNo);
                                row.AddAttribute(151, "ValueChanged", EventCallback.Factory.Create<string>(this, value => InOutwardDetailDTO.LrNo = value));
                                row.CloseComponent();
                            }));
                            content.CloseComponent();

                            content.OpenComponent<MudItem>(152);
                            content.AddAttribute(153, "Class", RowClass);
                            content.AddAttribute(154, "xs", 12);
                            content.AddAttribute(155, "sm", 12);
                            content.AddAttribute(156, "md", 12);
                            content.AddAttribute(157, "ChildContent", (RenderFragment)(row =>
                            {
                                // Unlike the customer and site selects, this one writes to the
                                // MaterialId field and not to the DTO; only AddItem moves it into
                                // a line.
                                row.OpenComponent<MudSelect<long>>(158);
                                row.AddAttribute(159, "Margin", Margin.Dense);
                                row.AddAttribute(160, "Label", "Material (s)");
                                row.AddAttribute(161, "MultiSelection", false);
                                row.AddAttribute(162, "Variant", Variant.Outlined);
                                row.AddAttribute(163, "Adornment", Adornment.End);
                                row.AddAttribute(164, "AdornmentIcon", ContactsIcon);
                                row.AddAttribute(165, "Value", MaterialId);
                                row.AddAttribute(166, "ValueChanged", EventCallback.Factory.Create<long>(this, value => MaterialId = value));
                                row.AddAttribute(167, "ChildContent", (RenderFragment)(options =>
                                {
                                    foreach (MeterialMaster meterialMaster in meterialMasters)
                                    {
                                        options.OpenComponent<MudSelectItem<long>>(168);
                                        options.AddAttribute(169, "Value", meterialMaster.Id);
                                        options.AddAttribute(170, "ChildContent", (RenderFragment)(text => text.AddContent(171, meterialMaster.MaterialName)));
                                        options.CloseComponent();
                                    }
                                }));
                                row.CloseComponent();

                                row.OpenComponent<MudTextField<decimal>>(172);
                                row.AddAttribute(173, "Variant", Variant.Outlined);
                                row.AddAttribute(174, "Adornment", Adornment.End);
                                row.AddAttribute(175, "AdornmentIcon", AmountIcon);
                                row.AddAttribute(176, "Label", "Qty");
                                row.AddAttribute(177, "Margin", Margin.Dense);
                                row.AddAttribute(178, "Value", Qty);
                                row.AddAttribute(179, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Qty = value));
                                row.CloseComponent();

                                row.OpenComponent<MudTextField<decimal>>(180);
                                row.AddAttribute(181, "Variant", Variant.Outlined);
                                row.AddAttribute(182, "Adornment", Adornment.End);
                                row.AddAttribute(183, "AdornmentIcon", AmountIcon);
                                row.AddAttribute(184, "Label", "Rate");
                                row.AddAttribute(185, "Margin", Margin.Dense);
                                row.AddAttribute(186, "Value", Rate);
                                row.AddAttribute(187, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Rate = value));
                                row.CloseComponent();

                                // Appends the current material, quantity and rate as a new line in
                                // _items.
                                row.OpenComponent<MudIconButton>(188);
                                row.AddAttribute(189, "Size", Size.Small);
                                row.AddAttribute(190, "Variant", Variant.Filled);
                                row.AddAttribute(191, "Icon", AddIcon);
                                row.AddAttribute(192, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
                                row.AddAttribute(193, "Color", Color.Secondary);
                                row.CloseComponent();
                            }));
                            content.CloseComponent();

                            content.OpenComponent<MudItem>(194);
                            content.AddAttribute(195, "Class", RowClass);
                            content.AddAttribute(196, "xs", 12);
                            content.AddAttribute(197, "sm", 12);
                            content.AddAttribute(198, "md", 12);
                            content.AddAttribute(199, "ChildContent", (RenderFragment)(row =>
                            {
                                // The child receives the same _items list instance. Blazor
                                // re-renders a child whenever a parameter of a non-primitive type
                                // is passed, so rows added by AddItem show up after its
                                // StateHasChanged.
                                row.OpenComponent<PartialViewItems>(200);
                                row.AddAttribute(201, "LoadDatas", _items);
                                row.AddAttribute(202, "ReadOnly", isReadOnly);
                                row.CloseComponent();
                            }));
                            content.CloseComponent();

                            content.OpenComponent<MudItem>(203);
                            content.AddAttribute(204, "xs", 12);
                            content.AddAttribute(205, "sm", 12);
                            content.AddAttribute(206, "md", 12);
                            content.AddAttribute(207, "Class", "d-flex justify-center mb-2");
                            content.AddAttribute(208, "ChildContent", (RenderFragment)(row =>
                            {
                                row.OpenComponent<MudButton>(209);
                                row.AddAttribute(210, "Size", Size.Small);
                                row.AddAttribute(211, "Variant", Variant.Filled);
                                row.AddAttribute(212, "Color", Color.Secondary);
                                row.AddAttribute(213, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                                row.AddAttribute(214, "ChildContent", (RenderFragment)(text => text.AddContent(215, "Cancel")));
                                row.CloseComponent();

                                // The caption comes from `button` ("Save", "Update" or "Delete"),
                                // and OnValidSubmit reads the same text to choose the API call.
                                row.OpenComponent<MudButton>(216);
                                row.AddAttribute(217, "Size", Size.Small);
                                row.AddAttribute(218, "Variant", Variant.Filled);
                                row.AddAttribute(219, "Color", Color.Primary);
                                row.AddAttribute(220, "ButtonType", ButtonType.Submit);
                                row.AddAttribute(221, "ChildContent", (RenderFragment)(text => text.AddContent(222, button)));
                                row.CloseComponent();
                            }));
                            content.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #region Actions

        /// <summary>
        /// Opens AddSiteLocationDialog with a blank SiteLocations under the parameter name
        /// "siteLocation". When the result carries data, the site is posted, then
        /// CustomerHasChanged reloads the sites for the customer now selected. No customer id is
        /// passed to the dialog from here.
        /// </summary>
        public async Task CreateAsync()
        {
            DialogParameters parameters = new()
            {
                { "siteLocation", new SiteLocations() }
            };
            DialogResult dialogResult = await _dialogService.Show<AddSiteLocationDialog>("New Site Location", parameters).Result;
            if (dialogResult.Data != null)
            {
                await httpContext.PostItem<SiteLocations>(dialogResult.Data as SiteLocations, "api/SiteLocations/AddAsync");
                await CustomerHasChanged(InOutwardDetailDTO.CustomerId);
                snackbar?.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Reuses the Customers AddOrUpdate component as a dialog, fully qualified because this
        /// page class has the same name. A saved customer is posted, and LoadData refreshes the
        /// lookups.
        /// </summary>
        public async Task CreateCustomerAsync()
        {
            DialogParameters parameters = new()
            {
                { "customerDetailsDto", new CustomerDetailsDto() }
            };
            DialogResult dialogResult = await _dialogService.Show<Masters.Customers.AddOrUpdate>("Create", parameters).Result;
            if (dialogResult.Data != null)
            {
                await httpContext.PostItem<CustomerDetailsDto>(dialogResult.Data as CustomerDetailsDto, "api/CustomerDetails/AddAsync");
                await LoadData();
                snackbar?.Add("Created Successfully", Severity.Success);
            }
        }
        /// <summary>
        /// Replaces both lists. Sites come from the unfiltered GetListAsync endpoint, unlike
        /// CustomerHasChanged, and SiteLocationId is not rechecked against the new list.
        /// </summary>
        protected async Task LoadData()
        {
            customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            customerSites = await httpContext.GetListItems<SiteLocations>($"api/SiteLocations/GetListAsync");
        }



        /// <summary>
        /// Parses the typed text against the formats in Constants.DateFormats with the invariant
        /// culture. On failure OutwardDate keeps its previous value, so half-typed text such as "1"
        /// leaves the old date in place.
        /// </summary>
        public void DateChanged(string value)
        {
            DateTime result;
            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                InOutwardDetailDTO.OutwardDate = result;
            }
        }

        /// <summary>
        /// Null text or fewer than 6 characters clears DueDate. For example "12/0" gives null, and
        /// so does any longer text that matches none of Constants.DateFormats; only a full match
        /// stores a date.
        /// </summary>
        public void DueDateChanged(string value)
        {
            if (value == null || value.Length < 6)
            {
                InOutwardDetailDTO.DueDate = null;
                return;
            }
            DateTime result;

            if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                InOutwardDetailDTO.DueDate = result;
                return;
            }
            InOutwardDetailDTO.DueDate = null;
        }

        /// <summary>
        /// Client-side navigation back to the list; false means the page is not reloaded from the
        /// server.
        /// </summary>
        private void Cancel()
        {
            NavigationHelper?.NavigateTo("/transactions/customerstock/index", false);
        }
        /// <summary>
        /// Mode switch as well as the submit caption; it stays "Save" in create mode and is set to
        /// "Update" or "Delete" in OnInitializedAsync.
        /// </summary>
        string button = "Save";

        /// <summary>
        /// Runs after validation passes. It attaches the lines, awaits the API call chosen by
        /// `button`, shows a snackbar, and only then navigates away. It is async void, so the
        /// form's callback does not wait for the request to finish.
        /// </summary>
        private async void OnValidSubmit(EditContext context)
        {
            #region add child values

            // Copies the lines into the DTO just before sending, so rows added with AddItem go
            // with the request; in edit mode this is already the same list.
            InOutwardDetailDTO.InOutwardItemDTOs = _items;

            #endregion

            success = true;

            #region CRUD ACTION Controller

            if (button == "Update")
            {
                await httpContext.PutItem<InOutwardDetailDTO?>(InOutwardDetailDTO, "api/OutwardTransaction/UpdateAsync");
                snackbar?.Add("Updated Successfully.!", Severity.Success);
            }

            else if (button == "Delete")
            {
                // Delete sends only the route id and not the DTO, for example id "15" gives
                // "api/OutwardTransaction/DeleteAsync/15".
                await httpContext.DeleteItem("api/OutwardTransaction/DeleteAsync/{id}".Replace("{id}", id));
                snackbar?.Add("Deleted Successfully.!", Severity.Success);

            }
            else
            {
                // "Save", the create-mode caption, ends here and posts the whole DTO with its
                // lines.
                await httpContext.PostItem<InOutwardDetailDTO?>(InOutwardDetailDTO, "api/OutwardTransaction/AddAsync");
                snackbar?.Add("Added Successfully.!", Severity.Success);
            }
            StateHasChanged();
            #endregion
            Cancel();

        }

        /// <summary>
        /// Builds a line from the current row fields, storing Rate as ManualRate, and appends
        /// whatever was entered, zero values included. StateHasChanged then refreshes the item
        /// list.
        /// </summary>
        private void AddItem()
        {
            _items.Add(new InOutwardItemDTO()
            {
                MaterialId = MaterialId,
                Qty = Qty,
                ManualRate = Rate
            });
            StateHasChanged();
            snackbar?.Add("Items added.!", Severity.Success);
        }

        /// <summary>
        /// Stores the customer and fetches its sites. An empty result swaps in a single placeholder
        /// with Id 0. Then, if the chosen site is not in the new list, the first site is chosen.
        /// Example: sites 3 and 5 with SiteLocationId 9 selects 3; no sites gives the placeholder
        /// and SiteLocationId 0.
        /// </summary>
        private async Task CustomerHasChanged(long customerId)
        {
            InOutwardDetailDTO.CustomerId = customerId;
            List<SiteLocations> data = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", customerId.ToString()));
            if (data.Any())
            {
                customerSites = data;
                if (!customerSites.Any())
                {
                    InOutwardDetailDTO.SiteLocationId = 0;

                }
            }
            else
            {
                customerSites = new List<SiteLocations> {
                       new SiteLocations {
                           Id = 0,
                           SiteName = "-SELECT-"
                       },
                };
            }
            // Keeps SiteLocationId pointing at an entry of the current list, so the select never
            // holds a site from another customer.
            if (!customerSites.Any(s => s.Id == InOutwardDetailDTO.SiteLocationId))
            {
                InOutwardDetailDTO.SiteLocationId = customerSites.Any() ? customerSites.FirstOrDefault()!.Id : 0;
            }
            StateHasChanged();
        }



        #endregion


        /// <summary>
        /// The spinner stays on while the mode is chosen and the data loads. StateHasChanged at the
        /// end renders the loaded values with the overlay hidden.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            #region Breadcrumbs
            // Create mode: the transaction is typed "CUS" and dated now.
            if (string.IsNullOrEmpty(id))
            {
                _breadcrumbItems.Add(new BreadcrumbItem("Create", null, true, icon: Icons.Material.Filled.Edit));
                InOutwardDetailDTO.Type = "CUS";
                InOutwardDetailDTO.OutwardDate = DateTime.Now;
            }
            else
            {
                // Edit or delete mode loads the stored transaction. _items shares its item list,
                // so the lines appear and later additions go into that same list.
                InOutwardDetailDTO = await httpContext.GetItem<InOutwardDetailDTO?>("api/OutwardTransaction/GetAsync/{id}".Replace("{id}", id));
                _items = InOutwardDetailDTO.InOutwardItemDTOs;

                // Only the literal segment "delete" makes the page read-only and turns submit into
                // a delete.
                if (delete == "delete")
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Delete", null, true, icon: Icons.Material.Filled.Delete));
                    button = "Delete";
                    isReadOnly = true;
                }
                else
                {
                    _breadcrumbItems.Add(new BreadcrumbItem("Edit", null, true, icon: Icons.Material.Filled.Edit));
                    button = "Update";
                }
            }

            // Customers and materials are loaded in every mode. Sites are loaded below only for a
            // chosen customer.
            customerDetails = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");

            // MaterialId is 0 on first load, so the first material is preselected whenever any
            // exist.
            if (MaterialId == 0 && meterialMasters.Any())
            {
                MaterialId = meterialMasters?.FirstOrDefault()!.Id ?? 0;
            }
            // In create mode the first customer is preselected; a loaded transaction keeps its
            // stored customer.
            if (InOutwardDetailDTO.CustomerId == 0 && customerDetails.Any())
            {
                InOutwardDetailDTO.CustomerId = customerDetails?.FirstOrDefault()!.Id ?? 0;
            }
            // Loads that customer's sites, falling back to the Id 0 placeholder when there are
            // none. SiteLocationId is defaulted to the first entry only when it is still 0, so a
            // stored site is kept.
            if (InOutwardDetailDTO.CustomerId > 0)
            {
                List<SiteLocations> data = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync/{customerId}".Replace("{customerId}", InOutwardDetailDTO.CustomerId.ToString()));
                customerSites = data;
                if (!customerSites.Any())
                {
                    customerSites = new List<SiteLocations> {
                       new SiteLocations {
                           Id = 0,
                           SiteName = "-SELECT-"
                       },
                };
                }
                if (InOutwardDetailDTO.SiteLocationId == 0)
                {
                    InOutwardDetailDTO.SiteLocationId = customerSites.Any() ? customerSites.FirstOrDefault()!.Id : 0;
                }
            }

            #endregion
            // Hides the overlay and forces a render, so the loaded values and defaults are shown.
            isVisible = false;
            StateHasChanged();
        }
    }
}
