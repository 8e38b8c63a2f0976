/*
 * Renders the vendor master page entirely in C#, with no Razor markup: a panel holding a search
 * box, an Add button shown only with permission, and a MudDataGrid of vendors. Each grid row has
 * ledger, update and delete actions and a switch that toggles the vendor's active flag.
 * OnInitializedAsync loads role permissions, builds a SignalR hub connection and fills Elements
 * from the vendor list endpoint. The create, update and delete handlers call LoadData after
 * sending their request, so the grid is rebuilt from the server's list. The search text lives in
 * _searchString, and the _quickFilter delegate reads it each time the grid filters rows.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using System.Linq.Expressions;
using System.Text.Json;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.Vendor
{
    [Authorize]
    [Route("/masters/Vendor/index")]
    public class Index : ComponentBase
    {
        [Inject]
        private NavigationManager NavigationHelper { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        /// <summary>
        /// Every crumb uses "#" as its link and passes inline SVG markup as its icon. BlazePage
        /// receives the list as an array.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Home", "#", false, icon: "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
            new BreadcrumbItem("Master", "#", false, icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new BreadcrumbItem("Vendor", "#", false, icon: "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M12,12.75c1.63,0,3.07,0.39,4.24,0.9c1.08,0.48,1.76,1.56,1.76,2.73L18,18H6l0-1.61c0-1.18,0.68-2.26,1.76-2.73 C8.93,13.14,10.37,12.75,12,12.75z M4,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C2,12.1,2.9,13,4,13z M5.13,14.1 C4.76,14.04,4.39,14,4,14c-0.99,0-1.93,0.21-2.78,0.58C0.48,14.9,0,15.62,0,16.43V18l4.5,0v-1.61C4.5,15.56,4.73,14.78,5.13,14.1z M20,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C18,12.1,18.9,13,20,13z M24,16.43c0-0.81-0.48-1.53-1.22-1.85 C21.93,14.21,20.99,14,20,14c-0.39,0-0.76,0.04-1.13,0.1c0.4,0.68,0.63,1.46,0.63,2.29V18l4.5,0V16.43z M12,6c1.66,0,3,1.34,3,3 c0,1.66-1.34,3-3,3s-3-1.34-3-3C9,7.34,10.34,6,12,6z\"/></g>"),
        };

        /// <summary>
        /// Starts as an empty list, not null, so the first render shows an empty grid and a count
        /// of 0 rather than the loading spinner.
        /// </summary>
        private IEnumerable<NORDADEX.Shared.Models.Vendor> Elements = new List<NORDADEX.Shared.Models.Vendor>();

        /// <summary>
        /// Passed unchanged into both the create and update dialogs.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new();

        /// <summary>
        /// Starts as null; _quickFilter treats null, empty and whitespace-only text alike and lets
        /// every row through.
        /// </summary>
        private string _searchString;

        /// <summary>
        /// Filled only by RowClicked and SelectedItemsChanged, which insert at index 0 so the
        /// newest entry comes first.
        /// </summary>
        private List<string> _events = new();
        /// <summary>
        /// Read only by _sortBy, where it switches the sort key from the name text to the name
        /// length.
        /// </summary>
        private bool _sortNameByLength;
        /// <summary>
        /// Replaced in OnInitializedAsync; until then, the default-constructed instance decides
        /// which buttons render.
        /// </summary>
        private RolePermission rolePermission = new RolePermission();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "Vendor");
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            // Each nested RenderFragment has its own builder, so sequence numbers restart at 0
            // inside each lambda without clashing with the outer ones.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(pageBuilder =>
            {
                pageBuilder.OpenComponent<MudGrid>(0);
                pageBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<MudItem>(0);
                    gridBuilder.AddAttribute(1, "sm", 12);
                    gridBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<BlazePanel>(0);
                        // The null-conditional and ?? 0 keep the title valid if Elements is null.
                        // Count() walks the whole sequence on every render.
                        itemBuilder.AddAttribute(1, "Title", $"Vendor ({Elements?.Count() ?? 0})");
                        itemBuilder.AddAttribute(2, "PanelActionsSpacing", 4);
                        // Method groups are converted to RenderFragment delegates, so both
                        // sections are rebuilt on each render and pick up the current search text
                        // and permissions.
                        itemBuilder.AddAttribute(3, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
                        itemBuilder.AddAttribute(4, "ChildContent", (RenderFragment)BuildVendorGrid);
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                pageBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the panel header: a search input and, if the user holds the Vendors permission,
        /// an Add button.
        /// </summary>
        private void BuildPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(0);
            // Immediate makes the input raise ValueChanged on each keystroke rather than on blur,
            // so the grid filters as the user types.
            builder.AddAttribute(1, "Immediate", true);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Placeholder", "Type to search");
            builder.AddAttribute(4, "Margin", Margin.Dense);
            builder.AddAttribute(5, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            builder.AddAttribute(6, "Value", _searchString);
            // Creating the callback with this as receiver makes the component re-render after the
            // value is stored. That re-render lets the grid run _quickFilter again with the new
            // text.
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchString = value; }));
            builder.CloseComponent();
            // The button uses sequence numbers 8 to 12 whether or not it is shown, so the diff can
            // match it across renders when the permission changes.
            if (rolePermission.Vendors)
            {
                builder.OpenComponent<BlazeButton>(8);
                builder.AddAttribute(9, "Color", Color.Info);
                builder.AddAttribute(10, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
                builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
                builder.AddAttribute(12, "Text", "Add");
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Shows a spinner while Elements is null and the data grid otherwise.
        /// </summary>
        private void BuildVendorGrid(RenderTreeBuilder builder)
        {
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(0);
                builder.AddAttribute(1, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(2, "Row", true);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    stackBuilder.AddMarkupContent(0, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    stackBuilder.OpenComponent<MudText>(1);
                    stackBuilder.AddAttribute(2, "Class", "my-auto");
                    stackBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Loading Data")));
                    stackBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                // Returning here keeps the spinner and the grid from ever rendering together.
                return;
            }

            // The grid branch starts at sequence 4 so its frames never share numbers with the
            // spinner branch's 0 to 3.
            builder.OpenComponent<MudDataGrid<NORDADEX.Shared.Models.Vendor>>(4);
            builder.AddAttribute(5, "Elevation", 0);
            builder.AddAttribute(6, "Items", Elements);
            builder.AddAttribute(7, "Filterable", false);
            // The grid calls this delegate for each item, and only items it returns true for are
            // shown and paged.
            builder.AddAttribute(8, "QuickFilter", _quickFilter);
            builder.AddAttribute(9, "SortMode", SortMode.Multiple);
            builder.AddAttribute(10, "Groupable", false);
            builder.AddAttribute(11, "Hover", true);
            builder.AddAttribute(12, "Columns", (RenderFragment)BuildVendorColumns);
            // A pager with no parameters set, so page size and navigation use MudDataGridPager's
            // defaults.
            builder.AddAttribute(13, "PagerContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudDataGridPager<NORDADEX.Shared.Models.Vendor>>(0);
                pagerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Declares five template columns. Each column owns its own range of sequence numbers (0,
        /// 5, 10, 15, 20), which keeps attributes from colliding across columns.
        /// </summary>
        private void BuildVendorColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.Vendor>>(0);
            builder.AddAttribute(1, "Title", "Vendor");
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.Vendor>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(0, "p");
                cellBuilder.AddAttribute(1, "style", "font-weight:600;font-size:14px;");
                cellBuilder.AddContent(2, context.Item.Name);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.Vendor>>(5);
            builder.AddAttribute(6, "Title", "Contact Info");
            builder.AddAttribute(7, "Sortable", false);
            builder.AddAttribute(8, "Filterable", false);
            builder.AddAttribute(9, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.Vendor>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(0, "p");
                cellBuilder.AddAttribute(1, "style", "font-weight:600;font-size:14px;");
                cellBuilder.AddContent(2, context.Item.PhoneNumber);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.Vendor>>(10);
            builder.AddAttribute(11, "Title", "Status");
            builder.AddAttribute(12, "Sortable", false);
            builder.AddAttribute(13, "Filterable", false);
            builder.AddAttribute(14, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.Vendor>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudSwitch<bool>>(0);
                cellBuilder.AddAttribute(1, "Color", Color.Success);
                cellBuilder.AddAttribute(2, "UncheckedColor", Color.Error);
                cellBuilder.AddAttribute(3, "Value", context.Item.IsActive);
                // The row's IsActive is set before the PUT, so the switch shows the new state at
                // once and no list reload follows. The DTO is copied field by field from the row,
                // with IsActive taken from the switch value.
                cellBuilder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value => { context.Item.IsActive = value; await httpContext.PutItem(new VendorDto { Id = context.Item.Id, Name = context.Item.Name, PhoneNumber = context.Item.PhoneNumber, EmailId = context.Item.EmailId, Company = context.Item.Company, GSTIN = context.Item.GSTIN, AddressLine1 = context.Item.AddressLine1, AddressLine2 = context.Item.AddressLine2, PinCode = context.Item.PinCode, SelectState = context.Item.SelectState, City = context.Item.City, OpeningBalance = context.Item.OpeningBalance, DebitAmt = context.Item.DebitAmt, CreditAmt = context.Item.CreditAmt, Balance = context.Item.Balance, CustomerId = context.Item.CustomerId, TDSPercentage = context.Item.TDSPercentage, TCSPercentage = context.Item.TCSPercentage, IsActive = value, IsDeleted = context.Item.IsDeleted }, "api/Vendor/UpdateAsync"); }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.Vendor>>(15);
            builder.AddAttribute(16, "Title", "Notes");
            builder.AddAttribute(17, "Sortable", false);
            builder.AddAttribute(18, "Filterable", false);
            builder.AddAttribute(19, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.Vendor>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(0, "p");
                cellBuilder.AddAttribute(1, "style", "font-weight:600;font-size:14px;");
                // The column titled Notes shows the item's CreatedAt value, followed by a
                // MudSpacer.
                cellBuilder.AddContent(2, context.Item.CreatedAt);
                cellBuilder.CloseElement();
                cellBuilder.OpenComponent<MudSpacer>(3);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<NORDADEX.Shared.Models.Vendor>>(20);
            builder.AddAttribute(21, "Title", "Actions");
            builder.AddAttribute(22, "Sortable", false);
            // The header places the word Actions in a MudStack with mx-auto instead of using the
            // plain Title text.
            builder.AddAttribute(23, "HeaderTemplate", (RenderFragment<HeaderContext<NORDADEX.Shared.Models.Vendor>>)(context => headerBuilder =>
            {
                headerBuilder.OpenComponent<MudStack>(0);
                headerBuilder.AddAttribute(1, "Class", "mx-auto");
                headerBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(stackBuilder => stackBuilder.AddMarkupContent(0, "Actions")));
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(24, "CellTemplate", (RenderFragment<CellContext<NORDADEX.Shared.Models.Vendor>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudStack>(0);
                cellBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(outerBuilder =>
                {
                    outerBuilder.OpenComponent<MudStack>(0);
                    outerBuilder.AddAttribute(1, "Class", "mx-auto");
                    outerBuilder.AddAttribute(2, "Row", true);
                    outerBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        // The ledger button has no permission check. Update and delete appear only
                        // with the VendorEdit and VendorDelete flags.
                        AddActionButton(buttonBuilder, 0, () => VendorLedgerDetails(context.Item), Color.Warning, "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><path d=\"M22,7V5h-3V2h-2v3h-4V2h-2v3H7V2H5v3H2v2h3v4H2v2h3v4H2v2h3v3h2v-3h4v3h2v-3h4v3h2v-3h3v-2h-3v-4h3v-2h-3V7H22z M7,7h4v4 H7V7z M7,17v-4h4v4H7z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>", "LEDGER");
                        if (rolePermission.VendorEdit)
                        {
                            AddActionButton(buttonBuilder, 1, () => UpdateAsync(context.Item), Color.Success, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>", "UPDATE");
                        }
                        if (rolePermission.VendorDelete)
                        {
                            AddActionButton(buttonBuilder, 2, () => DeleteAsync(context.Item), Color.Error, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>", "DELETE");
                        }
                    }));
                    outerBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps one icon button in a region keyed by sequence, so numbering inside restarts at 0.
        /// Buttons 0, 1 and 2 stay distinct even when the conditional ones are skipped.
        /// </summary>
        private void AddActionButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, Color color, string icon, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudIconButton>(0);
            // The Func<Task> overload ignores the mouse event arguments and re-renders this
            // component after the handler's task completes.
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(2, "Size", Size.Small);
            builder.AddAttribute(3, "Color", color);
            builder.AddAttribute(4, "Variant", Variant.Filled);
            builder.AddAttribute(5, "Icon", icon);
            builder.AddAttribute(6, "DropShadow", false);
            builder.AddAttribute(7, "Class", "my-auto");
            builder.AddAttribute(8, "title", title);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Opens the create dialog with a placeholder VendorDto. If the dialog returns data, the
        /// method checks the freshly fetched list for a duplicate and posts only when none is
        /// found.
        /// </summary>
        private async Task CreateAsync()
        {
            // Text fields start as "NA" or "-", amounts and percentages as 0, and the state as
            // "33-Tamil Nadu", so the dialog opens with every field filled.
            var parameters = new DialogParameters { { "settingsViewModel", settingsViewModel }, { "vendorDto", new VendorDto { Name="NA", PhoneNumber="-",EmailId="-",Company="-",GSTIN="-",AddressLine1="-",AddressLine2="-",PinCode="-", SelectState="33-Tamil Nadu", City="-",OpeningBalance=0,DebitAmt=0,CreditAmt=0,Balance=0,CustomerId=null,IsTDS=false, TDSPercentage=0,IsTCS=false, TCSPercentage=0 } } };
            var dialog = _dialogService.Show<AddOrUpdate>("Create", parameters);
            var result = await dialog.Result;
            // A dialog closed without data skips the fetch, the check and the post.
            if (result.Data != null)
            {
                var model = result.Data as VendorDto;
                // The list is fetched again before the duplicate check. Elements is therefore
                // refreshed even when the create is rejected.
                Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.Vendor>("api/Vendor/GetListAsync");
                // Since && binds tighter than ||, the CustomerDetail null check guards only the
                // customer-name comparison. For example, an existing "ABC" and a new "abc" both
                // lower to "abc", which shows the error and skips the POST.
                if (Elements.Any(x => x.Name.ToLower() == model?.Name.ToLower() || x.CustomerDetail != null && x.CustomerDetail.CustomerName.ToLower() == model?.SelectedCustomerDetail?.CustomerName.ToLower()))
                {
                    snackbar.Add($"Vendor Already Exist", Severity.Error);                    
                }
                else
                {
                    // LoadData runs after the POST so the grid includes the new vendor before the
                    // success message is shown.
                    await httpContext.PostItem(result.Data as VendorDto, "api/Vendor/AddAsync");
                    await LoadData();
                    snackbar.Add($"Created Successfully", Severity.Success);
                }
            }
        }

        /// <summary>
        /// Builds a separate VendorDto from the row for the dialog, so edits made in the dialog
        /// reach the grid only through the PUT and the reload that follows. No duplicate check runs
        /// here, unlike in CreateAsync.
        /// </summary>
        public async Task UpdateAsync(NORDADEX.Shared.Models.Vendor e)
        {
            var parameters = new DialogParameters { { "settingsViewModel", settingsViewModel }, { "vendorDto", new VendorDto {Id=e.Id,  Name = e.Name, PhoneNumber = e.PhoneNumber, EmailId = e.EmailId, Company = e.Company, GSTIN = e.GSTIN, AddressLine1 = e.AddressLine1, AddressLine2 = e.AddressLine2, PinCode = e.PinCode, SelectState = e.SelectState, City = e.City, OpeningBalance = e.OpeningBalance, DebitAmt = e.DebitAmt, CreditAmt = e.CreditAmt, Balance = e.Balance, CustomerId = e.CustomerId, TDSPercentage = e.TDSPercentage, TCSPercentage = e.TCSPercentage, IsActive=e.IsActive, IsDeleted=e.IsDeleted} } };
            var dialog = _dialogService.Show<AddOrUpdate>("Update", parameters);
            var result = await dialog.Result;
            if (result.Data != null)
            {
                // The dialog's returned data is sent as is. The snackbar appears before LoadData
                // finishes.
                await httpContext.PutItem(result.Data as VendorDto, "api/Vendor/UpdateAsync");
                snackbar.Add($"Updated Successfully", Severity.Success);
                await LoadData();
            }
        }

        /// <summary>
        /// Opens the ledger dialog at extra-large width, with a close button and Escape to close.
        /// Only the vendor's Id is passed, as a string.
        /// </summary>
        public async Task VendorLedgerDetails(NORDADEX.Shared.Models.Vendor vendor)
        {
            var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.ExtraLarge, CloseOnEscapeKey = true };
            DialogParameters keyValuePairs = new DialogParameters();
            keyValuePairs.Add("Id", vendor.Id.ToString());
            var dialog = _dialogService.Show<VendorLedger>("Vendor Ledger", keyValuePairs, options);
            // Waiting for the dialog to close adds no reload; nothing on this page changes
            // afterward.
            var result = await dialog.Result;
        }

        /// <summary>
        /// Asks for confirmation, then deletes by Id and reloads the list.
        /// </summary>
        private async Task DeleteAsync(NORDADEX.Shared.Models.Vendor e)
        {
            var result = await _dialogService.ShowMessageBox
            (
                "Delete Confirmation",
                "Deleting can not be undone!",
                yesText: "Delete!",
                cancelText: "Cancel"
            );
            // ShowMessageBox yields a nullable bool. GetValueOrDefault turns a dismissed box
            // (null) into false, so only the Delete button proceeds.
            if (result.GetValueOrDefault())
            {
                // The Id replaces the literal {id} placeholder to form the route, for example
                // api/Vendor/DeleteAsync/42.
                await httpContext.DeleteItem("api/Vendor/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add($"Record Deleted", Severity.Success);
            }
        }

        /// <summary>
        /// Returns a boxed sort key: the name's length when _sortNameByLength is set, the name
        /// itself otherwise.
        /// </summary>
        private Func<VendorDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.Name.Length;
            else
                return x.Name;
        };


        /// <summary>
        /// An expression-bodied property, so each access builds a new delegate that reads
        /// _searchString at call time rather than at creation.
        /// </summary>
        private Func<NORDADEX.Shared.Models.Vendor, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            // The name and phone checks ignore case, so "abc" matches a vendor named "ABC".
            if (x.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.PhoneNumber.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            // Joins name, phone and company with spaces and matches with the default ordinal,
            // case-sensitive Contains. For Name "ABC" and phone "123", the search "ABC 12" is
            // found only here, as is any text in Company.
            if ($"{x.Name} {x.PhoneNumber} {x.Company}".Contains(_searchString))
                return true;

            return false;
        };


        /// <summary>
        /// Permissions load first so the first render after this await shows the right buttons. The
        /// hub connection is then built and the vendor list loaded.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            // ToAbsoluteUri resolves /chathub against the app's base address.
            hubConnection = new HubConnectionBuilder()
               .WithUrl(NavigationHelper.ToAbsoluteUri("/chathub"))
               .Build();

            // Each ReceiveMessage broadcast starts a background reload through CallLoadData, then
            // asks for a re-render.
            hubConnection.On("ReceiveMessage", () =>
            {
                CallLoadData();
                StateHasChanged();
            });
            // The component may already have rendered once during the earlier await, using the
            // empty initial list.
            await LoadData();
        }
        /// <summary>
        /// Runs LoadData on the thread pool and returns at once, so the hub handler does not wait
        /// for the fetch.
        /// </summary>
        void CallLoadData()
        {
            Task.Run(async () =>
            {
                await LoadData();
            });
        }

        /// <summary>
        /// Replaces Elements with the server's full vendor list. The grid and the title count
        /// follow on the next render.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<NORDADEX.Shared.Models.Vendor>("api/Vendor/GetListAsync");
        }
        /// <summary>
        /// Assigned in OnInitializedAsync; IsConnected, SendMessage and Dispose all read it.
        /// </summary>
        HubConnection hubConnection;

        /// <summary>
        /// Invokes the hub's SendMessage method with no arguments.
        /// </summary>
        Task SendMessage() => hubConnection.SendAsync("SendMessage");

        /// <summary>
        /// True only while the connection state is Connected.
        /// </summary>
        public bool IsConnected => hubConnection.State == HubConnectionState.Connected;

        /// <summary>
        /// Starts the hub connection's asynchronous disposal without waiting for it to finish.
        /// </summary>
        public void Dispose()
        {
            hubConnection.DisposeAsync();
        }

        /// <summary>
        /// Records the clicked row's index and its JSON-serialized item at the front of _events.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<NORDADEX.Shared.Models.Vendor> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// Records the whole selected set, serialized to JSON, at the front of _events.
        /// </summary>
        private void SelectedItemsChanged(HashSet<NORDADEX.Shared.Models.Vendor> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }
    }
}
