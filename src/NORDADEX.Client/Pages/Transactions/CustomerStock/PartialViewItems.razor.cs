/*
 * Code-behind for an editable grid of inward/outward item rows passed in by a parent component.
 * Each edit handler logs an event, material masters are loaded once on init, and deleting a row
 * updates the shared list and, for saved rows, the server.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.CustomerStock
{
    public partial class PartialViewItems
    {
        public bool _isCellEditMode;
        [Parameter]
        public List<InOutwardItemDTO> LoadDatas { get; set; }
        [Parameter]
        public bool ReadOnly { get; set; }
        void StartedEditingItem(InOutwardItemDTO item)
        {
            // Each edit handler serializes the item to JSON and inserts the entry at index 0, so
            // _events reads newest first.
            _events.Insert(0, $"Event = StartedEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }

        void CanceledEditingItem(InOutwardItemDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }

        void CommittedItemChanges(InOutwardItemDTO item)
        {
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }
        protected override async Task OnInitializedAsync()
        {
            // Runs once on initialization and replaces the empty default list with the fetched
            // materials.
            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");
        }
        public bool _editTriggerRowClick = true;
        public List<string> _events = new List<string>();
        List<MeterialMaster> meterialMasters = new List<MeterialMaster>();
        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        HttpClientBase httpContext { get; set; }
        async Task DeleteRecord(InOutwardItemDTO person)
        {
            // On an empty list nothing is removed, no request is sent and no message appears.
            if (LoadDatas.Any())
            {
                // This is the same List instance the parent passed in, so the parent sees the
                // removal.
                LoadDatas.Remove(person);
                // Rows with an id of 0 or less exist only locally and are just dropped from the
                // list; an id of 7 sends a delete to DeleteItemsAsync/7.
                if (person.OutwardItemDetailId > 0)
                {
                    await httpContext.DeleteItem("api/OutwardTransaction/DeleteItemsAsync/{id}"
                        .Replace("{id}", person.OutwardItemDetailId.ToString())
                        );
                }
                snackbar.Add("Items deleted.!", Severity.Success);
            }
        }
    }
}
