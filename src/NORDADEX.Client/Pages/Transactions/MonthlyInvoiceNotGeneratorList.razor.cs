/*
 * A dialog listing pending date ranges by customer: it shows the List parameter sorted by customer
 * name, groups rows by name and contact number, and narrows them from a search box. Choosing a row
 * closes the dialog and returns that entry to the caller as an OK result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Transactions
{
    public partial class MonthlyInvoiceNotGeneratorList
    {
        private MudTable<PendingDateRangeDTO> _tableRef;

        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        [Parameter]
        public List<PendingDateRangeDTO> List { get; set; } = new List<PendingDateRangeDTO>();

        protected override async Task OnInitializedAsync()
        {
            // Elements gets a sorted copy, so List itself keeps its order.
            Elements = List.OrderBy(x => x.CustomerName).ToList();
        }

        public async void SelectedItem(PendingDateRangeDTO pendingDateRangeDTO)
        {
            // The caller awaiting this dialog's result receives the chosen entry.
            MudDialog.Close(DialogResult.Ok(pendingDateRangeDTO));
        }

        private string searchString = "";

        public void SearchValueChanged(string value)
        {
            searchString = value;
            if (!string.IsNullOrEmpty(searchString))
            {
                // The match is a case-insensitive substring of the customer name, and it keeps
                // List's order rather than sorting.
                Elements = List.Where(x => x.CustomerName.ToLower().Contains(value.ToLower())).ToList();

                StateHasChanged();
            }
            else
            {
                // Clearing the search brings back the full list, sorted by name.
                Elements = List.OrderBy(x => x.CustomerName).ToList();
                StateHasChanged();     
            }

        }

        TableGroupDefinition<PendingDateRangeDTO> _groupDefinition = new()
        {
            GroupName = "",
            Indentation = false,
            Expandable = true,
            IsInitiallyExpanded = false,
            Selector = (e) => e.CustomerName + " (" + e.ContactNumber + ") "
        };

        private IEnumerable<PendingDateRangeDTO>? Elements = new List<PendingDateRangeDTO>();
    }
}
