/*
 * Handles committed edits and deletions of quotation line items in LoadDatas, a list the parent
 * component supplies and still holds. A committed edit recomputes the item's amounts from its base
 * amount, GST, quantity and inclusion flag, then notifies the parent through OnChange. A delete
 * removes the item from the list, notifies the parent, and calls the delete API only for items
 * that already have a positive Id. Each edit event is also logged, newest first, in _events.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;

namespace NORDADEX.Client.Pages.Quotation.Quotation
{
    public partial class PartialViewItems : ComponentBase
    {
        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

        [Parameter]
        public EventCallback OnChange { get; set; }

        [Parameter]
        public List<QuotationItemDTO> LoadDatas { get; set; }
        private List<string> _events = new();
        private bool _editTriggerRowClick = true;
        private bool _isCellEditMode;
        private void StartedEditingItem(QuotationItemDTO item)
        {
            _events.Insert(0, $"Event = StartedEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CanceledEditingItem(QuotationItemDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CommittedItemChanges(QuotationItemDTO item)
        {
            // The TaxCalculate result is mapped onto the item: AmountWithTax is CGST plus SGST,
            // the discount is reset to zero, NetAmount is the pre-tax total and Total adds the
            // tax. For example, TotalAmount 100 and TaxAmount 18 give NetAmount 100 and Total 118.
            var taxItem = TaxCalculation.TaxCalculate(new TaxAmountInput { IsInclude = item.IsInclude, BaseAmount = item.BaseAmount, GST = item.GST, Qty = item.Quantity });
            item.Amount = taxItem.BaseAmount;
            item.AmountWithTax = taxItem.CGST + taxItem.SGST;
            item.DiscountTotalAmount = 0;
            item.Total = taxItem.TotalAmount + taxItem.TaxAmount;
            item.NetAmount = taxItem.TotalAmount;
            item.TaxAmount = taxItem.TaxAmount;
             
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
            OnChange.InvokeAsync();
            StateHasChanged();
        }


        private void OnChangeEvent(QuotationItemDTO quotationItemDTO)
        {

        }

        private async Task DeleteRecord(QuotationItemDTO quotationItemDTO)
        {
            // The item leaves the shared list and the parent is told before any server call. Items
            // with an Id of 0 or less exist only in the list, so nothing is sent to the API for
            // them.
            if (LoadDatas.Any())
            {
                LoadDatas.Remove(quotationItemDTO);
                await OnChange.InvokeAsync();

                if (quotationItemDTO.Id > 0)
                    await httpContext.DeleteItem("api/Quotation/DeleteItemAsync/{id}".Replace("{id}", quotationItemDTO.Id.ToString()));
                snackbar.Add("Items deleted.!", Severity.Success);
            }
            StateHasChanged();
        }

    }
}
