/*
 * Renders a category master list page entirely in C# render-tree code: a MudBlazor data grid with
 * a search box, an Add button, per-row on/off switches and edit/delete buttons. On initialization
 * it loads settings and then the category list through the injected HTTP helper. Create, update
 * and delete each go through a dialog, call an API endpoint and, when they save, reload the list
 * into Elements, which the render methods read on the next render. The search input writes
 * _searchString, and the grid's quick filter reads it for each row. A spinner is shown instead of
 * the grid whenever Elements is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.CategoryMaster
{
    using CategoryMaster = NORDADEX.Shared.Models.CategoryMaster;

    /// <summary>
    /// The page is served at /Masters/Category/index, and [Authorize] marks it as needing an
    /// authorized user.
    /// </summary>
    [Authorize]
    [Route("/Masters/Category/index")]
    public class Index : ComponentBase
    {
        #region Layout
        /// <summary>
        /// Nests the panel as BlazePage &gt; MudGrid &gt; MudItem with sm set to 12, so the panel
        /// spans the full grid width from the small breakpoint up.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "CategoryMaster");
            // A new array is built from the list on every render, so changes made to
            // _breadcrumbItems show on the next render.
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudGrid>(4);
                grid.AddAttribute(5, "ChildContent", (RenderFragment)(gridItem =>
                {
                    gridItem.OpenComponent<MudItem>(6);
                    gridItem.AddAttribute(7, "sm", 12);
                    gridItem.AddAttribute(8, "ChildContent", (RenderFragment)RenderPanel);
                    gridItem.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The panel title counts every loaded element, not only those that pass the quick filter.
        /// With three categories loaded it reads "Category (3)", and ?? 0 keeps it at "Category
        /// (0)" while Elements is null.
        /// </summary>
        private void RenderPanel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePanel>(0);
            builder.AddAttribute(1, "Title", $"Category ({Elements?.Count() ?? 0})");
            builder.AddAttribute(2, "PanelActionsSpacing", 4);
            builder.AddAttribute(3, "PanelActionsTemplate", (RenderFragment)RenderPanelActions);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderPanelContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Immediate makes the input push each keystroke instead of waiting for blur. Because the
        /// ValueChanged callback is created for this component, every change re-renders the page,
        /// and the grid re-applies _quickFilter with the new text.
        /// </summary>
        private void RenderPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(0);
            builder.AddAttribute(1, "Immediate", true);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Placeholder", "Type to search");
            builder.AddAttribute(4, "Margin", Margin.Dense);
            builder.AddAttribute(5, "AdornmentIcon", Icons.Material.Filled.Search);
            builder.AddAttribute(6, "Value", _searchString);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            builder.CloseComponent();

            builder.OpenComponent<BlazeButton>(8);
            builder.AddAttribute(9, "Color", Color.Info);
            builder.AddAttribute(10, "Icon", Icons.Material.Filled.Add);
            builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
            builder.AddAttribute(12, "Text", "Add");
            builder.CloseComponent();
        }

        /// <summary>
        /// While Elements is null, only the spinner and "Loading Data" text are emitted, and the
        /// early return keeps the grid from being built over a null item source.
        /// </summary>
        private void RenderPanelContent(RenderTreeBuilder builder)
        {
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(0);
                builder.AddAttribute(1, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(2, "Row", true);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(loading =>
                {
                    loading.AddMarkupContent(4, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    loading.OpenComponent<MudText>(5);
                    loading.AddAttribute(6, "Class", "my-auto");
                    loading.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Loading Data")));
                    loading.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            // The grid is bound directly to Elements, so assigning a new sequence in LoadData
            // replaces all rows on the next render. Paging is applied by the pager component to
            // the rows left after the quick filter.
            builder.OpenComponent<MudDataGrid<CategoryMaster>>(9);
            builder.AddAttribute(10, "Elevation", 0);
            builder.AddAttribute(11, "Items", Elements);
            builder.AddAttribute(12, "Filterable", false);
            builder.AddAttribute(13, "QuickFilter", _quickFilter);
            builder.AddAttribute(14, "SortMode", SortMode.Multiple);
            builder.AddAttribute(15, "MultiSelection", false);
            builder.AddAttribute(16, "Hover", true);
            builder.AddAttribute(17, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(18, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<CategoryMaster>>(19);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each helper call gets its own outer sequence number and opens a region, so the fixed
        /// inner numbers the helpers reuse never clash between columns.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            RenderTextColumn(builder, 0, "CategoryList", item => item.Name);
            RenderTextColumn(builder, 1, "WagesType", item => item.WagesType);
            RenderSwitchColumn(builder, 2, "IntimeOutTimePunch", item => item.IntimeOutTimePunch, (item, value) => item.IntimeOutTimePunch = value);
            RenderSwitchColumn(builder, 3, "Status", item => item.IsActive, (item, value) => item.IsActive = value);
            RenderTextColumn(builder, 4, "Notes", item => item.CreatedAt);

            builder.OpenComponent<TemplateColumn<CategoryMaster>>(5);
            builder.AddAttribute(6, "Title", "Actions");
            builder.AddAttribute(7, "Sortable", false);
            builder.AddAttribute(8, "HeaderTemplate", (RenderFragment<HeaderContext<CategoryMaster>>)(context => header =>
            {
                header.OpenComponent<MudStack>(9);
                header.AddAttribute(10, "Class", "mx-auto");
                header.AddAttribute(11, "ChildContent", (RenderFragment)(stack => stack.AddContent(12, "Actions")));
                header.CloseComponent();
            }));
            builder.AddAttribute(13, "CellTemplate", (RenderFragment<CellContext<CategoryMaster>>)(context => cell =>
            {
                cell.OpenComponent<MudStack>(14);
                cell.AddAttribute(15, "ChildContent", (RenderFragment)(outer =>
                {
                    outer.OpenComponent<MudStack>(16);
                    outer.AddAttribute(17, "Class", "mx-auto");
                    outer.AddAttribute(18, "Row", true);
                    outer.AddAttribute(19, "ChildContent", (RenderFragment)(row =>
                    {
                        // context.Item is captured per row, so each pair of buttons edits or
                        // deletes the record of its own row.
                        RenderIconButton(row, 20, Color.Success, Icons.Material.Filled.Edit, () => UpdateAsync(context.Item));
                        RenderIconButton(row, 21, Color.Error, Icons.Material.Filled.Delete, () => DeleteAsync(context.Item));
                    }));
                    outer.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The value delegate runs for each cell at render time, and AddContent with an object
        /// writes its string form, so non-string values such as dates are shown as text.
        /// </summary>
        private void RenderTextColumn(RenderTreeBuilder builder, int sequence, string title, Func<CategoryMaster, object> value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TemplateColumn<CategoryMaster>>(0);
            builder.AddAttribute(1, "Title", title);
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<CategoryMaster>>)(context => cell =>
            {
                cell.OpenElement(5, "p");
                cell.AddAttribute(6, "style", "font-weight:600;font-size:14px;");
                cell.AddContent(7, value(context.Item));
                cell.CloseElement();
                cell.OpenComponent<MudSpacer>(8);
                cell.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Toggling a switch first writes the new value into the in-memory item through setValue,
        /// so the grid shows it at once. It then saves the whole record. The list is not reloaded
        /// afterwards.
        /// </summary>
        private void RenderSwitchColumn(RenderTreeBuilder builder, int sequence, string title, Func<CategoryMaster, bool> getValue, Action<CategoryMaster, bool> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TemplateColumn<CategoryMaster>>(0);
            builder.AddAttribute(1, "Title", title);
            builder.AddAttribute(2, "Sortable", false);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<CategoryMaster>>)(context => cell =>
            {
                cell.OpenComponent<MudSwitch<bool>>(5);
                cell.AddAttribute(6, "Color", Color.Success);
                cell.AddAttribute(7, "UncheckedColor", Color.Error);
                cell.AddAttribute(8, "Value", getValue(context.Item));
                cell.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                {
                    setValue(context.Item, value);
                    await SaveSwitchAsync(context.Item);
                }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Copies every editable field into a new DTO so the PUT carries the full record, not just
        /// the flag that changed. It uses the same endpoint as UpdateAsync but shows no snackbar
        /// and runs no duplicate check.
        /// </summary>
        private async Task SaveSwitchAsync(CategoryMaster category)
        {
            await httpContext.PutItem<CategoryMasterDto>(new CategoryMasterDto
            {
                Id = category.Id, Name = category.Name, WagesType = category.WagesType,
                IntimeOutTimePunch = category.IntimeOutTimePunch, PresentHour = category.PresentHour, OTHour = category.OTHour, IsActive = category.IsActive
            }, "api/CategoryMaster/UpdateAsync");
        }

        /// <summary>
        /// Wrapping the Func&lt;Task&gt; in an EventCallback for this component means the handler
        /// is awaited and the page re-renders when it finishes.
        /// </summary>
        private void RenderIconButton(RenderTreeBuilder builder, int sequence, Color color, string icon, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudIconButton>(0);
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(2, "Size", Size.Small);
            builder.AddAttribute(3, "Color", color);
            builder.AddAttribute(4, "Variant", Variant.Filled);
            builder.AddAttribute(5, "Icon", icon);
            builder.AddAttribute(6, "DropShadow", false);
            builder.AddAttribute(7, "Class", "my-auto");
            builder.CloseComponent();
            builder.CloseRegion();
        }
        #endregion
        #region Init
        /// <summary>
        /// Three breadcrumb entries, each pointing to "#", not disabled, and carrying inline SVG
        /// markup as its icon.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
        {
            new BreadcrumbItem("Home", "#",false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
            new BreadcrumbItem("Masters", "#",false, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"),
            new BreadcrumbItem("Category", "#",false, "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M16.24,13.65c-1.17-0.52-2.61-0.9-4.24-0.9c-1.63,0-3.07,0.39-4.24,0.9C6.68,14.13,6,15.21,6,16.39V18h12v-1.61 C18,15.21,17.32,14.13,16.24,13.65z\"/><path d=\"M1.22,14.58C0.48,14.9,0,15.62,0,16.43V18l4.5,0v-1.61c0-0.83,0.23-1.61,0.63-2.29C4.76,14.04,4.39,14,4,14 C3.01,14,2.07,14.21,1.22,14.58z\"/><path d=\"M22.78,14.58C21.93,14.21,20.99,14,20,14c-0.39,0-0.76,0.04-1.13,0.1c0.4,0.68,0.63,1.46,0.63,2.29V18l4.5,0v-1.57 C24,15.62,23.52,14.9,22.78,14.58z\"/><path d=\"M12,12c1.66,0,3-1.34,3-3c0-1.66-1.34-3-3-3S9,7.34,9,9C9,10.66,10.34,12,12,12z\"/><rect height=\"3.54\" transform=\"matrix(0.7071 -0.7071 0.7071 0.7071 -6.6066 6.0503)\" width=\"3.54\" x=\"2.23\" y=\"9.23\"/><polygon points=\"20,9 17.5,13 22.5,13\"/></g></g>")
        };

        [Inject]
        private NavigationManager NavigationHelper { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }

        /// <summary>
        /// Starts as null, which the quick filter treats as no search, so every row is shown until
        /// the user types.
        /// </summary>
        private string _searchString;
        /// <summary>
        /// Replaced by the server's settings in OnInitializedAsync and passed into the create and
        /// update dialogs.
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        #endregion
        #region Methods
        /// <summary>
        /// Opens the AddOrUpdate dialog seeded with "NA" placeholders and all flags false. A null
        /// Data means the dialog closed without a result and nothing happens.
        /// </summary>
        private async Task CreateAsync()
        {
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("categoryMasterDto", new CategoryMasterDto { Name = "NA", WagesType = "NA", IntimeOutTimePunch = false, PresentHour = false, OTHour = false });
            var dialog = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;

            if (dialog.Data != null)
            {
                var model = dialog.Data as CategoryMasterDto;
                // The list is fetched again right before the check, so the duplicate test runs
                // against current server data rather than the grid's possibly stale copy.
                Elements = await httpContext.GetListItems<CategoryMaster>("api/CategoryMaster/GetListAsync");
                // A duplicate needs both fields to match without regard to case. An existing
                // "Staff"/"Monthly" blocks a new "staff"/"MONTHLY", but "Staff"/"Daily" is
                // allowed.
                if (Elements.Any(x => x.Name.ToLower() == model?.Name.ToLower() && x.WagesType.ToLower() == model?.WagesType.ToLower()))
                {
                    snackbar.Add("Name and WagesTypes  Already Exist", Severity.Error);
                }
                else
                {
                    await httpContext.PostItem<CategoryMasterDto>(dialog.Data as CategoryMasterDto, "api/CategoryMaster/AddAsync");
                    await LoadData();
                    snackbar.Add("Created\u0020Successfully", Severity.Success);
                }
            }
        }
        /// <summary>
        /// The dialog gets a copy of the row in a new DTO, so edits made in the dialog do not
        /// change the grid item unless they are saved and the list is reloaded.
        /// </summary>
        public async Task UpdateAsync(CategoryMaster category)
        {
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            parameters.Add("categoryMasterDto", new CategoryMasterDto 
            { 
                Id = category.Id, Name = category.Name, WagesType = category.WagesType,
                IntimeOutTimePunch = category.IntimeOutTimePunch, PresentHour = category.PresentHour, OTHour = category.OTHour, IsActive = category.IsActive 
            });
            var dialog = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;
            if (dialog.Data != null)
            {
                var model = dialog.Data as CategoryMasterDto;
                Elements = await httpContext.GetListItems<CategoryMaster>("api/CategoryMaster/GetListAsync");
                // The Id test leaves the edited record out of the check, so saving a record with
                // its own name and wages type unchanged is not reported as a duplicate.
                if (Elements.Any(x => x.Name.ToLower() == model?.Name.ToLower() && x.WagesType.ToLower() == model?.WagesType.ToLower() && x.Id != model?.Id))
                {
                    snackbar.Add("Already\u0020Exist", Severity.Error);
                }
                else
                {
                    await httpContext.PutItem<CategoryMasterDto>(dialog.Data as CategoryMasterDto, "api/CategoryMaster/UpdateAsync");
                    snackbar.Add("Updated\u0020Successfully", Severity.Success);
                    await LoadData();
                }
            }
        }
        /// <summary>
        /// ShowMessageBox yields a nullable bool. The `is true` pattern treats Cancel (false) and
        /// closing the box (null) the same way, and nothing is deleted.
        /// </summary>
        private async Task DeleteAsync(CategoryMaster category)
        {
            var confirmation = await _dialogService.ShowMessageBox(
                "Delete Confirmation",
                "Deleting can not be undone!",
                yesText: "Delete!", cancelText: "Cancel");
            if (confirmation is true)
            {
                // The id is put into the route by text replacement. Id 7 gives
                // "api/CategoryMaster/DeleteAsync/7".
                await httpContext.DeleteItem("api/CategoryMaster/DeleteAsync/{id}".Replace("{id}", category.Id.ToString()));
                await LoadData();
                snackbar.Add("Record\u0020Deleted", Severity.Success);
            }
        }
        #endregion

        #region Sort

        private bool _sortNameByLength;

        private Func<CategoryMasterDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.Name.Length;
            else
                return x.Name;
        };
        #endregion
        #region Filter

        /// <summary>
        /// Being a property, it returns a new delegate on every access, and that delegate reads the
        /// current _searchString. With blank or whitespace-only text every row passes. Otherwise a
        /// row passes when Name or WagesType contains the text without regard to case, so "mon"
        /// matches WagesType "Monthly".
        /// </summary>
        private Func<CategoryMaster, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if (x.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.WagesType.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };
        #endregion
        private List<string> _events = new();
        /// <summary>
        /// Settings are awaited before the list loads. Because Elements starts as an empty list
        /// rather than null, the first render shows an empty grid titled "Category (0)" instead of
        /// the spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }
        private void CallLoadData()
        {
            _ = Task.Run(async () =>
            {
                await LoadData();
            });
        }
        #region Data
        /// <summary>
        /// Holds the rows the grid displays. It is replaced as a whole by LoadData and by the
        /// fetches in CreateAsync and UpdateAsync, and never changed in place except by the switch
        /// setters.
        /// </summary>
        private IEnumerable<CategoryMaster> Elements = new List<CategoryMaster>();
        /// <summary>
        /// Swaps in the fetched list. The rows appear once the calling event handler or lifecycle
        /// method finishes and the component re-renders.
        /// </summary>
        protected async Task LoadData()
        {
            Elements = await httpContext.GetListItems<CategoryMaster>("api/CategoryMaster/GetListAsync");
        }
        #endregion
        Task SendMessage() => hubConnection.SendAsync("SendMessage");
        HubConnection hubConnection;
        public bool IsConnected => hubConnection.State == HubConnectionState.Connected;
        public void Dispose()
        {
            _ = hubConnection.DisposeAsync();
        }
        private void RowClicked(DataGridRowClickEventArgs<CategoryMaster> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }
        private void SelectedItemsChanged(HashSet<CategoryMaster> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");
        }
    }
}
