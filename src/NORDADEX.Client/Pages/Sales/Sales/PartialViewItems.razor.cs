/*
 * Backs a sales line-item grid whose rows live in the LoadDatas list supplied by the parent. Edit
 * handlers record each event, and on commit they recompute the row's amounts with TaxCalculation.
 * Both commits and deletes notify the parent through OnChange, so it can refresh totals from the
 * same list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Helper;

namespace NORDADEX.Client.Pages.Sales.Sales
{
    public partial class PartialViewItems : ComponentBase
    {
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Parameter] public EventCallback OnChange { get; set; }
        [Parameter] public List<SalesItemDTO> LoadDatas { get; set; }

        /// <summary>
        /// Event log kept newest first, since each handler inserts at index 0 with the item
        /// serialized as JSON.
        /// </summary>
        private List<string> _events = new();
        private bool _editTriggerRowClick = true;
        private bool _isCellEditMode;

        private void StartedEditingItem(SalesItemDTO item)
        {
            _events.Insert(0, $"Event = StartedEditingItem, Data = {JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CanceledEditingItem(SalesItemDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CommittedItemChanges(SalesItemDTO item)
        {
            var taxdata = TaxCalculation.TaxCalculate(new TaxAmountInput { IsInclude = item.IsInclude, BaseAmount = item.BaseAmount, GST = item.GST, Qty = item.Quantity });
            // Fields are filled from the tax result: NetAmount takes TotalAmount, Total adds
            // TaxAmount to it, AmountWithTax holds CGST plus SGST, and any discount is reset to
            // zero; e.g. TotalAmount 100 and TaxAmount 18 give Total 118.
            item.Amount = taxdata.BaseAmount;
            item.AmountWithTax = taxdata.CGST + taxdata.SGST;
            item.DiscountTotalAmount = 0.00M;
            item.Total = taxdata.TotalAmount + taxdata.TaxAmount;
            item.NetAmount = taxdata.TotalAmount;
            item.TaxAmount = taxdata.TaxAmount;
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {JsonSerializer.Serialize(item)}");
            OnChange.InvokeAsync();
            StateHasChanged();
        }
        private void OnChangeEvent(SalesItemDTO salesItemDTO)
        {
        }
        private async Task DeleteRecord(SalesItemDTO salesItemDTO)
        {
            // On an empty list nothing happens; otherwise the row leaves the shared list and the
            // parent is notified before the server call.
            if (LoadDatas.Any())
            {
                LoadDatas.Remove(salesItemDTO);
                await OnChange.InvokeAsync();

                // Only rows with a positive Id are deleted through the API; other rows exist only
                // in the list.
                if (salesItemDTO.Id > 0)
                {
                    await httpContext.DeleteItem("api/Sales/DeleteItemAsync/{id}".Replace("{id}", salesItemDTO.Id.ToString()));
                }
                snackbar.Add("Items deleted.!", Severity.Success);
            }
            StateHasChanged();
        }
    }
}
