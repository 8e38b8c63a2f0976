/*
 * Lists inward transactions in a grid page that requires an authorized user. On initialization it
 * loads the user's role permissions, the settings and the inward records from the API, then sorts
 * the records. A quick filter narrows rows by search text. Row actions navigate to the add/update
 * or delete routes, or fetch a PDF report and hand it to a JavaScript download function. The
 * isVisible flag is set true while loads run and cleared when they finish.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.Inward
{
    [Route("/transactions/inward/index")]
    [Authorize]
    public partial class Index
    {
        /// <summary>
        /// Starts as an empty list so the grid has a non-null source before the API call returns.
        /// </summary>
        IEnumerable<InwardDTO> Elements = new List<InwardDTO>();
        SettingsViewModel settingsViewModel = new();
        private List<BreadcrumbItem> _breadcrumbItems = new()
        {
            new ("Home", "#", icon: Icons.Material.Filled.Home),
            new ("Inward", "#", icon: "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>"),
            new ("Index", "#", icon: "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M3,14h4v-4H3V14z M3,19h4v-4H3V19z M3,9h4V5H3V9z M8,14h13v-4H8V14z M8,19h13v-4H8V19z M8,5v4h13V5H8z\"/>")
        };

        [Inject]
        private IJSRuntime JS { get; set; }

        private void CreateAsync()
        {
            NavigationHelper.NavigateTo("/transactions/inward/addorupdate", false);
        }

        private void BulkInwardAddAsync()
        {
            NavigationHelper.NavigateTo("/transactions/inward/bulkinwardadd", false);
        }


        protected override async Task OnInitializedAsync()
        {
           
            //Check Roles Permission
            rolePermission = await httpContext.LoadPermissionData();
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>(apiEndpoint:$"api/Settings/GetAsync");         
            Elements = await httpContext.GetListItems<InwardDTO>(apiEndpoint: $"api/OutwardTransaction/GetInwardDTOsAsync".Replace("{type}", "IN"));
            // The sort is descending by DraftCode as a string, so with the default culture
            // comparison "D9" comes before "D10" ('9' sorts above '1').
            Elements = Elements
                       .OrderByDescending(x => x.DraftCode)                    
                       .ToList();
            isVisible = false;
            // Forces a re-render so the loaded rows and the cleared isVisible flag take effect.
            StateHasChanged();
        }
      
        private string searchString;
        private bool isVisible = false;
 
        /// <summary>
        /// Blank or whitespace search text lets every row through. Otherwise a row matches if its
        /// DraftCode, SiteName, CustomerName or ContactNumber contains the text, ignoring case, so
        /// "abc" matches a customer named "ABC Ltd".
        /// </summary>
        private Func<InwardDTO, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(searchString))
                return true;

            if (x.DraftCode.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.SiteName.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.CustomerName.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.ContactNumber.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };
        public void UpdateAsync(InwardDTO e)
        {
            NavigationHelper.NavigateTo($"/transactions/inward/addorupdate/{e.Id}", false);
        }
        public async Task DeleteAsync(InwardDTO e)
        {
            bool? result = await _dialogService.ShowMessageBox(
                title: "Delete Confirmation",
                message: "Deleting can not be undone!",
                yesText: "Delete!",
                cancelText: "Cancel");

            // The dialog returns a nullable bool, and only an explicit true proceeds; cancel or
            // dismiss leaves the record untouched. The deletion itself is handled by the target
            // route.
            if (result == true)
            {
                NavigationHelper.NavigateTo($"/transactions/inward/addorupdate/delete/{e.Id}", false);
            }
        }

        public async void ReportAsync(InwardDTO e)
        {
            isVisible = true;
            try
            {
                // The doubled braces in the interpolated string produce literal {id}, {type} and
                // {title} placeholders, which the Replace calls fill in. For Id 5 the endpoint
                // becomes api/OutwardTransaction/ReportAsync/5/type/IN/reporttitle/Inward.
                var response = await httpContext.GetItem<HttpFileDTO>(
                        apiEndpoint: $"api/OutwardTransaction/ReportAsync/{{id}}/type/{{type}}/reporttitle/{{title}}"
                        .Replace("{id}", e.Id.ToString())
                        .Replace("{type}", "IN")
                        .Replace("{title}", "Inward"));


                // The file is named from the draft code, customer and site, for example
                // "D1-Acme-North.pdf".
                await JS.InvokeVoidAsync("jsDownloadFile", $"{e.DraftCode}-{e.CustomerName}-{e.SiteName}.pdf", response.FileData);
            }
            catch (Exception)
            {
                // Any exception from the fetch or the JavaScript call ends up here and shows an
                // error message.
                snackbar.Add("Report could not be downloaded.", Severity.Error);
            }
            finally
            {
                // Runs on success and on failure, so the flag never stays set after a report
                // attempt.
                isVisible = false;
                StateHasChanged();
            }
        }


        #region List event handlers

        /// <summary>
        /// Inserting at index 0 keeps the newest event first, with the row item serialized to JSON.
        /// </summary>
        private void RowClicked(DataGridRowClickEventArgs<InwardDTO> args)
            => _events.Insert(0, $"Event = RowClick, Index = {args.RowIndex}, Data = {System.Text.Json.JsonSerializer.Serialize(args.Item)}");


        private void SelectedItemsChanged(HashSet<InwardDTO> items)
            => _events.Insert(0, $"Event = SelectedItemsChanged, Data = {System.Text.Json.JsonSerializer.Serialize(items)}");

        #endregion

        [Inject]
        NavigationManager NavigationHelper { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject] 
        private HttpClientBase httpContext { get; set; }

        [Inject] 
        private IDialogService _dialogService { get; set; } = null!;
        private List<string> _events = new();
        /// <summary>
        /// Holds an empty permission object until OnInitializedAsync replaces it with the loaded
        /// data.
        /// </summary>
        public RolePermission rolePermission = new RolePermission();
    }
}
