/*
 * Shows quotation records in a MudBlazor data grid whose render tree is built in code, with
 * toolbar and row buttons that depend on the user's role permissions. OnInitializedAsync loads the
 * permissions and then the record list through the injected HTTP client. It fills rolePermission
 * and Elements, which BuildRenderTree reads on every render. The search box writes _searchString,
 * and the grid's quick filter reads it for each row. Add, edit and delete only navigate to the
 * add-or-update page, while print fetches a report file and passes it to JavaScript.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using FluentValidation;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.SignalR.Client;

namespace NORDADEX.Client.Pages.Transactions.Quotation
{
    /// <summary>
    /// Only an authorized user can reach this page at its route.
    /// </summary>
    [Authorize]
    [Route("/transactions/quotation/index")]
    public class Index : ComponentBase
    {
        #region " Properties "

      
        /// <summary>
        /// Used for the permission and list calls in OnInitializedAsync and for the report download
        /// in ReportAsync.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }

        /// <summary>
        /// Starts as an empty list so the grid can render with no rows before the load finishes;
        /// OnInitializedAsync replaces it with the sorted list.
        /// </summary>
        private IEnumerable<CInOutwardDetails> Elements = new List<CInOutwardDetails>();
        /// <summary>
        /// Until the load completes, the toolbar and action buttons follow the default flag values
        /// of this fresh instance.
        /// </summary>
        public RolePermission rolePermission = new RolePermission();
        /// <summary>
        /// Null at start, which the quick filter treats the same as blank: every row is shown.
        /// </summary>
        private string _searchString;
        private bool _sortNameByLength;
        /// <summary>
        /// RowClicked and SelectedItemsChanged insert at index 0, so the newest entry comes first.
        /// </summary>
        private List<string> _events = new();

        #endregion

        #region " Render "

        /// <summary>
        /// The sequence numbers are fixed literals that let Blazor match frames between renders;
        /// keep each one constant and unique instead of computing them. Gaps in the numbering do no
        /// harm.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGrid<CInOutwardDetails>>(0);
            builder.AddAttribute(1, "Dense", true);
            builder.AddAttribute(2, "MultiSelection", true);
            builder.AddAttribute(3, "Items", Elements);
            builder.AddAttribute(4, "SortMode", SortMode.Multiple);
            builder.AddAttribute(5, "Filterable", true);
            // Each read of _quickFilter yields a lambda that reads _searchString when the grid
            // calls it, so a re-render applies the current search text.
            builder.AddAttribute(6, "QuickFilter", _quickFilter);
            builder.AddAttribute(7, "Hideable", true);
            // These handlers only record the event in _events; they do not change the grid.
            builder.AddAttribute(8, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<CInOutwardDetails>>(this, RowClicked));
            builder.AddAttribute(9, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<CInOutwardDetails>>(this, SelectedItemsChanged));
            builder.AddAttribute(10, "Bordered", true);
            builder.AddAttribute(11, "ToolBarContent", (RenderFragment)(toolBar =>
            {
                toolBar.OpenComponent<MudText>(12);
                toolBar.AddAttribute(13, "Typo", Typo.h6);
                toolBar.AddAttribute(14, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(15, "Quotation")));
                toolBar.CloseComponent();
                // The add button and its spacer appear only with QuotationAdd. Without them, the
                // search field sits directly after the title.
                if (rolePermission.QuotationAdd)
                {
                    toolBar.OpenComponent<MudIconButton>(16);
                    toolBar.AddAttribute(17, "Color", Color.Success);
                    toolBar.AddAttribute(18, "Icon", Icons.Material.Filled.Add);
                    toolBar.AddAttribute(19, "Size", Size.Small);
                    toolBar.AddAttribute(20, "Variant", Variant.Filled);
                    toolBar.AddAttribute(21, "Class", "ma-2 d-flex justify-left");
                    toolBar.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => CreateAsync()));
                    toolBar.CloseComponent();
                    toolBar.OpenComponent<MudSpacer>(24);
                    toolBar.CloseComponent();
                }
                toolBar.OpenComponent<MudTextField<string>>(25);
                toolBar.AddAttribute(26, "Margin", Margin.Dense);
                toolBar.AddAttribute(27, "Placeholder", "Search");
                toolBar.AddAttribute(28, "Adornment", Adornment.Start);
                // With Immediate set, the value is pushed on each keystroke rather than when the
                // field loses focus, so rows filter while the user types.
                toolBar.AddAttribute(29, "Immediate", true);
                toolBar.AddAttribute(30, "AdornmentIcon", Icons.Material.Filled.Search);
                toolBar.AddAttribute(31, "IconSize", Size.Small);
                toolBar.AddAttribute(32, "Class", "mt-0");
                toolBar.AddAttribute(33, "Value", _searchString);
                // The callback is created with this component as receiver, so assigning the field
                // also re-renders the page and the grid re-filters.
                toolBar.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
                toolBar.CloseComponent();
            }));
            builder.AddAttribute(35, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<PropertyColumn<CInOutwardDetails, string>>(36);
                columns.AddAttribute(37, "Property", (Expression<Func<CInOutwardDetails, string>>)(x => x.DraftCode));
                columns.AddAttribute(38, "Title", "No");
                columns.AddAttribute(39, "Sortable", (bool?)false);
                columns.AddAttribute(40, "Filterable", (bool?)false);
                // The header template replaces the "No" title with "#" in the header cell.
                columns.AddAttribute(41, "HeaderTemplate", (RenderFragment<HeaderContext<CInOutwardDetails>>)(_ => header => header.AddContent(42, "#")));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<CInOutwardDetails, DateTime>>(44);
                columns.AddAttribute(45, "Property", (Expression<Func<CInOutwardDetails, DateTime>>)(x => x.Date));
                columns.AddAttribute(46, "Title", "Date");
                // Shows day, month and four-digit year separated by dashes, each of day and month
                // padded to two digits.
                columns.AddAttribute(47, "Format", "dd-MM-yyyy");
                columns.AddAttribute(48, "Sortable", (bool?)false);
                columns.AddAttribute(49, "Filterable", (bool?)false);
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<CInOutwardDetails>>(51);
                columns.AddAttribute(52, "Title", "Customer/Site");
                columns.AddAttribute(53, "Sortable", (bool?)false);
                columns.AddAttribute(54, "Filterable", (bool?)false);
                // Each cell shows the customer name followed by the contact number in parentheses,
                // and below it the site name in italics. The values are read from the row's
                // CustomerDetail and SiteLocations objects.
                columns.AddAttribute(55, "CellTemplate", (RenderFragment<CellContext<CInOutwardDetails>>)(context => cell =>
                {
                    cell.OpenElement(56, "p");
                    cell.AddAttribute(57, "style", "font-weight:400;font-size:14px;");
                    cell.AddContent(58, context.Item.CustomerDetail.CustomerName);
                    cell.AddContent(59, " (");
                    cell.AddContent(60, context.Item.CustomerDetail.ContactNumber);
                    cell.AddContent(61, ")");
                    cell.CloseElement();
                    cell.OpenComponent<MudSpacer>(63);
                    cell.CloseComponent();
                    cell.OpenElement(65, "p");
                    cell.AddAttribute(66, "style", "font-style: italic");
                    cell.AddContent(67, context.Item.SiteLocations.SiteName);
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<CInOutwardDetails>>(69);
                columns.AddAttribute(70, "Title", "Action");
                columns.AddAttribute(71, "Sortable", (bool?)false);
                columns.AddAttribute(72, "Filterable", (bool?)false);
                columns.AddAttribute(73, "CellTemplate", (RenderFragment<CellContext<CInOutwardDetails>>)(context => cell =>
                {
                    cell.OpenComponent<MudContainer>(74);
                    cell.AddAttribute(75, "Class", "d-flex justify-center mb-2");
                    cell.AddAttribute(76, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudIconButton>(77);
                        // The edit button is shown for every row whatever the permissions; the
                        // lambda captures context.Item, so each button opens its own record.
                        actions.AddAttribute(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateAsync(context.Item)));
                        actions.AddAttribute(79, "Size", Size.Small);
                        actions.AddAttribute(80, "Variant", Variant.Filled);
                        actions.AddAttribute(81, "Color", Color.Info);
                        actions.AddAttribute(82, "Icon", Icons.Material.Filled.Edit);
                        actions.CloseComponent();
                        actions.AddMarkupContent(83, "&nbsp;");
                        // Shown only with QuotationDelete. Clicking navigates to a delete route;
                        // nothing is deleted on this page.
                        if (rolePermission.QuotationDelete)
                        {
                            actions.OpenComponent<MudIconButton>(84);
                            actions.AddAttribute(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context.Item)));
                            actions.AddAttribute(86, "Size", Size.Small);
                            actions.AddAttribute(87, "Variant", Variant.Filled);
                            actions.AddAttribute(88, "Color", Color.Error);
                            actions.AddAttribute(89, "Icon", Icons.Material.Filled.Delete);
                            actions.CloseComponent();
                        }
                        actions.AddMarkupContent(90, "&nbsp;");
                        // Shown only with QuotationPrint; runs ReportAsync for this row.
                        if (rolePermission.QuotationPrint)
                        {
                            actions.OpenComponent<MudIconButton>(91);
                            actions.AddAttribute(92, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReportAsync(context.Item)));
                            actions.AddAttribute(93, "Size", Size.Small);
                            actions.AddAttribute(94, "Variant", Variant.Filled);
                            actions.AddAttribute(95, "Color", Color.Success);
                            actions.AddAttribute(96, "Icon", Icons.Material.Filled.Print);
                            actions.CloseComponent();
                        }
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            builder.AddAttribute(97, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<CInOutwardDetails>>(98);
                pager.AddAttribute(99, "RowsPerPageString", "Rows Per Page");
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion

        #region " Load Controls "

        protected override async Task OnInitializedAsync()
        {
            // Permissions are loaded before the list. Blazor renders after this first await and
            // again when the method completes, so the buttons and rows appear once both results
            // are in.
            rolePermission = await httpContext.LoadPermissionData();
            // The literal "QU" selects the record type; the request path becomes
            // api/OutwardTransaction/GetListAsync/QU.
            Elements = await httpContext.GetListItems<CInOutwardDetails>($"api/OutwardTransaction/GetListAsync/{"QU"}");
            // DraftCode is compared as a string; with codes "9" and "10", "9" comes first in
            // descending order. ToList stores the sorted result once, so the sort is not repeated
            // each time the grid enumerates Elements.
            Elements = Elements.OrderByDescending(x => x.DraftCode).ToList();
        }

        #endregion

        #region " Public Methods "

        public void UpdateAsync(CInOutwardDetails e)
        {
            // Runs synchronously; the record's Id in the route tells the add-or-update page which
            // record to edit.
            NavigationHelper.NavigateTo($"/transactions/quotation/addorupdate/{e.Id.ToString()}");
        }
        public void DeleteAsync(CInOutwardDetails e)
        {
            // Only navigates; the delete itself is left to the page at the delete route.
            NavigationHelper.NavigateTo($"/transactions/quotation/addorupdate/delete/{e.Id.ToString()}");
        }
        /// <summary>
        /// The method returns void, so the click callback cannot await it. Errors surface only
        /// through the catch below.
        /// </summary>
        public async void ReportAsync(CInOutwardDetails e)
        {
            try
            {
                // For a record with Id 7 the request is
                // api/OutwardTransaction/ReportAsync/7/type/QU/reporttitle/Quotation.
                var data = await httpContext.GetItem<HttpFileDTO>($"api/OutwardTransaction/ReportAsync/{e.Id.ToString()}/type/{"QU"}/reporttitle/{"Quotation"}");
                // The file bytes are Base64-encoded so they can pass to JavaScript as a string,
                // together with the file name, through the function registered as
                // jsOpenIntoNewTab.
                await JS.InvokeVoidAsync("jsOpenIntoNewTab", data.FileName, Convert.ToBase64String(data.FileData));
            }
            catch (Exception ex)
            {
                // Any exception from the request or the JavaScript call ends here and is shown as
                // an error snackbar.
                snackbar.Add(ex.Message, MudBlazor.Severity.Error);
            }
        }
        #endregion

        #region " Private Methods "

        private void CreateAsync()
        {
            // With no Id in the route, the add-or-update page opens without an existing record.
            NavigationHelper.NavigateTo("/transactions/quotation/addorupdate");
        }
        private void RowClicked(DataGridRowClickEventArgs<CInOutwardDetails> args)
        {
            // The whole clicked item is serialized to JSON along with its row index.
            _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");
        }

        private void SelectedItemsChanged(HashSet<CInOutwardDetails> items)
        {
            _events.Insert(0, "Event = SelectedItemsChanged, Data = " + System.Text.Json.JsonSerializer.Serialize(items));
        }
        #endregion
        #region "Delegate "
        /// <summary>
        /// Builds Type followed by Code padded to five digits and checks it for the search text
        /// with a case-sensitive Contains. For Type "QU" and a numeric Code 42 the text is
        /// "QU00042", so "QU0004" or "42" match but "qu" does not.
        /// </summary>
        private Func<CInOutwardDetails, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
                return true;
            if ((x.Type + string.Format("{0:00000}", x.Code)).Contains(_searchString))
                return true;

            return false;
        };
        #endregion
    }
}
