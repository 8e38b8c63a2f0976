/*
 * Shows company stock outward transactions, those of type "COS", in a MudBlazor data grid that is
 * built by hand in BuildRenderTree rather than from markup. OnInitializedAsync uses the injected
 * HttpClientBase to fetch role permissions, then settings, then the transaction list, and stores
 * each result in a field. The render tree reads those fields to decide which toolbar and row
 * buttons appear. Search text from the toolbar goes into _searchString, which _quickFilter reads.
 * The row buttons either navigate to the add/update/delete pages or fetch a report and hand it to
 * JavaScript.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.CompanyStock
{
    /// <summary>
    /// Only authenticated users reach this page, and the Route attribute registers it at this path
    /// because no .razor markup declares one.
    /// </summary>
    [Authorize]
    [Route("/transactions/companystock/index")]
    public class Index : ComponentBase
    {
        [Inject]
        private IJSRuntime JS { get; set; }
        /// <summary>
        /// Navigates to the add/update page with no id segment, which opens it for a new entry;
        /// forceLoad false keeps the navigation client-side.
        /// </summary>
        private void CreateAsync()
        {
            NavigationHelper.NavigateTo("/transactions/companystock/addorupdate", forceLoad: false);
        }
        /// <summary>
        /// Starts as an empty list so the grid and the Elements.Any() check in the toolbar always
        /// have a non-null sequence before loading finishes.
        /// </summary>
        IEnumerable<CInOutwardDetails> Elements = new List<CInOutwardDetails>();
        private List<string> _events = new();
        private SettingsViewModel settingsViewModel = new();
        public RolePermission rolePermission = new RolePermission();

        /// <summary>
        /// The three requests run one after another, and the component can render before they
        /// complete, so BuildRenderTree meanwhile uses the default objects the fields were
        /// initialised with.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {         
            rolePermission = await httpContext.LoadPermissionData();
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            // The placeholder substitution yields "api/OutwardTransaction/GetListAsync/COS".
            Elements = await httpContext.GetListItems<CInOutwardDetails>("api/OutwardTransaction/GetListAsync/{type}".Replace("{type}", "COS"));
        }
        // quick filter - match the search text against the document type and code
        private string _searchString;

        private bool _sortNameByLength;

        /// <summary>
        /// Pads the code to five digits and prefixes the type: Type "COS" with Code 42 gives
        /// "COS00042", which the search "S0004" matches. string.Contains is ordinal and
        /// case-sensitive, so "cos" matches nothing. An empty or whitespace search keeps every row.
        /// </summary>
        private Func<CInOutwardDetails, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;

            if ($"{x.Type}{string.Format("{0:00000}", x.Code)}".Contains(_searchString))
                return true;


            return false;
        };

        /// <summary>
        /// Appends the row id as the last route segment, so the add/update page opens that record
        /// for editing.
        /// </summary>
        public void UpdateAsync(CInOutwardDetails e)
        {
            NavigationHelper.NavigateTo("/transactions/companystock/addorupdate/" + e.Id.ToString(), forceLoad: false);
        }
        /// <summary>
        /// Uses the same page under a "delete/" segment followed by the id; deletion happens there,
        /// not in this component.
        /// </summary>
        public void DeleteAsync(CInOutwardDetails e)
        {
            NavigationHelper.NavigateTo("/transactions/companystock/addorupdate/delete/" + e.Id.ToString(), forceLoad: false);
        }

        /// <summary>
        /// Returns void, so the row button's callback cannot await it, and every failure must be
        /// handled inside. A failed request, a null result (which throws on FileName) or a failing
        /// JavaScript call all end in the snackbar error.
        /// </summary>
        public async void ReportAsync(CInOutwardDetails e)
        {
            try
            {
                // For id 7 this requests
                // "api/OutwardTransaction/ReportAsync/7/type/COS/reporttitle/COMPANY STOCK"; the
                // code itself does not encode the space in the title.
                HttpFileDTO fileDTO = await httpContext.GetItem<HttpFileDTO>("api/OutwardTransaction/ReportAsync/{id}/type/{type}/reporttitle/{title}".Replace("{id}", e.Id.ToString()).Replace("{type}", "COS").Replace("{title}", "COMPANY STOCK"));
                // The file bytes are Base64-encoded because JS interop passes them to
                // jsOpenIntoNewTab as a string, together with the file name.
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", fileDTO.FileName, Convert.ToBase64String(fileDTO.FileData));
            }
            catch (Exception)
            {
                snackbar.Add("Report could not be loaded", Severity.Error);
            }
        }
        private void RowClicked(DataGridRowClickEventArgs<CInOutwardDetails> args)
        {
            // Inserting at index 0 keeps the newest event first in _events.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<CInOutwardDetails> items)
        {
            _events.Insert(0, "Event = SelectedItemsChanged, Data = " + JsonSerializer.Serialize(items));
        }

        /// <summary>
        /// Each sequence number must stay unique and fixed for its position in the code, because
        /// the renderer diffs successive renders by these numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGrid<CInOutwardDetails>>(0);
            builder.AddAttribute(1, "Dense", true);
            builder.AddAttribute(2, "MultiSelection", true);
            builder.AddAttribute(3, "Items", Elements);
            builder.AddAttribute(4, "SortMode", SortMode.Multiple);
            builder.AddAttribute(5, "Filterable", true);
            builder.AddAttribute(6, "QuickFilter", _quickFilter);
            builder.AddAttribute(7, "Hideable", true);
            builder.AddAttribute(8, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<CInOutwardDetails>>(this, RowClicked));
            builder.AddAttribute(9, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<CInOutwardDetails>>(this, SelectedItemsChanged));
            builder.AddAttribute(10, "Bordered", true);
            builder.AddAttribute(11, "ToolBarContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<MudText>(12);
                toolbar.AddAttribute(13, "Typo", Typo.h6);
                toolbar.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(15, "Company Stock")));
                toolbar.CloseComponent();

                // The add button needs the add permission plus either the multiple-entry setting
                // or an empty list. With the setting off and one record already loaded, the button
                // is hidden.
                if (rolePermission.CompanyStockAdd)
                {
                    if (settingsViewModel.CompanyStockAllowMultipleEntry || !Elements.Any())
                    {
                        toolbar.OpenComponent<MudIconButton>(16);
                        toolbar.AddAttribute(17, "Color", Color.Success);
                        toolbar.AddAttribute(18, "Icon", Icons.Material.Filled.Add);
                        toolbar.AddAttribute(19, "Size", Size.Small);
                        toolbar.AddAttribute(20, "Variant", Variant.Filled);
                        toolbar.AddAttribute(21, "Class", "ma-2 d-flex justify-left");
                        toolbar.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => CreateAsync()));
                        toolbar.CloseComponent();

                        // The spacer is emitted only together with the add button, so the search
                        // field sits right after the title when the button is hidden.
                        toolbar.OpenComponent<MudSpacer>(24);
                        toolbar.CloseComponent();
                    }
                }

                toolbar.OpenComponent<MudTextField<string>>(25);
                toolbar.AddAttribute(26, "Margin", Margin.Dense);
                toolbar.AddAttribute(27, "Placeholder", "Search");
                toolbar.AddAttribute(28, "Adornment", Adornment.Start);
                // Immediate makes ValueChanged fire on each keystroke rather than on blur, so the
                // grid filters while the user types.
                toolbar.AddAttribute(29, "Immediate", true);
                toolbar.AddAttribute(30, "AdornmentIcon", Icons.Material.Filled.Search);
                toolbar.AddAttribute(31, "IconSize", Size.Small);
                toolbar.AddAttribute(32, "Class", "mt-0");
                toolbar.AddAttribute(33, "Value", _searchString);
                // Creating the callback with this as receiver re-renders the component after the
                // assignment, so the grid reapplies _quickFilter to the new text.
                toolbar.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
                toolbar.CloseComponent();
            }));
            builder.AddAttribute(35, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<PropertyColumn<CInOutwardDetails, string>>(36);
                columns.AddAttribute(37, "Property", (Expression<Func<CInOutwardDetails, string>>)(x => x.DraftCode));
                columns.AddAttribute(38, "Title", "No");
                columns.AddAttribute(39, "Sortable", (bool?)false);
                columns.AddAttribute(40, "Filterable", (bool?)false);
                // The header template replaces the "No" title with "#" in the column header.
                columns.AddAttribute(41, "HeaderTemplate", (RenderFragment<HeaderContext<CInOutwardDetails>>)(_ => header => header.AddContent(42, "#")));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<CInOutwardDetails, DateTime>>(44);
                columns.AddAttribute(45, "Property", (Expression<Func<CInOutwardDetails, DateTime>>)(x => x.Date));
                columns.AddAttribute(46, "Title", "Date");
                columns.AddAttribute(47, "Format", "dd-MM-yyyy");
                columns.AddAttribute(48, "Sortable", (bool?)true);
                columns.AddAttribute(49, "Filterable", (bool?)true);
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<CInOutwardDetails>>(51);
                columns.AddAttribute(52, "Title", "Action");
                columns.AddAttribute(53, "Sortable", (bool?)false);
                columns.AddAttribute(54, "Filterable", (bool?)false);
                // context.Item is captured per row, so each button acts on the record of its own
                // row.
                columns.AddAttribute(55, "CellTemplate", (RenderFragment<CellContext<CInOutwardDetails>>)(context => cell =>
                {
                    cell.OpenComponent<MudContainer>(56);
                    cell.AddAttribute(57, "Class", "d-flex justify-center mb-2");
                    cell.AddAttribute(58, "ChildContent", (RenderFragment)(buttons =>
                    {
                        if (rolePermission.CompanyStockEdit)
                        {
                            buttons.OpenComponent<MudIconButton>(59);
                            buttons.AddAttribute(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                            buttons.AddAttribute(61, "Size", Size.Small);
                            buttons.AddAttribute(62, "Variant", Variant.Filled);
                            buttons.AddAttribute(63, "Color", Color.Info);
                            buttons.AddAttribute(64, "Icon", Icons.Material.Filled.Edit);
                            buttons.CloseComponent();
                        }
                        // This non-breaking space is emitted on every row, whether or not the edit
                        // and delete buttons are shown.
                        buttons.AddMarkupContent(65, " &nbsp;\r\n");
                        if (rolePermission.CompanyStockDelete)
                        {
                            buttons.OpenComponent<MudIconButton>(66);
                            buttons.AddAttribute(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                            buttons.AddAttribute(68, "Size", Size.Small);
                            buttons.AddAttribute(69, "Variant", Variant.Filled);
                            buttons.AddAttribute(70, "Color", Color.Error);
                            buttons.AddAttribute(71, "Icon", Icons.Material.Filled.Delete);
                            buttons.CloseComponent();
                        }
                        // The print button calls ReportAsync, which opens the report through
                        // JavaScript and does not navigate away.
                        if (rolePermission.CompanyStockReport)
                        {
                            buttons.OpenComponent<MudIconButton>(72);
                            buttons.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReportAsync(context.Item)));
                            buttons.AddAttribute(74, "Size", Size.Small);
                            buttons.AddAttribute(75, "Variant", Variant.Filled);
                            buttons.AddAttribute(76, "Color", Color.Success);
                            buttons.AddAttribute(77, "Icon", Icons.Material.Filled.Print);
                            buttons.CloseComponent();
                        }
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // The pager pages through the filtered rows and shows its rows-per-page label with the
            // given text.
            builder.AddAttribute(78, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<CInOutwardDetails>>(79);
                pager.AddAttribute(80, "RowsPerPageString", "Rows Per Page");
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        [Inject]
        private NavigationManager NavigationHelper { get; set; }
        [Inject]
        private ISnackbar snackbar { get; set; }

        /// <summary>
        /// Provides LoadPermissionData, GetItem and GetListItems, which all data loading above
        /// uses.
        /// </summary>
        [Inject]
        private HttpClientBase httpContext { get; set; }

    
        [Inject]
        private IDialogService _dialogService { get; set; }

    }

   
}
