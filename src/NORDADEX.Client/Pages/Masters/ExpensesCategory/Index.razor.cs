/*
 * Renders an authorized page that lists expense categories in a MudBlazor data grid, with a search
 * box, an Add button, a status switch per row and edit and delete buttons. The render tree is
 * built by hand: BuildRenderTree wraps RenderPanel, which draws the panel actions and content, and
 * these in turn use RenderColumns and RenderActions. On initialization the page loads the user's
 * permissions and then the category list from the API. Elements, _searchString and rolePermission
 * are shared between rendering and the handlers. The create, update and delete handlers each call
 * the API and then reload Elements so the grid shows server state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq.Expressions;
using System.Text.Json;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.ExpensesCategory
{
    [Authorize]
    [Route("/masters/expensescategory/index")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Holds the search text bound to the search input and read by _quickFilter; a null or
        /// whitespace value shows every row.
        /// </summary>
        private string _searchString;
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] IDialogService _dialogService { get; set; }
        /// <summary>
        /// The fourth argument of each breadcrumb is inline SVG path markup used as its icon.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new()
       {
                   new BreadcrumbItem("Home", "#", false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
                   new BreadcrumbItem("Master", "#", false, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
                   new BreadcrumbItem("Expense Category", "#", false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2l-5.5 9h11z\"/><circle cx=\"17.5\" cy=\"17.5\" r=\"4.5\"/><path d=\"M3 13.5h8v8H3z\"/>")
       };
        /// <summary>
        /// Starts as an empty list, so the first render shows an empty grid rather than the loading
        /// indicator. It becomes null only if GetListItems returns null, which makes
        /// RenderPanelContent show the loading state.
        /// </summary>
        private IEnumerable<ExpenseCategory> Elements = new List<ExpenseCategory>();
        /// <summary>
        /// Newest-first log of grid events, filled by RowClicked and SelectedItemsChanged.
        /// </summary>
        private List<string> _events = new List<string>();

        /// <summary>
        /// Nests BlazePage, then MudGrid, then one MudItem that holds RenderPanel. Sequence numbers
        /// are literal constants, so Blazor's diffing can match frames across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "Expenses Category");
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudGrid>(4);
                gridBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudItem>(6);
                    // A value of 12 spans the full width of MudBlazor's 12-column grid from the
                    // small breakpoint upward.
                    itemBuilder.AddAttribute(7, "sm", 12);
                    itemBuilder.AddAttribute(8, "ChildContent", (RenderFragment)RenderPanel);
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The title counts the whole list, not the filtered rows: 3 loaded categories give
        /// "Expenses Category (3)", and a null list gives 0.
        /// </summary>
        private void RenderPanel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePanel>(9);
            builder.AddAttribute(10, "Title", $"Expenses Category ({Elements?.Count() ?? 0})");
            builder.AddAttribute(11, "PanelActionsSpacing", 4);
            builder.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
            builder.AddAttribute(26, "ChildContent", (RenderFragment)RenderPanelContent);
            builder.CloseComponent();
        }

        private void RenderPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(13);
            // Immediate makes ValueChanged fire on each keystroke instead of on blur, so the grid
            // filters while the user types.
            builder.AddAttribute(14, "Immediate", true);
            builder.AddAttribute(15, "Variant", Variant.Outlined);
            builder.AddAttribute(16, "Placeholder", "Type to search");
            builder.AddAttribute(17, "Margin", Margin.Dense);
            builder.AddAttribute(18, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            builder.AddAttribute(19, "Value", _searchString);
            // Because the callback is created with this as receiver, the page re-renders after
            // _searchString changes, and the grid re-applies _quickFilter.
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            builder.CloseComponent();
            // Until OnInitializedAsync has loaded permissions, rolePermission is a default
            // instance, so the Add button depends on that default.
            if (rolePermission.Expenses)
            {
                builder.OpenComponent<BlazeButton>(21);
                builder.AddAttribute(22, "Color", Color.Info);
                builder.AddAttribute(23, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
                builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
                builder.AddAttribute(25, "Text", "Add");
                builder.CloseComponent();
            }
        }

        private void RenderPanelContent(RenderTreeBuilder builder)
        {
            // A null list means the data is not loaded, so a spinner and the text "Loading Data"
            // replace the grid.
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(27);
                builder.AddAttribute(28, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(29, "Row", true);
                builder.AddAttribute(30, "ChildContent", (RenderFragment)(loadingBuilder =>
                {
                    loadingBuilder.AddMarkupContent(31, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    loadingBuilder.OpenComponent<MudText>(32);
                    loadingBuilder.AddAttribute(33, "Class", "my-auto");
                    loadingBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(35, "Loading Data")));
                    loadingBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                // Returning here keeps the grid from rendering over a null item list.
                return;
            }

            builder.OpenComponent<MudDataGrid<ExpenseCategory>>(36);
            builder.AddAttribute(37, "Elevation", 0);
            // The grid sorts, filters and pages in memory over this list.
            builder.AddAttribute(38, "Items", Elements);
            builder.AddAttribute(39, "Filterable", false);
            // Each read of _quickFilter builds a new delegate. The grid calls it for every item,
            // and it reads the current _searchString.
            builder.AddAttribute(40, "QuickFilter", _quickFilter);
            builder.AddAttribute(41, "SortMode", SortMode.Multiple);
            builder.AddAttribute(42, "Groupable", false);
            builder.AddAttribute(43, "Hover", true);
            builder.AddAttribute(44, "Columns", (RenderFragment)RenderColumns);
            // Adds a pager with default settings under the grid.
            builder.AddAttribute(104, "PagerContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudDataGridPager<ExpenseCategory>>(105);
                pagerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Defines four columns: the sortable category name, an editable status switch, a notes
        /// cell and the per-row actions.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PropertyColumn<ExpenseCategory, string>>(45);
            // The expression lets the grid both read CategoryName for display and sort by it.
            builder.AddAttribute(46, "Property", (Expression<Func<ExpenseCategory, string>>)(x => x.CategoryName));
            builder.AddAttribute(47, "Title", "Category");
            builder.AddAttribute(48, "Sortable", true);
            builder.AddAttribute(49, "Filterable", true);
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<ExpenseCategory>>(51);
            builder.AddAttribute(52, "Title", "Status");
            builder.AddAttribute(53, "Sortable", false);
            builder.AddAttribute(54, "Filterable", false);
            builder.AddAttribute(55, "CellTemplate", (RenderFragment<CellContext<ExpenseCategory>>)(statusContext => statusBuilder =>
            {
                statusBuilder.OpenComponent<MudSwitch<bool>>(56);
                statusBuilder.AddAttribute(57, "Color", Color.Success);
                statusBuilder.AddAttribute(58, "UncheckedColor", Color.Error);
                statusBuilder.AddAttribute(59, "Value", statusContext.Item.IsActive);
                // Sets IsActive on the row's own object first, so the switch shows the new value,
                // then sends the whole item with PUT. The list is not reloaded afterwards.
                statusBuilder.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                {
                    statusContext.Item.IsActive = value;
                    await httpContext.PutItem(statusContext.Item, "api/ExpenseCategory/UpdateAsync");
                }));
                statusBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<ExpenseCategory>>(62);
            builder.AddAttribute(63, "Title", "Notes");
            builder.AddAttribute(64, "Sortable", false);
            builder.AddAttribute(65, "Filterable", false);
            builder.AddAttribute(66, "CellTemplate", (RenderFragment<CellContext<ExpenseCategory>>)(notesContext => notesBuilder =>
            {
                notesBuilder.OpenElement(67, "p");
                notesBuilder.AddAttribute(68, "style", "font-weight:600;font-size:14px;");
                // Writes the item's CreatedAt value as the cell text.
                notesBuilder.AddContent(69, notesContext.Item.CreatedAt);
                notesBuilder.CloseElement();
                notesBuilder.OpenComponent<MudSpacer>(71);
                notesBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<ExpenseCategory>>(73);
            builder.AddAttribute(74, "Title", "Actions");
            builder.AddAttribute(75, "Sortable", false);
            // Replaces the default header with a centered "Actions" label.
            builder.AddAttribute(76, "HeaderTemplate", (RenderFragment<HeaderContext<ExpenseCategory>>)(headerContext => headerBuilder =>
            {
                headerBuilder.OpenComponent<MudStack>(77);
                headerBuilder.AddAttribute(78, "Class", "mx-auto");
                headerBuilder.AddAttribute(79, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddMarkupContent(80, "Actions")));
                headerBuilder.CloseComponent();
            }));
            // Each row's item is passed to RenderActions, and its button lambdas capture that
            // item.
            builder.AddAttribute(81, "CellTemplate", (RenderFragment<CellContext<ExpenseCategory>>)(actionsContext => RenderActions(actionsContext.Item)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the edit and delete buttons for one row. Each button appears only if its
        /// permission flag is set, so with neither flag the stack is empty.
        /// </summary>
        private RenderFragment RenderActions(ExpenseCategory item) => builder =>
        {
            builder.OpenComponent<MudStack>(82);
            builder.AddAttribute(83, "ChildContent", (RenderFragment)(outerBuilder =>
            {
                outerBuilder.OpenComponent<MudStack>(84);
                outerBuilder.AddAttribute(85, "Class", "mx-auto");
                outerBuilder.AddAttribute(86, "Row", true);
                outerBuilder.AddAttribute(87, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    if (rolePermission.ExpensesEdit)
                    {
                        buttonBuilder.OpenComponent<MudIconButton>(88);
                        // The lambda captures item, so the click opens the dialog for the row that
                        // was clicked.
                        buttonBuilder.AddAttribute(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(item)));
                        buttonBuilder.AddAttribute(90, "Size", Size.Small);
                        buttonBuilder.AddAttribute(91, "Color", Color.Success);
                        buttonBuilder.AddAttribute(92, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(93, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                        buttonBuilder.AddAttribute(94, "DropShadow", false);
                        buttonBuilder.AddAttribute(95, "Class", "my-auto");
                        buttonBuilder.CloseComponent();
                    }
                    if (rolePermission.ExpensesDelete)
                    {
                        buttonBuilder.OpenComponent<MudIconButton>(96);
                        buttonBuilder.AddAttribute(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(item)));
                        buttonBuilder.AddAttribute(98, "Size", Size.Small);
                        buttonBuilder.AddAttribute(99, "Color", Color.Error);
                        buttonBuilder.AddAttribute(100, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(101, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                        buttonBuilder.AddAttribute(102, "DropShadow", false);
                        buttonBuilder.AddAttribute(103, "Class", "my-auto");
                        buttonBuilder.CloseComponent();
                    }
                }));
                outerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Opens AddOrUpdate with a new, empty ExpenseCategory and awaits Result, which completes
        /// only when the dialog closes.
        /// </summary>
        private async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("expenseCategory", new ExpenseCategory());
            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;
            // When the dialog closes without data, nothing is posted and the list stays as it is.
            if (dialog.Data is not null)
            {
                // The list is reloaded after the POST and before the success message, so the new
                // row is already shown when the snackbar appears.
                await httpContext.PostItem(dialog.Data as ExpenseCategory, "api/ExpenseCategory/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
        /// <summary>
        /// Passes the row's own instance to the dialog. The LoadData call after the PUT then
        /// replaces the list with the server's copy.
        /// </summary>
        public async Task UpdateAsync(ExpenseCategory e)
        {
            var parameters = new DialogParameters();
            parameters.Add("expenseCategory", e);
            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data is not null)
            {
                await httpContext.PutItem(dialog.Data as ExpenseCategory, "api/ExpenseCategory/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
                await LoadData();
            }
        }
        private async Task DeleteAsync(ExpenseCategory e)
        {
            // ShowMessageBox yields true for the "Delete!" button. A null no-text leaves only
            // "Delete!" and "Cancel", and comparing with == true treats any other result as no.
            var dialog = await _dialogService.ShowMessageBox("Delete Confirmation", "Deleting can not be undone!", "Delete!", null, "Cancel");

            if (dialog == true)
            {

                // The Id replaces the {id} placeholder, so an Id of 7 gives
                // "api/ExpenseCategory/DeleteAsync/7".
                await httpContext.DeleteItem("api/ExpenseCategory/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
        }

        #region quick filter
        private bool _sortNameByLength;
        /// <summary>
        /// Returns the name's length when _sortNameByLength is set and the name itself otherwise.
        /// For "Fuel" that is 4 or "Fuel", boxed as object.
        /// </summary>
        private Func<ExpenseCategory, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.CategoryName.Length;
            else
                return x.CategoryName;
        };
        /// <summary>
        /// Matches case-insensitively anywhere in the name: "fu" matches "Fuel" and "Refuel". An
        /// empty or whitespace search keeps every row.
        /// </summary>
        private Func<ExpenseCategory, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.CategoryName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
           
            return false;
        };
        /// <summary>
        /// A default instance until OnInitializedAsync replaces it with the loaded permissions.
        /// </summary>
        private RolePermission rolePermission = new RolePermission();
        #endregion quick filter
        /// <summary>
        /// Permissions load before the list, so the buttons use the loaded flags by the time rows
        /// appear. Blazor renders once at the first incomplete await and again after this method
        /// completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            rolePermission = await httpContext.LoadPermissionData();
            await LoadData();
        }
        /// <summary>
        /// Replaces Elements as a whole. The event callbacks that call this method trigger a
        /// re-render once they finish.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<ExpenseCategory>("api/ExpenseCategory/GetListAsync");
        }
        /// <summary>
        /// Prepends an entry with the row index and the row item serialized as JSON.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<ExpenseCategory> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// Prepends an entry holding the whole selected set serialized as JSON.
        /// </summary>
        private void SelectedItemsChanged(HashSet<ExpenseCategory> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }
    }
}
