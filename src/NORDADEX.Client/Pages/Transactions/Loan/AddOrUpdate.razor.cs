/*
 * Drives a dialog form for a loan entry: it edits the LoanDto passed in and, on a valid submit,
 * returns it to the opener as the dialog result. On start it loads the employee and level lists,
 * and when the DTO already carries ids it resolves the matching objects for the autocomplete
 * selectors. Each selector has a search that filters the in-memory list by case-insensitive
 * substring, a change handler that copies the pick's Id and object into the DTO, and a clear
 * handler that resets to a -SELECT- placeholder with Id 0.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using System.Globalization;

namespace NORDADEX.Client.Pages.Transactions.Loan;

[Authorize]
public partial class AddOrUpdate
{
    /// <summary>
    /// Source of both lookup lists loaded in OnInitializedAsync.
    /// </summary>
    [Inject]
    private HttpClientBase httpContext { get; set; }

    [Inject] private HttpClientBase httpClient { get; set; }

    private MudTimePicker TimePicket { get; set; } = new MudTimePicker();

    /// <summary>
    /// The model being edited and the object handed back on submit; a fresh one is used when the
    /// opener passes none.
    /// </summary>
    [Parameter]
    public LoanDto loanDto { get; set; } = new LoanDto();

    [Parameter]
    public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

    /// <summary>
    /// In-memory lists that the search methods filter; they stay empty until OnInitializedAsync
    /// completes.
    /// </summary>
    private List<LevelMaster> levelMaster = new();
    private List<EmpDetails> empDetails = new();
    bool success = false;
    private bool accountTypeDisable = false;

    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

    private bool ReadOnly { get; set; }

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    private void OnValidSubmit(EditContext context)
    {
        success = true;
        StateHasChanged();
        // Returns the DTO to the opener; nothing is saved here.
        MudDialog.Close(DialogResult.Ok(loanDto));
    }

    /// <summary>
    /// Input matching none of Constants.DateFormats leaves the stored start date unchanged; the end
    /// date below works the same way.
    /// </summary>
    public void LoanStartDateChanged(string value)
    {
        if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var selectedDate))
        {
            loanDto.LoanStartDate = selectedDate;
        }
    }

    public void LoanEndDateChanged(string value)
    {
        if (DateTime.TryParseExact(value, Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var selectedDate))
        {
            loanDto.LoanEndDate = selectedDate;
        }
    }

    private async Task LevelHasChanged(LevelMaster levelMaster)
    {
        // A null pick stores LevelId 0 and a null SelectedLevelDetail.
        loanDto.LevelId = levelMaster?.Id ?? 0;
        loanDto.SelectedLevelDetail = levelMaster;
        StateHasChanged();
    }

    /// <summary>
    /// Non-blank input keeps matches in list order, ignoring case; blank input returns the whole
    /// list sorted by name.
    /// </summary>
    private async Task<IEnumerable<LevelMaster>> LevelSearch(string? value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            return levelMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }
        return levelMaster.OrderBy(x => x.Name).ToList();
    }

    private async Task ClearLevelChanged()
    {
        loanDto.LevelId = 0;
        // Unlike a null pick, clearing stores a placeholder object rather than null.
        loanDto.SelectedLevelDetail = new LevelMaster() { Id = 0, Name = "-SELECT-" };
        StateHasChanged();
    }

    private async Task EmployeeHasChanged(EmpDetails empDetails)
    {
        // A null pick stores EmpDetailId 0 and a null SelectedEmployeeDetail.
        loanDto.EmpDetailId = empDetails?.Id ?? 0;
        loanDto.SelectedEmployeeDetail = empDetails;
        StateHasChanged();
    }

    /// <summary>
    /// Same rules as LevelSearch, applied to employee names.
    /// </summary>
    private async Task<IEnumerable<EmpDetails>> EmployeeSearch(string? value, CancellationToken token)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            return empDetails.Where(x => x.EmployeeName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }
        return empDetails.OrderBy(x => x.EmployeeName).ToList();
    }

    private async Task ClearEmployeeChanged()
    {
        loanDto.EmpDetailId = 0;
        loanDto.SelectedEmployeeDetail = new EmpDetails() { Id = 0, EmployeeName = "-SELECT-" };
        StateHasChanged();
    }

    /// <summary>
    /// Both lists are awaited before the stored LevelId and EmpDetailId are matched, and an id that
    /// isn't found leaves that selection null.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        empDetails = await httpContext.GetListItems<EmpDetails>("api/EmpDetails/GetListAsync");
        levelMaster = await httpContext.GetListItems<LevelMaster>("api/LevelMaster/GetListAsync");
        if (loanDto.LevelId > 0)
        {
            loanDto.SelectedLevelDetail = levelMaster.FirstOrDefault(x => x.Id == loanDto.LevelId);
        }
        if (loanDto.EmpDetailId > 0)
        {
            loanDto.SelectedEmployeeDetail = empDetails.FirstOrDefault(x => x.Id == loanDto.EmpDetailId);
        }
    }
}
