/*
 * Renders a MudBlazor dialog form that creates or edits one employee advance, held in the
 * employeeAdvanceDto parameter. OnInitializedAsync loads the employee and level lists from the
 * API, then matches the DTO's stored ids to the objects the two autocompletes display. Every input
 * writes its value straight into the same DTO instance. The change, search and clear handlers keep
 * each id field (LevelId, EmpDetailId) in step with its matching Selected* object. A valid submit
 * closes the dialog with DialogResult.Ok carrying that DTO, so the caller gets the edited object
 * back.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.EmployeeAdvance;
using LevelMaster = NORDADEX.Shared.Models.LevelMaster;

/// <summary>
/// Markup is built by hand in BuildRenderTree rather than from a .razor template, so the
/// render-tree sequence numbers below act as the template's source positions.
/// </summary>
[Authorize]
public class AddOrUpdate : ComponentBase
{
    /// <summary>
    /// Inline SVG path markup, given to the date picker as its AdornmentIcon.
    /// </summary>
    private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

    [Inject] private HttpClientBase httpContext { get; set; }
    [Inject] private HttpClientBase httpClient { get; set; }
    [CascadingParameter] MudDialogInstance MudDialog { get; set; }
    /// <summary>
    /// The caller's object is edited in place; the dialog neither copies nor restores it, so Cancel
    /// does not undo values already typed.
    /// </summary>
    [Parameter] public EmployeeAdvanceDto employeeAdvanceDto { get; set; } = new();
    [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new();

    private MudTimePicker TimePicket { get; set; } = new();
    bool success;
    bool accountTypeDisable;
    private bool ReadOnly { get; set; }
    /// <summary>
    /// Both lists start empty and are filled only when OnInitializedAsync finishes, so a search
    /// made before then returns no options.
    /// </summary>
    List<LevelMaster>? levelMaster = new();
    List<EmpDetails>? empDetails = new();

    /// <summary>
    /// Nests dialog content, then EditForm, then grid, then two items: one holds the fields and one
    /// holds the buttons. Blazor diffs frames by these literal sequence numbers, so each one must
    /// stay a constant tied to its source position rather than a computed value.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", new RenderFragment(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<EditForm>(2);
            dialogBuilder.AddAttribute(3, "Model", employeeAdvanceDto);
            // EditForm calls this only after every validator on the EditContext has passed; an
            // invalid submit leaves the dialog open.
            dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // The EditContext argument is not used; the fields bind to employeeAdvanceDto
            // directly.
            dialogBuilder.AddAttribute(5, "ChildContent", new RenderFragment<EditContext>(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(6);
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MudGrid>(8);
                formBuilder.AddAttribute(9, "ChildContent", new RenderFragment(gridBuilder =>
                {
                    gridBuilder.OpenComponent<MudItem>(10);
                    gridBuilder.AddAttribute(11, "xs", 12);
                    gridBuilder.AddAttribute(12, "sm", 12);
                    gridBuilder.AddAttribute(13, "md", 12);
                    gridBuilder.AddAttribute(14, "ChildContent", new RenderFragment(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<MudStack>(15);
                        itemBuilder.AddAttribute(16, "Spacing", 0);
                        itemBuilder.AddAttribute(17, "Class", "flex gap-1 flex-col mb-4");
                        // Passing the method group defers BuildFields until the stack renders its
                        // child content, so each render reads the DTO's current values.
                        itemBuilder.AddAttribute(18, "ChildContent", new RenderFragment(BuildFields));
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();

                    // The numbering jumps here, leaving room for the field frames, whose numbers
                    // live in a separate builder inside BuildFields.
                    gridBuilder.OpenComponent<MudItem>(111);
                    gridBuilder.AddAttribute(112, "xs", 12);
                    gridBuilder.AddAttribute(113, "sm", 12);
                    gridBuilder.AddAttribute(114, "md", 12);
                    gridBuilder.AddAttribute(115, "Class", "d-flex justify-center mb-2");
                    gridBuilder.AddAttribute(116, "ChildContent", new RenderFragment(buttonBuilder =>
                    {
                        buttonBuilder.OpenComponent<MudButton>(117);
                        buttonBuilder.AddAttribute(118, "Size", Size.Small);
                        buttonBuilder.AddAttribute(119, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(120, "Color", Color.Secondary);
                        buttonBuilder.AddAttribute(121, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                        buttonBuilder.AddAttribute(122, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(123, "Cancel")));
                        buttonBuilder.CloseComponent();

                        buttonBuilder.OpenComponent<MudButton>(125);
                        buttonBuilder.AddAttribute(126, "Size", Size.Small);
                        buttonBuilder.AddAttribute(127, "Variant", Variant.Filled);
                        buttonBuilder.AddAttribute(128, "Color", Color.Primary);
                        // As a submit button this triggers EditForm validation instead of calling
                        // a handler, so OnValidSubmit is the only path that closes with a result.
                        buttonBuilder.AddAttribute(129, "ButtonType", ButtonType.Submit);
                        buttonBuilder.AddAttribute(130, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(131, "Ok")));
                        buttonBuilder.CloseComponent();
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
    /// Each field pairs a one-way Value with a ValueChanged callback that writes into the DTO.
    /// Because the callbacks are created against this component, it re-renders after each change
    /// and the new value flows back down.
    /// </summary>
    private void BuildFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudHidden>(19);
        builder.CloseComponent();

        builder.OpenComponent<MudAutocomplete<LevelMaster>>(24);
        // A null MaxItems removes the cap on how many matches the dropdown lists.
        builder.AddAttribute(25, "MaxItems", default(int?));
        builder.AddAttribute(26, "Variant", Variant.Outlined);
        builder.AddAttribute(27, "Adornment", Adornment.End);
        builder.AddAttribute(28, "AnchorOrigin", Origin.BottomCenter);
        builder.AddAttribute(29, "Margin", Margin.Dense);
        builder.AddAttribute(30, "Label", "SelectLevel(s)");
        builder.AddAttribute(31, "Value", employeeAdvanceDto.SelectedLevelDetail);
        // Picking an option, or clearing it to null, goes through LevelHasChanged so that LevelId
        // and SelectedLevelDetail change together.
        builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<LevelMaster>(this, LevelHasChanged));
        // The search runs locally over the list already loaded in memory, not against the API.
        builder.AddAttribute(33, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<LevelMaster>>>(LevelSearch));
        // This controls the text shown for a selected level; a null selection shows no text.
        builder.AddAttribute(34, "ToStringFunc", new Func<LevelMaster, string>(e => e == null ? null : $"{e.Name}"));
        builder.AddAttribute(35, "Strict", false);
        builder.AddAttribute(36, "Clearable", true);
        // The clear button routes to ClearLevelChanged, which sets a "-SELECT-" placeholder object
        // rather than null.
        builder.AddAttribute(37, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearLevelChanged));
        builder.CloseComponent();

        builder.OpenComponent<MudAutocomplete<EmpDetails>>(39);
        builder.AddAttribute(40, "MaxItems", default(int?));
        builder.AddAttribute(41, "Variant", Variant.Outlined);
        builder.AddAttribute(42, "Adornment", Adornment.End);
        builder.AddAttribute(43, "AnchorOrigin", Origin.BottomCenter);
        builder.AddAttribute(44, "Margin", Margin.Dense);
        builder.AddAttribute(45, "Label", "Select Employee(ies)");
        builder.AddAttribute(46, "Value", employeeAdvanceDto.SelectedEmployeeDetail);
        builder.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<EmpDetails>(this, EmployeeHasChanged));
        builder.AddAttribute(48, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<EmpDetails>>>(EmployeeSearch));
        builder.AddAttribute(49, "ToStringFunc", new Func<EmpDetails, string>(e => e == null ? null : $"{e.EmployeeName}"));
        builder.AddAttribute(50, "Strict", false);
        builder.AddAttribute(51, "Clearable", true);
        builder.AddAttribute(52, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearEmployeeChanged));
        builder.CloseComponent();

        builder.OpenComponent<MudDatePicker>(54);
        builder.AddAttribute(55, "PickerVariant", PickerVariant.Dialog);
        builder.AddAttribute(56, "Margin", Margin.Dense);
        builder.AddAttribute(57, "Variant", Variant.Outlined);
        builder.AddAttribute(58, "Adornment", Adornment.End);
        builder.AddAttribute(59, "AdornmentIcon", CalendarIcon);
        builder.AddAttribute(60, "Label", "Date");
        builder.AddAttribute(61, "Editable", true);
        builder.AddAttribute(62, "DateFormat", "dd/MM/yyyy");
        builder.AddAttribute(63, "Date", (DateTime?)employeeAdvanceDto.AdvanceDate);
        // Only typed text is handled here. The Date attribute is set one way, so nothing writes
        // the date back unless DateChanged parses the text.
        builder.AddAttribute(64, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
        builder.AddAttribute(65, "Color", Color.Warning);
        builder.AddAttribute(66, "ReadOnly", ReadOnly);
        builder.CloseComponent();

        // The value is a plain int, so an empty field cannot stand for "no code".
        builder.OpenComponent<MudTextField<int>>(68);
        builder.AddAttribute(69, "Margin", Margin.Dense);
        builder.AddAttribute(70, "Label", "Code");
        builder.AddAttribute(71, "Variant", Variant.Outlined);
        builder.AddAttribute(72, "Value", employeeAdvanceDto.Code);
        builder.AddAttribute(73, "ValueChanged", EventCallback.Factory.Create<int>(this, value => employeeAdvanceDto.Code = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(75);
        builder.AddAttribute(76, "Margin", Margin.Dense);
        builder.AddAttribute(77, "Label", "PrefixAdv");
        builder.AddAttribute(78, "Variant", Variant.Outlined);
        builder.AddAttribute(79, "Value", employeeAdvanceDto.PrefixAdv);
        builder.AddAttribute(80, "ValueChanged", EventCallback.Factory.Create<string>(this, value => employeeAdvanceDto.PrefixAdv = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(82);
        builder.AddAttribute(83, "Margin", Margin.Dense);
        builder.AddAttribute(84, "Label", "EntryNo");
        builder.AddAttribute(85, "Variant", Variant.Outlined);
        builder.AddAttribute(86, "Value", employeeAdvanceDto.EntryNo);
        builder.AddAttribute(87, "ValueChanged", EventCallback.Factory.Create<string>(this, value => employeeAdvanceDto.EntryNo = value));
        builder.CloseComponent();

        // Shows any message the DataAnnotationsValidator raises for EntryNo; the rules themselves
        // come from the DTO's annotations.
        builder.OpenComponent<ValidationMessage<string>>(89);
        builder.AddAttribute(90, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => employeeAdvanceDto.EntryNo));
        builder.AddAttribute(91, "style", "color:red");
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<decimal>>(93);
        builder.AddAttribute(94, "Margin", Margin.Dense);
        builder.AddAttribute(95, "Label", "Amount");
        builder.AddAttribute(96, "Variant", Variant.Outlined);
        builder.AddAttribute(97, "Value", employeeAdvanceDto.Amount);
        builder.AddAttribute(98, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => employeeAdvanceDto.Amount = value));
        builder.CloseComponent();

        builder.OpenComponent<ValidationMessage<decimal>>(100);
        builder.AddAttribute(101, "For", (System.Linq.Expressions.Expression<Func<decimal>>)(() => employeeAdvanceDto.Amount));
        builder.AddAttribute(102, "style", "color:red");
        builder.CloseComponent();

        builder.OpenComponent<MudSwitch<bool>>(104);
        builder.AddAttribute(105, "Label", "Active");
        builder.AddAttribute(106, "Color", Color.Success);
        builder.AddAttribute(107, "UncheckedColor", Color.Error);
        builder.AddAttribute(108, "Value", employeeAdvanceDto.IsActive);
        builder.AddAttribute(109, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => employeeAdvanceDto.IsActive = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// Closes the dialog with a cancelled result and no data.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();

    /// <summary>
    /// success is set and the component re-rendered before Close, so that state is in place when
    /// the dialog goes away.
    /// </summary>
    private void OnValidSubmit(EditContext context)
    {
        success = true;
        StateHasChanged();

        // Returns the same DTO instance the caller passed in, now carrying the edits.
        MudDialog.Close(DialogResult.Ok(employeeAdvanceDto));
    }

    /// <summary>
    /// Accepts text matching any entry in Constants.DateFormats, read with the invariant culture.
    /// Text that fails to parse, such as a half-typed date, keeps the earlier AdvanceDate instead
    /// of clearing it.
    /// </summary>
    public void DateChanged(string value) => employeeAdvanceDto.AdvanceDate = DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var result) ? result : employeeAdvanceDto.AdvanceDate;

    /// <summary>
    /// A null selection maps LevelId to 0, the value the form and OnInitializedAsync treat as "no
    /// level".
    /// </summary>
    private async Task LevelHasChanged(LevelMaster levelMaster)
    {
        employeeAdvanceDto.LevelId = levelMaster?.Id ?? 0;
        employeeAdvanceDto.SelectedLevelDetail = levelMaster;
        StateHasChanged();
    }
    /// <summary>
    /// The cancellation token is not checked; the filter is synchronous and completes at once.
    /// </summary>
    private async Task<IEnumerable<LevelMaster>> LevelSearch(string value, CancellationToken token)
    {

        // Blank input returns every level sorted by Name. Otherwise it keeps names that contain
        // the text anywhere, ignoring case. For example, "ad" matches both "Admin" and "Head".
        // Filtered results keep the order of the loaded list and are not sorted.
        return string.IsNullOrWhiteSpace(value) ? levelMaster.OrderBy(x => x.Name).ToList() : levelMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
    }
    /// <summary>
    /// Unlike LevelHasChanged with null, this stores a placeholder object with Id 0. The field then
    /// shows "-SELECT-" while LevelId still reads as no level.
    /// </summary>
    private async Task ClearLevelChanged()
    {
        employeeAdvanceDto.LevelId = 0;
        employeeAdvanceDto.SelectedLevelDetail = new LevelMaster { Id = 0, Name = "-SELECT-" };
        StateHasChanged();
    }
    /// <summary>
    /// Mirrors LevelHasChanged for employees: EmpDetailId becomes 0 when nothing is picked.
    /// </summary>
    private async Task EmployeeHasChanged(EmpDetails empDetails)
    {
        employeeAdvanceDto.EmpDetailId = empDetails?.Id ?? 0;
        employeeAdvanceDto.SelectedEmployeeDetail = empDetails;
        StateHasChanged();
    }
    private async Task<IEnumerable<EmpDetails>> EmployeeSearch(string value, CancellationToken token)
    {

        // The rules are the same as in LevelSearch, applied to EmployeeName: blank input lists
        // everyone sorted by name, and other input gives a case-insensitive substring match in
        // loaded order.
        return string.IsNullOrWhiteSpace(value) ? empDetails.OrderBy(x => x.EmployeeName).ToList() : empDetails.Where(x => x.EmployeeName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
    }
    /// <summary>
    /// Same placeholder scheme as ClearLevelChanged: Id 0 with the display text "-SELECT-".
    /// </summary>
    private async Task ClearEmployeeChanged()
    {
        employeeAdvanceDto.EmpDetailId = 0;
        employeeAdvanceDto.SelectedEmployeeDetail = new EmpDetails { Id = 0, EmployeeName = "-SELECT-" };
        StateHasChanged();
    }

    /// <summary>
    /// The two lists load one after the other, and each await must finish before the id lookups
    /// below, which search those lists.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        empDetails = await httpContext.GetListItems<EmpDetails>("api/EmpDetails/GetListAsync");
        levelMaster = await httpContext.GetListItems<LevelMaster>("api/LevelMaster/GetListAsync");
        // An id of 0 or less means nothing was chosen, so the Selected* value is left as the
        // caller supplied it.
        if (employeeAdvanceDto.LevelId > 0)
        {
            // If the stored id is missing from the loaded list, FirstOrDefault yields null and the
            // autocomplete shows empty while LevelId keeps its old value.
            employeeAdvanceDto.SelectedLevelDetail = levelMaster.FirstOrDefault(x => x.Id == employeeAdvanceDto.LevelId);
        }
        if (employeeAdvanceDto.EmpDetailId > 0)
        {
            // If no loaded employee has this id, the selection becomes null and EmpDetailId stays
            // as it was.
            employeeAdvanceDto.SelectedEmployeeDetail = empDetails.FirstOrDefault(x => x.Id == employeeAdvanceDto.EmpDetailId);
        }
    }
}
