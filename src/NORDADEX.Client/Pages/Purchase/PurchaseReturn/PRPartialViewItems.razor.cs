/*
 * Shows purchase-return item rows from the parent's LoadDatas list in a MudDataGrid that is built
 * by hand in BuildRenderTree. Among the data columns only Quantity can be edited, in form mode
 * that starts only when triggered manually. When an edit is committed, CommittedItemChanges
 * recalculates the row's price, tax and total fields with TaxCalculation and then notifies the
 * parent through OnChange. Each row's delete button removes the item from the shared list,
 * notifies the parent, and calls the delete endpoint only when the item has a positive Id. Grid
 * editing events are recorded as strings in an in-memory list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using NORDADEX.Shared.Helper;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared;
using static MudBlazor.CategoryTypes;

namespace NORDADEX.Client.Pages.Purchase.PurchaseReturn
{
    public class PRPartialViewItems : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// Each event string is inserted at index 0, so the newest entry is always first.
        /// </summary>
        private List<string> _events = new();
        private bool _isCellEditMode;
        private bool _editTriggerRowClick = true;
        [Microsoft.AspNetCore.Components.Inject]
        private ISnackbar snackbar { set; get; }

        [Microsoft.AspNetCore.Components.Inject]
        private HttpClientBase httpContext { set; get; }

        [Microsoft.AspNetCore.Components.Parameter]
        public Microsoft.AspNetCore.Components.EventCallback OnChange { get; set; }
        [Microsoft.AspNetCore.Components.Parameter]
        public List<PurhcaseReturnItemDTO> LoadDatas { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGrid<PurhcaseReturnItemDTO>>(0);
            builder.AddAttribute(1, "Elevation", 1);
            builder.AddAttribute(2, "Class", "relative d-flex flex-grow-1 flex-wrap gap-1 px-2 pb-2 pt-1");
            builder.AddAttribute(3, "Style", "margin-right: 8px;  margin-bottom: 10px;");
            // The grid receives the parent's list object, so the Remove in DeleteRecord changes
            // the parent's collection directly.
            builder.AddAttribute(4, "Items", (IEnumerable<PurhcaseReturnItemDTO>)LoadDatas);
            builder.AddAttribute(5, "EditMode", (DataGridEditMode?)DataGridEditMode.Form);
            builder.AddAttribute(6, "StartedEditingItem", EventCallback.Factory.Create<PurhcaseReturnItemDTO>(this, StartedEditingItem));
            builder.AddAttribute(7, "CanceledEditingItem", EventCallback.Factory.Create<PurhcaseReturnItemDTO>(this, CanceledEditingItem));
            builder.AddAttribute(8, "CommittedItemChanges", EventCallback.Factory.Create<PurhcaseReturnItemDTO>(this, CommittedItemChanges));
            builder.AddAttribute(9, "Bordered", true);
            builder.AddAttribute(10, "Dense", true);
            builder.AddAttribute(11, "EditTrigger", (DataGridEditTrigger?)DataGridEditTrigger.Manual);
            builder.AddAttribute(12, "ReadOnly", false);
            builder.AddAttribute(13, "FixedHeader", true);
            builder.AddAttribute(14, "Height", "200px;");
            builder.AddAttribute(15, "Hover", true);
            // AddPropertyColumn uses four sequence numbers from its start value, which is why the
            // starts are 5 apart (17, 22 … 47) and the Action column begins at 52. Any new column
            // must keep every sequence number unique and ascending.
            builder.AddAttribute(16, "Columns", (RenderFragment)(columns =>
            {
                AddPropertyColumn(columns, 17, x => x.ItemName, "ProductName", false);
                AddPropertyColumn(columns, 22, x => x.Quantity, "Quantity", true);
                AddPropertyColumn(columns, 27, x => x.Amount, "Unit Price", false);
                AddPropertyColumn(columns, 32, x => x.AmountWithTax, "Price with Tax", false);
                AddPropertyColumn(columns, 37, x => x.NetAmount, "Net Amount", false);
                AddPropertyColumn(columns, 42, x => x.TaxAmount, "Tax(%)", false);
                AddPropertyColumn(columns, 47, x => x.Total, "Total", false);

                columns.OpenComponent<TemplateColumn<PurhcaseReturnItemDTO>>(52);
                columns.AddAttribute(53, "Title", "Action");
                columns.AddAttribute(54, "Editable", false);
                // The template is rendered for each row, and the delete lambda captures that row's
                // context.Item.
                columns.AddAttribute(55, "CellTemplate", (RenderFragment<CellContext<PurhcaseReturnItemDTO>>)(context => cell =>
                {
                    cell.OpenComponent<MudIconButton>(56);
                    cell.AddAttribute(57, "Size", Size.Small);
                    cell.AddAttribute(58, "Icon", Icons.Material.Filled.Delete);
                    cell.AddAttribute(59, "Color", Color.Error);
                    cell.AddAttribute(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(context.Item)));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(61, "<style></style>");
        }

        /// <summary>
        /// Adds one bound column and uses sequence numbers sequence through sequence + 3.
        /// </summary>
        private static void AddPropertyColumn<TProperty>(RenderTreeBuilder builder, int sequence, Expression<Func<PurhcaseReturnItemDTO, TProperty>> property, string title, bool isEditable)
        {
            builder.OpenComponent<PropertyColumn<PurhcaseReturnItemDTO, TProperty>>(sequence);
            builder.AddAttribute(sequence + 1, "Property", property);
            builder.AddAttribute(sequence + 2, "Title", title);
            builder.AddAttribute(sequence + 3, "Editable", isEditable);
            builder.CloseComponent();
        }

        /// <summary>
        /// Logs the row's JSON when editing starts and re-renders.
        /// </summary>
        private void StartedEditingItem(PurhcaseReturnItemDTO item)
        {
            _events.Insert(0, $"Event = StartedEditingItem, Data = {JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CanceledEditingItem(PurhcaseReturnItemDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {JsonSerializer.Serialize(item)}");
            StateHasChanged();
        }

        private void CommittedItemChanges(PurhcaseReturnItemDTO item)
        {
            // The calculation takes the tax-inclusive flag, the base amount, the GST rate and the
            // edited quantity from the row.
            var input = new TaxAmountInput
            {
                IsInclude = item.IsInclude,
                BaseAmount = item.BaseAmount,
                GST = item.GST,
                Qty = item.Quantity,
                
            };
            TaxAmountOutput output = TaxCalculation.TaxCalculate(input);
            // The fields are mapped as follows: Amount gets the output base amount, AmountWithTax
            // gets CGST plus SGST, NetAmount gets TotalAmount, and Total gets TotalAmount plus
            // TaxAmount. For example, a TotalAmount of 100 and a TaxAmount of 18 give a Total of
            // 118.
            item.Amount = output.BaseAmount;
            item.AmountWithTax = output.CGST + output.SGST;
            // Every commit resets the row's discount to zero.
            item.DiscountTotalAmount = 0;
            item.Total = output.TotalAmount + output.TaxAmount;
            item.NetAmount = output.TotalAmount;
            item.TaxAmount = output.TaxAmount;
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {JsonSerializer.Serialize(item)}");

            // The call is not awaited, so the re-render below does not wait for the parent's
            // handler to finish.
            OnChange.InvokeAsync();

            StateHasChanged();
        }

        private void OnChangeEvent(PurhcaseReturnItemDTO salesItemDTO)
        {
        }

        /// <summary>
        /// When the list is empty nothing is removed, no message is shown and the component only
        /// re-renders.
        /// </summary>
        private async Task DeleteRecord(PurhcaseReturnItemDTO salesItemDTO)
        {
            if (LoadDatas.Any())
            {
                // The row is removed from the list and the parent is notified before any server
                // request is made.
                LoadDatas.Remove(salesItemDTO);
                await OnChange.InvokeAsync();

                // A row whose Id is zero or less is removed only from the list and no request is
                // sent.
                if (salesItemDTO.Id > 0)
                {
                    // The Id is placed into the route, so an Id of 42 calls
                    // api/PurchaseReturn/DeleteItemAsync/42.
                    await httpContext.DeleteItem($"api/PurchaseReturn/DeleteItemAsync/{{id}}".Replace("{id}", salesItemDTO.Id.ToString()));
                }

                // The success message is shown whether or not a server request was made.
                snackbar.Add("Items deleted.!", Severity.Success);
            }

            StateHasChanged();
        }



    }
}
