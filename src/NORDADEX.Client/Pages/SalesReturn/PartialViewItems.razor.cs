/*
 * Handles committed edits and deletions of sales return line items in LoadDatas, a list the parent
 * component supplies and still holds. A committed edit recomputes the item's amounts from its base
 * amount, GST, quantity and inclusion flag, then notifies the parent through OnChange. A delete
 * removes the item from the list, notifies the parent, and calls the sales return item delete API
 * only for items that already have a positive Id. Each edit event is logged, newest first, in
 * _events.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;

namespace NORDADEX.Client.Pages.SalesReturn
{
    public partial class PartialViewItems
    {
        [Parameter]
        public EventCallback OnChange { get; set; }
        [Parameter]
        public List<SalesReturnItemDTO> LoadDatas { get; set; }

        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }
        private List<string> _events = new();
        private void StartedEditingItem(SalesReturnItemDTO item)
        {
            _events.Insert(0, $"Event = StartedEditingItem, Data = {JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }
        private void CanceledEditingItem(SalesReturnItemDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CommittedItemChanges(SalesReturnItemDTO item)
        {
            // The TaxCalculate result is mapped onto the item: AmountWithTax is CGST plus SGST,
            // the discount is reset to zero, NetAmount is the pre-tax total and Total adds the
            // tax. For example, TotalAmount 200 and TaxAmount 36 give NetAmount 200 and Total 236.
            var taxonput = TaxCalculation.TaxCalculate(new TaxAmountInput()
            {
                IsInclude = item.IsInclude,
                BaseAmount = item.BaseAmount,
                GST = item.GST,
                Qty = item.Quantity
            });
            item.Amount = taxonput.BaseAmount;
            item.AmountWithTax = taxonput.CGST + taxonput.SGST;
            item.DiscountTotalAmount = 0;
            item.Total = taxonput.TotalAmount + taxonput.TaxAmount;
            item.NetAmount = taxonput.TotalAmount;
            item.TaxAmount = taxonput.TaxAmount;
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {JsonSerializer.Serialize(item)}");
            OnChange.InvokeAsync();
            StateHasChanged();
        }


        private void OnChangeEvent(SalesReturnItemDTO salesItemDTO)
        {
           

        }
        /// <summary>
        /// The item is removed from the shared list and the parent is told before any server call.
        /// Items with an Id of 0 or less exist only on the client, so no API request is made for
        /// them.
        /// </summary>
        private async Task DeleteRecord(SalesReturnItemDTO salesItemDTO)
        {
            if (LoadDatas.Any())
            {
                LoadDatas.Remove(salesItemDTO);
                await OnChange.InvokeAsync();
                if (salesItemDTO.Id > 0)
                {
                    var result = await httpContext.DeleteItem("api/SalesReturn/DeleteItemAsync/{id}".Replace("{id}", salesItemDTO.Id.ToString()));
                }
                snackbar.Add("Items deleted.!", Severity.Success);
            }
            StateHasChanged();
        }
        private bool _editTriggerRowClick = true;
        private bool _isCellEditMode;
    }
}
