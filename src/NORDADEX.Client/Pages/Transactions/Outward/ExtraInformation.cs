/*
 * Code-behind for a component that shows extra-information rows handed in by its parent through
 * LoadDatas. Each edit callback logs its event, newest first, into _events as serialized JSON.
 * DeleteRecord removes a row from that same list with no server call.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using System.Net.Http.Json;
using System.Text.Json;

namespace NORDADEX.Client.Pages.Transactions.Outward
{
    public partial class ExtraInformation
    {
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }   
        [Parameter]
        public List<ExtraInfoJsonDTO> LoadDatas { get; set; }
        [Parameter]
        public bool ReadOnly { get; set; }

        public bool _editTriggerRowClick = true;
        public bool _isCellEditMode = false;
        public List<string> _events = new();


        private void StartedEditingItem(ExtraInfoJsonDTO item)
        {
            // Inserting at index 0 keeps the latest event at the top. The item is serialized as it
            // stands when the callback fires.
            _events.Insert(0, "Event = StartedEditingItem, Data = " + JsonSerializer.Serialize(item));
        }

        private void CanceledEditingItem(ExtraInfoJsonDTO item)
        {
            _events.Insert(0, "Event = CanceledEditingItem, Data = " + JsonSerializer.Serialize(item));
        }

        private void CommittedItemChanges(ExtraInfoJsonDTO item)
        {
            _events.Insert(0, "Event = CommittedItemChanges, Data = " + JsonSerializer.Serialize(item));
        }

        private async Task DeleteRecord(ExtraInfoJsonDTO person)
        {
            // With an empty list nothing is removed and no message is shown.
            if (LoadDatas.Any())
            {
                LoadDatas.Remove(person);
                snackbar.Add("Information deleted.!", Severity.Success);
            }
        }
    }

}
