/*
 * Renders a customer master page as a MudBlazor panel holding a search box, an optional Add button
 * and a paged data grid of customers, with a spinner overlay on top. The whole tree is built in C#
 * through RenderTreeBuilder calls rather than Razor markup. On initialization the page loads the
 * caller's role permissions, then the settings and then the customer list. The permissions decide
 * which buttons render. Row buttons and menu items call the CustomerDetails API, open the
 * AddOrUpdate or CustomerLedger dialogs, download a PDF through JS interop, or navigate away. The
 * shared isVisible flag shows the overlay during server calls, and LoadData clears it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text.Json;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.Customers
{
    /// <summary>
    /// Only authorized users can reach this page, and the route template is the constant
    /// "/masters/Customers/index". The interpolated string has no holes, so it is still a
    /// compile-time constant that an attribute can take.
    /// </summary>
    [Authorize]
    [Route($"/masters/Customers/index")]
    public class Index : ComponentBase
    {

        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        /// <summary>
        /// Every server request on this page goes through this HttpClientBase instance. It supplies
        /// GetItem, GetListItems, PostItem, PutItem, DeleteItem and LoadPermissionData, and
        /// relative paths such as "api/CustomerDetails/..." are passed straight to it.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }

        private HubConnection hubConnection;

        /// <summary>
        /// The page is a BlazePage that holds a single full-width MudItem, which holds a
        /// BlazePanel, with a MudOverlay after it. The literal sequence numbers let Blazor's diff
        /// match frames between renders, so keep them fixed and increasing inside each builder
        /// method. Renumbering or reusing them can make Blazor rebuild or mismatch components.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "Customers");
            // ToArray takes a fresh array from _breadcrumbItems on each render, so changes to the
            // list show up on the next render.
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(pageBuilder =>
            {
                pageBuilder.OpenComponent<MudGrid>(4);
                pageBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<MudItem>(6);
                    gridBuilder.AddAttribute(7, "sm", 12);
                    gridBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<BlazePanel>(9);
                        // The panel title shows the row count, for example "Customers (3)" for
                        // three rows. If Elements is null, the null-conditional and ?? fallback
                        // make it "Customers (0)".
                        itemBuilder.AddAttribute(10, "Title", $"Customers ({Elements?.Count() ?? 0})");
                        itemBuilder.AddAttribute(11, "PanelActionsSpacing", 4);
                        // Both panel slots point at helper methods instead of inline lambdas. The
                        // content slot uses sequence 26 because numbers 13 to 25 are taken inside
                        // BuildPanelActions.
                        itemBuilder.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
                        itemBuilder.AddAttribute(26, "ChildContent", (RenderFragment)BuildPanelContent);
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                pageBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The overlay comes after the page in the tree and is bound to isVisible. It dims the
            // page and shows an indeterminate spinner on each render where that flag is true.
            // Absolute keeps it inside the positioned parent, not the whole window.
            builder.OpenComponent<MudOverlay>(170);
            builder.AddAttribute(171, "Visible", isVisible);
            builder.AddAttribute(172, "DarkBackground", true);
            builder.AddAttribute(173, "Absolute", true);
            builder.AddAttribute(174, "ChildContent", (RenderFragment)(overlayBuilder =>
            {
                overlayBuilder.OpenComponent<MudProgressCircular>(175);
                overlayBuilder.AddAttribute(176, "Color", Color.Secondary);
                overlayBuilder.AddAttribute(177, "Indeterminate", true);
                overlayBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildPanelActions(RenderTreeBuilder builder)
        {
            // Immediate makes the input raise ValueChanged on each keystroke instead of on blur.
            // That keeps _searchString, and therefore the grid's quick filter, current while the
            // user types.
            builder.OpenComponent<MudInput<string>>(13);
            builder.AddAttribute(14, "Immediate", true);
            builder.AddAttribute(15, "Variant", Variant.Outlined);
            builder.AddAttribute(16, "Placeholder", "Type to search");
            builder.AddAttribute(17, "Margin", Margin.Dense);
            builder.AddAttribute(18, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            builder.AddAttribute(19, "Value", _searchString);
            // The callback only stores the text. The component re-renders after the event, and the
            // grid then runs _quickFilter again with the new value.
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            builder.CloseComponent();
            // The Add button renders only when the loaded permissions grant Customers. Until
            // OnInitializedAsync replaces rolePermission, the default RolePermission object
            // decides.
            if (rolePermission.Customers)
            {
                builder.OpenComponent<BlazeButton>(21);
                builder.AddAttribute(22, "Color", Color.Info);
                builder.AddAttribute(23, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
                builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
                builder.AddAttribute(25, "Text", "Add");
                builder.CloseComponent();
            }
        }

        private void BuildPanelContent(RenderTreeBuilder builder)
        {
            // The loading indicator appears only while Elements is null. Elements starts as an
            // empty list, so on first render the grid shows with no rows. This branch is reached
            // only if the list request yields null.
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(27);
                builder.AddAttribute(28, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(29, "Row", true);
                builder.AddAttribute(30, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    stackBuilder.AddMarkupContent(31, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    stackBuilder.OpenComponent<MudText>(32);
                    stackBuilder.AddAttribute(33, "Class", "my-auto");
                    stackBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(35, "Loading Data")));
                    stackBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudDataGrid<CustomerDTO>>(36);
            builder.AddAttribute(37, "Elevation", 0);
            builder.AddAttribute(38, "Items", Elements);
            builder.AddAttribute(39, "Filterable", false);
            // QuickFilter is called once per row on each render. _searchString is read inside the
            // delegate, so the grid uses the current search text without being rebuilt.
            builder.AddAttribute(40, "QuickFilter", _quickFilter);
            builder.AddAttribute(41, "SortMode", SortMode.Multiple);
            builder.AddAttribute(42, "Groupable", false);
            builder.AddAttribute(43, "Hover", true);
            builder.AddAttribute(44, "Columns", (RenderFragment)BuildColumns);
            builder.AddAttribute(167, "PagerContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudDataGridPager<CustomerDTO>>(168);
                pagerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds six template columns in a fixed order: photo, name, phone, status, all-branch
        /// flag and actions. Each column's CellTemplate is a lambda that receives the row through
        /// context.Item.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TemplateColumn<CustomerDTO>>(45);
            builder.AddAttribute(46, "Title", "Customer");
            builder.AddAttribute(47, "Sortable", false);
            builder.AddAttribute(48, "Filterable", false);
            builder.AddAttribute(49, "CellTemplate", (RenderFragment<CellContext<CustomerDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudImage>(50);
                // The image source is the row's CustomerPhotoUrl as given. The inline style crops
                // it to a 50-pixel circle.
                cellBuilder.AddAttribute(51, "Src", context.Item.CustomerPhotoUrl);
                cellBuilder.AddAttribute(52, "Style", "border-radius:50px;display:flex;height:50px;width: 50px;");
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<CustomerDTO>>(54);
            builder.AddAttribute(55, "Title", "Customer");
            builder.AddAttribute(56, "Sortable", false);
            builder.AddAttribute(57, "Filterable", false);
            builder.AddAttribute(58, "CellTemplate", (RenderFragment<CellContext<CustomerDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(59, "p");
                cellBuilder.AddAttribute(60, "style", "font-weight:600;font-size:14px;");
                cellBuilder.AddContent(61, context.Item.CustomerName);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<CustomerDTO>>(63);
            builder.AddAttribute(64, "Title", "Phone No");
            builder.AddAttribute(65, "Sortable", false);
            builder.AddAttribute(66, "Filterable", false);
            builder.AddAttribute(67, "CellTemplate", (RenderFragment<CellContext<CustomerDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(68, "p");
                cellBuilder.AddAttribute(69, "style", "font-style: italic");
                cellBuilder.AddContent(70, context.Item.ContactNumber);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<CustomerDTO>>(72);
            builder.AddAttribute(73, "Title", "Status");
            builder.AddAttribute(74, "Sortable", false);
            builder.AddAttribute(75, "Filterable", false);
            builder.AddAttribute(76, "CellTemplate", (RenderFragment<CellContext<CustomerDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudSwitch<bool>>(77);
                cellBuilder.AddAttribute(78, "Color", Color.Success);
                cellBuilder.AddAttribute(79, "UncheckedColor", Color.Error);
                cellBuilder.AddAttribute(80, "Value", context.Item.IsActive);
                // Toggling a row's switch sets IsActive on the row object first, so the UI
                // reflects it at once. The handler then fetches the full CustomerDetailsDto,
                // copies the new value onto it and PUTs the whole record back. The grid is not
                // reloaded afterward.
                cellBuilder.AddAttribute(81, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                {
                    context.Item.IsActive = value;
                    // The interpolation inserts the literal text "{id}", and Replace then swaps it
                    // for the row's Id. For Id 42 the URL becomes
                    // "api/CustomerDetails/GetCustomerDetails/42". The same pattern builds the
                    // other id URLs in this class.
                    CustomerDetailsDto customerDetailsDto = await httpContext.GetItem<CustomerDetailsDto>($"api/CustomerDetails/GetCustomerDetails/{"{id}"}".Replace("{id}", context.Item.Id.ToString()));
                    customerDetailsDto.IsActive = value;
                    await httpContext.PutItem<CustomerDetailsDto>(customerDetailsDto, "api/CustomerDetails/UpdateAsync");
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<CustomerDTO>>(83);
            builder.AddAttribute(84, "Title", "All Branch");
            builder.AddAttribute(85, "Sortable", false);
            builder.AddAttribute(86, "Filterable", false);
            builder.AddAttribute(87, "CellTemplate", (RenderFragment<CellContext<CustomerDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudSwitch<bool>>(88);
                cellBuilder.AddAttribute(89, "Color", Color.Success);
                cellBuilder.AddAttribute(90, "UncheckedColor", Color.Error);
                // This switch is ReadOnly, so it only displays IsAllBranch. The ValueChanged
                // handler writes to the row object alone and sends nothing to the server.
                cellBuilder.AddAttribute(91, "ReadOnly", true);
                cellBuilder.AddAttribute(92, "Value", context.Item.IsAllBranch);
                cellBuilder.AddAttribute(93, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => context.Item.IsAllBranch = value));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<CustomerDTO>>(95);
            builder.AddAttribute(96, "Title", "Actions");
            builder.AddAttribute(97, "Sortable", false);
            // The header template replaces the plain title text so that "Actions" can sit centred
            // in a MudStack.
            builder.AddAttribute(98, "HeaderTemplate", (RenderFragment<HeaderContext<CustomerDTO>>)(context => headerBuilder =>
            {
                headerBuilder.OpenComponent<MudStack>(99);
                headerBuilder.AddAttribute(100, "Class", "mx-auto");
                headerBuilder.AddAttribute(101, "ChildContent", (RenderFragment)(stackBuilder => stackBuilder.AddContent(102, "Actions")));
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(103, "CellTemplate", (RenderFragment<CellContext<CustomerDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudStack>(104);
                cellBuilder.AddAttribute(105, "ChildContent", (RenderFragment)(outerBuilder =>
                {
                    outerBuilder.OpenComponent<MudStack>(106);
                    outerBuilder.AddAttribute(107, "Class", "mx-auto");
                    outerBuilder.AddAttribute(108, "Row", true);
                    // The lambda captures context.Item, so each row's buttons act on that row's
                    // CustomerDTO.
                    outerBuilder.AddAttribute(109, "ChildContent", (RenderFragment)(actionsBuilder => BuildActions(actionsBuilder, context.Item)));
                    outerBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the action buttons for one customer. Bio Data and the three-item menu always
        /// render. Edit, Sites and Delete each need their own permission flag. Each OnClick lambda
        /// captures item, so the handler receives the row it was drawn for.
        /// </summary>
        private void BuildActions(RenderTreeBuilder builder, CustomerDTO item)
        {
            builder.OpenComponent<MudIconButton>(110);
            builder.AddAttribute(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BioData(item)));
            builder.AddAttribute(112, "Size", Size.Small);
            builder.AddAttribute(113, "Color", Color.Secondary);
            builder.AddAttribute(114, "Variant", Variant.Filled);
            builder.AddAttribute(115, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 8H5c-1.66 0-3 1.34-3 3v6h4v4h12v-4h4v-6c0-1.66-1.34-3-3-3zm-3 11H8v-5h8v5zm3-7c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-9H6v4h12V3z\"/>");
            builder.AddAttribute(116, "DropShadow", false);
            builder.AddAttribute(117, "Class", "my-auto");
            builder.AddAttribute(118, "title", "Bio Data");
            builder.CloseComponent();
            if (rolePermission.CustomerEdit)
            {
                builder.OpenComponent<MudIconButton>(119);
                builder.AddAttribute(120, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(item)));
                builder.AddAttribute(121, "Size", Size.Small);
                builder.AddAttribute(122, "Color", Color.Success);
                builder.AddAttribute(123, "Variant", Variant.Filled);
                builder.AddAttribute(124, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                builder.AddAttribute(125, "DropShadow", false);
                builder.AddAttribute(126, "Class", "my-auto");
                builder.AddAttribute(127, "title", "UPDATE");
                builder.CloseComponent();
            }
            if (rolePermission.CustomerSites)
            {
                builder.OpenComponent<MudIconButton>(128);
                builder.AddAttribute(129, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateCustomerSiteAsync(item)));
                builder.AddAttribute(130, "Size", Size.Small);
                builder.AddAttribute(131, "Color", Color.Primary);
                builder.AddAttribute(132, "Variant", Variant.Filled);
                builder.AddAttribute(133, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 11V5l-3-3-3 3v2H3v14h18V11h-6zm-8 8H5v-2h2v2zm0-4H5v-2h2v2zm0-4H5V9h2v2zm6 8h-2v-2h2v2zm0-4h-2v-2h2v2zm0-4h-2V9h2v2zm0-4h-2V5h2v2zm6 12h-2v-2h2v2zm0-4h-2v-2h2v2z\"/>");
                builder.AddAttribute(134, "DropShadow", false);
                builder.AddAttribute(135, "Class", "my-auto");
                builder.AddAttribute(136, "title", "SITES");
                builder.CloseComponent();
            }
            if (rolePermission.CustomerDelete)
            {
                builder.OpenComponent<MudIconButton>(137);
                builder.AddAttribute(138, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(item)));
                builder.AddAttribute(139, "Size", Size.Small);
                builder.AddAttribute(140, "Color", Color.Error);
                builder.AddAttribute(141, "Variant", Variant.Filled);
                builder.AddAttribute(142, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                builder.AddAttribute(143, "DropShadow", false);
                builder.AddAttribute(144, "Class", "my-auto");
                builder.AddAttribute(145, "title", "DELETE");
                builder.CloseComponent();
            }
            // The menu holds Payment, Expenses and Ledger for every row, whatever the permissions.
            // Payment and Expenses navigate away, and Ledger opens a dialog.
            builder.OpenComponent<MudMenu>(146);
            builder.AddAttribute(147, "Style", "display: initial !important");
            builder.AddAttribute(148, "Size", Size.Small);
            builder.AddAttribute(149, "Variant", Variant.Filled);
            builder.AddAttribute(150, "Color", Color.Primary);
            builder.AddAttribute(151, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 8c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2zm0 2c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm0 6c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2z\"/>");
            builder.AddAttribute(152, "ChildContent", (RenderFragment)(menuBuilder =>
            {
                menuBuilder.OpenComponent<MudMenuItem>(153);
                menuBuilder.AddAttribute(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PaymentClick(item)));
                menuBuilder.AddAttribute(155, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(156, "Payment")));
                menuBuilder.CloseComponent();
                menuBuilder.OpenComponent<MudMenuItem>(158);
                menuBuilder.AddAttribute(159, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExpensesClick(item)));
                menuBuilder.AddAttribute(160, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(161, "Expenses")));
                menuBuilder.CloseComponent();
                menuBuilder.OpenComponent<MudMenuItem>(163);
                menuBuilder.AddAttribute(164, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CustomerLedgerDetails(item)));
                menuBuilder.AddAttribute(165, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(166, "Ledger")));
                menuBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens AddOrUpdate with the settings and a new CustomerDetailsDto. Only when the dialog
        /// returns data does it show the overlay, POST the record and reload. LoadData then hides
        /// the overlay, and a success snackbar follows.
        /// </summary>
        private async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            // Most text fields start with "-" instead of being empty, site-wise bill generation
            // starts enabled, and State starts with a preset value. Whatever the dialog sends back
            // is posted as returned.
            parameters.Add("customerDetailsDto", new CustomerDetailsDto
            {
                Address1 = "-",
                Address2 = "-",
                ContactPerson = "-",
                ContactNumber = "-",
                CustomerSiteWiseBillGenerator = true,
                Gst = "-",
                ReferralAddress = "-",
                ReferralName = "-",
                ReferralNumber = "-",
                State = "Tamil Nadu",
                BookPageNo = "-",
                AadharNumber="-"
            });
            // Awaiting Result blocks until the dialog closes. A null Data means the dialog closed
            // without returning a record, and in that case nothing is sent.
            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            if (dialog.Data != null)
            {
                isVisible = true;
                await httpContext.PostItem<CustomerDetailsDto>(dialog.Data as CustomerDetailsDto, $"api/CustomerDetails/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
        /// <summary>
        /// Shows the overlay while the full CustomerDetailsDto is fetched by Id, because the grid's
        /// CustomerDTO rows do not carry every editable field. The fetched record goes to
        /// AddOrUpdate, and if data comes back it is PUT to the server and the list is reloaded.
        /// </summary>
        public async Task UpdateAsync(CustomerDTO data)
        {
            isVisible = true;
            CustomerDetailsDto customerDetailsDto = await httpContext.GetItem<CustomerDetailsDto>($"api/CustomerDetails/GetCustomerDetails/{"{id}"}".Replace("{id}", data.Id.ToString()));
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("customerDetailsDto", customerDetailsDto);
            // The overlay is hidden before the dialog opens so that it does not sit over the
            // dialog while the user edits.
            isVisible = false;
            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data != null)
            {
                isVisible = true;
                await httpContext.PutItem<CustomerDetailsDto>(dialog.Data as CustomerDetailsDto, "api/CustomerDetails/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }
        /// <summary>
        /// Opens CustomerLedger in a large dialog that closes with its button or the Escape key,
        /// passing the customer Id as a string. Awaiting Result waits until the dialog closes, and
        /// nothing happens after that.
        /// </summary>
        public async Task CustomerLedgerDetails(CustomerDTO customerDetail)
        {
            DialogOptions _dialogOption = new DialogOptions()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Large,
                CloseOnEscapeKey = true
            };
            var parameters = new DialogParameters();
            parameters.Add("Id", customerDetail.Id.ToString());

            var dialog = await _dialogService.Show<CustomerLedger>("Customer Ledger", parameters, _dialogOption).Result;
        }
        /// <summary>
        /// Asks for confirmation before sending DELETE for the row's Id, then reloads the list and
        /// shows a snackbar. No overlay is shown during the request.
        /// </summary>
        private async Task DeleteAsync(CustomerDTO e)
        {
            var dialog = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");
            // ShowMessageBox yields a nullable bool. Comparing with true means both Cancel (false)
            // and dismissing the box (null) skip the delete.
            if (dialog == true)
            {
                await httpContext.DeleteItem($"api/CustomerDetails/DeleteAsync/{"{id}"}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }
        /// <summary>
        /// The three navigation handlers build a path from the customer Id, for example
        /// "/payments/customer/5" for Id 5. Passing false for forceLoad keeps the navigation
        /// client-side, and false for replace adds a history entry.
        /// </summary>
        private async Task PaymentClick(CustomerDTO e)
        {
            NavigationHelper.NavigateTo($"/payments/customer/{e.Id.ToString()}", false, false);
        }
        private async Task ExpensesClick(CustomerDTO e)
        {
            NavigationHelper.NavigateTo($"/expenses/customer/{e.Id.ToString()}", false, false);
        }
        public async Task UpdateCustomerSiteAsync(CustomerDTO e)
        {
            NavigationHelper.NavigateTo($"/masters/sites/updatecustomersite/{e.Id.ToString()}", false, false);
        }
        /// <summary>
        /// Shows the overlay, fetches the bio-data report as an HttpFileDTO and passes its FileData
        /// to the page's jsDownloadFile JavaScript function. It then hides the overlay and asks for
        /// a re-render so the overlay disappears.
        /// </summary>
        public async Task BioData(CustomerDTO e)
        {
            isVisible = true;
            var response = await httpContext.GetItem<HttpFileDTO>($"api/CustomerDetails/GetBioDataReport/{"{id}"}".Replace("{id}", e.Id.ToString()));
            // The download name is built from the Id, name and phone. Id 7, name "Alpha" and phone
            // "98450" give "7-Alpha-98450.pdf".
            await JS.InvokeVoidAsync("jsDownloadFile", $"{e.Id}-{e.CustomerName}-{e.ContactNumber}.pdf", response.FileData);
            isVisible = false;
            StateHasChanged();
        }
        private bool _sortNameByLength;
        private bool isVisible;

        /// <summary>
        /// Returns a sort key for CustomerDetailsDto. The key is the name length when
        /// _sortNameByLength is set and the name itself otherwise, so one delegate can sort either
        /// way. Both branches need CustomerName to be non-null.
        /// </summary>
        private Func<CustomerDetailsDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.CustomerName.Length;
            else
                return x.CustomerName;
        };

        private string _searchString;

        /// <summary>
        /// An empty or whitespace search keeps every row. Otherwise a row matches if its name or
        /// phone contains the text, ignoring case. Failing that, it matches if "name phone" joined
        /// with a space contains the text exactly, case included. CustomerName and ContactNumber
        /// must be non-null for these Contains calls.
        /// </summary>
        private Func<CustomerDTO, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.CustomerName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.ContactNumber.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            // This check catches searches that span both fields. With name "Alpha", phone "98450"
            // and search "Alpha 98", the first two checks fail, but "Alpha 98450" contains the
            // search text, so the row matches.
            if ($"{x.CustomerName} {x.ContactNumber}".Contains(_searchString))
                return true;

            return false;
        };
        /// <summary>
        /// The trail reads Home, Master, Customers, and every link points at "#". The Master icon
        /// is inline SVG markup, and the other two use MudBlazor's built-in material icons.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem> {
                    new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Master", href: "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
  new BreadcrumbItem("Customers", href: "#",icon:Icons.Material.Filled.Group),



        };
        /// <summary>
        /// Starts as an empty SettingsViewModel and is replaced during initialization. Create and
        /// Update pass it to AddOrUpdate, so a dialog opened before loading finishes gets the empty
        /// one.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        /// <summary>
        /// The grid's rows. This field starts as an empty list and is replaced wholesale by
        /// LoadData. BuildPanelContent shows the loading indicator only while it is null.
        /// </summary>
        IEnumerable<CustomerDTO>? Elements = new List<CustomerDTO>();

        List<string> _events = new();
        /// <summary>
        /// Default permissions apply until LoadPermissionData returns. Blazor can render while
        /// OnInitializedAsync is still awaiting, and these defaults decide which buttons appear in
        /// that render.
        /// </summary>
        RolePermission rolePermission = new RolePermission();
        /// <summary>
        /// The three awaits run in order, not in parallel. Permissions and settings arrive before
        /// the customer list, so by the time rows first appear, the permission-gated buttons and
        /// the dialog settings are ready.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();

        }
        /// <summary>
        /// Replaces Elements with a fresh list from the server, hides the overlay and asks for a
        /// re-render. Create, Update and Delete all end here, so it is also where their overlay is
        /// cleared.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<CustomerDTO>("api/CustomerDetails/GetListV2Async");
            isVisible = false;
            StateHasChanged();
        }
        /// <summary>
        /// Puts a text description of the click at the front of _events, so the newest entry is
        /// always at index 0. The description includes the row index and the clicked CustomerDetail
        /// serialized to JSON.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<CustomerDetail> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }
        /// <summary>
        /// Records the current selection as one JSON string at the front of _events, in the same
        /// newest-first order that RowClicked uses.
        /// </summary>
        private void SelectedItemsChanged(HashSet<CustomerDetail> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }
    }
}
