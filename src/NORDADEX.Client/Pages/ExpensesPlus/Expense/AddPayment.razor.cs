/*
 * Renders a payment form for an expense as a hand-built Blazor render tree, with every field bound
 * to the ExpenseDetailDTO parameter. The fields are a read-only total, an amount capped at that
 * total, a payment date, a payment mode select, a bank account picker shown only for non-cash
 * modes, and notes. On initialization it fetches settings and the full bank account list, and
 * derives from it the non-cash accounts sorted by account number that feed the autocomplete
 * search. Rendering itself rewrites the model's BankDetails to suit the chosen mode, so the bank
 * on the model follows the select without a separate change handler. Submit validates the captured
 * MudForm, posts the model and reloads the expenses page.
 */
using FluentValidation;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using MudBlazor;

using Newtonsoft.Json.Linq;

using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.ExpensesPlus.Expense
{
    public class AddPayment : ComponentBase
    {
        /// <summary>
        /// SVG markup passed as the start adornment of both amount inputs; MudBlazor accepts icons
        /// as inner SVG strings like this.
        /// </summary>
        private const string RupeeIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        /// <summary>
        /// Its ValidateValue delegate is handed to the MudForm as the Validation callback, so each
        /// field value is checked one property at a time through this validator.
        /// </summary>
        private ColumnBoxFluentValidator orderValidator = new ColumnBoxFluentValidator();
        /// <summary>
        /// Assigned by the component reference capture while rendering; Submit calls Validate on
        /// it, so it stays null until the first render has run.
        /// </summary>
        private MudForm form;
        /// <summary>
        /// Set to true while OnInitializedAsync loads data and back to false once loading is done.
        /// </summary>
        bool isVisible = false;

        [Parameter]
        public ExpenseDetailDTO model { get; set; } = new ExpenseDetailDTO();
        [Inject] private ISnackbar Snackbar { get; set; }

        /// <summary>
        /// Builds a MudCard holding one MudForm. The integer given with each frame is a fixed
        /// sequence number that Blazor uses to match frames between renders, so each call site must
        /// keep its own constant, and new frames need numbers not already used in the same builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudForm>(3);
                card.AddAttribute(4, "Model", model);
                // MudForm calls this with the model and a property name for each field; the
                // validator checks only that property and returns its error messages.
                card.AddAttribute(5, "Validation", orderValidator.ValidateValue);
                card.AddAttribute(6, "ValidationDelay", 0);
                card.AddAttribute(7, "Style", "font-size:12px;");
                card.AddAttribute(8, "ChildContent", (RenderFragment)RenderFormContent);
                // Stores the rendered MudForm instance in form so that Submit can call Validate
                // and then read IsValid.
                card.AddComponentReferenceCapture(177, value => form = (MudForm)value);
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCardHeader>(9);
            builder.CloseComponent();

            builder.OpenComponent<MudCardContent>(11);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudStack>(13);
                content.AddAttribute(14, "Spacing", 0);
                content.AddAttribute(15, "Class", "flex gap-1 flex-col mb-4");
                content.AddAttribute(16, "ChildContent", (RenderFragment)(outerStack =>
                {
                    outerStack.OpenComponent<MudHidden>(17);
                    outerStack.AddAttribute(18, "T", "long");
                    outerStack.AddAttribute(19, "Value", model.ExpenseDetailId);
                    // Keeps the expense detail id bound to the model without showing an input for
                    // it.
                    outerStack.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<long>(this, value => model.ExpenseDetailId = value));
                    outerStack.CloseComponent();

                    outerStack.OpenComponent<MudStack>(22);
                    outerStack.AddAttribute(23, "ChildContent", (RenderFragment)(innerStack =>
                    {
                        innerStack.OpenComponent<MudPaper>(24);
                        innerStack.AddAttribute(25, "Class", "pa-4 gap-2");
                        innerStack.AddAttribute(26, "ChildContent", (RenderFragment)(paper =>
                        {
                            paper.OpenComponent<MudStack>(27);
                            paper.AddAttribute(28, "Spacing", 2);
                            paper.AddAttribute(29, "Class", "gap-2");
                            paper.AddAttribute(30, "ChildContent", (RenderFragment)RenderPaymentFields);
                            paper.CloseComponent();
                        }));
                        innerStack.CloseComponent();
                    }));
                    outerStack.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudCardActions>(171);
            builder.AddAttribute(172, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudFixedButtonBottom>(173);
                actions.AddAttribute(174, "Color", Color.Primary);
                actions.AddAttribute(175, "OnClick", EventCallback.Factory.Create(this, Submit));
                actions.AddAttribute(176, "Text", "Submit");
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits the fields in order. Each label reserves a block of sequence numbers starting at
        /// the value given, because RenderLabel uses that number and the next three; for example,
        /// the first label at 31 covers 31 to 34, and the total input starts at 36.
        /// </summary>
        private void RenderPaymentFields(RenderTreeBuilder builder)
        {
            RenderLabel(builder, 31, "Total Expense Amount ");
            builder.OpenComponent<MudInput<decimal>>(36);
            // The total is shown read-only; it also acts as the upper bound of the amount field
            // below.
            builder.AddAttribute(37, "Disabled", true);
            builder.AddAttribute(38, "Margin", Margin.Dense);
            builder.AddAttribute(39, "IconSize", Size.Small);
            builder.AddAttribute(40, "Class", "input-box-style");
            builder.AddAttribute(41, "Adornment", Adornment.Start);
            builder.AddAttribute(42, "Placeholder", "Enter amount in ₹");
            builder.AddAttribute(43, "Variant", Variant.Outlined);
            builder.AddAttribute(44, "AdornmentIcon", RupeeIcon);
            builder.AddAttribute(45, "Value", model.TotalAmount);
            builder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => model.TotalAmount = value));
            builder.CloseComponent();
            builder.OpenComponent<MudSpacer>(48);
            builder.CloseComponent();

            RenderLabel(builder, 50, "Amount Paying ");
            builder.OpenComponent<MudNumericField<decimal>>(55);
            builder.AddAttribute(56, "Required", true);
            builder.AddAttribute(57, "Min", 1m);
            // Max follows the current total, so a TotalAmount of 500 lets the field accept values
            // from 1 to 500.
            builder.AddAttribute(58, "Max", model.TotalAmount);
            builder.AddAttribute(59, "Margin", Margin.Dense);
            builder.AddAttribute(60, "IconSize", Size.Small);
            builder.AddAttribute(61, "Class", "input-box-style");
            builder.AddAttribute(62, "Adornment", Adornment.Start);
            builder.AddAttribute(63, "Placeholder", "Enter amount in ₹");
            builder.AddAttribute(64, "Variant", Variant.Outlined);
            builder.AddAttribute(65, "AdornmentIcon", RupeeIcon);
            builder.AddAttribute(66, "Value", model.AmountPayable);
            builder.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => model.AmountPayable = value));
            builder.CloseComponent();
            builder.OpenComponent<MudSpacer>(69);
            builder.CloseComponent();

            RenderLabel(builder, 71, "Amount Paying ");
            builder.OpenComponent<MudDatePicker>(76);
            builder.AddAttribute(77, "Margin", Margin.Dense);
            builder.AddAttribute(78, "Required", true);
            builder.AddAttribute(79, "Class", "input-box-style");
            builder.AddAttribute(80, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(81, "Variant", Variant.Outlined);
            builder.AddAttribute(82, "Adornment", Adornment.End);
            builder.AddAttribute(83, "AdornmentIcon", CalendarIcon);
            builder.AddAttribute(84, "Label", "Payment Date");
            builder.AddAttribute(85, "Editable", true);
            builder.AddAttribute(86, "DateFormat", "dd-MM-yyyy");
            // The picker edits PaymentMethodDTO.PaymentDate directly; with Editable true, typed
            // text is read as day, month and four-digit year separated by dashes.
            builder.AddAttribute(87, "Date", model.PaymentMethodDTO.PaymentDate);
            builder.AddAttribute(88, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => model.PaymentMethodDTO.PaymentDate = value));
            builder.CloseComponent();
            builder.OpenComponent<MudSpacer>(90);
            builder.CloseComponent();

            RenderLabel(builder, 92, "Payment Type ");
            builder.OpenComponent<MudSelect<string>>(97);
            builder.AddAttribute(98, "Margin", Margin.Dense);
            builder.AddAttribute(99, "MultiSelection", false);
            builder.AddAttribute(100, "Variant", Variant.Outlined);
            builder.AddAttribute(101, "Adornment", Adornment.End);
            builder.AddAttribute(102, "Value", model.PaymentMethodDTO.PaymentMode);
            builder.AddAttribute(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.PaymentMethodDTO.PaymentMode = value));
            // The first argument is the stored value and the second is the shown text, so choosing
            // UPI stores Bank, Card stores Check and Net stores NetBanking; the mode check below
            // compares against the stored value Cash.
            builder.AddAttribute(104, "ChildContent", (RenderFragment)(items =>
            {
                RenderSelectItem(items, 105, "Cash", "Cash");
                RenderSelectItem(items, 110, "Bank", "UPI");
                RenderSelectItem(items, 115, "Check", "Card");
                RenderSelectItem(items, 120, "NetBanking", "Net");
                RenderSelectItem(items, 125, "Cheque", "Cheque");
                RenderSelectItem(items, 130, "EMI", "EMI");
            }));
            builder.CloseComponent();
            builder.OpenComponent<MudSpacer>(135);
            builder.CloseComponent();

            // Runs on every render, so changing the mode re-evaluates which bank the model holds;
            // a null mode, as before any choice is made, also takes this branch.
            if (model.PaymentMethodDTO.PaymentMode != "Cash")
            {
                // Non-cash accounts with the IsDefault ones first, since ordering a bool
                // descending puts true before false.
                var accounts = banks.Where(x => x.BankName != "Cash").OrderByDescending(x => x.IsDefault).ToList();
                // The model's bank is replaced only when it is not one of the non-cash accounts,
                // for example the Cash entry left by the cash branch. In that case the first
                // account, a default one if there is any, is chosen; an empty list leaves the bank
                // unchanged.
                if (accounts.Any() && !accounts.Any(x => x.Id == model.PaymentMethodDTO.BankDetails.Id))
                {
                    model.PaymentMethodDTO.BankDetails = accounts.FirstOrDefault();
                }

                RenderLabel(builder, 136, "Select Bank ");
                builder.OpenComponent<MudAutocomplete<BankDetails>>(141);
                // A null MaxItems lets the autocomplete list every match instead of a fixed count.
                builder.AddAttribute(142, "MaxItems", (int?)null);
                builder.AddAttribute(143, "Required", true);
                builder.AddAttribute(144, "Margin", Margin.Dense);
                builder.AddAttribute(145, "Dense", true);
                builder.AddAttribute(146, "Class", "input-box-style");
                builder.AddAttribute(147, "Variant", Variant.Outlined);
                builder.AddAttribute(148, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<BankDetails>>>(SearchBanks));
                // Accounts are shown, and matched by SearchBanks, by their account number.
                builder.AddAttribute(149, "ToStringFunc", new Func<BankDetails, string>(user => user.AccountNo));
                builder.AddAttribute(150, "CoerceText", false);
                builder.AddAttribute(151, "Value", model.PaymentMethodDTO.BankDetails);
                builder.AddAttribute(152, "ValueChanged", EventCallback.Factory.Create<BankDetails>(this, value => model.PaymentMethodDTO.BankDetails = value));
                builder.CloseComponent();
                builder.OpenComponent<MudSpacer>(154);
                builder.CloseComponent();
            }
            else
            {
                // In cash mode the model's bank becomes the account named Cash, or null when the
                // list has none.
                model.PaymentMethodDTO.BankDetails = banks.FirstOrDefault(x => x.BankName == "Cash");
            }

            builder.OpenComponent<MudSpacer>(155);
            builder.CloseComponent();

            RenderLabel(builder, 157, "Notes");
            builder.OpenComponent<MudTextField<string>>(162);
            builder.AddAttribute(163, "Margin", Margin.Dense);
            builder.AddAttribute(164, "Lines", 3);
            builder.AddAttribute(165, "Class", "input-box-style");
            builder.AddAttribute(166, "Variant", Variant.Outlined);
            builder.AddAttribute(167, "Adornment", Adornment.Start);
            builder.AddAttribute(168, "Value", model.Notes);
            builder.AddAttribute(169, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Notes = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a MudText label that uses sequence, sequence + 1 and sequence + 2 for its
        /// frames, and sequence + 3 for the text inside its child fragment.
        /// </summary>
        private static void RenderLabel(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenComponent<MudText>(sequence);
            builder.AddAttribute(sequence + 1, "Class", "input-box-style2");
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(label => label.AddContent(sequence + 3, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses the same numbering scheme as RenderLabel, with four sequence numbers from the given
        /// one, which is why the select items are spaced five apart.
        /// </summary>
        private static void RenderSelectItem(RenderTreeBuilder builder, int sequence, string value, string text)
        {
            builder.OpenComponent<MudSelectItem<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Value", value);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(item => item.AddContent(sequence + 3, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Validates every field through the form, and posts the model only when it is valid. After
        /// that, forceLoad true makes the browser load /expenses afresh instead of routing within
        /// the app.
        /// </summary>
        async Task Submit()
        {
            await form.Validate();
            if (form.IsValid)
            {
                await httpContext.PostItem<ExpenseDetailDTO>(model, "api/ExpenseTransaction/AddPaymentAsync");
                NavigationHelper.NavigateTo("/expenses", true);
                Snackbar.Add("Submited!", MudBlazor.Severity.Info);
                StateHasChanged();
            }

        }

        /// <summary>
        /// Holds every account from the API, including the Cash entry; the render code filters it
        /// by payment mode.
        /// </summary>
        public List<BankDetails>? banks { get; set; } = new();
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;

            // Replaces any settings passed in as a parameter with the ones from the API.
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
            if (banks != null)
            {
                // Non-cash accounts ordered by account number. This is a deferred LINQ query over
                // banks, so it is evaluated again on each search.
                SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
            }

            // The Cash account, or null when banks is null or has no Cash entry.
            SelectedItemBank = banks?.FirstOrDefault(x => x.BankName == "Cash");



            isVisible = false;

            StateHasChanged();

        }
        private IOrderedEnumerable<BankDetails> SortedBanks;
        private BankDetails SelectedItemBank;
        /// <summary>
        /// Search callback for the bank autocomplete. Empty text returns a list filtered by the
        /// current mode; otherwise it returns non-cash accounts whose number contains the text,
        /// ignoring case, in SortedBanks order. For example, typing 45 matches both 0045 and 4512.
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            // if text is null or empty, show complete list
            if (string.IsNullOrEmpty(value))
            {
                if (model.PaymentMethodDTO.PaymentMode != "Cash")
                {
                    return SortedBanks.Where(x => x.BankName != "Cash");
                }
                else
                {
                    return SortedBanks.Where(x => x.BankName == "Cash");
                }

            }
            return SortedBanks.Where(x => x.BankName != "Cash" && x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }



        [Inject]
        private HttpClientBase httpContext { get; set; }



        public class ColumnBoxFluentValidator : AbstractValidator<MaterialDto>
        {
            public ColumnBoxFluentValidator()
            {
                // MaterialName must be 1 to 25 characters and Rate must not be empty or default;
                // each OrderDetails entry is checked by the nested validator.
                RuleFor(x => x.MaterialName).NotEmpty().Length(1, 25);
                RuleFor(x => x.Rate).NotEmpty();
                RuleForEach(x => x.OrderDetails).SetValidator(new ColumnBoxModelFluentValidator());
            }

            /// <summary>
            /// Adapts the validator to MudForm's per-field callback: the object is cast to
            /// MaterialDto, validation is limited to the named property, and an empty array means
            /// no errors.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
            {
                var result = await ValidateAsync(ValidationContext<MaterialDto>.CreateWithOptions((MaterialDto)model, x => x.IncludeProperties(propertyName)));
                if (result.IsValid)
                    return Array.Empty<string>();

                return result.Errors.Select(e => e.ErrorMessage);
            };
        }
        public class ColumnBoxModelFluentValidator : AbstractValidator<ColumnBoxDetailsModel>
        {
            public ColumnBoxModelFluentValidator()
            {
                RuleFor(x => x.Description).NotEmpty().Length(1, 100);
                // Qty must be strictly between 0 and 999, so whole numbers from 1 to 998 pass.
                RuleFor(x => x.Qty).GreaterThan(0).LessThan(999);
            }
            /// <summary>
            /// The same per-property adapter as the outer validator, applied to a single detail
            /// row.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
            {
                var result = await ValidateAsync(ValidationContext<ColumnBoxDetailsModel>.CreateWithOptions((ColumnBoxDetailsModel)model, x => x.IncludeProperties(propertyName)));
                if (result.IsValid)
                    return Array.Empty<string>();

                return result.Errors.Select(e => e.ErrorMessage);
            };
        }
    }

}
