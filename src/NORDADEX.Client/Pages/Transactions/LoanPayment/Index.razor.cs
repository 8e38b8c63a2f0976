/*
 * Shows the signed-in user a searchable, paged grid of loan payments and lets them add, edit,
 * delete and activate or deactivate rows. The render tree is built in C# rather than markup: a
 * page wrapper holds a grid, which holds one full-width item, which holds a panel with a search
 * box, an Add button and the data grid. Settings are fetched once at start and passed to every add
 * or edit dialog. Each successful add, edit or delete writes through the shared HTTP client and
 * then reloads the whole list into Elements, which drives the grid.
 */
#pragma warning disable BL0005 // Component parameter should not be set outside of its component.
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;
using System.Linq.Expressions;
using System.Text.Json;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.LoanPayment
{
    using Shared = NORDADEX.Shared;
    /// <summary>
    /// Only authenticated users can reach this route; others are handled by the app's authorization
    /// setup.
    /// </summary>
    [Authorize]
    [Route("/Payments/LoanPayment/index")]
    public class Index : ComponentBase
    {
        [Inject] NavigationManager NavigationHelper { get; set; } = default!;


        [Inject]
        private ISnackbar snackbar { get; set; } = default!;
        [Inject]
        private HttpClientBase httpContext { get; set; } = default!;
        private string? _searchString;

        [Inject] IDialogService _dialogService { get; set; }

        /// <summary>
        /// Each breadcrumb passes raw SVG path markup as its icon, and every item links to "#".
        /// </summary>
        List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
    {
        new BreadcrumbItem("Home", href: "#",false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>"),
        new BreadcrumbItem("Payments", href: "#",false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 14V6c0-1.1-.9-2-2-2H3c-1.1 0-2 .9-2 2v8c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2zm-9-1c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm13-6v11c0 1.1-.9 2-2 2H4v-2h17V7h2z\"/>"),
        new BreadcrumbItem("LoanPayment", href: "#",false, "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.11 0-1.99.89-1.99 2L2 18c0 1.11.89 2 2 2h16c1.11 0 2-.89 2-2V6c0-1.11-.89-2-2-2zm0 14H4v-6h16v6zm0-10H4V6h16v2z\"/>")
    };
        private bool _sortNameByLength;


        /// <summary>
        /// Starts as an empty instance, is replaced by the settings fetched in OnInitializedAsync,
        /// and is handed to the add or edit dialog under the key "settingsViewModel".
        /// </summary>
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();


        /// <summary>
        /// Starts as an empty list, not null, so the first render shows an empty grid rather than
        /// the loading spinner.
        /// </summary>
        private IEnumerable<Shared.Models.LoanPayment> Elements = new List<Shared.Models.LoanPayment>();

        /// <summary>
        /// Inline style put on the paragraph inside every text cell built by AddTextColumn.
        /// </summary>
        private const string CellStyle = "font-weight:600;font-size:14px;";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are the fixed slots Blazor uses to diff render frames, so each one
            // must stay constant for its frame between renders.
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "LoanPayment");
            builder.AddAttribute(2, "Breadcrumbs", _breadcrumbItems.ToArray());
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudGrid>(4);
                gridBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudItem>(6);
                    itemBuilder.AddAttribute(7, "sm", 12);
                    itemBuilder.AddAttribute(8, "ChildContent", (RenderFragment)BuildPanel);
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildPanel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePanel>(0);
            // The count covers every loaded row, not only the rows left after the search filter;
            // for example, 3 rows give "LoanPayment (3)", and a null list gives 0.
            builder.AddAttribute(1, "Title", $"LoanPayment ({Elements?.Count() ?? 0})");
            builder.AddAttribute(2, "PanelActionsSpacing", 4);
            builder.AddAttribute(3, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildPanelContent);
            builder.CloseComponent();
        }

        private void BuildPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(0);
            // Immediate makes the input raise ValueChanged on each keystroke, so the grid
            // refilters as the user types.
            builder.AddAttribute(1, "Immediate", true);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Placeholder", "Type to search");
            builder.AddAttribute(4, "Margin", Margin.Dense);
            builder.AddAttribute(5, "AdornmentIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            builder.AddAttribute(6, "Value", _searchString);
            // Creating the callback through the factory with this as receiver makes the component
            // re-render after _searchString changes, which reapplies _quickFilter.
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchString = value; }));
            builder.CloseComponent();

            builder.OpenComponent<BlazeButton>(8);
            builder.AddAttribute(9, "Color", Color.Info);
            builder.AddAttribute(10, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>");
            builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
            builder.AddAttribute(12, "Text", "Add");
            builder.CloseComponent();
        }

        private void BuildPanelContent(RenderTreeBuilder builder)
        {
            // The spinner only appears if a later assignment sets Elements to null; an empty list
            // still takes the grid path below.
            if (Elements == null)
            {
                builder.OpenComponent<MudStack>(0);
                builder.AddAttribute(1, "Class", "flex mx-auto opacity-60");
                builder.AddAttribute(2, "Row", true);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(loadingBuilder =>
                {
                    loadingBuilder.AddMarkupContent(4, "<div class=\"inline-block h-8 w-8 animate-spin rounded-full border-[.15rem] border-solid border-current border-r-transparent align-[-0.125em] motion-reduce:animate-[spin_1.5s_linear_infinite]\" role=\"status\"></div>");
                    loadingBuilder.OpenComponent<MudText>(5);
                    loadingBuilder.AddAttribute(6, "Class", "my-auto");
                    loadingBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(8, "Loading Data")));
                    loadingBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudDataGrid<Shared.Models.LoanPayment>>(9);
            builder.AddAttribute(10, "Elevation", 0);
            builder.AddAttribute(11, "Items", Elements);
            builder.AddAttribute(12, "Filterable", false);
            // The grid calls _quickFilter for each row in Elements, so searching never triggers a
            // server request.
            builder.AddAttribute(13, "QuickFilter", _quickFilter);
            builder.AddAttribute(14, "SortMode", SortMode.Multiple);
            builder.AddAttribute(15, "Groupable", false);
            builder.AddAttribute(16, "Hover", true);
            builder.AddAttribute(17, "Columns", (RenderFragment)BuildColumns);
            // The pager has no attributes of its own and pages the filtered rows.
            builder.AddAttribute(18, "PagerContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudDataGridPager<Shared.Models.LoanPayment>>(19);
                pagerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder builder)
        {
            // The null-conditional on EmployeeDetails yields null for rows without details, and a
            // null value renders as an empty cell.
            AddTextColumn(builder, 0, "EmployeeName", item => item.EmployeeDetails?.EmployeeName.ToUpper());
            AddTextColumn(builder, 10, "LoanNo", item => item.LoanNo);
            AddTextColumn(builder, 20, "PaymentType", item => item.PaymentType);
            // The column titled LoanAmount shows the PaymentAmount property.
            AddTextColumn(builder, 30, "LoanAmount", item => item.PaymentAmount);

            builder.OpenComponent<TemplateColumn<Shared.Models.LoanPayment>>(40);
            builder.AddAttribute(41, "Title", "Status");
            builder.AddAttribute(42, "Sortable", (bool?)false);
            builder.AddAttribute(43, "Filterable", (bool?)false);
            // Each row's status cell is a switch bound to that row's IsActive value.
            builder.AddAttribute(44, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LoanPayment>>)(context => switchBuilder =>
            {
                switchBuilder.OpenComponent<MudSwitch<bool>>(45);
                switchBuilder.AddAttribute(46, "Color", Color.Success);
                switchBuilder.AddAttribute(47, "UnCheckedColor", Color.Error);
                switchBuilder.AddAttribute(48, "Value", context.Item.IsActive);
                switchBuilder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
                {
                    // The row is updated before the request is awaited, so the switch keeps its
                    // new position while the PUT runs and the list is not reloaded afterwards.
                    context.Item.IsActive = value;
                    // Every field is copied from the row, so the update sends the full record with
                    // only IsActive changed.
                    await httpContext.PutItem<Shared.DTO.LoanPaymentDto>(new Shared.DTO.LoanPaymentDto
                    {
                        Id = context.Item.Id,
                        LoanPaymentDate = context.Item.LoanPaymentDate,
                        LoanNo = context.Item.LoanNo,
                        PaymentType = context.Item.PaymentType,
                        LevelId = context.Item.LevelId,
                        EmpDetailId = context.Item.EmpDetailId,
                        PaymentAmount = context.Item.PaymentAmount,
                        IsActive = value,
                    }, "api/LoanPayment/UpdateAsync");
                }));
                switchBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The column titled Notes shows the creation time as day-month-year with a 12-hour
            // clock and AM/PM marker.
            AddTextColumn(builder, 50, "Notes", item => item.CreatedAt.ToString("dd-MM-yyyy hh:mm tt"));

            builder.OpenComponent<TemplateColumn<Shared.Models.LoanPayment>>(60);
            builder.AddAttribute(61, "Title", "Actions");
            builder.AddAttribute(62, "Sortable", (bool?)false);
            // The header template replaces the plain title so "Actions" can be centred over the
            // buttons.
            builder.AddAttribute(63, "HeaderTemplate", (RenderFragment<HeaderContext<Shared.Models.LoanPayment>>)(context => headerBuilder =>
            {
                headerBuilder.OpenComponent<MudStack>(64);
                headerBuilder.AddAttribute(65, "Class", "mx-auto");
                headerBuilder.AddAttribute(66, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(67, "Actions")));
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(68, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LoanPayment>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudStack>(69);
                cellBuilder.AddAttribute(70, "ChildContent", (RenderFragment)(outerBuilder =>
                {
                    outerBuilder.OpenComponent<MudStack>(71);
                    outerBuilder.AddAttribute(72, "Class", "mx-auto");
                    outerBuilder.AddAttribute(73, "Row", true);
                    outerBuilder.AddAttribute(74, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.OpenComponent<MudIconButton>(75);
                        // The lambda captures context.Item, so each edit button opens the dialog
                        // for its own row.
                        buttonBuilder.AddAttribute(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                        buttonBuilder.AddAttribute(77, "Size", Size.Small);
                        buttonBuilder.AddAttribute(78, "Color", Color.Success);
                        buttonBuilder.AddAttribute(79, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(80, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                        buttonBuilder.AddAttribute(81, "DropShadow", false);
                        buttonBuilder.AddAttribute(82, "Class", "my-auto");
                        buttonBuilder.CloseComponent();

                        buttonBuilder.OpenComponent<MudIconButton>(83);
                        // Like the edit button, each delete button is bound to the row it is
                        // rendered in.
                        buttonBuilder.AddAttribute(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                        buttonBuilder.AddAttribute(85, "Size", Size.Small);
                        buttonBuilder.AddAttribute(86, "Color", Color.Error);
                        buttonBuilder.AddAttribute(87, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(88, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                        buttonBuilder.AddAttribute(89, "DropShadow", false);
                        buttonBuilder.AddAttribute(90, "Class", "my-auto");
                        buttonBuilder.CloseComponent();
                    }));
                    outerBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one non-sortable, non-filterable column whose cell shows value(item) in a styled
        /// paragraph. It uses sequence numbers from sequence to sequence + 8, so callers space
        /// their calls 10 apart to avoid overlap; for example, a call with 10 uses 10 through 18,
        /// leaving 20 free for the next.
        /// </summary>
        private void AddTextColumn(RenderTreeBuilder builder, int sequence, string title, Func<Shared.Models.LoanPayment, object?> value)
        {
            builder.OpenComponent<TemplateColumn<Shared.Models.LoanPayment>>(sequence);
            builder.AddAttribute(sequence + 1, "Title", title);
            builder.AddAttribute(sequence + 2, "Sortable", (bool?)false);
            builder.AddAttribute(sequence + 3, "Filterable", (bool?)false);
            builder.AddAttribute(sequence + 4, "CellTemplate", (RenderFragment<CellContext<Shared.Models.LoanPayment>>)(context => cellBuilder =>
            {
                // The paragraph is followed by a spacer, which takes up the remaining width in the
                // cell.
                cellBuilder.OpenElement(sequence + 5, "p");
                cellBuilder.AddAttribute(sequence + 6, "style", CellStyle);
                cellBuilder.AddContent(sequence + 7, value(context.Item));
                cellBuilder.CloseElement();
                cellBuilder.OpenComponent<MudSpacer>(sequence + 8);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private async Task CreateAsync()
        {
            // The dialog reads these values by key, matched by name against the AddOrUpdate
            // component's parameters.
            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            // A new record starts with the current local time as its payment date and every other
            // field null, so the dialog opens nearly blank.
            parameters.Add("loanPaymentDto", new Shared.DTO.LoanPaymentDto
            {
                LoanPaymentDate = DateTime.Now,
                LoanNo = null,
                PaymentType = null,
                LevelId = null,
                EmpDetailId = null,
                PaymentAmount = null,

            });

            // Awaiting Result pauses here until the dialog closes.
            var result = await _dialogService.Show<AddOrUpdate>("Create", parameters).Result;

            // A cancelled dialog gives no data, so nothing is posted and the list is not reloaded.
            if (result.Data is not null)
            {

                await httpContext.PostItem<Shared.DTO.LoanPaymentDto>(result.Data as Shared.DTO.LoanPaymentDto,
                    "api/LoanPayment/AddAsync");

                // The list is reloaded from the server rather than adding the new row locally, so
                // the grid shows exactly what the server stored.
                await LoadData();

                snackbar.Add("Created Successfully", Severity.Success);

            }

        }

        /// <summary>
        /// Public, unlike the other handlers, and is also called from each row's edit button.
        /// </summary>
        public async Task UpdateAsync(Shared.Models.LoanPayment e)
        {

            var parameters = new DialogParameters();
            parameters.Add("settingsViewModel", settingsViewModel);
            // The dialog edits a new DTO copied from the row, so changes made in the dialog do not
            // touch the grid row unless the update is saved and the list reloaded.
            parameters.Add("loanPaymentDto", new Shared.DTO.LoanPaymentDto
            {
                Id = e.Id,
                LoanPaymentDate = e.LoanPaymentDate,
                LoanNo = e.LoanNo,
                PaymentType = e.PaymentType,
                LevelId = e.LevelId,
                EmpDetailId = e.EmpDetailId,
                PaymentAmount = e.PaymentAmount,
                IsActive = e.IsActive,

            });

            // The same AddOrUpdate dialog as in CreateAsync, titled "Update", with the row's Id
            // set so the record can be identified when it is sent back.
            var result = await _dialogService.Show<AddOrUpdate>("Update", parameters).Result;


            if (result.Data is not null)
            {

                // The edited DTO from the dialog is sent as is to the update endpoint.
                await httpContext.PutItem<Shared.DTO.LoanPaymentDto>(result.Data as Shared.DTO.LoanPaymentDto,
                    "api/LoanPayment/UpdateAsync");

                // Unlike CreateAsync, the success message is shown before the list is reloaded.
                snackbar.Add("Updated Successfully", Severity.Success);

                await LoadData();

            }

        }

        private async Task DeleteAsync(Shared.Models.LoanPayment e)
        {

            string deleteContent = "Deleting can not be undone!";
            // The message box returns true for the Delete button, false for Cancel, and null if it
            // is dismissed another way.
            var result = await _dialogService.ShowMessageBox("Delete Confirmation", deleteContent, yesText: "Delete!", cancelText: "Cancel");

            // GetValueOrDefault turns a null result into false, so closing the box without
            // choosing does not delete.
            if (result.GetValueOrDefault())
            {
                // The placeholder is replaced with the row's Id; for example, an Id of 42 gives
                // "api/LoanPayment/DeleteAsync/42".
                await httpContext.DeleteItem("api/LoanPayment/DeleteAsync/{id}".Replace("{id}", e.Id.ToString()));

                await LoadData();

                snackbar.Add("Record Deleted", Severity.Success);

            }
        }

        private Func<Shared.DTO.LoanPaymentDto, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x.LevelId;
            else
                return x.LevelId;
        };

        /// <summary>
        /// Rebuilt on each access, so it always reads the current _searchString.
        /// </summary>
        private Func<Shared.Models.LoanPayment, bool> _quickFilter => x =>
        {
            // An empty or whitespace-only search keeps every row.
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            // The fields are joined with spaces and searched as one string, ignoring case; for
            // example, name "Ana", loan "L-7", type "Cash" and amount 500 give "Ana L-7 Cash 500",
            // which matches "cash" and also "7 cash" across two fields.
            return $"{x.EmployeeDetails?.EmployeeName} {x.LoanNo} {x.PaymentType} {x.PaymentAmount}"
                .Contains(_searchString, StringComparison.OrdinalIgnoreCase);
        };


        protected override async Task OnInitializedAsync()
        {
            // Settings are awaited before the list is loaded, so the two requests run one after
            // the other and settingsViewModel is set before any dialog can open.
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            await LoadData();
        }

        private void CallLoadData()
        {
            // Starts LoadData on the thread pool without awaiting it, so the caller returns before
            // Elements is replaced.
            Task.Run(async () =>
            {
                await LoadData();
            });
        }

        protected async Task LoadData()
        {
            // Replaces the whole collection, and the grid and the panel count both follow the new
            // value on the next render.
            Elements = await httpContext.GetListItems<Shared.Models.LoanPayment>("api/LoanPayment/GetListAsync");
        }

        #region Test DataServices

        private HubConnection hubConnection;
        /// <summary>
        /// Calls the hub method "SendMessage" with no arguments over hubConnection.
        /// </summary>
        private Task SendMessage() => hubConnection.SendAsync("SendMessage");

        /// <summary>
        /// True only while the hub connection state is Connected.
        /// </summary>
        public bool IsConnected => hubConnection.State == HubConnectionState.Connected;

        public void Dispose()
        {
            // The ValueTask from DisposeAsync is discarded, so Dispose returns without waiting for
            // the connection to close.
            _ = hubConnection.DisposeAsync();
        }

        #endregion


        /// <summary>
        /// Event log kept newest first, because each handler inserts at index 0.
        /// </summary>
        private List<string> _events = new();
        private void RowClicked(DataGridRowClickEventArgs<Shared.Models.LoanPayment> args)
        {
            // Records the clicked row's index and the row serialized as JSON.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<Shared.Models.LoanPayment> items)
        {
            // Records the whole current selection set serialized as JSON, not only the item that
            // changed.
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }
    }
}
