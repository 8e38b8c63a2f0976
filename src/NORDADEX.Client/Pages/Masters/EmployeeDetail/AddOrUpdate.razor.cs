/*
 * Backs an employee add/edit dialog: on start it loads the category, department, designation and
 * batch lists, then matches the ids already on the passed-in DTO to full list entries.
 * Autocomplete handlers search those in-memory lists and write the chosen entry and its id back
 * onto the DTO. Date handlers parse typed text into the DTO's date fields. A valid submit closes
 * the dialog with that same DTO as the result, and Cancel closes it with no data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Masters.EmployeeDetail
{
    using CategoryMaster = NORDADEX.Shared.Models.CategoryMaster;
    using DepartmentMaster = NORDADEX.Shared.Models.DepartmentMaster;
    using DesignationMaster = NORDADEX.Shared.Models.DesignationMaster;
    using BatchMaster = NORDADEX.Shared.Models.BatchMaster;
    [Authorize]
    public partial class AddOrUpdate
    {
        /// <summary>
        /// OnInitializedAsync uses this injected client for all four master-list loads.
        /// </summary>
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Inject]
        private HttpClientBase httpClient { get; set; }

        /// <summary>
        /// Both Cancel and OnValidSubmit call this cascaded instance, so the component has to be
        /// opened as a MudBlazor dialog for either to work.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// The caller's DTO is edited in place and returned as the dialog result, so the caller
        /// sees every change on the object it passed in. Its ids decide which selections
        /// OnInitializedAsync fills in.
        /// </summary>
        [Parameter]
        public EmpDetailsDto empDetailsDto { get; set; } = new EmpDetailsDto();
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        private MudTimePicker TimePicket { get; set; } = new MudTimePicker();

        /// <summary>
        /// Each list starts empty, so a search that runs before loading finishes gets an empty
        /// result rather than a null error.
        /// </summary>
        private List<CategoryMaster> categoryMaster = new List<CategoryMaster>();
        private List<DepartmentMaster> departmentMaster = new List<DepartmentMaster>();
        private List<DesignationMaster> designationMaster = new List<DesignationMaster>();
        private List<BatchMaster> batchMaster = new List<BatchMaster>();
        private bool ReadOnly { get; set; }
        private bool success;
        private bool accountTypeDisable = false;
        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// The Ok result carries empDetailsDto itself, not a copy, and success is set first so a
        /// render can reflect it before the dialog closes.
        /// </summary>
        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(empDetailsDto));
        }

        #region Date Change
        /// <summary>
        /// Parsing uses Constants.DateFormats under the invariant culture. Text that matches none
        /// of them, such as a half-typed date, leaves DOB at its previous value instead of clearing
        /// it.
        /// </summary>
        public void DOBDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
            {
                empDetailsDto.DOB = date;
            }
        }
        /// <summary>
        /// Follows the same rule as DOB: DOJ changes only when the text parses exactly.
        /// </summary>
        public void DOJDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
            {
                empDetailsDto.DOJ = date;
            }
        }
        /// <summary>
        /// DOR changes only on an exact parse; otherwise the old value stays.
        /// </summary>
        public void DORDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
            {
                empDetailsDto.DOR = date;
            }
        }
       /// <summary>
       /// ESIEligibleDate keeps its old value unless the text parses exactly.
       /// </summary>
       public void ESIDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
            {
                empDetailsDto.ESIEligibleDate = date;
            }
        }
        /// <summary>
        /// PFEligibleDate keeps its old value unless the text parses exactly.
        /// </summary>
        public void PFDateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
            {
                empDetailsDto.PFEligibleDate = date;
            }
        }
        #endregion

        #region Category Autocomplete
        /// <summary>
        /// A null selection, for example from a cleared box, sets CategoryId to 0 and the detail to
        /// null. Choosing an entry with Id 7 sets CategoryId to 7.
        /// </summary>
        private async Task CategoryHasChanged(CategoryMaster categoryMaster)
        {
            empDetailsDto.CategoryId = categoryMaster?.Id ?? 0;
            empDetailsDto.SelectedCategoryDetail = categoryMaster;
            StateHasChanged();
        }
        /// <summary>
        /// Text that is not blank filters by a case-insensitive substring and keeps the list's own
        /// order, so "eng" would match "Engineering". Blank text returns every entry sorted by
        /// Name.
        /// </summary>
        private async Task<IEnumerable<CategoryMaster>> CategorySearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return categoryMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return categoryMaster.OrderBy(x => x.Name).ToList();
        }
        /// <summary>
        /// Unlike a null selection, clearing stores a placeholder object with Id 0 and the text
        /// "-SELECT-", so the bound detail is never null after a clear.
        /// </summary>
        private async Task ClearCategoryChanged()
        {
            empDetailsDto.CategoryId = 0;
            empDetailsDto.SelectedCategoryDetail = new CategoryMaster()
            {
                Id = 0,
                Name = "-SELECT-"
            };
            StateHasChanged();
        }

        #endregion

        #region Department Autocomplete
        /// <summary>
        /// Works like the category handler: null gives DepartmentId 0 and a null detail.
        /// </summary>
        private async Task DepartmentHasChanged(DepartmentMaster departmentMaster)
        {
            empDetailsDto.DepartmentId = departmentMaster?.Id ?? 0;
            empDetailsDto.SelectedDepartmentDetail = departmentMaster;
            StateHasChanged();
        }
        /// <summary>
        /// Filters and sorts by Name, following the same blank and non-blank rules as the category
        /// search.
        /// </summary>
        private async Task<IEnumerable<DepartmentMaster>> DepartmentSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return departmentMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return departmentMaster.OrderBy(x => x.Name).ToList();
        }
        /// <summary>
        /// Resets the department to id 0 with the "-SELECT-" placeholder.
        /// </summary>
        private async Task ClearDepartmentChanged()
        {
            empDetailsDto.DepartmentId = 0;
            empDetailsDto.SelectedDepartmentDetail = new DepartmentMaster()
            {
                Id = 0,
                Name = "-SELECT-"
            };
            StateHasChanged();
        }
        #endregion

        #region Designation Autocomplete
        /// <summary>
        /// A null selection maps to DesignationId 0 and a null detail.
        /// </summary>
        private async Task DesignationHasChanged(DesignationMaster designationMaster)
        {
            empDetailsDto.DesignationId = designationMaster?.Id ?? 0;
            empDetailsDto.SelectedDesignationDetail = designationMaster;
            StateHasChanged();
        }
        /// <summary>
        /// Filters and sorts on Name, following the same blank and non-blank rules as the other
        /// searches.
        /// </summary>
        private async Task<IEnumerable<DesignationMaster>> DesignationSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return designationMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return designationMaster.OrderBy(x => x.Name).ToList();
        }
        /// <summary>
        /// Resets the designation to id 0 with the "-SELECT-" placeholder.
        /// </summary>
        private async Task ClearDesignationChanged()
        {
            empDetailsDto.DesignationId = 0;
            empDetailsDto.SelectedDesignationDetail = new DesignationMaster()
            {
                Id = 0,
                Name = "-SELECT-"
            };
            StateHasChanged();
        }
        #endregion

        #region Batch Autocomplete
        /// <summary>
        /// A null selection maps to BatchId 0 and a null detail.
        /// </summary>
        private async Task BatchHasChanged(BatchMaster batchMaster)
        {
            empDetailsDto.BatchId = batchMaster?.Id ?? 0;
            empDetailsDto.SelectedBatchDetail = batchMaster;
            StateHasChanged();
        }
        /// <summary>
        /// Batches match and sort on BatchCode, not Name, because the placeholder and the entries
        /// are identified by code.
        /// </summary>
        private async Task<IEnumerable<BatchMaster>> BatchSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return batchMaster.Where(x => x.BatchCode.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return batchMaster.OrderBy(x => x.BatchCode).ToList();
        }
        /// <summary>
        /// The placeholder sets BatchCode to "-SELECT-" to match the field the search shows.
        /// </summary>
        private async Task ClearBatchChanged()
        {
            empDetailsDto.BatchId = 0;
            empDetailsDto.SelectedBatchDetail = new BatchMaster()
            {
                Id = 0,
                BatchCode = "-SELECT-"
            };
            StateHasChanged();
        }

        #endregion

        /// <summary>
        /// The four loads run one after another, and every selection lookup waits until all of them
        /// finish. An id of 0 or less leaves the DTO's existing Selected… value untouched.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            categoryMaster = await httpContext.GetListItems<CategoryMaster>("api/CategoryMaster/GetListAsync");
            departmentMaster = await httpContext.GetListItems<DepartmentMaster>("api/DepartmentMaster/GetListAsync");
            designationMaster = await httpContext.GetListItems<DesignationMaster>("api/DesignationMaster/GetListAsync");
            batchMaster = await httpContext.GetListItems<BatchMaster>("api/BatchMaster/GetListAsync");


            if (empDetailsDto.CategoryId > 0)
            {
                // If no loaded entry has the stored id, FirstOrDefault returns null, so the detail
                // becomes null while CategoryId keeps its value.
                empDetailsDto.SelectedCategoryDetail = categoryMaster.FirstOrDefault(x => x.Id == empDetailsDto.CategoryId);

            }
            if (empDetailsDto.DepartmentId > 0)
            {
                empDetailsDto.SelectedDepartmentDetail = departmentMaster.FirstOrDefault(x => x.Id == empDetailsDto.DepartmentId);
            }
            if (empDetailsDto.DesignationId > 0)
            {
                empDetailsDto.SelectedDesignationDetail = designationMaster.FirstOrDefault(x => x.Id == empDetailsDto.DesignationId);
            }


            if (empDetailsDto.BatchId > 0)
            {
                // Batch resolution follows the same rule: an id that is missing from the loaded
                // list leaves a null detail.
                empDetailsDto.SelectedBatchDetail = batchMaster.FirstOrDefault(x => x.Id == empDetailsDto.BatchId);
            }
        }
    }
}
