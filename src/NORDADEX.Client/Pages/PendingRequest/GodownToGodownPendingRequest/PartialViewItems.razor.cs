/*
 * Renders a bordered, dense MudBlazor data grid over the stock transfer item list supplied by the
 * parent, where users edit quantities in a form and remove rows. BuildRenderTree builds the tree
 * by hand: a paper wraps the grid, and the grid's columns fragment adds a read-only material name
 * column, an editable quantity column and an action column with a delete button on each row. The
 * three grid edit events go to handlers that log a JSON snapshot of the row into _events. The
 * delete button calls DeleteRecord, which removes the row from the list instance the parent passed
 * in.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Linq.Expressions;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using System;

namespace NORDADEX.Client.Pages.PendingRequest.GodownToGodownPendingRequest
{
    public class PartialViewItems : ComponentBase
    {
        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private HttpClientBase httpContext { get; set; }
        /// <summary>
        /// The grid receives this very list, so removals in DeleteRecord also change the parent's
        /// collection; a null list is not guarded and would make the Any call in DeleteRecord
        /// throw.
        /// </summary>
        [Parameter] public List<StockTransferItemDetailDTO> LoadDatas { get; set; }
        /// <summary>
        /// When true, the grid blocks editing, but the delete button column is still rendered.
        /// </summary>
        [Parameter] public bool ReadOnly { get; set; }


        /// <summary>
        /// Read on every render to pick the grid's edit trigger: true opens the edit form on a row
        /// click, false means editing must be started manually.
        /// </summary>
        public bool _editTriggerRowClick = true;
        public bool _isCellEditMode = false;
        /// <summary>
        /// The newest entry comes first because each handler inserts at index 0; nothing in this
        /// class reads or trims the list, so it grows with every edit event.
        /// </summary>
        public List<string> _events = new();

        /// <summary>
        /// Sequence numbers are literal constants so the renderer can match frames between renders;
        /// keep each one fixed to its call site rather than computing it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudDataGrid<StockTransferItemDetailDTO>>(3);
                paper.AddAttribute(4, "Class", "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1");
                paper.AddAttribute(5, "Elevation", 0);
                paper.AddAttribute(6, "ReadOnly", ReadOnly);
                paper.AddAttribute(7, "Items", (IEnumerable<StockTransferItemDetailDTO>)LoadDatas);
                paper.AddAttribute(8, "EditMode", (DataGridEditMode?)DataGridEditMode.Form);
                paper.AddAttribute(9, "StartedEditingItem", EventCallback.Factory.Create<StockTransferItemDetailDTO>(this, StartedEditingItem));
                paper.AddAttribute(10, "CanceledEditingItem", EventCallback.Factory.Create<StockTransferItemDetailDTO>(this, CanceledEditingItem));
                paper.AddAttribute(11, "CommittedItemChanges", EventCallback.Factory.Create<StockTransferItemDetailDTO>(this, CommittedItemChanges));
                paper.AddAttribute(12, "Bordered", true);
                paper.AddAttribute(13, "Dense", true);
                paper.AddAttribute(14, "EditTrigger", (DataGridEditTrigger?)(_editTriggerRowClick ? DataGridEditTrigger.OnRowClick : DataGridEditTrigger.Manual));
                paper.AddAttribute(15, "FixedHeader", true);
                paper.AddAttribute(16, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<PropertyColumn<StockTransferItemDetailDTO, string>>(17);
                    columns.AddAttribute(18, "Property", (Expression<Func<StockTransferItemDetailDTO, string>>)(x => x.MaterialName));
                    columns.AddAttribute(19, "Editable", false);
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<StockTransferItemDetailDTO, decimal>>(21);
                    columns.AddAttribute(22, "Property", (Expression<Func<StockTransferItemDetailDTO, decimal>>)(x => x.Quantity));
                    columns.AddAttribute(23, "Editable", true);
                    columns.CloseComponent();

                    columns.OpenComponent<TemplateColumn<StockTransferItemDetailDTO>>(25);
                    columns.AddAttribute(26, "CellClass", "d-flex justify-end");
                    columns.AddAttribute(27, "Editable", false);
                    // For each row, this factory receives the cell context and returns a fragment
                    // that draws that row's delete button, capturing context.Item for the click
                    // handler.
                    columns.AddAttribute(28, "CellTemplate", (RenderFragment<CellContext<StockTransferItemDetailDTO>>)(context => cell =>
                    {
                        cell.OpenComponent<MudIconButton>(29);
                        // The icon is given as inline SVG path markup rather than as a named icon
                        // constant.
                        cell.AddAttribute(30, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                        cell.AddAttribute(31, "Size", Size.Small);
                        cell.AddAttribute(32, "Variant", Variant.Filled);
                        cell.AddAttribute(33, "Color", Color.Secondary);
                        // Because the callback is created with this component as its receiver, the
                        // component re-renders after DeleteRecord finishes, so the removed row
                        // leaves the grid.
                        cell.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(context.Item)));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void StartedEditingItem(StockTransferItemDetailDTO item)
        {
            // The row is serialized when the event fires, so the entry keeps its values from that
            // moment rather than a live reference.
            _events.Insert(0, $"Event = StartedEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }

        private void CanceledEditingItem(StockTransferItemDetailDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }

        private void CommittedItemChanges(StockTransferItemDetailDTO item)
        {
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }

        protected override async Task OnInitializedAsync()
        {
        }

        private async Task DeleteRecord(StockTransferItemDetailDTO person)
        {
            // The check only skips empty lists; for example, with three rows, clicking the second
            // row's button leaves two rows and shows the success message.
            if (LoadDatas.Any())
            {
                LoadDatas.Remove(person);
                snackbar.Add("Items deleted.!", Severity.Success);
            }

        }




    }
}
