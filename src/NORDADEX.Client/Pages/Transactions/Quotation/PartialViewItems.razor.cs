/*
 * Shows the item rows a parent passes in through LoadDatas in a dense, bordered MudBlazor data
 * grid, with the grid built in code inside BuildRenderTree. On initialization the component loads
 * settings and a material list over HTTP, and the settings decide whether the Feet and Stock
 * columns are shown. Qty and ManualRate can be edited in cells, and the grid's edit callbacks
 * restore Qty from OriginalQty on rows whose IsEdit is false. Each callback also logs the event
 * into _events. Rows flagged IsDelete get a button that removes the row from the shared list and,
 * when the row has a positive OutwardItemDetailId, calls the delete endpoint.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using System.Text.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using MudBlazor;

namespace NORDADEX.Client.Pages.Transactions.Quotation;
public class PartialViewItems : ComponentBase
{
    /// <summary>
    /// SVG path markup passed as the Icon of the delete button.
    /// </summary>
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";
    /// <summary>
    /// The same layout classes are applied to both the outer MudPaper and the grid inside it.
    /// </summary>
    private const string LayoutClass = "relative d-flex flex-grow-1 flex-wrap justify-center align-center gap-4 px-2 pb-2 pt-1";

    public bool _isCellEditMode;

    [Parameter]
    public List<InOutwardItemDTO>? LoadDatas { get; set; }
    [Parameter]
    public bool ReadOnly { get; set; }
    /// <summary>
    /// Picks the grid's EditTrigger when rendering: true starts cell editing on row click, false
    /// selects DataGridEditTrigger.Manual.
    /// </summary>
    public bool _editTriggerRowClick = true;
    /// <summary>
    /// Log with the newest entry first, since each callback inserts at index 0. Every entry holds
    /// the event name and the row serialized to JSON at that moment.
    /// </summary>
    public List<string> _events = new List<string>();

    private List<MeterialMaster> meterialMasters = new List<MeterialMaster>();
    /// <summary>
    /// Starts as a default instance so the first render, which can run before OnInitializedAsync
    /// finishes, still has values to read for the column Hidden flags.
    /// </summary>
    private SettingsViewModel settingsViewModel = new SettingsViewModel();

    /// <summary>
    /// The sequence numbers are fixed literals for each call site, which lets Blazor's diffing
    /// match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Class", LayoutClass);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<MudDataGrid<InOutwardItemDTO>>(3);
            gridBuilder.AddAttribute(4, "Class", LayoutClass);
            gridBuilder.AddAttribute(5, "Elevation", 0);
            gridBuilder.AddAttribute(6, "ReadOnly", ReadOnly);
            // The grid gets the parent's own list instance, so the Remove in DeleteRecord also
            // changes the list the parent holds.
            gridBuilder.AddAttribute(7, "Items", (IEnumerable<InOutwardItemDTO>?)LoadDatas);
            gridBuilder.AddAttribute(8, "EditMode", (DataGridEditMode?)DataGridEditMode.Cell);
            gridBuilder.AddAttribute(9, "StartedEditingItem", EventCallback.Factory.Create<InOutwardItemDTO>(this, StartedEditingItem));
            gridBuilder.AddAttribute(10, "CanceledEditingItem", EventCallback.Factory.Create<InOutwardItemDTO>(this, CanceledEditingItem));
            gridBuilder.AddAttribute(11, "CommittedItemChanges", EventCallback.Factory.Create<InOutwardItemDTO>(this, CommittedItemChanges));
            gridBuilder.AddAttribute(12, "Bordered", true);
            gridBuilder.AddAttribute(13, "Dense", true);
            gridBuilder.AddAttribute(14, "EditTrigger", (DataGridEditTrigger?)(_editTriggerRowClick ? DataGridEditTrigger.OnRowClick : DataGridEditTrigger.Manual));
            gridBuilder.AddAttribute(15, "FixedHeader", true);
            gridBuilder.AddAttribute(16, "Columns", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<PropertyColumn<InOutwardItemDTO, string>>(17);
                columnBuilder.AddAttribute(18, "Property", (Expression<Func<InOutwardItemDTO, string>>)(x => x.MaterialName));
                columnBuilder.AddAttribute(19, "Editable", false);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<PropertyColumn<InOutwardItemDTO, decimal>>(21);
                columnBuilder.AddAttribute(22, "Property", (Expression<Func<InOutwardItemDTO, decimal>>)(x => x.Feet));
                columnBuilder.AddAttribute(23, "Editable", false);
                // Hidden is the inverse of the setting: when MaterialMasterFeetInputBoxVisible is
                // false, the Feet column is hidden.
                columnBuilder.AddAttribute(24, "Hidden", !settingsViewModel.MaterialMasterFeetInputBoxVisible);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<PropertyColumn<InOutwardItemDTO, decimal>>(26);
                columnBuilder.AddAttribute(27, "Property", (Expression<Func<InOutwardItemDTO, decimal>>)(x => x.Qty));
                columnBuilder.AddAttribute(28, "Editable", true);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<PropertyColumn<InOutwardItemDTO, string>>(30);
                columnBuilder.AddAttribute(31, "Property", (Expression<Func<InOutwardItemDTO, string>>)(x => x.Stock));
                columnBuilder.AddAttribute(32, "Editable", false);
                columnBuilder.AddAttribute(33, "Hidden", !settingsViewModel.OutwardMaterialIncludeExcludeEligible);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<PropertyColumn<InOutwardItemDTO, decimal>>(35);
                columnBuilder.AddAttribute(36, "Property", (Expression<Func<InOutwardItemDTO, decimal>>)(x => x.ManualRate));
                columnBuilder.AddAttribute(37, "Editable", true);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<TemplateColumn<InOutwardItemDTO>>(39);
                columnBuilder.AddAttribute(40, "CellClass", "d-flex justify-end");
                columnBuilder.AddAttribute(41, "Editable", false);
                // Runs once per row. The button is rendered only when IsDelete is true, and
                // otherwise the cell stays empty.
                columnBuilder.AddAttribute(42, "CellTemplate", (RenderFragment<CellContext<InOutwardItemDTO>>)(context => buttonBuilder =>
                {
                    if (context.Item.IsDelete)
                    {
                        buttonBuilder.OpenComponent<MudIconButton>(43);
                        buttonBuilder.AddAttribute(44, "Icon", DeleteIcon);
                        buttonBuilder.AddAttribute(45, "Size", Size.Small);
                        buttonBuilder.AddAttribute(46, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(47, "Color", Color.Secondary);
                        // The lambda captures context.Item, so each button deletes the row it was
                        // rendered for.
                        buttonBuilder.AddAttribute(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRecord(context.Item)));
                        buttonBuilder.CloseComponent();
                    }
                }));
                columnBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #region Events   
    /// <summary>
    /// For a row not marked IsEdit, Qty is put back to OriginalQty as editing starts.
    /// </summary>
    private void StartedEditingItem(InOutwardItemDTO item)
    {
        if (!item.IsEdit)
        {
            item.Qty = item.OriginalQty;
        }
        _events.Insert(0, $"Event = StartedEditingItem, Data = {JsonSerializer.Serialize(item)}");
        StateHasChanged();
    }

    private void CanceledEditingItem(InOutwardItemDTO item)
    {
        _events.Insert(0, $"Event = CanceledEditingItem, Data = {JsonSerializer.Serialize(item)}");
        StateHasChanged();
    }

    /// <summary>
    /// Checked again at commit: on a row with IsEdit false, the entered Qty is replaced by
    /// OriginalQty and a warning is shown. Only Qty is restored here, so ManualRate keeps its new
    /// value.
    /// </summary>
    private void CommittedItemChanges(InOutwardItemDTO item)
    {
        if (!item.IsEdit)
        {
            item.Qty = item.OriginalQty;
            snackbar.Add("Not allowed to edit", Severity.Warning);
        }
        _events.Insert(0, $"Event = CommittedItemChanges, Data = {JsonSerializer.Serialize(item)}");
        StateHasChanged();
    }
    #endregion


    protected override async Task OnInitializedAsync()
    {
        // The two requests run one after the other. Once this method completes, Blazor renders
        // again and the fetched settings take effect on the columns.
        settingsViewModel = await httpContext.GetItem<SettingsViewModel>($"api/Settings/GetAsync");
        meterialMasters = await httpContext.GetListItems<NORDADEX.Shared.Models.MeterialMaster>($"api/MaterialMasters/GetListAsync");

    }

    [Inject]
    private ISnackbar snackbar { get; set; }
    /// <summary>
    /// Delete Item record.
    /// </summary>
    private async Task DeleteRecord(InOutwardItemDTO person)
    {
        // Both the removal and the success message happen only when the list has at least one
        // item.
        if (LoadDatas.Any())
        {
            // The row leaves the local list before any server call. Rows with an
            // OutwardItemDetailId of 0 or less are removed only from the list.
            LoadDatas.Remove(person);

            if (person.OutwardItemDetailId > 0)
            {

                // The id is substituted into the route, so for id 42 the path becomes
                // api/OutwardTransaction/DeleteItemsAsync/42.
                await httpContext.DeleteItem("api/OutwardTransaction/DeleteItemsAsync/{id}".Replace("{id}", person.OutwardItemDetailId.ToString()));

            }
            snackbar.Add("Items deleted.!", Severity.Success);
        }

        // Requests a render whether or not anything was removed.
        StateHasChanged();
    }
    /// <summary>
    /// HTTP helper used for the settings and materials loads and for the item delete.
    /// </summary>
    [Inject]
    private HttpClientBase httpContext { get; set; }
}
