/*
 * Shows a MudBlazor dialog form for adding or editing a shift record. The render tree is built by
 * hand in C# rather than in markup. On initialization it loads the batch and level lists from the
 * server and pre-selects the entries whose ids are already on the DTO. The two autocompletes
 * search those cached lists. Every input writes into shiftMasterDto through its own ValueChanged
 * callback. A valid submit closes the dialog and returns that DTO as the result, while Cancel
 * closes it without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using NORDADEX.Client.Services;

namespace NORDADEX.Client.Pages.Masters.Shift_Master
{
    using BatchMaster = NORDADEX.Shared.Models.BatchMaster;
    using LevelMaster = NORDADEX.Shared.Models.LevelMaster;
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// SVG path markup that MudBlazor renders as the adornment icon inside each time picker
        /// row.
        /// </summary>
        private const string ClockIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.99 2C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/><path d=\"M12.5 7H11v6l5.25 3.15.75-1.23-4.5-2.67z\"/>";

        /// <summary>
        /// Cascaded from the MudBlazor dialog host, so this component has to be opened as a dialog.
        /// Cancel and OnValidSubmit dereference it, and it would be null if the component were
        /// rendered any other way.
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// The EditForm model: every field's callback writes here, and the same object is handed
        /// back through DialogResult.Ok. The default new() serves the add case, and a BatchId or
        /// LevelId above 0 triggers pre-selection in OnInitializedAsync.
        /// </summary>
        [Parameter]
        public ShiftMasterDto shiftMasterDto { get; set; } = new();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new();

        /// <summary>
        /// Cache for BatchSearch, filled once in OnInitializedAsync. It stays empty until that load
        /// finishes, so an earlier search returns no items.
        /// </summary>
        List<BatchMaster> batchMaster = new();

        /// <summary>
        /// Cache for LevelSearch, loaded the same way and with the same empty-until-loaded
        /// behaviour as the batch list.
        /// </summary>
        List<LevelMaster> levelMaster = new();

        /// <summary>
        /// Passed to every time picker; it is false by default, so the pickers stay editable.
        /// </summary>
        private bool ReadOnly { get; set; }
        private bool success;
        private bool accountTypeDisable;

        /// <summary>
        /// Forwarded to MudTabs as its Position attribute on every render.
        /// </summary>
        public Position Position { get; set; } = Position.Left;

        [Parameter]
        public string type { get; set; }

        /// <summary>
        /// Used only in OnInitializedAsync to fetch the two lookup lists.
        /// </summary>
        [Inject]
        private HttpClientBase httpClient { get; set; }

        /// <summary>
        /// Nesting is MudDialog, then EditForm, then MudGrid with two full-width items: one for the
        /// fields and one for the centred buttons. Sequence numbers must stay constant and unique
        /// within each builder so the renderer's diff can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<EditForm>(2);
                dialogBuilder.AddAttribute(3, "Model", shiftMasterDto);
                // Fires only after the DataAnnotationsValidator below finds no errors. The Ok
                // button, being a submit button, is what starts this path.
                dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    // Must sit inside the EditForm so annotation rules on the DTO run on submit
                    // and feed the ShiftCode ValidationMessage.
                    formBuilder.OpenComponent<DataAnnotationsValidator>(6);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<MudGrid>(8);
                    formBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        gridBuilder.OpenComponent<MudItem>(10);
                        gridBuilder.AddAttribute(11, "xs", 12);
                        gridBuilder.AddAttribute(12, "sm", 12);
                        gridBuilder.AddAttribute(13, "md", 12);
                        gridBuilder.AddAttribute(14, "ChildContent", (RenderFragment)BuildFields);
                        gridBuilder.CloseComponent();
                        gridBuilder.OpenComponent<MudItem>(319);
                        gridBuilder.AddAttribute(320, "xs", 12);
                        gridBuilder.AddAttribute(321, "sm", 12);
                        gridBuilder.AddAttribute(322, "md", 12);
                        gridBuilder.AddAttribute(323, "Class", "d-flex justify-center mb-2");
                        gridBuilder.AddAttribute(324, "ChildContent", (RenderFragment)BuildButtons);
                        gridBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Stacks the tab container holding all the inputs above the Active switch.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(15);
            builder.AddAttribute(16, "Spacing", 0);
            builder.AddAttribute(17, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<MudHidden>(19);
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<MudTabs>(24);
                stackBuilder.AddAttribute(25, "Outlined", true);
                stackBuilder.AddAttribute(26, "Position", Position);
                stackBuilder.AddAttribute(27, "Rounded", true);
                stackBuilder.AddAttribute(28, "Border", true);
                stackBuilder.AddAttribute(29, "ApplyEffectsToContainer", true);
                stackBuilder.AddAttribute(30, "Class", "mt-8");
                stackBuilder.AddAttribute(31, "PanelClass", "pa-6");
                stackBuilder.AddAttribute(32, "ChildContent", (RenderFragment)BuildTabContent);
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<MudSwitch<bool>>(312);
                stackBuilder.AddAttribute(313, "Label", "Active");
                stackBuilder.AddAttribute(314, "Color", Color.Success);
                stackBuilder.AddAttribute(315, "UncheckedColor", Color.Error);
                // Value and ValueChanged together form a manual two-way binding. Without the
                // callback, a toggle would be lost on the next render because Value would be
                // re-read from the DTO.
                stackBuilder.AddAttribute(316, "Value", shiftMasterDto.IsActive);
                stackBuilder.AddAttribute(317, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => shiftMasterDto.IsActive = value));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildTabContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(33);
            builder.AddAttribute(34, "Class", "relative d-flex flex-grow-1 flex-wrap  gap-1 px-2 pb-2 pt-1");
            builder.AddAttribute(35, "xs", 12);
            builder.AddAttribute(36, "sm", 12);
            builder.AddAttribute(37, "md", 12);
            builder.AddAttribute(38, "ChildContent", (RenderFragment)BuildTabItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out one row with the batch and level autocompletes, then the ShiftCode field and
        /// its validation message, then ten time rows. Each row's base sequence is 23 apart (82,
        /// 105, …, 289), which leaves room for the 21 numbers a row uses.
        /// </summary>
        private void BuildTabItems(RenderTreeBuilder builder)
        {
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "gap-x-8 d-flex flex-wrap");

            builder.OpenComponent<MudAutocomplete<BatchMaster>>(41);
            // A null MaxItems puts no cap on how many matches the dropdown lists.
            builder.AddAttribute(42, "MaxItems", (int?)null);
            builder.AddAttribute(43, "Variant", Variant.Outlined);
            builder.AddAttribute(44, "Adornment", Adornment.End);
            builder.AddAttribute(45, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(46, "Margin", Margin.Dense);
            builder.AddAttribute(47, "Label", "Select Batch(s)");
            // Holds whatever pre-selection, BatchHasChanged or ClearBatchChanged last stored.
            builder.AddAttribute(48, "Value", shiftMasterDto.SelectedBatchDetail);
            builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<BatchMaster>(this, BatchHasChanged));
            builder.AddAttribute(50, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<BatchMaster>>>(BatchSearch));
            // Displays the batch code; a null item shows as empty text.
            builder.AddAttribute(51, "ToStringFunc", new Func<BatchMaster, string>(e => e == null ? null : $"{e.BatchCode}"));
            builder.AddAttribute(52, "Strict", false);
            builder.AddAttribute(53, "Clearable", true);
            // Clearing routes to ClearBatchChanged, which stores a placeholder object instead of
            // null.
            builder.AddAttribute(54, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearBatchChanged));
            builder.CloseComponent();

            builder.OpenComponent<MudAutocomplete<LevelMaster>>(56);
            builder.AddAttribute(57, "MaxItems", (int?)null);
            builder.AddAttribute(58, "Variant", Variant.Outlined);
            builder.AddAttribute(59, "Adornment", Adornment.End);
            builder.AddAttribute(60, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(61, "Margin", Margin.Dense);
            builder.AddAttribute(62, "Label", "SelectLevel(s)");
            builder.AddAttribute(63, "Value", shiftMasterDto.SelectedLevelDetail);
            builder.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<LevelMaster>(this, LevelHasChanged));
            builder.AddAttribute(65, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<LevelMaster>>>(LevelSearch));
            // Levels are displayed and searched by Name, unlike batches, which use BatchCode.
            builder.AddAttribute(66, "ToStringFunc", new Func<LevelMaster, string>(e => e == null ? null : $"{e.Name}"));
            builder.AddAttribute(67, "Strict", false);
            builder.AddAttribute(68, "Clearable", true);
            builder.AddAttribute(69, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearLevelChanged));
            builder.CloseComponent();

            builder.CloseElement();

            // Bound as int, so text that does not parse as a whole number is not written to
            // ShiftCode.
            builder.OpenComponent<MudTextField<int>>(71);
            builder.AddAttribute(72, "Margin", Margin.Dense);
            builder.AddAttribute(73, "Label", "ShiftCode");
            builder.AddAttribute(74, "Variant", Variant.Outlined);
            builder.AddAttribute(75, "Value", shiftMasterDto.ShiftCode);
            builder.AddAttribute(76, "ValueChanged", EventCallback.Factory.Create<int>(this, value => shiftMasterDto.ShiftCode = value));
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<int>>(78);
            // The expression tells ValidationMessage which DTO property's errors to display.
            builder.AddAttribute(79, "For", (Expression<Func<int>>)(() => shiftMasterDto.ShiftCode));
            builder.AddAttribute(80, "style", "color:red");
            builder.CloseComponent();

            // Each row pairs a nullable time with a next-day flag. Setters are passed as lambdas
            // because a property cannot be passed by reference.
            BuildTimeRow(builder, 82, "InTime", shiftMasterDto.InTime, value => shiftMasterDto.InTime = value,
                "InTimeNextDay", shiftMasterDto.InTimeNextDay, value => shiftMasterDto.InTimeNextDay = value);
            BuildTimeRow(builder, 105, "AfterINGrace", shiftMasterDto.AfterInTimeGrace, value => shiftMasterDto.AfterInTimeGrace = value,
                "AfterINGraceNextDay", shiftMasterDto.AfterInTimeGraceNextDay, value => shiftMasterDto.AfterInTimeGraceNextDay = value);
            BuildTimeRow(builder, 128, "Break1From", shiftMasterDto.Break1From, value => shiftMasterDto.Break1From = value,
                "Break1FromNextDay", shiftMasterDto.Break1FromNextDay, value => shiftMasterDto.Break1FromNextDay = value);
            BuildTimeRow(builder, 151, "Break1To", shiftMasterDto.Break1To, value => shiftMasterDto.Break1To = value,
                "Break1ToNextDay", shiftMasterDto.Break1ToNextDay, value => shiftMasterDto.Break1ToNextDay = value);
            BuildTimeRow(builder, 174, "LunchFrom", shiftMasterDto.LunchFrom, value => shiftMasterDto.LunchFrom = value,
                "LunchFromNextDay", shiftMasterDto.LunchFromNextDay, value => shiftMasterDto.LunchFromNextDay = value);
            BuildTimeRow(builder, 197, "LunchTo", shiftMasterDto.LunchTo, value => shiftMasterDto.LunchTo = value,
                "LunchToNextDay", shiftMasterDto.LunchToNextDay, value => shiftMasterDto.LunchToNextDay = value);
            BuildTimeRow(builder, 220, "Break2From", shiftMasterDto.Break2From, value => shiftMasterDto.Break2From = value,
                "Break2FromNextDay", shiftMasterDto.Break2FromNextDay, value => shiftMasterDto.Break2FromNextDay = value);
            BuildTimeRow(builder, 243, "Break2To", shiftMasterDto.Break2To, value => shiftMasterDto.Break2To = value,
                "Break2ToNextDay", shiftMasterDto.Break2ToNextDay, value => shiftMasterDto.Break2ToNextDay = value);
            BuildTimeRow(builder, 266, "OutTime", shiftMasterDto.OutTime, value => shiftMasterDto.OutTime = value,
                "OutTimeNextDay", shiftMasterDto.OutTimeNextDay, value => shiftMasterDto.OutTimeNextDay = value);
            BuildTimeRow(builder, 289, "BeforeOUT", shiftMasterDto.BeforeOutTime, value => shiftMasterDto.BeforeOutTime = value,
                "BeforeOUTNextDay", shiftMasterDto.BeforeOutTimeNextDay, value => shiftMasterDto.BeforeOutTimeNextDay = value);
        }

        /// <summary>
        /// OpenRegion gives each call its own sequence space, so the inner numbers 0–20 can repeat
        /// across all ten calls. Without the region, those repeats would collide in one builder and
        /// confuse the diff. For example, the InTime row opens at 82 and the BeforeOUT row at 289.
        /// </summary>
        private void BuildTimeRow(RenderTreeBuilder builder, int sequence, string timeLabel, TimeSpan? time, Action<TimeSpan?> timeChanged,
            string nextDayLabel, bool nextDay, Action<bool> nextDayChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "gap-x-8 d-flex flex-wrap");

            builder.OpenComponent<MudTimePicker>(2);
            builder.AddAttribute(3, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(4, "Margin", Margin.Dense);
            builder.AddAttribute(5, "Variant", Variant.Outlined);
            builder.AddAttribute(6, "Adornment", Adornment.End);
            builder.AddAttribute(7, "AdornmentIcon", ClockIcon);
            builder.AddAttribute(8, "Label", timeLabel);
            builder.AddAttribute(9, "Editable", true);
            // The time is shown in 12-hour form with an AM/PM marker; the bound value is still a
            // TimeSpan.
            builder.AddAttribute(10, "TimeFormat", "hh:mm tt");
            builder.AddAttribute(11, "Color", Color.Warning);
            builder.AddAttribute(12, "ReadOnly", ReadOnly);
            builder.AddAttribute(13, "Time", time);
            // The receiver is this, so the component re-renders after the setter runs and the
            // picker shows the new value.
            builder.AddAttribute(14, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, timeChanged));
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(15);
            builder.AddAttribute(16, "Label", nextDayLabel);
            builder.AddAttribute(17, "Color", Color.Success);
            builder.AddAttribute(18, "UncheckedColor", Color.Error);
            // Here nextDay is the value captured at render time; the nextDayChanged setter is what
            // updates the DTO.
            builder.AddAttribute(19, "Value", nextDay);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<bool>(this, nextDayChanged));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Cancel calls the dialog's Cancel directly. Ok has no click handler; as a Submit button
        /// it makes the EditForm validate and then call OnValidSubmit.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(325);
            builder.AddAttribute(326, "Size", Size.Small);
            builder.AddAttribute(327, "Variant", Variant.Filled);
            builder.AddAttribute(328, "Color", Color.Secondary);
            builder.AddAttribute(329, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(330, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(331, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(333);
            builder.AddAttribute(334, "Size", Size.Small);
            builder.AddAttribute(335, "Variant", Variant.Filled);
            builder.AddAttribute(336, "Color", Color.Primary);
            builder.AddAttribute(337, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(338, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(339, "Ok")));
            builder.CloseComponent();
        }

        void Cancel() => MudDialog.Cancel();
        /// <summary>
        /// Sets the success flag and re-renders, then closes the dialog with the edited DTO as
        /// result data. The caller reads that data to persist the shift.
        /// </summary>
        void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(shiftMasterDto));

        }


        /// <summary>
        /// A null selection maps BatchId to 0, the same "none" value that ClearBatchChanged and the
        /// pre-selection test use. There is no await, so the body runs synchronously.
        /// </summary>
        private async Task BatchHasChanged(BatchMaster batchMaster)
        {
            shiftMasterDto.BatchId = batchMaster?.Id ?? 0;
            shiftMasterDto.SelectedBatchDetail = batchMaster;
            StateHasChanged();
        }

        /// <summary>
        /// Blank or whitespace input returns every batch sorted by BatchCode. Otherwise it returns
        /// a case-insensitive substring match in list order, unsorted. For example, "b1" matches
        /// both "B10" and "AB1".
        /// </summary>
        private async Task<IEnumerable<BatchMaster>> BatchSearch(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (string.IsNullOrWhiteSpace(value))
                return batchMaster.OrderBy(x => x.BatchCode).ToList();
            return batchMaster.Where(x => x.BatchCode.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }

        private async Task ClearBatchChanged()
        {
            shiftMasterDto.BatchId = 0;
            // The placeholder has Id 0 and displays "-SELECT-", so the field shows a prompt while
            // BatchId 0 marks the selection as empty.
            shiftMasterDto.SelectedBatchDetail = new BatchMaster { Id = 0, BatchCode = "-SELECT-" };
            StateHasChanged();
        }

        /// <summary>
        /// Mirrors BatchHasChanged for levels: a null selection maps LevelId to 0.
        /// </summary>
        private async Task LevelHasChanged(LevelMaster levelMaster)
        {
            shiftMasterDto.LevelId = levelMaster?.Id ?? 0;
            shiftMasterDto.SelectedLevelDetail = levelMaster;
            StateHasChanged();
        }

        /// <summary>
        /// Same logic as BatchSearch, matched and sorted on Name.
        /// </summary>
        private async Task<IEnumerable<LevelMaster>> LevelSearch(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (string.IsNullOrWhiteSpace(value))
                return levelMaster.OrderBy(x => x.Name).ToList();
            return levelMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }

        private async Task ClearLevelChanged()
        {
            shiftMasterDto.LevelId = 0;
            // Same placeholder approach as the batch clear: Id 0 with "-SELECT-" as its display
            // text.
            shiftMasterDto.SelectedLevelDetail = new LevelMaster { Id = 0, Name = "-SELECT-" };
            StateHasChanged();
        }

        /// <summary>
        /// Loads batches and then levels with sequential awaits. Once both lists are in place, it
        /// resolves any existing ids to their objects so the autocompletes open pre-filled in the
        /// edit case.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            batchMaster = await httpClient.GetListItems<BatchMaster>("api/BatchMaster/GetListAsync");
            levelMaster = await httpClient.GetListItems<LevelMaster>("api/LevelMaster/GetListAsync");

            // Only positive ids are looked up. An id missing from the loaded list gives null from
            // FirstOrDefault, leaving that autocomplete empty.
            if (shiftMasterDto.LevelId > 0)//To Pre-Selected
            {
                shiftMasterDto.SelectedLevelDetail = levelMaster.FirstOrDefault(x => x.Id == shiftMasterDto.LevelId);
            }

            if (shiftMasterDto.BatchId > 0)//To Pre-Selected
            {
                shiftMasterDto.SelectedBatchDetail = batchMaster.FirstOrDefault(x => x.Id == shiftMasterDto.BatchId);
            }
        }
    }
}
