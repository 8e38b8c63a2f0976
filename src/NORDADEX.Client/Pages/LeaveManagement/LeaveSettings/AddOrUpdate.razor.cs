/*
 * Renders a dialog form for creating or editing one leave setting. The form has a leave type, a
 * category and a level picked from lists, start and end dates, a month, leave counts and an active
 * flag. OnInitializedAsync loads the three lists from the API. When the incoming object already
 * carries ids, it matches them to list entries so the pickers show them. Every input writes
 * straight into leaveSettingsDto, either through inline ValueChanged lambdas or through handler
 * methods that keep each id and its selected object in step. Only when data-annotation validation
 * passes does OnValidSubmit close the dialog with that same object as its result, while Cancel
 * closes it with no result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Globalization;
using System.Linq.Expressions;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;


namespace NORDADEX.Client.Pages.LeaveManagement.LeaveSettings
{
    using LeaveTypes = NORDADEX.Shared.Models.LeaveTypes;
    /// <summary>
    /// Builds its markup in code in BuildRenderTree and needs a cascading MudDialogInstance, so it
    /// has to be opened as a MudBlazor dialog with leaveSettingsDto passed in as a parameter.
    /// </summary>
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {


        /// <summary>
        /// Client that OnInitializedAsync uses to fetch the leave type, category and level lists.
        /// </summary>
        [Inject] HttpClientBase httpContext { get; set; }


        [Inject]
        HttpClientBase httpClient { get; set; }
        private MudTimePicker TimePicket { get; set; } = new MudTimePicker();
        /// <summary>
        /// The object being edited. Every input writes into it in place, so the object the caller
        /// passed in holds each change as soon as it is made, and OnValidSubmit returns this same
        /// instance.
        /// </summary>
        [Parameter] public LeaveSettingsDto leaveSettingsDto { get; set; } = new LeaveSettingsDto();
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Supplied by the enclosing dialog host. Cancel and OnValidSubmit call into it, so outside
        /// a dialog those calls would hit the null default.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; } = default!;

        /// <summary>
        /// Backing list for the leave type picker. It stays empty until OnInitializedAsync replaces
        /// it, so a search before the load finishes returns no items.
        /// </summary>
        List<LeaveTypes> leaveTypes = new List<LeaveTypes>();
        /// <summary>
        /// Backing list for the category picker, filled by OnInitializedAsync and searched by
        /// CategorySearch.
        /// </summary>
        List<CategoryMaster> categoryMaster = new List<CategoryMaster>();
        /// <summary>
        /// Backing list for the level picker, filled by OnInitializedAsync and searched by
        /// LevelSearch.
        /// </summary>
        List<LevelMaster> levelMaster = new List<LevelMaster>();
        /// <summary>
        /// Passed to the ReadOnly attribute of both date pickers; nothing shown here assigns it, so
        /// it keeps its default of false.
        /// </summary>
        private bool ReadOnly { get; set; }
        bool success;
        bool accountTypeDisable = false;

        /// <summary>
        /// SVG path markup used as the adornment icon of both date pickers.
        /// </summary>
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        /// <summary>
        /// Render tree written by hand. Each sequence number must stay fixed for its call site so
        /// Blazor's diff can match frames between renders. Gaps such as the missing 7 or 20 to 23
        /// are harmless, but reusing a number within one builder or computing numbers at run time
        /// would break that matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            // DialogContent is a RenderFragment, so the whole form is built inside this lambda
            // with its own builder each time the dialog renders its content.
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<EditForm>(2);
                dialogBuilder.AddAttribute(3, "Model", leaveSettingsDto);
                // EditForm invokes this only after validation finds no errors, so OnValidSubmit
                // never receives an invalid model.
                dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action<EditContext>(OnValidSubmit)));
                // EditForm hands its EditContext to this fragment; it goes unused here because the
                // ValidationMessage components find the context through the cascade EditForm sets
                // up.
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    // Checks the data-annotation attributes on leaveSettingsDto and feeds the
                    // errors that the ValidationMessage components below display.
                    formBuilder.OpenComponent<DataAnnotationsValidator>(6);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<MudGrid>(8);
                    formBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        gridBuilder.OpenComponent<MudItem>(10);
                        gridBuilder.AddAttribute(11, "xs", 12);
                        gridBuilder.AddAttribute(12, "sm", 12);
                        gridBuilder.AddAttribute(13, "md", 12);
                        gridBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudStack>(15);
                            itemBuilder.AddAttribute(16, "Spacing", 0);
                            itemBuilder.AddAttribute(17, "Class", "flex gap-1 flex-col mb-4");
                            itemBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(stackBuilder =>
                            {
                                stackBuilder.OpenComponent<MudHidden>(19);
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudAutocomplete<LeaveTypes>>(24);
                                // A null MaxItems removes the cap on how many matches the dropdown
                                // lists.
                                stackBuilder.AddAttribute(25, "MaxItems", (int?)null);
                                stackBuilder.AddAttribute(26, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(27, "Adornment", Adornment.End);
                                stackBuilder.AddAttribute(28, "AnchorOrigin", Origin.BottomCenter);
                                stackBuilder.AddAttribute(29, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(30, "Label", "Select LeaveType(s)");
                                // The value flows one way from the model; the ValueChanged handler
                                // writes the choice back together with its id.
                                stackBuilder.AddAttribute(31, "Value", leaveSettingsDto.SelectedLeaveDetail);
                                stackBuilder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<LeaveTypes>(this, new Func<LeaveTypes, Task>(LeaveHasChanged)));
                                // Called with the typed text on each search; LeaveSearch treats
                                // blank and non-blank text differently.
                                stackBuilder.AddAttribute(33, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<LeaveTypes>>>(LeaveSearch));
                                // A null item shows as no text; otherwise the name gets a trailing
                                // space, e.g. a type named Annual displays as "Annual ".
                                stackBuilder.AddAttribute(34, "ToStringFunc", new Func<LeaveTypes, string>(e => e != null ? e.LeaveType + " " : null));
                                stackBuilder.AddAttribute(35, "Strict", false);
                                stackBuilder.AddAttribute(36, "Clearable", true);
                                // The clear button resets the field to a placeholder entry rather
                                // than to null; see ClearLeaveChanged.
                                stackBuilder.AddAttribute(37, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearLeaveChanged)));
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<ValidationMessage<LeaveTypes>>(39);
                                // The expression must name the same model property the validator
                                // checks, or the leave type message never appears.
                                stackBuilder.AddAttribute(40, "For", (Expression<Func<LeaveTypes>>)(() => leaveSettingsDto.SelectedLeaveDetail));
                                stackBuilder.AddAttribute(41, "style", "color:red");
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudAutocomplete<CategoryMaster>>(43);
                                stackBuilder.AddAttribute(44, "MaxItems", (int?)null);
                                stackBuilder.AddAttribute(45, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(46, "Adornment", Adornment.End);
                                stackBuilder.AddAttribute(47, "AnchorOrigin", Origin.BottomCenter);
                                stackBuilder.AddAttribute(48, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(49, "Label", "Select Category(ies)");
                                stackBuilder.AddAttribute(50, "Value", leaveSettingsDto.SelectedCategoryDetail);
                                stackBuilder.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<CategoryMaster>(this, new Func<CategoryMaster, Task>(CategoryHasChanged)));
                                stackBuilder.AddAttribute(52, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CategoryMaster>>>(CategorySearch));
                                // A null item shows nothing, and a category whose Name is null
                                // shows as an empty string instead of throwing.
                                stackBuilder.AddAttribute(53, "ToStringFunc", new Func<CategoryMaster, string>(e => e == null ? null : (e.Name ?? "")));
                                stackBuilder.AddAttribute(54, "Strict", false);
                                stackBuilder.AddAttribute(55, "Clearable", true);
                                stackBuilder.AddAttribute(56, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearCategoryChanged)));
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<ValidationMessage<CategoryMaster>>(58);
                                stackBuilder.AddAttribute(59, "For", (Expression<Func<CategoryMaster>>)(() => leaveSettingsDto.SelectedCategoryDetail));
                                stackBuilder.AddAttribute(60, "style", "color:red");
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudAutocomplete<LevelMaster>>(62);
                                stackBuilder.AddAttribute(63, "MaxItems", (int?)null);
                                stackBuilder.AddAttribute(64, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(65, "Adornment", Adornment.End);
                                stackBuilder.AddAttribute(66, "AnchorOrigin", Origin.BottomCenter);
                                stackBuilder.AddAttribute(67, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(68, "Label", "Select Level(s)");
                                stackBuilder.AddAttribute(69, "Value", leaveSettingsDto.SelectedLevelDetail);
                                stackBuilder.AddAttribute(70, "ValueChanged", EventCallback.Factory.Create<LevelMaster>(this, new Func<LevelMaster, Task>(LevelHasChanged)));
                                stackBuilder.AddAttribute(71, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<LevelMaster>>>(LevelSearch));
                                // Same display rule as the category picker: null item gives no
                                // text, null Name gives an empty string.
                                stackBuilder.AddAttribute(72, "ToStringFunc", new Func<LevelMaster, string>(e => e == null ? null : (e.Name ?? "")));
                                stackBuilder.AddAttribute(73, "Strict", false);
                                stackBuilder.AddAttribute(74, "Clearable", true);
                                stackBuilder.AddAttribute(75, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearLevelChanged)));
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<ValidationMessage<LevelMaster>>(77);
                                stackBuilder.AddAttribute(78, "For", (Expression<Func<LevelMaster>>)(() => leaveSettingsDto.SelectedLevelDetail));
                                stackBuilder.AddAttribute(79, "style", "color:red");
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudDatePicker>(81);
                                stackBuilder.AddAttribute(82, "PickerVariant", PickerVariant.Dialog);
                                stackBuilder.AddAttribute(83, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(84, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(85, "Adornment", Adornment.End);
                                stackBuilder.AddAttribute(86, "AdornmentIcon", CalendarIcon);
                                stackBuilder.AddAttribute(87, "Label", "StartDate");
                                stackBuilder.AddAttribute(88, "Editable", true);
                                // DateFormat only controls how the date is shown. Typed text is
                                // accepted only if it fits one of the shared Constants.DateFormats
                                // parsed in StartDateChanged.
                                stackBuilder.AddAttribute(89, "DateFormat", "dd/MM/yyyy");
                                // Date is bound one way with no DateChanged callback, so the
                                // model's StartDate changes only through TextChanged and
                                // StartDateChanged.
                                stackBuilder.AddAttribute(90, "Date", (DateTime?)leaveSettingsDto.StartDate);
                                stackBuilder.AddAttribute(91, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(StartDateChanged)));
                                stackBuilder.AddAttribute(92, "Color", Color.Warning);
                                stackBuilder.AddAttribute(93, "ReadOnly", ReadOnly);
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudDatePicker>(95);
                                stackBuilder.AddAttribute(96, "PickerVariant", PickerVariant.Dialog);
                                stackBuilder.AddAttribute(97, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(98, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(99, "Adornment", Adornment.End);
                                stackBuilder.AddAttribute(100, "AdornmentIcon", CalendarIcon);
                                stackBuilder.AddAttribute(101, "Label", "EndDate");
                                stackBuilder.AddAttribute(102, "Editable", true);
                                stackBuilder.AddAttribute(103, "DateFormat", "dd/MM/yyyy");
                                // As with the start date, EndDate in the model changes only
                                // through TextChanged and EndDateChanged.
                                stackBuilder.AddAttribute(104, "Date", (DateTime?)leaveSettingsDto.EndDate);
                                stackBuilder.AddAttribute(105, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(EndDateChanged)));
                                stackBuilder.AddAttribute(106, "Color", Color.Warning);
                                stackBuilder.AddAttribute(107, "ReadOnly", ReadOnly);
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudTextField<int?>>(109);
                                stackBuilder.AddAttribute(110, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(111, "Label", "Month");
                                stackBuilder.AddAttribute(112, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(113, "Value", leaveSettingsDto.Month);
                                // Writes the value straight into the model; the field is typed
                                // int?, so an empty box can leave Month as null.
                                stackBuilder.AddAttribute(114, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => leaveSettingsDto.Month = value));
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudTextField<decimal?>>(116);
                                stackBuilder.AddAttribute(117, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(118, "Label", "NoOfLeaves");
                                stackBuilder.AddAttribute(119, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(120, "Value", leaveSettingsDto.NoOfLeaves);
                                // Same direct write as Month, here for a nullable decimal count of
                                // leaves.
                                stackBuilder.AddAttribute(121, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => leaveSettingsDto.NoOfLeaves = value));
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudTextField<decimal?>>(123);
                                stackBuilder.AddAttribute(124, "Margin", Margin.Dense);
                                stackBuilder.AddAttribute(125, "Label", "PerMonthOfLeaves");
                                stackBuilder.AddAttribute(126, "Variant", Variant.Outlined);
                                stackBuilder.AddAttribute(127, "Value", leaveSettingsDto.PerMonthOfLeaves);
                                // Same direct write, storing the per-month figure in
                                // PerMonthOfLeaves.
                                stackBuilder.AddAttribute(128, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => leaveSettingsDto.PerMonthOfLeaves = value));
                                stackBuilder.CloseComponent();

                                stackBuilder.OpenComponent<MudSwitch<bool>>(130);
                                stackBuilder.AddAttribute(131, "Label", "Active");
                                stackBuilder.AddAttribute(132, "Color", Color.Success);
                                stackBuilder.AddAttribute(133, "UncheckedColor", Color.Error);
                                stackBuilder.AddAttribute(134, "Value", leaveSettingsDto.IsActive);
                                // Toggling writes the plain bool IsActive directly into the model.
                                stackBuilder.AddAttribute(135, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => leaveSettingsDto.IsActive = value));
                                stackBuilder.CloseComponent();
                            }));
                            itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();

                        gridBuilder.OpenComponent<MudItem>(137);
                        gridBuilder.AddAttribute(138, "xs", 12);
                        gridBuilder.AddAttribute(139, "sm", 12);
                        gridBuilder.AddAttribute(140, "md", 12);
                        gridBuilder.AddAttribute(141, "Class", "d-flex justify-center mb-2");
                        gridBuilder.AddAttribute(142, "ChildContent", (RenderFragment)(buttonsBuilder =>
                        {
                            buttonsBuilder.OpenComponent<MudButton>(143);
                            buttonsBuilder.AddAttribute(144, "Size", Size.Small);
                            buttonsBuilder.AddAttribute(145, "Variant", Variant.Filled);
                            buttonsBuilder.AddAttribute(146, "Color", Color.Secondary);
                            // This is a plain button, so clicking it neither submits the form nor
                            // runs validation.
                            buttonsBuilder.AddAttribute(147, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
                            buttonsBuilder.AddAttribute(148, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(149, "Cancel")));
                            buttonsBuilder.CloseComponent();

                            buttonsBuilder.OpenComponent<MudButton>(151);
                            buttonsBuilder.AddAttribute(152, "Size", Size.Small);
                            buttonsBuilder.AddAttribute(153, "Variant", Variant.Filled);
                            buttonsBuilder.AddAttribute(154, "Color", Color.Primary);
                            // ButtonType.Submit makes this button submit the enclosing EditForm,
                            // which validates first and then calls OnValidSubmit; it needs no
                            // OnClick of its own.
                            buttonsBuilder.AddAttribute(155, "ButtonType", ButtonType.Submit);
                            buttonsBuilder.AddAttribute(156, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(157, "Ok")));
                            buttonsBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// StartDateChanged
        /// </summary>
        public void StartDateChanged(string value)
        {
            // Runs on every text change, so partial input such as "05/0" fails to parse and leaves
            // the previous StartDate in place. Only text that exactly fits one of
            // Constants.DateFormats, read with invariant culture, replaces the date. Null or empty
            // text also fails, so clearing the box does not clear the date.
            bool flag = DateTime.TryParseExact(value, NORDADEX.Shared.Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime valueDate);
            if (flag)
            {
                leaveSettingsDto.StartDate = valueDate;
            }
        }

        /// <summary>
        /// EndDateChanged
        /// </summary>
        public void EndDateChanged(string value)
        {
            // Same rule as StartDateChanged: text that parses replaces EndDate, anything else
            // leaves the old value.
            bool flag = DateTime.TryParseExact(value, NORDADEX.Shared.Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime valueDate);
            if (flag)
            {
                leaveSettingsDto.EndDate = valueDate;
            }
        }

        /// <summary>
        /// Contains no await, so it completes synchronously; the Task return type only fits the
        /// ValueChanged callback.
        /// </summary>
        private async Task LeaveHasChanged(LeaveTypes leaveTypes)
        {
            // A null argument sets LeaveTypeId to 0; in every case the id and the selected object
            // are set together, so the value submitted and the picker's Value stay consistent.
            leaveSettingsDto.LeaveTypeId = leaveTypes?.Id ?? 0;
            leaveSettingsDto.SelectedLeaveDetail = leaveTypes;
            // Re-renders so the autocomplete receives the new Value.
            StateHasChanged();
        }
        private async Task<IEnumerable<LeaveTypes>> LeaveSearch(string value, CancellationToken token)
        {
            // Blank or whitespace text returns every leave type sorted by name, so opening the
            // dropdown shows the full list. Otherwise a case-insensitive substring match keeps
            // list order, e.g. "ca" matches both Casual and Medical.
            if (!string.IsNullOrWhiteSpace(value))
            {
                return leaveTypes.Where(x => x.LeaveType.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return leaveTypes.OrderBy(x => x.LeaveType).ToList();
        }
        private async Task ClearLeaveChanged()
        {
            leaveSettingsDto.LeaveTypeId = 0;
            // Sets a placeholder with Id 0 instead of null, so the field shows "-SELECT- " and the
            // selection's Id still equals LeaveTypeId. The placeholder is not an entry of
            // leaveTypes.
            leaveSettingsDto.SelectedLeaveDetail = new LeaveTypes { Id = 0, LeaveType = "-SELECT-" };
            StateHasChanged();
        }

        private async Task CategoryHasChanged(CategoryMaster categoryMaster)
        {
            // A null category, as after clearing, gives CategoryId 0; the id and the selected
            // object are set together.
            leaveSettingsDto.CategoryId = categoryMaster?.Id ?? 0;
            leaveSettingsDto.SelectedCategoryDetail = categoryMaster;
            StateHasChanged();
        }
        private async Task<IEnumerable<CategoryMaster>> CategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Non-blank text filters by case-insensitive substring of Name; blank text returns
                // all categories sorted by Name.
                return categoryMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return categoryMaster.OrderBy(x => x.Name).ToList();
        }
        private async Task ClearCategoryChanged()
        {
            leaveSettingsDto.CategoryId = 0;
            // Placeholder with Id 0 keeps SelectedCategoryDetail non-null and matching CategoryId
            // 0, and makes the field show "-SELECT-".
            leaveSettingsDto.SelectedCategoryDetail = new CategoryMaster { Id = 0, Name = "-SELECT-" };
            StateHasChanged();
        }

        private async Task LevelHasChanged(LevelMaster levelMaster)
        {
            // A null level gives LevelId 0; otherwise the id and the selected level are kept
            // together.
            leaveSettingsDto.LevelId = levelMaster?.Id ?? 0;
            leaveSettingsDto.SelectedLevelDetail = levelMaster;
            StateHasChanged();
        }
        private async Task<IEnumerable<LevelMaster>> LevelSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Non-blank text filters by case-insensitive substring of Name; blank text returns
                // all levels sorted by Name.
                return levelMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return levelMaster.OrderBy(x => x.Name).ToList();
        }
        private async Task ClearLevelChanged()
        {
            leaveSettingsDto.LevelId = 0;
            // Placeholder with Id 0 keeps SelectedLevelDetail non-null, in step with LevelId 0,
            // and shows "-SELECT-" in the field.
            leaveSettingsDto.SelectedLevelDetail = new LevelMaster { Id = 0, Name = "-SELECT-" };
            StateHasChanged();
        }



        void Cancel()
        {
            // Closes the dialog with a cancelled result; edits already written into
            // leaveSettingsDto stay in that object.
            MudDialog.Cancel();
        }

        private void OnValidSubmit(EditContext context)

        {
            success = true;
            StateHasChanged();
            // Returns the same leaveSettingsDto instance as the dialog's Ok data; this component
            // makes no call to save it.
            MudDialog.Close(DialogResult.Ok(leaveSettingsDto));
        }





        protected override async Task OnInitializedAsync()
        {


            // The three loads run one after another, and the first render happens before they
            // finish, so the pickers start with empty lists.
            leaveTypes = await httpContext.GetListItems<LeaveTypes>("api/LeaveTypes/GetListAsync");
            categoryMaster = await httpContext.GetListItems<CategoryMaster>("api/CategoryMaster/GetListAsync");
            levelMaster = await httpContext.GetListItems<LevelMaster>("api/LevelMaster/GetListAsync");
            // In edit mode, each id above 0 is matched to a loaded entry so its picker shows it.
            // This must run after the loads. An id with no match yields null, and an id of 0
            // leaves any selection passed in untouched.
            if (leaveSettingsDto.LeaveTypeId > 0)
            { leaveSettingsDto.SelectedLeaveDetail = leaveTypes.FirstOrDefault(x => x.Id == leaveSettingsDto.LeaveTypeId); }
            if (leaveSettingsDto.CategoryId > 0)
            { leaveSettingsDto.SelectedCategoryDetail = categoryMaster.FirstOrDefault(x => x.Id == leaveSettingsDto.CategoryId); }
            if (leaveSettingsDto.LevelId > 0)
            { leaveSettingsDto.SelectedLevelDetail = levelMaster.FirstOrDefault(x => x.Id == leaveSettingsDto.LevelId); }

        }
    }
}
