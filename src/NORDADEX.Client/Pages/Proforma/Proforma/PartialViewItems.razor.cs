/*
 * Lets the user edit proforma line items held in the parent's shared LoadDatas list, where each
 * grid edit event is logged to _events. On commit, the item's pricing inputs are passed through
 * TaxCalculation and the derived amounts are written back onto the same item. On delete, the item
 * is removed locally, the parent is notified through OnChange, and a server delete is sent for
 * items with a positive Id.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;

namespace NORDADEX.Client.Pages.Proforma.Proforma
{
    public partial class PartialViewItems
    {
        [Parameter] public EventCallback OnChange { get; set; }
        [Parameter] public List<ProformaItemDTO> LoadDatas { get; set; }
        /// <summary>
        /// Event log with the newest entry first, since every handler inserts at index 0.
        /// </summary>
        private List<string> _events = new();
        bool _isCellEditMode;
        bool _editTriggerRowClick = true;

        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }

        private void StartedEditingItem(ProformaItemDTO item)
        {
            _events.Insert(0, $"Event = StartedEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CanceledEditingItem(ProformaItemDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CommittedItemChanges(ProformaItemDTO item)
        {
            // The results overwrite the item in place, so the parent sees the new amounts through
            // the shared list.
            var model = new TaxAmountInput
            {
                IsInclude = item.IsInclude,
                BaseAmount = item.BaseAmount,
                GST = item.GST,
                Qty = item.Quantity
            };

            var tax = TaxCalculation.TaxCalculate(model);

            item.Amount = tax.BaseAmount;
            item.AmountWithTax = tax.CGST + tax.SGST;
            item.DiscountTotalAmount = 0;
            // Total adds TaxAmount to TotalAmount, while NetAmount keeps TotalAmount alone and the
            // discount is reset to zero.
            item.Total = tax.TotalAmount + tax.TaxAmount;
            item.NetAmount = tax.TotalAmount;
            item.TaxAmount = tax.TaxAmount;

            _events.Insert(0, $"Event = CommittedItemChanges, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            OnChange.InvokeAsync();
            StateHasChanged();
        }
        private void OnChangeEvent(ProformaItemDTO proformaItemDTO)
        {

        }

        private async Task DeleteRecord(ProformaItemDTO proformaItemDTO)
        {
            // With an empty list nothing is removed, no request is sent and no snackbar appears,
            // though the component still re-renders.
            if (LoadDatas.Any())
            {
                LoadDatas.Remove(proformaItemDTO);
                await OnChange.InvokeAsync();

                // Items with an Id of zero or less are only dropped from the list. The parent is
                // notified before the server request runs.
                if (proformaItemDTO.Id > 0)
                {
                    await httpContext.DeleteItem("api/Proforma/DeleteItemAsync/{id}".Replace("{id}", proformaItemDTO.Id.ToString()));
                }



                snackbar.Add("Items deleted.!", Severity.Success);
            }
            StateHasChanged();
        }
    }
}
