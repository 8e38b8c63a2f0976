/*
 * Shows the roles list in a MudDataGrid with search, sorting, paging and per-row Edit, Delete and
 * Permissions buttons, all built by hand in BuildRenderTree. Data comes from
 * api/Roles/GetListAsync into Elements on initialization and after each successful create, update
 * or delete. Create and Edit open the same roles dialog with a RolesDto; when it closes with data,
 * the DTO goes to the API by POST or PUT and the list reloads. Delete first asks for confirmation
 * in a message box. Permissions loads or starts the role's RolePermission record and saves it by
 * POST or PUT depending on its Id.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client;
using NORDADEX.Client.Services;
using NORDADEX.Client.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Models = NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Settings.Roles
{
    [Microsoft.AspNetCore.Authorization.Authorize]

    [Route("/Settings/Roles/index")]
    public class Index : ComponentBase
    {
      
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Inject]
        private IDialogService _dialogService { get; set; }
        /// <summary>
        /// Replaced wholesale by LoadData. It starts as an empty list so the grid has rows to bind
        /// before the first request completes.
        /// </summary>
        private IEnumerable<Models.Roles> Elements = new List<Models.Roles>();

        /// <summary>
        /// Log of grid events, newest first, filled by RowClicked and SelectedItemsChanged.
        /// </summary>
        private List<string> _events = new();

        private string _searchString;
        private bool _sortNameByLength;

        /// <summary>
        /// Returns the RoleName length when _sortNameByLength is set and the name otherwise. The
        /// object return type lets the int key and the string key share one delegate type.
        /// </summary>
        private Func<RolesDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.RoleName.Length;
            else
                return x.RoleName;
        };

        /// <summary>
        /// A new lambda is built on each read, but it reads _searchString only when the grid calls
        /// it, so each keystroke in the Immediate search box takes effect on the next render. A
        /// blank or whitespace search keeps every row; otherwise a row passes when RoleName
        /// contains the text ignoring case, so "adm" keeps "Admin".
        /// </summary>
        private Func<Models.Roles, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.RoleName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if((x.RoleName ?? "").Contains(_searchString))
                return true;

            return false;
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddAttribute(1, "Class", "d-flex justify-left mb-2");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(addBar =>
            {
                addBar.OpenComponent<MudFab>(3);
                addBar.AddAttribute(4, "Color", Color.Success);
                addBar.AddAttribute(5, "Icon", Icons.Material.Filled.Add);
                addBar.AddAttribute(6, "Size", Size.Small);
                addBar.AddAttribute(7, "IconSize", Size.Small);
                addBar.AddAttribute(8, "Label", "Add");
                addBar.AddAttribute(9, "Class", "ma-1");
                // The lambda discards the mouse event and returns CreateAsync's Task, so the
                // EventCallback awaits the whole dialog flow and re-renders when it finishes.
                addBar.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => CreateAsync()));
                addBar.CloseComponent();
            }));
            builder.CloseComponent();

            // Elements is handed to the grid at each render; because LoadData assigns a new list,
            // the grid shows fresh data only from the render after a reload.
            builder.OpenComponent<MudDataGrid<Models.Roles>>(12);
            builder.AddAttribute(13, "Dense", true);
            builder.AddAttribute(14, "MultiSelection", true);
            builder.AddAttribute(15, "Items", Elements);
            builder.AddAttribute(16, "SortMode", SortMode.Multiple);
            builder.AddAttribute(17, "Filterable", true);
            builder.AddAttribute(18, "QuickFilter", _quickFilter);
            builder.AddAttribute(19, "Hideable", true);
            // Row clicks and selection changes only feed the _events log; they do not open
            // anything.
            builder.AddAttribute(20, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<Models.Roles>>(this, RowClicked));
            builder.AddAttribute(21, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<Models.Roles>>(this, SelectedItemsChanged));
            builder.AddAttribute(22, "ToolBarContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MudText>(23);
                toolbar.AddAttribute(24, "Typo", Typo.h6);
                toolbar.AddAttribute(25, "ChildContent", (RenderFragment)(title => title.AddContent(26, "Roles")));
                toolbar.CloseComponent();

                toolbar.OpenComponent<MudSpacer>(28);
                toolbar.CloseComponent();

                toolbar.OpenComponent<MudTextField<string>>(30);
                toolbar.AddAttribute(31, "Margin", Margin.Dense);
                toolbar.AddAttribute(32, "Placeholder", "Search");
                toolbar.AddAttribute(33, "Adornment", Adornment.Start);
                toolbar.AddAttribute(34, "Immediate", true);
                toolbar.AddAttribute(35, "AdornmentIcon", Icons.Material.Filled.Search);
                toolbar.AddAttribute(36, "IconSize", Size.Small);
                toolbar.AddAttribute(37, "Class", "mt-0");
                toolbar.AddAttribute(38, "Value", _searchString);
                toolbar.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
                toolbar.CloseComponent();
            }));
            builder.AddAttribute(40, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<PropertyColumn<Models.Roles, long>>(41);
                columns.AddAttribute(42, "Property", (Expression<Func<Models.Roles, long>>)(x => x.Id));
                columns.AddAttribute(43, "Title", "No");
                columns.AddAttribute(44, "Sortable", (bool?)false);
                columns.AddAttribute(45, "Filterable", (bool?)false);
                // Replaces the header text with "#"; the discarded parameter is the header
                // context, which this template does not need.
                columns.AddAttribute(46, "HeaderTemplate", (RenderFragment<HeaderContext<Models.Roles>>)(_ => header => header.AddContent(47, "#")));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<Models.Roles, string>>(49);
                columns.AddAttribute(50, "Property", (Expression<Func<Models.Roles, string>>)(x => x.RoleName));
                columns.AddAttribute(51, "Title", "Role Name");
                columns.AddAttribute(52, "Sortable", (bool?)true);
                columns.AddAttribute(53, "Filterable", (bool?)true);
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<Models.Roles>>(55);
                columns.AddAttribute(56, "Title", "Action");
                columns.AddAttribute(57, "Sortable", (bool?)false);
                columns.AddAttribute(58, "Filterable", (bool?)false);
                // CellTemplate is called once per row with that row's CellContext. Each button's
                // lambda captures context.Item, so Edit, Delete and Permissions act on that row's
                // role.
                columns.AddAttribute(59, "CellTemplate", (RenderFragment<CellContext<Models.Roles>>)(context => cell =>
                {
                    cell.OpenComponent<MudContainer>(60);
                    cell.AddAttribute(61, "Class", "d-flex justify-center mb-2");
                    cell.AddAttribute(62, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudFab>(63);
                        actions.AddAttribute(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                        actions.AddAttribute(65, "Size", Size.Small);
                        actions.AddAttribute(66, "IconSize", Size.Small);
                        actions.AddAttribute(67, "Color", Color.Info);
                        actions.AddAttribute(68, "Icon", Icons.Material.Filled.Edit);
                        actions.AddAttribute(69, "Label", "Edit");
                        actions.CloseComponent();

                        actions.AddMarkupContent(70, " &nbsp;");

                        actions.OpenComponent<MudFab>(71);
                        actions.AddAttribute(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                        actions.AddAttribute(73, "Size", Size.Small);
                        actions.AddAttribute(74, "IconSize", Size.Small);
                        actions.AddAttribute(75, "Color", Color.Error);
                        actions.AddAttribute(76, "Icon", Icons.Material.Filled.Delete);
                        actions.AddAttribute(77, "Label", "Delete");
                        actions.CloseComponent();

                        actions.AddMarkupContent(80, " &nbsp;");

                        actions.OpenComponent<MudFab>(81);
                        actions.AddAttribute(82, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PermissionAsync(context.Item)));
                        actions.AddAttribute(83, "Size", Size.Small);
                        actions.AddAttribute(84, "IconSize", Size.Small);
                        actions.AddAttribute(85, "Color", Color.Warning);
                        actions.AddAttribute(86, "Icon", Icons.Material.Filled.Lock);
                        actions.AddAttribute(87, "Label", "Permissions");
                        actions.CloseComponent();
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            builder.AddAttribute(78, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<Models.Roles>>(79);
                pager.AddAttribute(80, "RowsPerPageString", "Rows Per Page");
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        protected async Task LoadData()
        {
            // GetListItems returns the whole collection, and Elements is swapped in one assignment
            // rather than filled item by item.
            Elements = await httpContext.GetListItems<Models.Roles>("api/Roles/GetListAsync");
        }

        private void RowClicked(DataGridRowClickEventArgs<Models.Roles> args)
        {
            // Inserting at index 0 keeps the newest event first. The row is serialized with
            // System.Text.Json, so its current field values appear in the entry.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<Models.Roles> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }
        async Task CreateAsync()
        {
            var options = new DialogParameters();
            // DialogParameters keys are matched to the dialog component's parameter names, so
            // "rolesDto" must stay in step with that dialog. A fresh RolesDto makes it a blank
            // create form.
            options.Add("rolesDto", new RolesDto());
            var rt = await _dialogService.Show<Utilities.Roles.AddOrUpdate>("Create", options).Result;

            // A dialog dismissed without data leaves Data null and nothing is sent. Otherwise the
            // DTO is posted, the grid reloaded and the toast shown.
            if (rt.Data!=null)
            {
                await httpContext.PostItem<RolesDto>(rt.Data as RolesDto, "api/Roles/AddAsync");
                await LoadData();
                snackbar.Add("Created Successfully", Severity.Success);
            }
        }
        public async Task UpdateAsync(Models.Roles m)
        {
            var options = new DialogParameters();
            // Copies the row into a new RolesDto, so edits made in the dialog touch the copy and
            // not the object shown in the grid. Only the listed fields travel; any other Roles
            // property is not part of the update.
            options.Add("rolesDto", new RolesDto() { 
                Id =              m.Id,
                RoleName =        m.RoleName,
                IsActive =        m.IsActive,
                IsDeleted =       m.IsDeleted,
                IsAdmin =         m.IsAdmin,
                BranchId =        m.BranchId,
            });
         
                var r = await _dialogService.Show<Utilities.Roles.AddOrUpdate>("Update", options).Result;

                if (r.Data!=null)
                {
                    // The returned DTO is sent by PUT to UpdateAsync, and the reload afterwards
                    // replaces the grid rows with server data.
                    await httpContext.PutItem<RolesDto>(r.Data as RolesDto, "api/Roles/UpdateAsync");
                    snackbar.Add("Updated Successfully", Severity.Success);
                    await LoadData();
                }
           
        }
        // The role's stored permissions, edited in their dialog and saved for every user of the role.
        async Task PermissionAsync(Models.Roles m)
        {
            // Fetches every RolePermission and takes the first whose RoleId matches. When none
            // exists, a new one is made with only RoleId set, so its Id stays 0. For role 7 with
            // no stored entry, the dialog opens on RolePermission { RoleId = 7 } and saving takes
            // the AddAsync branch.
            var permission = (await httpContext.GetListItems<RolePermission>("api/RolePermission/GetListAsync")).FirstOrDefault(p => p.RoleId == m.Id) ?? new RolePermission { RoleId = m.Id };
            var options = new DialogParameters { { "rolePermissionDto", permission } };
            var r = await _dialogService.Show<Utilities.Roles.AddOrUpdateRolePermission>($"Permissions: {m.RoleName}", options).Result;
            // r.Data only decides whether to save. The object sent is permission itself, the
            // instance handed to the dialog, so the dialog's edits reach the server only through
            // that object.
            if (r.Data != null)
            {
                // Id 0 means the record came from the fallback above and has never been stored, so
                // it is posted; an existing Id is updated with PUT.
                if (permission.Id == 0)
                    await httpContext.PostItem(permission, "api/RolePermission/AddAsync");
                else
                    await httpContext.PutItem(permission, "api/RolePermission/UpdateAsync");
                snackbar.Add("Updated Successfully", Severity.Success);
            }
        }
        async Task DeleteAsync(Models.Roles m)
        {

            // ShowMessageBox yields a bool?: true for "Delete!", false for Cancel, and null if the
            // box is closed another way. Only true goes on to delete.
            var result = await _dialogService.ShowMessageBox(
                                         "Delete Confirmation",
                                         "Deleting can not be undone!",
                                         yesText: "Delete!", cancelText: "Cancel");

            if (result == true)
            {
                // The role Id is spliced into the route text, so role 12 becomes
                // api/Roles/DeleteAsync/12.
                await httpContext.DeleteItem("api/Roles/DeleteAsync/{id}".Replace("{id}", m.Id.ToString()));
                await LoadData();
                snackbar.Add("Record Deleted", Severity.Success);
            }
          

        }
    }

}
