/*
 * Shows the item rows that the parent passes in as a grid in which quantities can be edited and
 * rows deleted. The markup is built in code: a paper container holds a data grid with a fixed
 * material name column, an editable quantity column and a delete button column. The grid's edit
 * callbacks only add a serialized record of the item to the front of _events. Deleting removes the
 * row from the parent's own list. If the row has a positive detail id, the delete endpoint is also
 * called, and then a success message is shown.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NORDADEX.Shared.DTO;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Transactions.CompanyStock
{
    public class PartialViewItems : ComponentBase
    {
        /// <summary>
        /// The same class string is applied to both the outer paper and the grid inside it.
        /// </summary>
        private const string GridClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";

        [Inject]
        private ISnackbar snackbar { get; set; }

        [Inject]
        private HttpClientBase httpContext { get; set; }

        /// <summary>
        /// When true, clicking a row starts editing; when false, the grid uses Manual edit
        /// triggering. The value is read during rendering, so a change only takes effect on the
        /// next render.
        /// </summary>
        public bool _editTriggerRowClick = true;
        /// <summary>
        /// The newest entry comes first because every handler inserts at index 0. Nothing in this
        /// class clears or trims the list.
        /// </summary>
        public List<string> _events = new();

        private List<MeterialMaster> meterialMasters = new();

        [Parameter]
        public List<InOutwardItemDTO> LoadDatas { get; set; }
        [Parameter]
        public bool ReadOnly { get; set; }
        public bool _isCellEditMode = false;

        /// <summary>
        /// The sequence numbers are fixed for each source position so the renderer can match frames
        /// between renders. They must stay unique and must not be computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Class", GridClass);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudDataGrid<InOutwardItemDTO>>(3);
                paperBuilder.AddAttribute(4, "Class", GridClass);
                paperBuilder.AddAttribute(5, "Elevation", 0);
                paperBuilder.AddAttribute(6, "ReadOnly", ReadOnly);
                paperBuilder.AddAttribute(7, "Items", (IEnumerable<InOutwardItemDTO>)LoadDatas);
                // Form mode edits a row in a form, not in inline cells. The cast matches the
                // nullable parameter type.
                paperBuilder.AddAttribute(8, "EditMode", (DataGridEditMode?)DataGridEditMode.Form);
                paperBuilder.AddAttribute(9, "StartedEditingItem", EventCallback.Factory.Create<InOutwardItemDTO>(this, StartedEditingItem));
                paperBuilder.AddAttribute(10, "CanceledEditingItem", EventCallback.Factory.Create<InOutwardItemDTO>(this, CanceledEditingItem));
                paperBuilder.AddAttribute(11, "CommittedItemChanges", EventCallback.Factory.Create<InOutwardItemDTO>(this, CommittedItemChanges));
                paperBuilder.AddAttribute(12, "Bordered", true);
                paperBuilder.AddAttribute(13, "Dense", true);
                // Chooses the edit trigger from _editTriggerRowClick each time the grid renders.
                paperBuilder.AddAttribute(14, "EditTrigger", (DataGridEditTrigger?)(_editTriggerRowClick ? DataGridEditTrigger.OnRowClick : DataGridEditTrigger.Manual));
                paperBuilder.AddAttribute(15, "FixedHeader", true);
                paperBuilder.AddAttribute(16, "Columns", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<PropertyColumn<InOutwardItemDTO, string>>(17);
                    columnsBuilder.AddAttribute(18, "Property", (System.Linq.Expressions.Expression<Func<InOutwardItemDTO, string>>)(x => x.MaterialName));
                    // Not editable, so the material name stays out of the edit form and only Qty
                    // can be changed.
                    columnsBuilder.AddAttribute(19, "Editable", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<PropertyColumn<InOutwardItemDTO, decimal>>(21);
                    columnsBuilder.AddAttribute(22, "Property", (System.Linq.Expressions.Expression<Func<InOutwardItemDTO, decimal>>)(x => x.Qty));
                    columnsBuilder.AddAttribute(23, "Editable", true);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<TemplateColumn<InOutwardItemDTO>>(25);
                    columnsBuilder.AddAttribute(26, "CellClass", "d-flex justify-end");
                    columnsBuilder.AddAttribute(27, "Sortable", false);
                    columnsBuilder.AddAttribute(28, "CellTemplate", (RenderFragment<CellContext<InOutwardItemDTO>>)(context => cellBuilder =>
                    {
                        cellBuilder.OpenComponent<MudIconButton>(29);
                        cellBuilder.AddAttribute(30, "Icon", Icons.Material.Filled.Delete);
                        cellBuilder.AddAttribute(31, "Size", Size.Small);
                        cellBuilder.AddAttribute(32, "Variant", Variant.Filled);
                        cellBuilder.AddAttribute(33, "Color", Color.Secondary);
                        // The lambda captures this cell's context, so each button deletes the item
                        // of its own row.
                        cellBuilder.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(context.Item)));
                        cellBuilder.AddAttribute(35, "Disabled", ReadOnly);
                        cellBuilder.CloseComponent();
                    }));
                    columnsBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void StartedEditingItem(InOutwardItemDTO item)
        {
            // Serialized with the default System.Text.Json settings, so the entry holds the item's
            // public properties as JSON.
            _events.Insert(0, $"Event = StartedEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }

        private void CanceledEditingItem(InOutwardItemDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }

        private void CommittedItemChanges(InOutwardItemDTO item)
        {
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {System.Text.Json.JsonSerializer.Serialize(item)}");
        }

        protected override async Task OnInitializedAsync()
        {
            // Runs once when the component is first initialized and stores the fetched list in
            // meterialMasters.
            meterialMasters = await httpContext.GetListItems<MeterialMaster>($"api/MaterialMasters/GetListAsync");
        }
        private async Task DeleteRecord(InOutwardItemDTO person)
        {
            // If the list is empty, nothing is removed and no message appears. A null LoadDatas
            // would throw here.
            if (LoadDatas.Any())
            {
                LoadDatas.Remove(person);
                // Rows with an id of zero or less are only removed locally. For example, id 15
                // calls DeleteItem with api/OutwardTransaction/DeleteItemsAsync/15.
                if (person.OutwardItemDetailId > 0)
                {
                    await httpContext.DeleteItem("api/OutwardTransaction/DeleteItemsAsync/{id}".Replace("{id}", person.OutwardItemDetailId.ToString()));
                }
                // Shown after the local removal whether or not a server call was made, and even if
                // Remove found no matching item.
                snackbar.Add("Items deleted.!", Severity.Success);
            }
        }
    }
}
