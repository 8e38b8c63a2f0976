/*
 * Shows a purchase entry's item rows in a bordered, dense MudBlazor data grid inside a paper
 * panel, built in code in BuildRenderTree. The rows come from the parent through LoadDatas.
 * Material name is display-only and quantity is editable in form edit mode. The grid's edit
 * callbacks add a JSON snapshot of the row to _events, and each row's delete button removes that
 * row from the parent's own list and shows a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq.Expressions;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.PendingRequest.SupplierInwardPendingRequest
{
    public class PartialViewItems : ComponentBase
    {
        /// <summary>
        /// Read on every render: true opens a row's edit form on row click, false sets the grid to
        /// the manual edit trigger.
        /// </summary>
        public bool _editTriggerRowClick = true;
        /// <summary>
        /// Newest entry first, because each handler inserts at index 0; an entry is the event name
        /// plus the row serialized to JSON.
        /// </summary>
        public List<string> _events = new();

        /// <summary>
        /// Holds the parent's list reference, so a row removed by DeleteRecord also disappears from
        /// the parent's list.
        /// </summary>
        [Parameter]
        public List<PurchaseEntryItemDetailsDTO> LoadDatas { get; set; }


        /// <summary>
        /// Passed unchanged to the grid's own ReadOnly parameter.
        /// </summary>
        [Parameter] public bool ReadOnly { get; set; }
        public bool _isCellEditMode;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Used by both the paper and the grid, so both get the same flex layout.
            const string layoutClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";

            // The sequence numbers are fixed per call site so Blazor's diff can match frames
            // between renders, so each must stay a unique constant.
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Class", layoutClass);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudDataGrid<PurchaseEntryItemDetailsDTO>>(3);
                paperBuilder.AddAttribute(4, "Class", layoutClass);
                paperBuilder.AddAttribute(5, "Elevation", 0);
                paperBuilder.AddAttribute(6, "ReadOnly", ReadOnly);
                paperBuilder.AddAttribute(7, "Items", (IEnumerable<PurchaseEntryItemDetailsDTO>)LoadDatas);
                // In form mode the grid edits a row through a form and applies the changes on
                // commit, which raises CommittedItemChanges.
                paperBuilder.AddAttribute(8, "EditMode", (DataGridEditMode?)DataGridEditMode.Form);
                // Each callback is created with this component as receiver, so the component
                // re-renders after its handler runs.
                paperBuilder.AddAttribute(9, "StartedEditingItem", EventCallback.Factory.Create<PurchaseEntryItemDetailsDTO>(this, StartedEditingItem));
                paperBuilder.AddAttribute(10, "CanceledEditingItem", EventCallback.Factory.Create<PurchaseEntryItemDetailsDTO>(this, CanceledEditingItem));
                paperBuilder.AddAttribute(11, "CommittedItemChanges", EventCallback.Factory.Create<PurchaseEntryItemDetailsDTO>(this, CommittedItemChanges));
                paperBuilder.AddAttribute(12, "Bordered", true);
                paperBuilder.AddAttribute(13, "Dense", true);
                paperBuilder.AddAttribute(14, "EditTrigger", (DataGridEditTrigger?)(_editTriggerRowClick ? DataGridEditTrigger.OnRowClick : DataGridEditTrigger.Manual));
                paperBuilder.AddAttribute(15, "FixedHeader", true);
                paperBuilder.AddAttribute(16, "Columns", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<PropertyColumn<PurchaseEntryItemDetailsDTO, string>>(17);
                    // The lambda is passed as an expression tree, so the grid can read the
                    // property name for the header and, for editable columns, write the value
                    // back.
                    columnsBuilder.AddAttribute(18, "Property", (Expression<Func<PurchaseEntryItemDetailsDTO, string>>)(x => x.MaterialName));
                    columnsBuilder.AddAttribute(19, "Editable", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<PropertyColumn<PurchaseEntryItemDetailsDTO, decimal>>(21);
                    columnsBuilder.AddAttribute(22, "Property", (Expression<Func<PurchaseEntryItemDetailsDTO, decimal>>)(x => x.Quantity));
                    columnsBuilder.AddAttribute(23, "Editable", true);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<TemplateColumn<PurchaseEntryItemDetailsDTO>>(25);
                    columnsBuilder.AddAttribute(26, "CellClass", "d-flex justify-end");
                    columnsBuilder.AddAttribute(27, "Sortable", false);
                    // The template runs once per row, and the closure captures that row's
                    // context.Item, so each button deletes only its own row.
                    columnsBuilder.AddAttribute(28, "CellTemplate", (RenderFragment<CellContext<PurchaseEntryItemDetailsDTO>>)(context => cellBuilder =>
                    {
                        cellBuilder.OpenComponent<MudIconButton>(29);
                        cellBuilder.AddAttribute(30, "Icon", Icons.Material.Filled.Delete);
                        cellBuilder.AddAttribute(31, "Size", Size.Small);
                        cellBuilder.AddAttribute(32, "Variant", Variant.Filled);
                        cellBuilder.AddAttribute(33, "Color", Color.Secondary);
                        cellBuilder.AddAttribute(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(context.Item)));
                        cellBuilder.CloseComponent();
                    }));
                    columnsBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void StartedEditingItem(PurchaseEntryItemDetailsDTO item)
        {
            _events.Insert(0, $"Event = StartedEditingItem, Data = {JsonSerializer.Serialize(item)}");
        }

        private void CanceledEditingItem(PurchaseEntryItemDetailsDTO item)
        {
            _events.Insert(0, $"Event = CanceledEditingItem, Data = {JsonSerializer.Serialize(item)}");
        }

        private void CommittedItemChanges(PurchaseEntryItemDetailsDTO item)
        {
            _events.Insert(0, $"Event = CommittedItemChanges, Data = {JsonSerializer.Serialize(item)}");
        }
        protected override async Task OnInitializedAsync()
        {
        }
        /// <summary>
        /// The Any check skips both the removal and the message when the list is empty. Otherwise
        /// List.Remove drops the first element that the DTO's Equals matches, and the message is
        /// shown whether or not a match was removed.
        /// </summary>
        async Task DeleteRecord(PurchaseEntryItemDetailsDTO person)
        {
            if ((LoadDatas).Any())
            {
                LoadDatas.Remove(person);
                snackbar.Add("Items deleted.!", Severity.Success);
            }
           

        }
        /// <summary>
        /// Filled by dependency injection before the component first renders.
        /// </summary>
        [Inject]
        private ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpContext { get; set; }
    }
}
