/*
 * Renders a MudBlazor dialog that edits a loan payment record and hands it back to the caller. On
 * initialization it fetches the employee and level lists from the API. When the incoming record
 * already holds a LevelId or EmpDetailId above zero, it resolves those ids into the objects shown
 * by the two autocompletes. Each input writes its value straight into the loanPaymentDto parameter
 * through its ValueChanged callback. Submitting a form that passes data-annotation validation
 * closes the dialog with an Ok result carrying that instance, while Cancel closes it with a
 * cancelled result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;
using Microsoft.AspNetCore.Authorization;

namespace NORDADEX.Client.Pages.Transactions.LoanPayment
{
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {              
        [Inject]
        HttpClientBase httpContext { get; set; }

        [Inject]
        private HttpClientBase httpClient { get; set; }

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        [Parameter]
        public LoanPaymentDto loanPaymentDto { get; set; } = new();

        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new();

        MudTimePicker TimePicket { get; set; } = new MudTimePicker();


        /// <summary>
        /// Both lookup lists start empty, so the autocomplete searches return no items instead of
        /// failing until OnInitializedAsync replaces them with the API results.
        /// </summary>
        List<LevelMaster> levelMaster = new List<LevelMaster>();
        List<EmpDetails> empDetails = new List<EmpDetails>();

        bool success;
        bool accountTypeDisable;

        private bool ReadOnly { get; set; }

        /// <summary>
        /// Builds the markup by hand: a MudDialog whose content is an EditForm bound to
        /// loanPaymentDto, holding a data-annotations validator and a grid with one item for the
        /// fields and one for the buttons. The integer in each Open/AddAttribute call is the
        /// sequence number Blazor uses to diff renders. It must stay fixed for its position in the
        /// code, so a newly inserted call needs an unused number rather than a shift of the
        /// existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<EditForm>(2);
                dialogBuilder.AddAttribute(3, "Model", loanPaymentDto);
                // EditForm runs the validator first and calls OnValidSubmit only when every data
                // annotation on loanPaymentDto passes.
                dialogBuilder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // EditForm supplies its EditContext to this child fragment, but the fields below
                // bind to loanPaymentDto directly and do not read it.
                dialogBuilder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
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
                            // BuildFields is passed as a method group converted to a
                            // RenderFragment, so the fields are rebuilt each time this stack
                            // renders.
                            itemBuilder.AddAttribute(18, "ChildContent", (RenderFragment)BuildFields);
                            itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();

                        // Numbering resumes at 120, above the 19 to 118 range used inside
                        // BuildFields, and BuildButtons continues from 126.
                        gridBuilder.OpenComponent<MudItem>(120);
                        gridBuilder.AddAttribute(121, "xs", 12);
                        gridBuilder.AddAttribute(122, "sm", 12);
                        gridBuilder.AddAttribute(123, "md", 12);
                        gridBuilder.AddAttribute(124, "Class", "d-flex justify-center mb-2");
                        gridBuilder.AddAttribute(125, "ChildContent", (RenderFragment)BuildButtons);
                        gridBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(19);
            builder.AddAttribute(20, "T", "long");
            // Carries the record's Id through the form, so an existing record keeps its key when
            // the dialog returns it.
            builder.AddAttribute(21, "Value", loanPaymentDto.Id);
            builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<long>(this, value => loanPaymentDto.Id = value));
            builder.CloseComponent();

            builder.OpenComponent<MudAutocomplete<LevelMaster>>(24);
            builder.AddAttribute(25, "MaxItems", (int?)null);
            builder.AddAttribute(26, "Variant", Variant.Outlined);
            builder.AddAttribute(27, "Adornment", Adornment.End);
            builder.AddAttribute(28, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(29, "Margin", Margin.Dense);
            builder.AddAttribute(30, "Label", "SelectLevel(s)");
            // The autocomplete shows the selected object, while the numeric LevelId sent with the
            // record is kept in step by LevelHasChanged and ClearLevelChanged.
            builder.AddAttribute(31, "Value", loanPaymentDto.SelectedLevelDetail);
            builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<LevelMaster>(this, LevelHasChanged));
            builder.AddAttribute(33, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<LevelMaster>>>(LevelSearch));
            // Shows the level's Name, an empty string when Name is null, and null when no level is
            // selected.
            builder.AddAttribute(34, "ToStringFunc", new Func<LevelMaster, string>(e => e == null ? null : (e.Name ?? "")));
            builder.AddAttribute(35, "Strict", false);
            builder.AddAttribute(36, "Clearable", true);
            // Clearing stores a placeholder level rather than null; see ClearLevelChanged.
            builder.AddAttribute(37, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearLevelChanged));
            builder.CloseComponent();

            builder.OpenComponent<MudAutocomplete<EmpDetails>>(39);
            builder.AddAttribute(40, "MaxItems", (int?)null);
            builder.AddAttribute(41, "Variant", Variant.Outlined);
            builder.AddAttribute(42, "Adornment", Adornment.End);
            builder.AddAttribute(43, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(44, "Margin", Margin.Dense);
            builder.AddAttribute(45, "Label", "Select Employee(ies)");
            // Works like the level box: the selected object is shown, and EmployeeHasChanged and
            // ClearEmployeeChanged keep EmpDetailId in step.
            builder.AddAttribute(46, "Value", loanPaymentDto.SelectedEmployeeDetail);
            builder.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<EmpDetails>(this, EmployeeHasChanged));
            builder.AddAttribute(48, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<EmpDetails>>>(EmployeeSearch));
            builder.AddAttribute(49, "ToStringFunc", new Func<EmpDetails, string>(e => e == null ? null : (e.EmployeeName ?? "")));
            builder.AddAttribute(50, "Strict", false);
            builder.AddAttribute(51, "Clearable", true);
            builder.AddAttribute(52, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearEmployeeChanged));
            builder.CloseComponent();

            builder.OpenComponent<MudDatePicker>(54);
            builder.AddAttribute(55, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(56, "Margin", Margin.Dense);
            builder.AddAttribute(57, "Variant", Variant.Outlined);
            builder.AddAttribute(58, "Adornment", Adornment.End);
            builder.AddAttribute(59, "AdornmentIcon", "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>");
            builder.AddAttribute(60, "Label", "LoanStartDate");
            builder.AddAttribute(61, "Editable", true);
            builder.AddAttribute(62, "DateFormat", "dd/MM/yyyy");
            // The picker shows LoanPaymentDate, but edits come back only as text through
            // TextChanged, which LoanStartDateChanged parses.
            builder.AddAttribute(63, "Date", loanPaymentDto.LoanPaymentDate);
            builder.AddAttribute(64, "TextChanged", EventCallback.Factory.Create<string>(this, LoanStartDateChanged));
            builder.AddAttribute(65, "Color", Color.Warning);
            builder.AddAttribute(66, "ReadOnly", ReadOnly);
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<long?>>(68);
            builder.AddAttribute(69, "Margin", Margin.Dense);
            builder.AddAttribute(70, "Label", "LoanNo");
            builder.AddAttribute(71, "Variant", Variant.Outlined);
            builder.AddAttribute(72, "Value", loanPaymentDto.LoanNo);
            builder.AddAttribute(73, "ValueChanged", EventCallback.Factory.Create<long?>(this, value => loanPaymentDto.LoanNo = value));
            builder.CloseComponent();

            builder.OpenComponent<MudSelect<string>>(75);
            builder.AddAttribute(76, "Margin", Margin.Dense);
            builder.AddAttribute(77, "Label", "Type");
            builder.AddAttribute(78, "MultiSelection", false);
            builder.AddAttribute(79, "Variant", Variant.Outlined);
            builder.AddAttribute(80, "Adornment", Adornment.End);
            builder.AddAttribute(81, "Validation", new Func<string>(() => loanPaymentDto.PaymentType));
            builder.AddAttribute(82, "Value", loanPaymentDto.PaymentType);
            builder.AddAttribute(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => loanPaymentDto.PaymentType = value));
            builder.AddAttribute(84, "ChildContent", (RenderFragment)(selectBuilder =>
            {
                // AddSelectItem consumes two sequence numbers per item, so the starting values
                // step by three. The last item uses 103 and 104, which leaves 106 free for the
                // amount field.
                AddSelectItem(selectBuilder, 85, "Bank Transfer");
                AddSelectItem(selectBuilder, 88, "Cash");
                AddSelectItem(selectBuilder, 91, "Card");
                AddSelectItem(selectBuilder, 94, "Cheque");
                AddSelectItem(selectBuilder, 97, "EMI");
                AddSelectItem(selectBuilder, 100, "NetBanking");
                AddSelectItem(selectBuilder, 103, "Upi");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<decimal?>>(106);
            builder.AddAttribute(107, "Margin", Margin.Dense);
            builder.AddAttribute(108, "Label", "LoanDueAmount");
            builder.AddAttribute(109, "Variant", Variant.Outlined);
            builder.AddAttribute(110, "Value", loanPaymentDto.PaymentAmount);
            builder.AddAttribute(111, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => loanPaymentDto.PaymentAmount = value));
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(113);
            builder.AddAttribute(114, "Label", "Active");
            builder.AddAttribute(115, "Color", Color.Success);
            builder.AddAttribute(116, "UnCheckedColor", Color.Error);
            builder.AddAttribute(117, "Value", loanPaymentDto.IsActive);
            builder.AddAttribute(118, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => loanPaymentDto.IsActive = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one string option to a MudSelect, using sequence for the component and sequence + 1
        /// for its Value attribute. Callers must therefore leave at least two numbers per item.
        /// </summary>
        private static void AddSelectItem(RenderTreeBuilder builder, int sequence, string value)
        {
            builder.OpenComponent<MudSelectItem<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Value", value);
            builder.CloseComponent();
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(126);
            builder.AddAttribute(127, "Size", Size.Small);
            builder.AddAttribute(128, "Variant", Variant.Filled);
            builder.AddAttribute(129, "Color", Color.Secondary);
            builder.AddAttribute(130, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(131, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(132, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(134);
            builder.AddAttribute(135, "Size", Size.Small);
            builder.AddAttribute(136, "Variant", Variant.Filled);
            builder.AddAttribute(137, "Color", Color.Primary);
            // A submit-type button has no OnClick; it submits the EditForm, which validates and
            // then calls OnValidSubmit.
            builder.AddAttribute(138, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(139, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(140, "Ok")));
            builder.CloseComponent();
        }

        private void Cancel()
        {
            // Closes the dialog as cancelled, so loanPaymentDto is not returned as a result. Edits
            // already typed have still been written into the parameter object.
            MudDialog.Cancel();
        }     

        private void OnValidSubmit(EditContext context)
        {
            success = true;
            StateHasChanged();
            // Returns the instance held in the loanPaymentDto parameter, the same object the
            // inputs have been writing into.
            MudDialog.Close(DialogResult.Ok(loanPaymentDto));
        }

        public void LoanStartDateChanged(string value)
        {
            // The typed text is accepted only if it matches one of the Constants.DateFormats
            // patterns exactly, under the invariant culture. Partial or invalid text leaves
            // LoanPaymentDate as it was, so keystrokes that do not yet form a date are ignored.
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date))
            {
                loanPaymentDto.LoanPaymentDate = date;
            }
        }

        async Task LevelHasChanged(LevelMaster levelMaster)
        {
            // A null selection maps to LevelId 0, the same value ClearLevelChanged uses for
            // "nothing selected".
            loanPaymentDto.LevelId = levelMaster?.Id ?? 0;
            loanPaymentDto.SelectedLevelDetail = levelMaster;
            StateHasChanged();
        }

        /// <summary>
        /// Searches only the list loaded at initialization, with no server call per keystroke; the
        /// cancellation token is not used.
        /// </summary>
        async Task<IEnumerable<LevelMaster>> LevelSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Typed text matches any level whose Name contains it, ignoring case; for example,
                // "ab" matches both "Lab" and "ABC". The matches keep the order of the loaded
                // list, and only the unfiltered list below is sorted.
                return levelMaster.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            // Blank or whitespace input returns every level sorted by Name, so opening the
            // dropdown lists them all.
            return levelMaster.OrderBy(x => x.Name).ToList();
        }

        async Task ClearLevelChanged()
        {
            loanPaymentDto.LevelId = 0;
            // Unlike a null selection in LevelHasChanged, clearing stores a placeholder with Id 0.
            // The box then reads "-SELECT-" instead of going empty, and LevelId is set to 0 to
            // match.
            loanPaymentDto.SelectedLevelDetail = new() { Id = 0, Name = "-SELECT-" };
            StateHasChanged();
        }

        async Task EmployeeHasChanged(EmpDetails empDetails)
        {
            // A null selection maps to EmpDetailId 0, the same value ClearEmployeeChanged uses.
            loanPaymentDto.EmpDetailId = empDetails?.Id ?? 0;
            loanPaymentDto.SelectedEmployeeDetail = empDetails;
            StateHasChanged();
        }

        async Task<IEnumerable<EmpDetails>> EmployeeSearch(string value, CancellationToken token)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Same rule as LevelSearch, matched against EmployeeName: filtered results keep
                // the loaded order, and a blank search returns all employees sorted by name.
                return empDetails.Where(x => x.EmployeeName.Contains(value, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return empDetails.OrderBy(x => x.EmployeeName).ToList();
        }

        async Task ClearEmployeeChanged()
        {
            loanPaymentDto.EmpDetailId = 0;
            // Stores a "-SELECT-" placeholder with Id 0 instead of null, so the box shows that
            // text after clearing.
            loanPaymentDto.SelectedEmployeeDetail = new() { Id = 0, EmployeeName = "-SELECT-" };
            StateHasChanged();
        }

        protected override async Task OnInitializedAsync()
        {
            // The two lists are fetched one after the other, and both must finish before the id
            // lookups below, which search them.
            empDetails = await httpContext.GetListItems<EmpDetails>("api/EmpDetails/GetListAsync");
            levelMaster = await httpContext.GetListItems<LevelMaster>("api/LevelMaster/GetListAsync");

            // Only ids above zero are looked up, so a new record with LevelId 0 keeps whatever
            // SelectedLevelDetail it came with. FirstOrDefault leaves the selection null when no
            // loaded level has that id.
            if (loanPaymentDto.LevelId > 0)
            {
                loanPaymentDto.SelectedLevelDetail = levelMaster.FirstOrDefault(x => x.Id == loanPaymentDto.LevelId);
            }

            if (loanPaymentDto.EmpDetailId > 0)
            {
                // Resolves the stored employee id into the object the employee autocomplete
                // displays. The selection is left null if no loaded employee matches.
                loanPaymentDto.SelectedEmployeeDetail = empDetails.FirstOrDefault(x => x.Id == loanPaymentDto.EmpDetailId);
            }
        }
    }    
}
