/*
 * Supports an editable grid of purchase entry item rows that the parent passes in as LoadDatas.
 * Each edit start, cancel or commit adds a line to _events that holds the item serialized as JSON.
 * DeleteRecord removes rows from that same list in place, so the parent's list changes too.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Primitives;
using MudBlazor;
using MudBlazor.Internal;
using MudBlazor.Services;
using MudBlazor.Utilities;
using System.Runtime.CompilerServices;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;



#nullable enable
namespace NORDADEX.Client.Pages.PendingRequest.GodownEntryPendingRequest
{

    public partial class PartialViewItems : ComponentBase
    {
        [Inject] private ISnackbar snackbar { get; set; }


        [Inject] private HttpClientBase httpContext { get; set; }

        [Parameter]
        public List<PurchaseEntryItemDetailsDTO> LoadDatas { get; set; }


        [Parameter]
        public bool ReadOnly { get; set; }

        public bool _editTriggerRowClick = true;
        public bool _isCellEditMode;
        public List<string> _events = new List<string>();

        private void StartedEditingItem(PurchaseEntryItemDetailsDTO item)
        {
            // Inserting at index 0 keeps the newest event first, so _events reads in reverse order
            // of events.
            _events.Insert(0, $"Event = StartedEditingItem, Data = {JsonSerializer.Serialize(item)}");
        }

        private void CanceledEditingItem(PurchaseEntryItemDetailsDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {JsonSerializer.Serialize(item)}");
        }

        private void CommittedItemChanges(PurchaseEntryItemDetailsDTO item)
        {
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {JsonSerializer.Serialize(item)}");
        }

        protected override async Task OnInitializedAsync() { }

        private async Task DeleteRecord(PurchaseEntryItemDetailsDTO person)
        {
            // On an empty list nothing is removed and no message shows.
            if (LoadDatas.Any())
            {
                // Remove drops only the first entry that equals the given item.
                LoadDatas.Remove(person);
                snackbar.Add("Items deleted.!", Severity.Success);
            }
        }
    }
}
