/*
 * Shows the outsourced item details for the id in the route as a MudTable, with both columns
 * sortable and only the per-day rate editable inline. The rows are loaded once when the component
 * initializes. Starting an edit copies the row's rate so that a cancel can restore it. Committing
 * posts the changed row to the rate endpoint and then reloads the whole list from the server. Each
 * edit step also appends a message to an event log.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using NORDADEX.Client.Services;
using MudBlazor;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Masters.OutSources
{
    /// <summary>
    /// Only signed-in users can open the page, and the {id} route segment is bound to the id
    /// parameter.
    /// </summary>
    [Authorize]
    [Microsoft.AspNetCore.Components.Route("/masters/OutSources/UpdateOutSourceItemDetails/{id}")]
    public class UpdateOutSourceItemDetails : ComponentBase
    {
        /// <summary>
        /// Every request in this class goes through this injected client.
        /// </summary>
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Inject]
        private MudBlazor.ISnackbar snackbar { get; set; }
        [Inject]
        private HttpClientBase httpClient { get; set; } = null!;
        [Parameter]
        public string id { get; set; }

        /// <summary>
        /// Passed to the table as ReadOnly; leaving it false is what enables row editing.
        /// </summary>
        private bool ronly = false;

        /// <summary>
        /// The table is built by hand. The sequence numbers must stay unique within each builder
        /// and stay the same across renders so that Blazor's diff can match frames, so any new
        /// attribute needs a new, unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTable<OutSourceItemDetailsDto>>(0);
            builder.AddAttribute(1, "Items", Elements);
            builder.AddAttribute(2, "Dense", dense);
            builder.AddAttribute(3, "Hover", hover);
            builder.AddAttribute(4, "ReadOnly", ronly);
            builder.AddAttribute(5, "CanCancelEdit", canCancelEdit);
            // Applied to each row before it is shown, so FilterFunc decides which rows appear.
            builder.AddAttribute(6, "Filter", new Func<OutSourceItemDetailsDto, bool>(FilterFunc));
            builder.AddAttribute(7, "SortLabel", "Sort By");
            builder.AddAttribute(8, "CommitEditTooltip", "Commit Edit");
            // This handler only shows a snackbar; the save itself happens in ItemHasBeenCommitted
            // through RowEditCommit.
            builder.AddAttribute(9, "OnCommitEditClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                snackbar.Add("Commit Edit Handler Invoked", Severity.Normal);
            }));
            // These three callbacks work as a set: the preview callback saves the rate when an
            // edit starts, and the cancel and commit callbacks rely on that saved copy.
            builder.AddAttribute(10, "RowEditPreview", new Action<object>(BackupItem));
            builder.AddAttribute(11, "RowEditCancel", new Action<object>(ResetItemToOriginalValues));
            builder.AddAttribute(12, "RowEditCommit", new Action<object>(ItemHasBeenCommitted));
            builder.AddAttribute(13, "IsEditRowSwitchingBlocked", blockSwitch);
            builder.AddAttribute(14, "ApplyButtonPosition", applyButtonPosition);
            builder.AddAttribute(15, "EditButtonPosition", editButtonPosition);
            builder.AddAttribute(16, "EditTrigger", editTrigger);
            builder.AddAttribute(17, "SelectedItem", selectedItem1);
            // Writes the table's selection back into selectedItem1, so the next render passes the
            // same item in again.
            builder.AddAttribute(18, "SelectedItemChanged", EventCallback.Factory.Create<OutSourceItemDetailsDto>(this, value => selectedItem1 = value));
            builder.AddAttribute(19, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTh>(20);
                header.AddAttribute(21, "ChildContent", (RenderFragment)(th =>
                {
                    th.OpenComponent<MudTableSortLabel<OutSourceItemDetailsDto>>(22);
                    th.AddAttribute(23, "InitialDirection", SortDirection.Ascending);
                    // The table opens sorted by material name in ascending order.
                    th.AddAttribute(24, "SortBy", new Func<OutSourceItemDetailsDto, object>(x => x.MaterialName));
                    th.AddAttribute(25, "ChildContent", (RenderFragment)(label => label.AddContent(26, "Name")));
                    th.CloseComponent();
                }));
                header.CloseComponent();
                header.OpenComponent<MudTh>(28);
                header.AddAttribute(29, "ChildContent", (RenderFragment)(th =>
                {
                    th.OpenComponent<MudTableSortLabel<OutSourceItemDetailsDto>>(30);
                    th.AddAttribute(31, "SortBy", new Func<OutSourceItemDetailsDto, object>(x => x.PerDayRate));
                    th.AddAttribute(32, "ChildContent", (RenderFragment)(label => label.AddContent(33, "Opening Balance")));
                    th.CloseComponent();
                }));
                header.CloseComponent();
            }));
            builder.AddAttribute(34, "RowTemplate", (RenderFragment<OutSourceItemDetailsDto>)(context => row =>
            {
                row.OpenComponent<MudTd>(35);
                row.AddAttribute(36, "DataLabel", "MaterialName");
                row.AddAttribute(37, "ChildContent", (RenderFragment)(td => td.AddContent(38, context.MaterialName)));
                row.CloseComponent();
                row.OpenComponent<MudTd>(40);
                row.AddAttribute(41, "DataLabel", "PerDayRate");
                row.AddAttribute(42, "ChildContent", (RenderFragment)(td => td.AddContent(43, context.PerDayRate)));
                row.CloseComponent();
            }));
            // The editing row keeps the material name as plain text. The decimal field writes
            // straight into the row object on each change, so the item in Elements is already
            // changed before commit, which is why a backup is needed for cancel.
            builder.AddAttribute(44, "RowEditingTemplate", (RenderFragment<OutSourceItemDetailsDto>)(context => row =>
            {
                row.OpenComponent<MudTd>(45);
                row.AddAttribute(46, "DataLabel", "MaterialName");
                row.AddAttribute(47, "ChildContent", (RenderFragment)(td => td.AddContent(48, context.MaterialName)));
                row.CloseComponent();
                row.OpenComponent<MudTd>(50);
                row.AddAttribute(51, "DataLabel", "PerDayRate");
                row.AddAttribute(52, "ChildContent", (RenderFragment)(td =>
                {
                    td.OpenComponent<MudTextField<decimal>>(53);
                    td.AddAttribute(54, "Required", true);
                    td.AddAttribute(55, "Value", context.PerDayRate);
                    td.AddAttribute(56, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => context.PerDayRate = value));
                    td.CloseComponent();
                }));
                row.CloseComponent();
            }));
            // Replaces the default edit button; the click action and the disabled state come from
            // the context the table supplies.
            builder.AddAttribute(57, "EditButtonContent", (RenderFragment<MudBlazorFix.EditButtonContext>)(button => content =>
            {
                content.OpenComponent<MudIconButton>(58);
                content.AddAttribute(59, "Size", Size.Small);
                content.AddAttribute(60, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                content.AddAttribute(61, "Color", Color.Secondary);
                content.AddAttribute(62, "Variant", Variant.Filled);
                content.AddAttribute(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, button.ButtonAction));
                content.AddAttribute(64, "Disabled", button.ButtonDisabled);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The id is put into the URL template, so id "7" gives
        /// "api/OutSourceDetails/customer/GetAsync/7". Until this finishes, Elements is the empty
        /// list and the table shows no rows.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Elements = await httpContext.GetListItems<OutSourceItemDetailsDto>("api/OutSourceDetails/customer/GetAsync/{outsourcedetailid}".Replace("{outsourcedetailid}", id));
        }
        /// <summary>
        /// Collects the edit-event messages; the render tree built here does not display them.
        /// </summary>
        private List<string> editEvents = new List<string>();
        private bool dense = true;
        private bool hover = true;
        private bool canCancelEdit = true;
        private bool blockSwitch = true;
        private string searchString = "";
        private OutSourceItemDetailsDto selectedItem1;
        private HashSet<OutSourceItemDetailsDto> selectedItems1 = new HashSet<OutSourceItemDetailsDto>();
        private TableApplyButtonPosition applyButtonPosition = TableApplyButtonPosition.End;
        private TableEditButtonPosition editButtonPosition = TableEditButtonPosition.End;
        private TableEditTrigger editTrigger = TableEditTrigger.EditButton;
        /// <summary>
        /// After a commit this is replaced with a whole new list rather than updated in place.
        /// </summary>
        private IEnumerable<OutSourceItemDetailsDto> Elements = new List<OutSourceItemDetailsDto>();
        /// <summary>
        /// Holds only a copy of PerDayRate, set by BackupItem.
        /// </summary>
        private OutSourceItemDetailsDto elementBeforeEdit;

        private void ClearEventLog()
        {
            editEvents.Clear();
        }

        /// <summary>
        /// Calls StateHasChanged so the component renders again after each logged event.
        /// </summary>
        private void AddEditionEvent(string message)
        {
            editEvents.Add(message);
            StateHasChanged();
        }

        /// <summary>
        /// Only PerDayRate is copied because it is the only field that can be edited. For example,
        /// a rate of 250 is saved here; if the user types 300 and then cancels, the reset puts back
        /// 250.
        /// </summary>
        private void BackupItem(object element)
        {
            elementBeforeEdit = new()
            {
                PerDayRate = ((OutSourceItemDetailsDto)element).PerDayRate
            };
            AddEditionEvent($"RowEditPreview event: made a backup of Element {((OutSourceItemDetailsDto)element).PerDayRate}");
        }

        /// <summary>
        /// Declared async void to match the Action&lt;object&gt; callback, so the table cannot
        /// await the post or the reload that follows.
        /// </summary>
        private async void ItemHasBeenCommitted(object element)
        {
            AddEditionEvent($"RowEditCommit event: Changes to Element {((OutSourceItemDetailsDto)element).PerDayRate} committed");
            OutSourceItemDetailsDto item =  (OutSourceItemDetailsDto) element;
            // The endpoint is sent a list, so the single edited row is wrapped in one.
            var days = new List<OutSourceItemDetailsDto>();
            days.Add(item);
            await httpContext.PostItem<object>(days, "api/OutSourceDetails/AddRateAsync");

            // Fetches from the same URL as at initialization, so the table shows the rates as the
            // server holds them after the post.
            var output = await httpContext.GetListItems<OutSourceItemDetailsDto>("api/OutSourceDetails/customer/GetAsync/{outsourcedetailid}".Replace("{outsourcedetailid}", id));
            Elements = output;
            // Needed because the table sees the new Elements only when this component renders
            // again.
            StateHasChanged();
        }

        /// <summary>
        /// Requires that BackupItem has already run for this edit; if elementBeforeEdit is still
        /// null, this line throws.
        /// </summary>
        private void ResetItemToOriginalValues(object element)
        {
            ((OutSourceItemDetailsDto)element).PerDayRate = elementBeforeEdit.PerDayRate;
            AddEditionEvent($"RowEditCancel event: Editing of Element {((OutSourceItemDetailsDto)element).PerDayRate} canceled");
        }

        /// <summary>
        /// Returns true for every row when searchString is null, empty or whitespace, and false
        /// otherwise, which hides all rows. Nothing in this class assigns searchString after its
        /// initial "", so every row is shown.
        /// </summary>
        private bool FilterFunc(OutSourceItemDetailsDto element)
        {
            if (string.IsNullOrWhiteSpace(searchString))
                return true;
            return false;
        }
    }
}
