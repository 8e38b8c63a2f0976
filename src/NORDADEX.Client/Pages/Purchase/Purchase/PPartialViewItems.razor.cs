/*
 * Code-behind for an editable grid of purchase line items: edit events are logged newest-first, a
 * committed row has its amounts recalculated through TaxCalculation, and deleted rows are removed
 * from the shared list and, if already stored, from the server. After each recalculation or
 * deletion the parent is notified through OnChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MudBlazor;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using NORDADEX.Shared.DTO;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Helper;
using System.Text.Json;

namespace NORDADEX.Client.Pages.Purchase.Purchase;
public partial class PPartialViewItems
{
    [Parameter]
    public EventCallback OnChange { get; set; }
    [Parameter]
    public List<PurhcaseItemDTO> LoadDatas { get; set; }
    /// <summary>
    /// Each entry is the event name plus the item as JSON, inserted at index 0 so the newest event
    /// comes first.
    /// </summary>
    private List<string> _events = new List<string>();
    private void StartedEditingItem(PurhcaseItemDTO item)
    {
        _events.Insert(0, "Event = StartedEditingItem, Data = " + JsonSerializer.Serialize(item));
        StateHasChanged();
    }

    private void CanceledEditingItem(PurhcaseItemDTO item)
    {
        _events.Insert(0, "Event = CanceledEditingItem, Data = " + JsonSerializer.Serialize(item));
        StateHasChanged();
    }

    /// <summary>
    /// Every commit overwrites the row's computed amount fields and resets its discount to zero.
    /// </summary>
    private void CommittedItemChanges(PurhcaseItemDTO item)
    {
        //Amount Calculation

        TaxAmountOutput output = TaxCalculation.TaxCalculate(new TaxAmountInput()
        {
            IsInclude = item.IsInclude,
            BaseAmount = item.BaseAmount, //SinglePrice
            GST = item.GST,//Tax 
            Qty = item.Quantity //Item Qty
        });

        //Price without Tax
        item.Amount = output.BaseAmount;

        //Item Amount With Tax
        item.AmountWithTax = output.CGST + output.SGST;

        //Item Discount Amount 
        item.DiscountTotalAmount = 0;

        //Total Amount With Tax
        item.Total = output.TotalAmount + output.TaxAmount;
        // NetAmount is the calculator's total before tax, while Total adds TaxAmount on top of it.
        item.NetAmount = output.TotalAmount;
        item.TaxAmount = output.TaxAmount;

        _events.Insert(0, "Event = CommittedItemChanges, Data = " + JsonSerializer.Serialize(item));
        OnChange.InvokeAsync(); //Called FulLView
        StateHasChanged();
    }

    private void OnChangeEvent(PurhcaseItemDTO salesItemDTO)
    {

    }

    private bool _isCellEditMode;
    private bool _editTriggerRowClick = true;

    /// <summary>
    /// The row is removed locally and the parent notified before the server call; rows with Id 0 or
    /// less are only removed locally.
    /// </summary>
    private async Task DeleteRecord(PurhcaseItemDTO salesItemDTO)
    {
        if (LoadDatas.Any())
        {
            LoadDatas.Remove(salesItemDTO);
            await OnChange.InvokeAsync();

            if (salesItemDTO.Id > 0)
            {
                await httpContext.DeleteItem("api/Purchase/DeleteItemAsync/{id}".Replace("{id}", salesItemDTO.Id.ToString()));
            }

            snackbar.Add("Items deleted.!", Severity.Success);
        }

        StateHasChanged();
    }
}
