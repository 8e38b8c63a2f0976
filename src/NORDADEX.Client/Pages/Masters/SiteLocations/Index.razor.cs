/*
 * Renders a list page for site-location records, with a MudBlazor data grid offering search,
 * multi-column sorting, paging, and per-row edit and delete buttons, plus an Add button. On
 * initialization it fetches the user's permission flags and then the record list through the
 * injected HTTP wrapper. The flags decide which buttons get built, and the list feeds the grid.
 * Create, update and delete each open a dialog, call the matching API route when the user
 * confirms, then reload the whole list so the grid reflects server state. The quick filter reads
 * the search text that the toolbar field writes on every keystroke.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Caching.Memory;
using MudBlazor;
using System.Linq.Expressions;
using System.Text.Json;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.SiteLocations
{
    using SiteLocations = NORDADEX.Shared.Models.SiteLocations;

    /// <summary>
    /// The Route attribute registers the page at /masters/SiteLocations/index, and Authorize
    /// restricts it to authorized users.
    /// </summary>
    [Authorize]
    [Route("/masters/SiteLocations/index")]
    public class Index : ComponentBase
    {
        [Inject]
        private ISnackbar snackbar { get; set; }

        /// <summary>
        /// Every server call on this page goes through this HttpClientBase instance: permissions,
        /// list, create, update and delete.
        /// </summary>
        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        /// <summary>
        /// Each breadcrumb carries its label, the placeholder href "#", an enabled flag of false,
        /// and inline SVG path markup used as its icon; the list is copied to an array when handed
        /// to BlazePage.
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems =
        [
			new ( "Home", "#", false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>" ),
            new ( "Master", "#", false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4v2h16V4zm1 10v-2l-1-5H4l-1 5v2h1v6h10v-6h4v6h2v-6h1zm-9 4H6v-4h6v4z\"/>" ),
			new ( "SiteLocations", "#", false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 11V5l-3-3-3 3v2H3v14h18V11h-6zm-8 8H5v-2h2v2zm0-4H5v-2h2v2zm0-4H5V9h2v2zm6 8h-2v-2h2v2zm0-4h-2v-2h2v2zm0-4h-2V9h2v2zm0-4h-2V5h2v2zm6 12h-2v-2h2v2zm0-4h-2v-2h2v2z\"/>" )
        ];

		/// <summary>
		/// Starts as an empty list so the grid can render with no rows before the first load;
		/// LoadData replaces the whole reference rather than editing it.
		/// </summary>
		private IEnumerable<SiteLocations> Elements = new List<SiteLocations>();
        private List<string> _events = [];
        private string _searchString;
        private bool _sortNameByLength;

        /// <summary>
        /// This default instance is what the first render sees, because Blazor renders at the first
        /// await in OnInitializedAsync, before the real flags arrive.
        /// </summary>
        public RolePermission rolePermission = new RolePermission();

        /// <summary>
        /// The markup is built by hand. Each sequence number is a fixed literal tied to its call
        /// site, and Blazor's diffing compares frames by these numbers. Keep them constant and
        /// increasing in source order when adding or moving attributes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "Site Locations");
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(page =>
            {
                // This check is re-evaluated on every render, so the Add button appears once the
                // loaded permissions replace the default instance.
                if (rolePermission.SiteLocationAdd)
                {
                    page.OpenComponent<MudFab>(4);
                    page.AddAttribute(5, "Color", Color.Success);
                    page.AddAttribute(6, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                    page.AddAttribute(7, "Size", Size.Small);
                    page.AddAttribute(8, "IconSize", Size.Small);
                    page.AddAttribute(9, "Label", "Add");
                    page.AddAttribute(10, "Class", "d-flex justify-left mb-2");
                    // The callback is created with this component as receiver, so Blazor
                    // re-renders the page after CreateAsync finishes and the reloaded list becomes
                    // visible.
                    page.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => CreateAsync()));
                    page.CloseComponent();
                }

                page.OpenComponent<MudDataGrid<SiteLocations>>(12);
                page.AddAttribute(13, "Dense", true);
                page.AddAttribute(14, "MultiSelection", true);
                // The grid gets whatever list Elements points to at render time; after LoadData
                // assigns a new list, the next render passes the new one.
                page.AddAttribute(15, "Items", Elements);
                page.AddAttribute(16, "SortMode", SortMode.Multiple);
                page.AddAttribute(17, "Filterable", true);
                // The property builds a new delegate on each render, and that delegate reads
                // _searchString when the grid calls it.
                page.AddAttribute(18, "QuickFilter", _quickFilter);
                page.AddAttribute(19, "Hideable", true);
                page.AddAttribute(20, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<SiteLocations>>(this, RowClicked));
                page.AddAttribute(21, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<SiteLocations>>(this, SelectedItemsChanged));
                page.AddAttribute(22, "ToolBarContent", (RenderFragment)(toolbar =>
                {
                    toolbar.OpenComponent<MudText>(23);
                    toolbar.AddAttribute(24, "Typo", Typo.h6);
                    toolbar.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, "Site Locations")));
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudSpacer>(28);
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudTextField<string>>(30);
                    toolbar.AddAttribute(31, "Margin", Margin.Dense);
                    toolbar.AddAttribute(32, "Placeholder", "Search");
                    toolbar.AddAttribute(33, "Adornment", Adornment.Start);
                    // Immediate makes ValueChanged fire on each keystroke rather than on blur, so
                    // filtering follows typing.
                    toolbar.AddAttribute(34, "Immediate", true);
                    toolbar.AddAttribute(35, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                    toolbar.AddAttribute(36, "IconSize", Size.Small);
                    toolbar.AddAttribute(37, "Class", "mt-0");
                    toolbar.AddAttribute(38, "Value", _searchString);
                    // Storing the text and the resulting re-render are what make the grid re-run
                    // _quickFilter with the new search string.
                    toolbar.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
                    toolbar.CloseComponent();
                }));
                page.AddAttribute(40, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<PropertyColumn<SiteLocations, long>>(41);
                    // The Id is shown under the title "No" and is excluded from sorting and
                    // filtering.
                    columns.AddAttribute(42, "Property", (Expression<Func<SiteLocations, long>>)(x => x.Id));
                    columns.AddAttribute(43, "Title", "No");
                    columns.AddAttribute(44, "Sortable", (bool?)false);
                    columns.AddAttribute(45, "Filterable", (bool?)false);
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<SiteLocations, string>>(49);
                    columns.AddAttribute(50, "Property", (Expression<Func<SiteLocations, string>>)(x => x.SiteName));
                    columns.AddAttribute(51, "Title", "Site Location");
                    columns.AddAttribute(52, "Sortable", (bool?)true);
                    columns.AddAttribute(53, "Filterable", (bool?)true);
                    columns.CloseComponent();

                    columns.OpenComponent<TemplateColumn<SiteLocations>>(55);
                    columns.AddAttribute(56, "Title", "Status");
                    columns.AddAttribute(57, "Sortable", (bool?)false);
                    columns.AddAttribute(58, "Filterable", (bool?)false);
                    columns.AddAttribute(59, "CellTemplate", (RenderFragment<CellContext<SiteLocations>>)(context => cell =>
                    {
                        cell.OpenComponent<MudSwitch<bool>>(60);
                        cell.AddAttribute(61, "Color", Color.Success);
                        cell.AddAttribute(62, "UncheckedColor", Color.Error);
                        // The switch is read-only, so it only displays IsActive; changes to the
                        // flag happen in the AddOrUpdate dialog, not in the grid.
                        cell.AddAttribute(63, "ReadOnly", true);
                        cell.AddAttribute(64, "Value", context.Item.IsActive);
                        cell.AddAttribute(65, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => context.Item.IsActive = value));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<TemplateColumn<SiteLocations>>(67);
                    columns.AddAttribute(68, "Title", "All Branch");
                    columns.AddAttribute(69, "Sortable", (bool?)false);
                    columns.AddAttribute(70, "Filterable", (bool?)false);
                    columns.AddAttribute(71, "CellTemplate", (RenderFragment<CellContext<SiteLocations>>)(context => cell =>
                    {
                        cell.OpenComponent<MudSwitch<bool>>(72);
                        cell.AddAttribute(73, "Color", Color.Success);
                        cell.AddAttribute(74, "UncheckedColor", Color.Error);
                        cell.AddAttribute(75, "ReadOnly", true);
                        // Displays IsAllBranch the same way the Status column displays IsActive,
                        // as a read-only switch.
                        cell.AddAttribute(76, "Value", context.Item.IsAllBranch);
                        cell.AddAttribute(77, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => context.Item.IsAllBranch = value));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<TemplateColumn<SiteLocations>>(79);
                    columns.AddAttribute(80, "Title", "Actions");
                    columns.AddAttribute(81, "Sortable", (bool?)false);
                    columns.AddAttribute(82, "HeaderTemplate", (RenderFragment<HeaderContext<SiteLocations>>)(context => header =>
                    {
                        header.OpenComponent<MudStack>(83);
                        header.AddAttribute(84, "Class", "mx-auto");
                        header.AddAttribute(85, "ChildContent", (RenderFragment)(stack => stack.AddContent(86, "Actions")));
                        header.CloseComponent();
                    }));
                    columns.AddAttribute(87, "CellTemplate", (RenderFragment<CellContext<SiteLocations>>)(context => cell =>
                    {
                        cell.OpenComponent<MudStack>(88);
                        cell.AddAttribute(89, "ChildContent", (RenderFragment)(outer =>
                        {
                            outer.OpenComponent<MudStack>(90);
                            outer.AddAttribute(91, "Class", "mx-auto");
                            outer.AddAttribute(92, "Row", true);
                            outer.AddAttribute(93, "ChildContent", (RenderFragment)(buttons =>
                            {
                                // Edit and delete are gated by separate permission flags. If both
                                // are false, the Actions column renders an empty stack for every
                                // row.
                                if (rolePermission.SiteLocationEdit)
                                {
                                    buttons.OpenComponent<MudIconButton>(94);
                                    buttons.AddAttribute(95, "Size", Size.Small);
                                    buttons.AddAttribute(96, "Variant", Variant.Filled);
                                    buttons.AddAttribute(97, "Color", Color.Success);
                                    buttons.AddAttribute(98, "DropShadow", false);
                                    buttons.AddAttribute(99, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>");
                                    // The lambda captures this row's context.Item, so each button
                                    // acts on its own record.
                                    buttons.AddAttribute(100, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                                    buttons.AddAttribute(101, "Class", "my-auto");
                                    buttons.CloseComponent();
                                }
                                if (rolePermission.SiteLocationDelete)
                                {
                                    buttons.OpenComponent<MudIconButton>(102);
                                    buttons.AddAttribute(103, "Size", Size.Small);
                                    buttons.AddAttribute(104, "Variant", Variant.Filled);
                                    buttons.AddAttribute(105, "Color", Color.Error);
                                    buttons.AddAttribute(106, "DropShadow", false);
                                    buttons.AddAttribute(107, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>");
                                    // Like the edit button, this captures the row's item, so the
                                    // delete route is built from that record's Id.
                                    buttons.AddAttribute(108, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                                    buttons.AddAttribute(109, "Class", "my-auto");
                                    buttons.CloseComponent();
                                }
                            }));
                            outer.CloseComponent();
                        }));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                page.AddAttribute(110, "PagerContent", (RenderFragment)(pager =>
                {
                    // The pager pages whatever rows remain after the quick filter, and it replaces
                    // the default rows-per-page caption.
                    pager.OpenComponent<MudDataGridPager<SiteLocations>>(111);
                    pager.AddAttribute(112, "RowsPerPageString", "Rows Per Page");
                    pager.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

		/// <summary>
		/// Opens the AddOrUpdate dialog seeded with a new empty SiteLocations. The parameter key
		/// "customerDetailsDto" must match a parameter name on that dialog component, or MudBlazor
		/// cannot bind it.
		/// </summary>
		private async Task CreateAsync()
        {
             //Add
            var parameters = new DialogParameters { ["customerDetailsDto"] = new SiteLocations() };
            // Awaiting Result suspends until the dialog closes; a null Data means no record came
            // back, and nothing is sent.
            DialogResult dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            if (dialog.Data != null)
            {
                // The POST completes before the reload, so the fetched list already contains the
                // new record when the success message shows.
                await httpContext.PostItem<SiteLocations>(dialog.Data as SiteLocations, "api/SiteLocations/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }

        /// <summary>
        /// Passes the grid's own row object into the dialog, not a copy. A returned record is sent
        /// with PUT to a fixed route, then the list is refetched.
        /// </summary>
        public async Task UpdateAsync(SiteLocations e)
        {
            //Update
            var parameters = new DialogParameters { ["customerDetailsDto"] = e };
            DialogResult dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data != null)
            {
                await httpContext.PutItem<SiteLocations>(dialog.Data as SiteLocations, $"api/SiteLocations/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }

        /// <summary>
        /// Asks for confirmation before any request is sent; the record is removed on the server,
        /// then the grid is refreshed from a fresh fetch.
        /// </summary>
        private async Task DeleteAsync(SiteLocations e)
        {
            //Delete
            var result = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", yesText: "Delete!", cancelText: "Cancel");
            // ShowMessageBox yields a nullable bool, and only an explicit true proceeds; null and
            // false both leave the record alone.
            if (result != null && (bool)result)
            {
                // The placeholder is replaced with the record's numeric Id; for Id 42 the request
                // becomes "api/SiteLocations/DeleteAsync/42".
                string request = "api/SiteLocations/DeleteAsync/{id}".Replace("{id}", e.Id.ToString());
                await httpContext.DeleteItem(request);
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }

        private Func<SiteLocations, object> _sortBy => x =>
		{
			if (_sortNameByLength)
				return x.SiteName.Length;
			else
				return x.SiteName;
		};

		/// <summary>
		/// The grid calls this once per row. It returns true at the first check that matches, so
		/// later checks only run for rows the earlier ones rejected.
		/// </summary>
		private Func<SiteLocations, bool> _quickFilter => x =>
		{
			// An empty or whitespace-only search keeps every row, so clearing the box restores the
			// full list.
			if (string.IsNullOrWhiteSpace(_searchString))
				return true;

			// This match ignores case, so a search for "nor" matches a site named "North Yard".
			if (x.SiteName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
				return true;

			if (x.Info1.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
				return true;

			// The three Info fields are joined with single spaces, so a search can span fields.
			// For example, with Info1 "A1" and Info2 "B2", the search "A1 B2" matches.
			if ($"{x.Info1} {x.Info2} {x.Info3}".Contains(_searchString))
				return true;

			return false;
		};

		/// <summary>
		/// Permissions load before the data, and each step must finish before the next. Until then
		/// the page shows the default flags and an empty grid.
		/// </summary>
		protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            await LoadData();
        }
        protected async Task LoadData()
        {
            // Replaces the list reference without calling StateHasChanged. The new rows appear
            // through the re-render that follows the EventCallback or lifecycle method that
            // awaited this call.
            Elements = await httpContext.GetListItems<SiteLocations>("api/SiteLocations/GetListAsync");
        }
        private void RowClicked(DataGridRowClickEventArgs<SiteLocations> args)
        {
            // Each click inserts at index 0, so the newest entry comes first. The entry records
            // the row index and the clicked item serialized to JSON.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }


        private void SelectedItemsChanged(HashSet<SiteLocations> items)
        {
            // Logged the same way as row clicks, newest first; the selected set serializes as a
            // JSON array of the chosen records.
            _events.Insert(0, "Event = SelectedItemsChanged, Data = " + System.Text.Json.JsonSerializer.Serialize(items));
        }
    }
}
