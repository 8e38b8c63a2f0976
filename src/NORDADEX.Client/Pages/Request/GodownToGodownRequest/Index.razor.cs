/*
 * Shows the signed-in user a searchable grid of stock transfer requests that are not rental ones,
 * with each row expandable to show its item lines. OnInitializedAsync calls LoadData, which fills
 * rolePermission and then Elements through HttpClientBase. BuildRenderTree builds the page by
 * hand: BlazePage, then MudGrid, then BlazePanel, whose header holds the search box and Add button
 * and whose body holds the data grid. The permission flags decide whether the Add, Edit and Delete
 * buttons appear. The Add, Edit and Delete actions only navigate to the add-or-update route, so
 * this page itself never saves anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;
using NORDADEX.Shared.DTO;
using Microsoft.AspNetCore.SignalR.Client;
using FluentValidation.Results;
namespace NORDADEX.Client.Pages.Request.GodownToGodownRequest
{
    /// <summary>
    /// The Route attribute puts the page at this address, and Authorize means the router only shows
    /// it to an authenticated user.
    /// </summary>
    [Authorize]
    [Route("/master/godowntogodownrequest/index")]
    public class Index : ComponentBase
    {

        /// <summary>
        /// Holds the search box text, which is bound two ways in BuildPanelActions and read by
        /// _quickFilter; it is null until the user types.
        /// </summary>
        private string _searchString;
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] IDialogService _dialogService { get; set; }
        /// <summary>
        /// Large dialogs that the Escape key or the close button can close, but a click on the
        /// backdrop cannot.
        /// </summary>
        private DialogOptions dialogOptions = new DialogOptions() { MaxWidth = MaxWidth.Large, CloseOnEscapeKey = true, BackdropClick = false, CloseButton = true };
        /// <summary>
        /// Three crumbs. The first uses MudBlazor's Home icon and the other two take inline SVG
        /// markup as their icon.
        /// </summary>
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>
    {
        new BreadcrumbItem("Home", href: "#" ,icon:Icons.Material.Filled.Home),
        new BreadcrumbItem("Request", href: "#" ,icon:"<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M11.99,2C6.47,2,2,6.48,2,12s4.47,10,9.99,10C17.52,22,22,17.52,22,12S17.52,2,11.99,2z M15.29,16.71L11,12.41V7h2v4.59 l3.71,3.71L15.29,16.71z\"/></g>"),
        new BreadcrumbItem("Godown To Godown", href: "#" ,icon:"<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,21V7L12,3L2,7v14h5v-9h10v9H22z M11,19H9v2h2V19z M13,16h-2v2h2V16z M15,19h-2v2h2V19z\"/></g>")
    };

        private const string SearchIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27c1.2-1.4 1.82-3.31 1.48-5.34-.47-2.78-2.79-5-5.59-5.34-4.23-.52-7.79 3.04-7.27 7.27.34 2.8 2.56 5.12 5.34 5.59 2.03.34 3.94-.28 5.34-1.48l.27.28v.79l4.25 4.25c.41.41 1.08.41 1.49 0 .41-.41.41-1.08 0-1.49L15.5 14zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        private const string AddIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>";
        private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
        private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
        private const string CellStyle = "font-weight:600;font-size:14px;";

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diffing can match frames between
        /// renders. The numbers 0–147 are shared across all the Build methods and are not reused.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazePage>(0);
            builder.AddAttribute(1, "Title", "Godown To Godown");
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
            builder.OpenComponent<BlazePanel>(9);
            // The count is shown in the title, so three loaded requests give "Godown To Godown
            // (3)", and a null Elements gives "(0)"; Count() enumerates the sequence on every
            // render.
            builder.AddAttribute(10, "Title", $"Godown To Godown ({Elements?.Count() ?? 0})");
            builder.AddAttribute(11, "PanelActionsSpacing", 4);
            builder.AddAttribute(12, "PanelActionsTemplate", (RenderFragment)BuildPanelActions);
            builder.AddAttribute(26, "ChildContent", (RenderFragment)BuildPanelContent);
            builder.CloseComponent();
        }

        private void BuildPanelActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudInput<string>>(13);
            // With Immediate set, ValueChanged fires on every keystroke instead of on blur, so the
            // grid filters as the user types.
            builder.AddAttribute(14, "Immediate", true);
            builder.AddAttribute(15, "Variant", Variant.Outlined);
            builder.AddAttribute(16, "Placeholder", "Type to search");
            builder.AddAttribute(17, "Margin", Margin.Dense);
            builder.AddAttribute(18, "AdornmentIcon", SearchIcon);
            builder.AddAttribute(19, "Value", _searchString);
            // EventCallback with this as the receiver re-renders the page after _searchString
            // changes, and that new render reapplies _quickFilter to the grid.
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            builder.CloseComponent();
            // rolePermission starts as a default RolePermission, so until LoadData replaces it the
            // button depends on that object's default flag value.
            if (rolePermission.GodownToGownRequestAdd)
            {
                builder.OpenComponent<BlazeButton>(21);
                builder.AddAttribute(22, "Color", Color.Info);
                builder.AddAttribute(23, "Icon", AddIcon);
                builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create(this, CreateAsync));
                builder.AddAttribute(25, "Text", "Add");
                builder.CloseComponent();
            }
        }

        private void BuildPanelContent(RenderTreeBuilder builder)
        {
            // Elements starts as an empty list, not null, so the spinner branch runs only when the
            // loaded result is null. An empty list shows an empty grid instead.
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
                return;
            }

            builder.OpenComponent<MudDataGrid<StockTransferRequestDTO>>(36);
            builder.AddAttribute(37, "Elevation", 0);
            builder.AddAttribute(38, "Items", Elements);
            builder.AddAttribute(39, "Filterable", false);
            // The grid calls _quickFilter for each row; returning true keeps the row.
            builder.AddAttribute(40, "QuickFilter", _quickFilter);
            builder.AddAttribute(41, "SortMode", SortMode.Multiple);
            builder.AddAttribute(42, "Groupable", false);
            builder.AddAttribute(43, "Hover", true);
            builder.AddAttribute(44, "Columns", (RenderFragment)BuildColumns);
            // The expanded child row passes the request's own Items to PartialViewItems in
            // read-only mode, so line items can be viewed but not edited here.
            builder.AddAttribute(144, "ChildRowContent", (RenderFragment<CellContext<StockTransferRequestDTO>>)(context => itemsBuilder =>
            {
                itemsBuilder.OpenComponent<PendingRequest.GodownToGodownPendingRequest.PartialViewItems>(145);
                itemsBuilder.AddAttribute(146, "LoadDatas", context.Item.Items);
                itemsBuilder.AddAttribute(147, "ReadOnly", true);
                itemsBuilder.CloseComponent();
            }));
            builder.AddAttribute(142, "PagerContent", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<MudDataGridPager<StockTransferRequestDTO>>(143);
                pagerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder builder)
        {
            // AddTextColumn uses sequence through sequence+8, so starting points 11 apart (45, 56,
            // 67, 78, 89) keep the ranges 45–53 up to 89–97 from overlapping each other or the
            // Status column at 100.
            AddTextColumn(builder, 45, "Entry Date", item => item.EntryDate.ToString("dd-MM-yyyy"));
            // Source is read without a null check, unlike Destination and the approval columns,
            // which use ?. and show an empty cell when the value is missing.
            AddTextColumn(builder, 56, "Source", item => item.SelectedSourceOutsourceDetail.CompanyName);
            AddTextColumn(builder, 67, "Destination", item => item.SelectedDestinationOutsourceDetail?.CompanyName);
            AddTextColumn(builder, 78, "Approved Person", item => item.ApproverDetails?.Name);
            // ApprovedDate is nullable, so an unapproved request yields a null string and the cell
            // renders no text. A date prints as two-digit day, two-digit month, then the year, for
            // example 05-03- followed by the year.
            AddTextColumn(builder, 89, "Date of Approval", item => item.ApprovedDate?.ToString("dd-MM-yyyy"));

            builder.OpenComponent<TemplateColumn<StockTransferRequestDTO>>(100);
            builder.AddAttribute(101, "Title", "Status");
            builder.AddAttribute(102, "Sortable", (bool?)false);
            builder.AddAttribute(103, "Filterable", (bool?)false);
            builder.AddAttribute(104, "CellTemplate", (RenderFragment<CellContext<StockTransferRequestDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudSwitch<bool>>(105);
                cellBuilder.AddAttribute(106, "Color", Color.Success);
                cellBuilder.AddAttribute(107, "UncheckedColor", Color.Error);
                cellBuilder.AddAttribute(108, "Value", context.Item.IsActive);
                // Flipping the switch only sets IsActive on the in-memory item; nothing in this
                // class sends the change to the server, so a reload shows the stored value.
                cellBuilder.AddAttribute(109, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => context.Item.IsActive = value));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TemplateColumn<StockTransferRequestDTO>>(111);
            builder.AddAttribute(112, "Title", "Actions");
            builder.AddAttribute(113, "Sortable", (bool?)false);
            // The custom header template replaces the plain Title text so that "Actions" can be
            // centred with mx-auto.
            builder.AddAttribute(114, "HeaderTemplate", (RenderFragment<HeaderContext<StockTransferRequestDTO>>)(context => headerBuilder =>
            {
                headerBuilder.OpenComponent<MudStack>(115);
                headerBuilder.AddAttribute(116, "Class", "mx-auto");
                headerBuilder.AddAttribute(117, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(118, "Actions")));
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(119, "CellTemplate", (RenderFragment<CellContext<StockTransferRequestDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudStack>(120);
                cellBuilder.AddAttribute(121, "ChildContent", (RenderFragment)(outerBuilder =>
                {
                    outerBuilder.OpenComponent<MudStack>(122);
                    outerBuilder.AddAttribute(123, "Class", "mx-auto");
                    outerBuilder.AddAttribute(124, "Row", true);
                    outerBuilder.AddAttribute(125, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        // Each button is added only when its permission flag is set, so a row can
                        // show both buttons, one, or an empty stack.
                        if (rolePermission.GodownToGownRequestEdit)
                        {
                            buttonBuilder.OpenComponent<MudIconButton>(126);
                            // The lambda captures context.Item, so each row's button passes its
                            // own request to the handler.
                            buttonBuilder.AddAttribute(127, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                            buttonBuilder.AddAttribute(128, "Size", Size.Small);
                            buttonBuilder.AddAttribute(129, "Color", Color.Success);
                            buttonBuilder.AddAttribute(130, "Variant", Variant.Filled);
                            buttonBuilder.AddAttribute(131, "Icon", EditIcon);
                            buttonBuilder.AddAttribute(132, "DropShadow", false);
                            buttonBuilder.AddAttribute(133, "Class", "my-auto");
                            buttonBuilder.CloseComponent();
                        }
                        if (rolePermission.GodownToGownRequestDelete)
                        {
                            buttonBuilder.OpenComponent<MudIconButton>(134);
                            buttonBuilder.AddAttribute(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                            buttonBuilder.AddAttribute(136, "Size", Size.Small);
                            buttonBuilder.AddAttribute(137, "Color", Color.Error);
                            buttonBuilder.AddAttribute(138, "Variant", Variant.Filled);
                            buttonBuilder.AddAttribute(139, "Icon", DeleteIcon);
                            buttonBuilder.AddAttribute(140, "DropShadow", false);
                            buttonBuilder.AddAttribute(141, "Class", "my-auto");
                            buttonBuilder.CloseComponent();
                        }
                    }));
                    outerBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one read-only text column. The caller's delegate turns a row into a string, which
        /// is shown in a bold 14px paragraph followed by a MudSpacer. Sorting and filtering are off
        /// for the column.
        /// </summary>
        private void AddTextColumn(RenderTreeBuilder builder, int sequence, string title, Func<StockTransferRequestDTO, string> text)
        {
            builder.OpenComponent<TemplateColumn<StockTransferRequestDTO>>(sequence);
            builder.AddAttribute(sequence + 1, "Title", title);
            builder.AddAttribute(sequence + 2, "Sortable", (bool?)false);
            builder.AddAttribute(sequence + 3, "Filterable", (bool?)false);
            builder.AddAttribute(sequence + 4, "CellTemplate", (RenderFragment<CellContext<StockTransferRequestDTO>>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(sequence + 5, "p");
                cellBuilder.AddAttribute(sequence + 6, "style", CellStyle);
                // text is run on every render of each cell, so its output follows the latest state
                // of the item.
                cellBuilder.AddContent(sequence + 7, text(context.Item));
                cellBuilder.CloseElement();
                cellBuilder.OpenComponent<MudSpacer>(sequence + 8);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sends the user to the add-or-update page with no id, which that page gets as a new
        /// request.
        /// </summary>
        private void CreateAsync()
        {
            NavigationHelper.NavigateTo("/master/godowntogodownrequest/addorupdate");
        }

        public void UpdateAsync(StockTransferRequestDTO e)
        {
            // Adds the request Id as the last path segment, for example Id 42 gives
            // /master/godowntogodownrequest/addorupdate/42.
            NavigationHelper.NavigateTo("/master/godowntogodownrequest/addorupdate/" + e.Id);
        }

        public void DeleteAsync(StockTransferRequestDTO e)
        {
            // Delete goes through the same add-or-update page with an extra "delete" segment
            // before the Id. No deletion happens on this page.
            NavigationHelper.NavigateTo("/master/godowntogodownrequest/addorupdate/delete/" + e.Id);
        }

        /// <summary>
        /// Rows shown in the grid. It is replaced as a whole by LoadData, and a null value switches
        /// the panel body to the loading view.
        /// </summary>
        IEnumerable<StockTransferRequestDTO> Elements = new List<StockTransferRequestDTO>();
        RolePermission rolePermission = new();
        private bool _sortNameByLength;
        /// <summary>
        /// Gives a sort key for a row: the length of the source company name when _sortNameByLength
        /// is set, otherwise the name itself. A null row or a null source detail yields null.
        /// </summary>
        Func<StockTransferRequestDTO, object> _sortBy => x =>
        {
            if (_sortNameByLength)
                return x?.SelectedSourceOutsourceDetail?.CompanyName.Length;
            else
                return x?.SelectedSourceOutsourceDetail?.CompanyName;
        };

        /// <summary>
        /// Event log written by the row-click and selection handlers, kept newest first.
        /// </summary>
        List<string> _events = new();

        Func<StockTransferRequestDTO, bool> _quickFilter => x =>
        {
            // A blank or whitespace-only search keeps every row.
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;
            // Case-insensitive substring match on the source company name only, so "acme" keeps a
            // row whose source is "ACME Traders". Destination and other columns are not searched.
            if (x.SelectedSourceOutsourceDetail.CompanyName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        };

        /// <summary>
        /// Blazor renders once before this await finishes and again after it completes, which is
        /// when the permissions and rows first appear.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        protected async Task LoadData()
        {
            // Permissions are awaited before the list request, so both are set by the time the
            // post-initialisation render happens.
            rolePermission = await httpContext.LoadPermissionData();
            // The {isrental} placeholder is replaced with "false", so the call goes to
            // api/StockTransferRequest/GetListAsync/false and returns only requests that are not
            // rental.
            Elements = await httpContext.GetListItems<StockTransferRequestDTO>("api/StockTransferRequest/GetListAsync/{isrental}".Replace("{isrental}", "false"));
        }

        /// <summary>
        /// Puts a line with the clicked row index and the row serialised as JSON at the front of
        /// _events.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<PurchaseEntryRequest> args)
        {
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        /// <summary>
        /// Logs the whole selected set as a JSON array, at the front of _events like the row-click
        /// entries.
        /// </summary>
        private void SelectedItemsChanged(HashSet<PurchaseEntryRequest> items)
        {
            _events.Insert(0, $"Event = SelectedItemsChanged, Data = {JsonSerializer.Serialize(items)}");
        }
    private HubConnection hubConnection;
}
}
