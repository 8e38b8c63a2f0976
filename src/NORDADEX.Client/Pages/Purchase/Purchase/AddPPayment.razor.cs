/*
 * Renders and submits a payment form for a purchase, built by hand with RenderTreeBuilder calls
 * instead of Razor markup. BuildRenderTree wraps the form in a card, BuildPaymentLayout nests the
 * containers, and BuildPaymentFields emits the inputs, each bound two-way to the injected model or
 * its PaymentMethodDTO. OnInitializedAsync loads settings and the bank list before the bank fields
 * are useful, and BuildPaymentFields reads that list to pick or search banks. Submit depends on
 * the form reference captured during rendering: it validates, posts the model, then forces a full
 * page reload to the purchase index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Severity = MudBlazor.Severity;

namespace NORDADEX.Client.Pages.Purchase.Purchase
{
    public class AddPPayment : ComponentBase
    {
        /// <summary>
        /// SVG markup passed as the AdornmentIcon of both amount inputs.
        /// </summary>
        private const string RupeeIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        [Inject]
        ISnackbar Snackbar { get; set; }

        /// <summary>
        /// Any value a parent passes in is replaced by the one fetched in OnInitializedAsync.
        /// </summary>
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Supplies the field-level Validation delegate that the MudForm calls for each input.
        /// </summary>
        private ColumnBoxFluentValidator orderValidator = new ColumnBoxFluentValidator();
        private ColumnBoxModelFluentValidator orderDetailsValidator = new ColumnBoxModelFluentValidator();

        /// <summary>
        /// Shared state for the whole component: every input reads from this object and writes back
        /// to it, and Submit posts it as is.
        /// </summary>
        [Parameter]
        public PurhcaseDTO model { get; set; } = new PurhcaseDTO();
        string Category { get; set; }

        /// <summary>
        /// Sequence numbers in these builder calls are fixed constants so that Blazor's diff can
        /// match frames between renders; a changed or reused number within one builder makes the
        /// renderer treat content as new and rebuild it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudForm>(3);
                card.AddAttribute(4, "Model", model);
                // MudForm passes each field's model and property name to this delegate, which
                // casts the model to the validator's own type.
                card.AddAttribute(5, "Validation", orderValidator.ValidateValue);
                // A delay of zero runs validation at once on every value change.
                card.AddAttribute(6, "ValidationDelay", 0);
                card.AddAttribute(7, "Style", "font-size:12px;");
                card.AddAttribute(8, "ChildContent", (RenderFragment)(formContent =>
                {
                    formContent.OpenComponent<MudCardHeader>(9);
                    formContent.CloseComponent();
                    formContent.OpenComponent<MudCardContent>(11);
                    // The card content is produced by a separate method so the nested markup stays
                    // readable; BuildPaymentLayout in turn hands the field list to
                    // BuildPaymentFields.
                    formContent.AddAttribute(12, "ChildContent", (RenderFragment)BuildPaymentLayout);
                    formContent.CloseComponent();
                    formContent.OpenComponent<MudCardActions>(170);
                    formContent.AddAttribute(171, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudFixedButtonBottom>(172);
                        actions.AddAttribute(173, "Color", Color.Primary);
                        // Binding with this as receiver makes Blazor re-render the component after
                        // Submit completes.
                        actions.AddAttribute(174, "OnClick", EventCallback.Factory.Create(this, Submit));
                        actions.AddAttribute(175, "Text", "Submit");
                        actions.CloseComponent();
                    }));
                    formContent.CloseComponent();
                }));
                // The captured MudForm instance is stored in form after render, and Submit needs
                // it to run validation; before the first render form is null.
                card.AddComponentReferenceCapture(176, value => form = (MudForm)value);
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the outer stack, a bound PurchaseDetailId value and a paper panel whose content
        /// comes from BuildPaymentFields.
        /// </summary>
        private void BuildPaymentLayout(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(13);
            builder.AddAttribute(14, "Spacing", 0);
            builder.AddAttribute(15, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(outerStack =>
            {
                // Carries PurchaseDetailId with a two-way binding and shows no input of its own.
                outerStack.OpenComponent<MudHidden>(17);
                outerStack.AddAttribute(18, "T", "long");
                outerStack.AddAttribute(19, "Value", model.PurchaseDetailId);
                outerStack.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<long>(this, value => model.PurchaseDetailId = value));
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
                        paper.AddAttribute(30, "ChildContent", (RenderFragment)BuildPaymentFields);
                        paper.CloseComponent();
                    }));
                    innerStack.CloseComponent();
                }));
                outerStack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits each label and input in display order; it also sets
        /// model.PaymentMethodDTO.BankDetails during rendering, so the chosen bank follows the
        /// payment mode on every render.
        /// </summary>
        private void BuildPaymentFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(31);
            builder.AddAttribute(32, "Class", "input-box-style2");
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, "Total Amount ")));
            builder.CloseComponent();

            // Disabled, so TotalAmount is shown but cannot be typed into here.
            builder.OpenComponent<MudInput<decimal>>(36);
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

            builder.OpenComponent<MudText>(50);
            builder.AddAttribute(51, "Class", "input-box-style2");
            builder.AddAttribute(52, "ChildContent", (RenderFragment)(text => text.AddContent(53, "Amount Paying ")));
            builder.CloseComponent();

            // Min 1 and Max TotalAmount bound what can be entered: with a TotalAmount of 500 the
            // field accepts 1 to 500.
            builder.OpenComponent<MudNumericField<decimal>>(55);
            builder.AddAttribute(56, "Required", true);
            builder.AddAttribute(57, "Min", 1m);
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

            builder.OpenComponent<MudText>(71);
            builder.AddAttribute(72, "Class", "input-box-style2");
            builder.AddAttribute(73, "ChildContent", (RenderFragment)(text => text.AddContent(74, "Payment Date ")));
            builder.CloseComponent();

            builder.OpenComponent<MudDatePicker>(76);
            builder.AddAttribute(77, "Margin", Margin.Dense);
            builder.AddAttribute(78, "Required", true);
            builder.AddAttribute(79, "Class", "input-box-style");
            builder.AddAttribute(80, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(81, "Variant", Variant.Outlined);
            builder.AddAttribute(82, "Adornment", Adornment.End);
            builder.AddAttribute(83, "AdornmentIcon", CalendarIcon);
            builder.AddAttribute(84, "Editable", true);
            // With DateFormat dd-MM-yyyy and Editable on, typed text is parsed day first, so 05-03
            // means the fifth day of the third month.
            builder.AddAttribute(85, "DateFormat", "dd-MM-yyyy");
            builder.AddAttribute(86, "Date", model.PaymentMethodDTO.PaymentDate);
            builder.AddAttribute(87, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => model.PaymentMethodDTO.PaymentDate = value));
            builder.CloseComponent();
            builder.OpenComponent<MudSpacer>(89);
            builder.CloseComponent();

            builder.OpenComponent<MudText>(91);
            builder.AddAttribute(92, "Class", "input-box-style2");
            builder.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, "Payment Type ")));
            builder.CloseComponent();

            // Each option stores its Value string in PaymentMode while showing its own label, so
            // choosing UPI stores "Bank" and choosing Card stores "Check".
            builder.OpenComponent<MudSelect<string>>(96);
            builder.AddAttribute(97, "Margin", Margin.Dense);
            builder.AddAttribute(98, "MultiSelection", false);
            builder.AddAttribute(99, "Variant", Variant.Outlined);
            builder.AddAttribute(100, "Adornment", Adornment.End);
            builder.AddAttribute(101, "Value", model.PaymentMethodDTO.PaymentMode);
            builder.AddAttribute(102, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.PaymentMethodDTO.PaymentMode = value));
            builder.AddAttribute(103, "ChildContent", (RenderFragment)(options =>
            {
                options.OpenComponent<MudSelectItem<string>>(104);
                options.AddAttribute(105, "Value", "Cash");
                options.AddAttribute(106, "ChildContent", (RenderFragment)(item => item.AddContent(107, "Cash")));
                options.CloseComponent();
                options.OpenComponent<MudSelectItem<string>>(109);
                options.AddAttribute(110, "Value", "Bank");
                options.AddAttribute(111, "ChildContent", (RenderFragment)(item => item.AddContent(112, "UPI")));
                options.CloseComponent();
                options.OpenComponent<MudSelectItem<string>>(114);
                options.AddAttribute(115, "Value", "Check");
                options.AddAttribute(116, "ChildContent", (RenderFragment)(item => item.AddContent(117, "Card")));
                options.CloseComponent();
                options.OpenComponent<MudSelectItem<string>>(119);
                options.AddAttribute(120, "Value", "NetBanking");
                options.AddAttribute(121, "ChildContent", (RenderFragment)(item => item.AddContent(122, "Net")));
                options.CloseComponent();
                options.OpenComponent<MudSelectItem<string>>(124);
                options.AddAttribute(125, "Value", "Cheque");
                options.AddAttribute(126, "ChildContent", (RenderFragment)(item => item.AddContent(127, "Cheque")));
                options.CloseComponent();
                options.OpenComponent<MudSelectItem<string>>(129);
                options.AddAttribute(130, "Value", "EMI");
                options.AddAttribute(131, "ChildContent", (RenderFragment)(item => item.AddContent(132, "EMI")));
                options.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<MudSpacer>(134);
            builder.CloseComponent();

            // The bank picker appears for every mode except Cash; for Cash the bank is set
            // silently in the else branch.
            if (model.PaymentMethodDTO.PaymentMode != "Cash")
            {
                // Excludes the bank named Cash, and OrderByDescending on the bool IsDefault puts
                // true before false, so the default bank comes first.
                var nonCashBanks = (banks ?? new List<BankDetails>()).Where(x => x.BankName != "Cash").OrderByDescending(x => x.IsDefault).ToList();
                // Reassigns only when there are candidate banks and the current bank is absent
                // from them, for example when switching from Cash with the Cash bank still
                // selected; a valid earlier choice is kept.
                if (nonCashBanks.Any() && !nonCashBanks.Any(x => x.Id == model.PaymentMethodDTO.BankDetails?.Id))
                {
                    model.PaymentMethodDTO.BankDetails = nonCashBanks.FirstOrDefault();
                }
                builder.OpenComponent<MudText>(135);
                builder.AddAttribute(136, "Class", "input-box-style2");
                builder.AddAttribute(137, "ChildContent", (RenderFragment)(text => text.AddContent(138, "Select Bank ")));
                builder.CloseComponent();

                // Autocomplete over bank records; items come from SearchBanks and each is
                // displayed by its AccountNo.
                builder.OpenComponent<MudAutocomplete<BankDetails>>(140);
                builder.AddAttribute(141, "MaxItems", (int?)null);
                builder.AddAttribute(142, "Required", true);
                builder.AddAttribute(143, "Margin", Margin.Dense);
                builder.AddAttribute(144, "Dense", true);
                builder.AddAttribute(145, "Class", "input-box-style");
                builder.AddAttribute(146, "Variant", Variant.Outlined);
                builder.AddAttribute(147, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<BankDetails>>>(SearchBanks));
                builder.AddAttribute(148, "ToStringFunc", new Func<BankDetails, string>(user => user.AccountNo));
                // With CoerceText false, the typed text is not replaced by the selected item's
                // AccountNo.
                builder.AddAttribute(149, "CoerceText", false);
                builder.AddAttribute(150, "Value", model.PaymentMethodDTO.BankDetails);
                builder.AddAttribute(151, "ValueChanged", EventCallback.Factory.Create<BankDetails>(this, value => model.PaymentMethodDTO.BankDetails = value));
                builder.CloseComponent();
                builder.OpenComponent<MudSpacer>(153);
                builder.CloseComponent();
            }
            else
            {
                // Picks the bank named Cash, or null when banks is null or has no such entry.
                model.PaymentMethodDTO.BankDetails = banks?.FirstOrDefault(x => x.BankName == "Cash");
            }
            builder.OpenComponent<MudSpacer>(154);
            builder.CloseComponent();

            builder.OpenComponent<MudText>(156);
            builder.AddAttribute(157, "Class", "input-box-style2");
            builder.AddAttribute(158, "ChildContent", (RenderFragment)(text => text.AddContent(159, "Notes")));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(161);
            builder.AddAttribute(162, "Margin", Margin.Dense);
            builder.AddAttribute(163, "Lines", 3);
            builder.AddAttribute(164, "Class", "input-box-style");
            builder.AddAttribute(165, "Variant", Variant.Outlined);
            builder.AddAttribute(166, "Adornment", Adornment.Start);
            builder.AddAttribute(167, "Value", model.PaymentNotes);
            builder.AddAttribute(168, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.PaymentNotes = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// FluentValidation rules for MaterialDto, with nested rules for each item in OrderDetails.
        /// </summary>
        public class ColumnBoxFluentValidator : AbstractValidator<MaterialDto>
        {
            public ColumnBoxFluentValidator()
            {
                // MaterialName must be non-empty and 1 to 25 characters; a 26-character name
                // fails.
                RuleFor(x => x.MaterialName).NotEmpty().Length(1, 25);
              
                // NotEmpty rejects the type's default value, so a zero Rate fails as well as a
                // missing one.
                RuleFor(x => x.Rate).NotEmpty();
                // Applies the detail rules to each element; with an empty OrderDetails list no
                // detail rule runs.
                RuleForEach(x => x.OrderDetails).SetValidator(new ColumnBoxModelFluentValidator());
            }

            private async Task<bool> IsUniqueAsync(string email)
            {
                await Task.Delay(2000);

                return email.ToLower() != "test@test.com";
            }

            /// <summary>
            /// Adapts the validator to MudForm's delegate shape: it validates a single property and
            /// returns its error messages.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
            {
                // IncludeProperties limits the run to the rules for propertyName, so editing one
                // field does not report errors from the others.
                var result = await ValidateAsync(
                    ValidationContext<MaterialDto>.CreateWithOptions(
                        (MaterialDto)model, x => x.IncludeProperties(propertyName)));

                // An empty array tells MudForm the field is valid.
                if (result.IsValid)
                    return Array.Empty<string>();

                return result.Errors.Select(e => e.ErrorMessage);
            };

        }
        /// <summary>
        /// Rules for a single detail row, used directly and through RuleForEach in the validator
        /// above.
        /// </summary>
        public class ColumnBoxModelFluentValidator : AbstractValidator<ColumnBoxDetailsModel>
        {
            public ColumnBoxModelFluentValidator()
            {
                RuleFor(x => x.Description).NotEmpty().Length(1, 100);
                // Qty must be greater than 0 and less than 999, so 999 itself fails.
                RuleFor(x => x.Qty).NotEmpty().GreaterThan(0).LessThan(999);

            }

            /// <summary>
            /// Same single-property adapter as above, for detail rows.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
            {
                var result = await ValidateAsync(
                    ValidationContext<ColumnBoxDetailsModel>.CreateWithOptions(
                        (ColumnBoxDetailsModel)model, x => x.IncludeProperties(propertyName)));

                if (result.IsValid)
                    return Array.Empty<string>();

                return result.Errors.Select(e => e.ErrorMessage);
            };
        }
        private MudForm form;
        /// <summary>
        /// Runs only when the whole form validates; on failure nothing is sent and the form shows
        /// the field errors.
        /// </summary>
        private async Task Submit()
        {
            // Validate refreshes IsValid, so it has to be awaited before IsValid is read.
            await form.Validate();
            if (form.IsValid)
            {
                // Posts the whole model, including PaymentMethodDTO with the bank chosen during
                // rendering.
                await httpContext.PostItem(model,"api/Purchase/AddPaymentAsync");

                // forceLoad true makes the browser load the index page fresh instead of routing
                // inside the app.
                NavigationHelper.NavigateTo("/purchase/purchase/index", true);
                Snackbar.Add("Submited!", Severity.Info);
                StateHasChanged();
            }
        }
        /// <summary>
        /// Drawer state set by OpenDrawer.
        /// </summary>
        private bool open = false;
        private Anchor anchor;
        private string width;
        private string height;
        /// <summary>
        /// Opens the drawer at the given anchor; only Anchor.End sets a size, 400px wide and full
        /// height, and other anchors keep whatever width and height were set before.
        /// </summary>
        private void OpenDrawer(Anchor anchor)
        {
            open = true;
            this.anchor = anchor;
            if (anchor == Anchor.End)
            {
                width = "400px";
                height = "100%";
            }
        }
        bool isVisible;

        /// <summary>
        /// Bank list loaded once in OnInitializedAsync; it stays null until that call returns and
        /// when the request yields null.
        /// </summary>
        public List<BankDetails> banks { get; set; }
        private bool _sortNameByLength;
        /// <summary>
        /// Loads settings and banks in order, then derives the sorted search list and the Cash
        /// bank; isVisible is true only while the requests are pending.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
            // The derived list is built only when banks arrived, so SortedBanks stays null
            // otherwise.
            if (banks != null)
            {
                // Holds non-Cash banks ordered by AccountNo; this sequence feeds SearchBanks.
                SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
            }
            // Null when banks is null or has no bank named Cash.
            SelectedItemBank = banks?.FirstOrDefault(x => x.BankName == "Cash");
            isVisible = false;
            // Forces a render now that banks are loaded, so BuildPaymentFields can pick a bank
            // from them.
            StateHasChanged();
        }
        /// <summary>
        /// A lazy LINQ query over banks rather than a stored copy, so each search re-runs the
        /// filter and sort.
        /// </summary>
        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        private BankDetails SelectedItemBank { get; set; }
        /// <summary>
        /// Feeds the bank autocomplete: empty input lists banks according to the payment mode, and
        /// other input filters by account number.
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Because SortedBanks holds no bank named Cash, the Cash branch yields no items.
                if(model.PaymentMethodDTO.PaymentMode != "Cash")
                    return  SortedBanks.Where(x => x.BankName != "Cash");
                else
                    return SortedBanks.Where(x => x.BankName == "Cash");
            }
            // Case-insensitive substring match on AccountNo, so typing "ab12" matches "XAB1234".
            return SortedBanks.Where(x => x.BankName != "Cash" && x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// Client used for every API call here: settings and bank loads and the payment post.
        /// </summary>
        [Inject]
        private HttpClientBase httpContext { get; set; }
        [Inject]
        private NavigationManager NavigationHelper { get; set; }

    }
}
