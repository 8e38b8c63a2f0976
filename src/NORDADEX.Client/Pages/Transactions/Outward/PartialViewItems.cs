/*
 * Code-behind for an editable grid of outward transaction items handed in by the parent through
 * LoadDatas. On init it loads settings and the material list from the API. The edit callbacks
 * reset Qty to OriginalQty on rows whose IsEdit is false, log each event newest first into
 * _events, and rerender. DeleteRecord removes a row from the list and, for rows that already have
 * a stored id, also asks the server to delete it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using System.Net.Http.Json;
using System.Text.Json;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.Outward
{
    public partial class PartialViewItems
    {
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }   
        [Parameter]
        public List<InOutwardItemDTO> LoadDatas { get; set; }
        [Parameter]
        public bool FeetHidden { get; set; }
        [Parameter]
        public bool OutSourceHidden { get; set; }
        [Parameter]
        public bool ReadOnly { get; set; }

        public bool _editTriggerRowClick = true;
        public bool _isCellEditMode = false;
        public List<string> _events = new();
        List<MeterialMaster> meterialMasters = new List<MeterialMaster> { };
        private SettingsViewModel settingsViewModel = new SettingsViewModel { };

        private void StartedEditingItem(InOutwardItemDTO item)
        {
            // Rows with IsEdit false always start editing from their original quantity, so any
            // earlier change to Qty is dropped.
            if (!item.IsEdit)
            {
                item.Qty = item.OriginalQty;
            }
            _events.Insert(0, "Event = StartedEditingItem, Data = " + JsonSerializer.Serialize(item));
            StateHasChanged();
        }

        private void CanceledEditingItem(InOutwardItemDTO item)
        {
            _events.Insert(0, "Event = CanceledEditingItem, Data = " + JsonSerializer.Serialize(item));
            StateHasChanged();
        }

        private void CommittedItemChanges(InOutwardItemDTO item)
        {
            // Commit undoes a quantity change on a locked row. For example, OriginalQty 10 edited
            // to 12 goes back to 10 and a warning is shown.
            if (!item.IsEdit)
            {
                item.Qty = item.OriginalQty;
                snackbar.Add("Not allowed to edit", Severity.Warning);
            }
            _events.Insert(0, "Event = CommittedItemChanges, Data = " + JsonSerializer.Serialize(item));
            StateHasChanged();
        }
        protected override async Task OnInitializedAsync()
        {
            // The two calls run one after the other. The component can render with the empty
            // defaults while these awaits are pending.
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            meterialMasters = await httpContext.GetListItems<MeterialMaster>("api/MaterialMasters/GetListAsync");
        }

        private async Task DeleteRecord(InOutwardItemDTO person)
        {
            if (LoadDatas.Any())
            {
                LoadDatas.Remove(person);
                // An id of 0 or less marks a row that was never saved, so only the local list
                // changes. For example, id 57 calls DeleteItem with
                // api/OutwardTransaction/DeleteItemsAsync/57.
                if(person.OutwardItemDetailId > 0)
                {
                    await httpContext.DeleteItem("api/OutwardTransaction/DeleteItemsAsync/{id}".Replace("{id}", person.OutwardItemDetailId.ToString()));
                }
                snackbar.Add("Items deleted.!", Severity.Success);
            }
            // Rerenders even when the list was empty and nothing was removed.
            StateHasChanged();
        }
}

}
