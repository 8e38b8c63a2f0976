/*
 * Renders a payment entry form for a sales return as a hand-built render tree and posts the edited
 * SalesReturnDTO to the server. OnInitializedAsync loads settings and the bank list. The bank list
 * feeds SearchBanks and the cash-bank default. Each render of BuildFieldList also rewrites the
 * model's selected bank to fit the chosen payment mode. Submit needs the MudForm reference
 * captured during rendering: it validates through that form before posting, then forces a reload
 * of the sales return index. The nested FluentValidation classes expose a ValidateValue delegate
 * in the shape MudForm takes for per-property validation.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.SalesReturn
{

    public class AddPayment : ComponentBase
    {
        /// <summary>
        /// SVG markup strings handed to the inputs' AdornmentIcon parameters, not file paths or
        /// icon names.
        /// </summary>
        private const string RupeeIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>";
        private const string CalendarIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        /// <summary>
        /// Replaced wholesale by the server response in OnInitializedAsync, so any value a parent
        /// passes in is overwritten once loading finishes.
        /// </summary>
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        private MudForm form;
        bool open;
        Anchor anchor;
        private string width;
        private string height;
        [Inject]
        HttpClientBase httpContext { get; set; }
        [Inject] NavigationManager NavigationHelper { get; set; }
        [Inject] ISnackbar Snackbar { get; set; }
        private ColumnBoxFluentValidator orderValidator = new();
        private ColumnBoxModelFluentValidator orderDetailsValidator = new();

        [Parameter]
        public SalesReturnDTO model { get; set; } = new SalesReturnDTO();
        /// <summary>
        /// Null until OnInitializedAsync completes; BuildFieldList substitutes an empty list so the
        /// first render before loading still works.
        /// </summary>
        public List<BankDetails> banks { get; set; }
      
        private string Category { get; set; }

        /// <summary>
        /// Builds card &gt; form &gt; (empty header, field content, actions with the submit
        /// button). Sequence numbers only need to be unique and constant within one builder; each
        /// nested RenderFragment lambda gets its own builder, so numbering continues per fragment
        /// rather than globally.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudForm>(3);
                card.AddAttribute(4, "Model", model);
                // MudForm calls this delegate with the bound model and a property name; errors it
                // returns are shown on the matching field.
                card.AddAttribute(5, "Validation", orderValidator.ValidateValue);
                card.AddAttribute(6, "ValidationDelay", 0);
                card.AddAttribute(7, "Style", "font-size:12px;");
                card.AddAttribute(8, "ChildContent", (RenderFragment)(formContent =>
                {
                    formContent.OpenComponent<MudCardHeader>(9);
                    formContent.CloseComponent();
                    formContent.OpenComponent<MudCardContent>(10);
                    formContent.AddAttribute(11, "ChildContent", (RenderFragment)BuildPaymentFields);
                    formContent.CloseComponent();
                    formContent.OpenComponent<MudCardActions>(12);
                    formContent.AddAttribute(13, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudFixedButtonBottom>(14);
                        actions.AddAttribute(15, "Color", Color.Primary);
                        // Creating the callback with this as receiver makes the component
                        // re-render after Submit's task completes.
                        actions.AddAttribute(16, "OnClick", EventCallback.Factory.Create(this, Submit));
                        actions.AddAttribute(17, "Text", "Submit");
                        actions.CloseComponent();
                    }));
                    formContent.CloseComponent();
                }));
                // The reference capture comes after all of the form's attributes, as the render
                // tree builder requires; it fills the form field Submit reads, so Submit only
                // works after the first render.
                card.AddComponentReferenceCapture(18, value => form = (MudForm)value);
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildPaymentFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Spacing", 0);
            builder.AddAttribute(2, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(outer =>
            {
                outer.OpenComponent<MudHidden>(4);
                outer.AddAttribute(5, "T", "long");
                // Two-way binds SalesReturnDetailId so the id travels with the model in the posted
                // DTO.
                outer.AddAttribute(6, "Value", model.SalesReturnDetailId);
                outer.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<long>(this, value => model.SalesReturnDetailId = value));
                outer.CloseComponent();
                outer.OpenComponent<MudStack>(8);
                outer.AddAttribute(9, "ChildContent", (RenderFragment)(inner =>
                {
                    inner.OpenComponent<MudPaper>(10);
                    inner.AddAttribute(11, "Class", "pa-4 gap-2");
                    inner.AddAttribute(12, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<MudStack>(13);
                        paper.AddAttribute(14, "Spacing", 2);
                        paper.AddAttribute(15, "Class", "gap-2");
                        // The field list is a separate method so the nesting here stays shallow;
                        // its numbering starts again at 0 because it writes into its own fragment
                        // builder.
                        paper.AddAttribute(16, "ChildContent", (RenderFragment)BuildFieldList);
                        paper.CloseComponent();
                    }));
                    inner.CloseComponent();
                }));
                outer.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFieldList(RenderTreeBuilder builder)
        {
            AddLabel(builder, 0, "Total Amount ");
            builder.OpenComponent<MudInput<decimal>>(1);
            builder.AddAttribute(2, "Disabled", true);
            builder.AddAttribute(3, "Margin", Margin.Dense);
            builder.AddAttribute(4, "IconSize", Size.Small);
            builder.AddAttribute(5, "Class", "input-box-style");
            builder.AddAttribute(6, "Adornment", Adornment.Start);
            builder.AddAttribute(7, "Placeholder", "Enter amount in ₹");
            builder.AddAttribute(8, "Variant", Variant.Outlined);
            builder.AddAttribute(9, "AdornmentIcon", RupeeIcon);
            // Disabled, so this only shows TotalAmount; the ValueChanged handler keeps the binding
            // pattern consistent.
            builder.AddAttribute(10, "Value", model.TotalAmount);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => model.TotalAmount = value));
            builder.CloseComponent();
            AddSpacer(builder, 12);

            AddLabel(builder, 13, "Amount Paying ");
            builder.OpenComponent<MudNumericField<decimal>>(14);
            builder.AddAttribute(15, "Required", true);
            builder.AddAttribute(16, "Min", 1m);
            // The upper bound follows TotalAmount at render time, e.g. a total of 500 limits the
            // paying amount to 1 through 500.
            builder.AddAttribute(17, "Max", model.TotalAmount);
            builder.AddAttribute(18, "Margin", Margin.Dense);
            builder.AddAttribute(19, "IconSize", Size.Small);
            builder.AddAttribute(20, "Class", "input-box-style");
            builder.AddAttribute(21, "Adornment", Adornment.Start);
            builder.AddAttribute(22, "Placeholder", "Enter amount in ₹");
            builder.AddAttribute(23, "Variant", Variant.Outlined);
            builder.AddAttribute(24, "AdornmentIcon", RupeeIcon);
            builder.AddAttribute(25, "Value", model.AmountPayable);
            builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => model.AmountPayable = value));
            builder.CloseComponent();
            AddSpacer(builder, 27);

            AddLabel(builder, 28, "Payment Date ");
            builder.OpenComponent<MudDatePicker>(29);
            builder.AddAttribute(30, "Margin", Margin.Dense);
            builder.AddAttribute(31, "Required", true);
            builder.AddAttribute(32, "Class", "input-box-style");
            builder.AddAttribute(33, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(34, "Variant", Variant.Outlined);
            builder.AddAttribute(35, "Adornment", Adornment.End);
            builder.AddAttribute(36, "AdornmentIcon", CalendarIcon);
            builder.AddAttribute(37, "Editable", true);
            builder.AddAttribute(38, "DateFormat", "dd-MM-yyyy");
            // PaymentDate is nullable, which is why the callback is typed DateTime?; an uncleared
            // or cleared picker writes null.
            builder.AddAttribute(39, "Date", model.PaymentMethodDTO.PaymentDate);
            builder.AddAttribute(40, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => model.PaymentMethodDTO.PaymentDate = value));
            builder.CloseComponent();
            AddSpacer(builder, 41);

            AddLabel(builder, 42, "Payment Type ");
            builder.OpenComponent<MudSelect<string>>(43);
            builder.AddAttribute(44, "Margin", Margin.Dense);
            builder.AddAttribute(45, "MultiSelection", false);
            builder.AddAttribute(46, "Variant", Variant.Outlined);
            builder.AddAttribute(47, "Adornment", Adornment.End);
            builder.AddAttribute(48, "Value", model.PaymentMethodDTO.PaymentMode);
            builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.PaymentMethodDTO.PaymentMode = value));
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(items =>
            {
                // The first argument is what gets stored in PaymentMode and the second is what the
                // user sees, e.g. picking the entry shown as UPI stores "Bank". Conditions
                // elsewhere compare against the stored value, so only "Cash" matters for the bank
                // logic.
                AddPaymentModeItem(items, 0, "Cash", "Cash");
                AddPaymentModeItem(items, 1, "Bank", "UPI");
                AddPaymentModeItem(items, 2, "Check", "Card");
                AddPaymentModeItem(items, 3, "NetBanking", "Net");
                AddPaymentModeItem(items, 4, "Cheque", "Cheque");
                AddPaymentModeItem(items, 5, "EMI", "EMI");
            }));
            builder.CloseComponent();
            AddSpacer(builder, 51);

            // Runs on every render, so changing the payment mode re-renders and re-applies the
            // bank rules below.
            var bankList = banks ?? new List<BankDetails>();
            // Any mode other than the exact string "Cash", including null, shows the bank picker.
            if (model.PaymentMethodDTO.PaymentMode != "Cash")
            {
                // OrderBy on a bool puts false before true, so banks with IsDefault false come
                // first. With A (IsDefault false) and B (true), FirstOrDefault below picks A.
                var nonCashBanks = bankList.Where(x => x.BankName != "Cash").OrderBy(x => x.IsDefault).ToList();
                // Only replaces the selection when the current bank is not among the non-cash
                // banks, so a user's pick survives re-renders; with no non-cash banks the
                // selection is left as is.
                if (nonCashBanks.Any() && !nonCashBanks.Any(x => x.Id == model.PaymentMethodDTO.BankDetails.Id))
                {
                    model.PaymentMethodDTO.BankDetails = nonCashBanks.FirstOrDefault();
                }

                AddLabel(builder, 52, "Select Bank ");
                builder.OpenComponent<MudAutocomplete<BankDetails>>(53);
                // A null MaxItems lifts MudAutocomplete's result cap so every matching bank is
                // listed.
                builder.AddAttribute(54, "MaxItems", (int?)null);
                builder.AddAttribute(55, "Required", true);
                builder.AddAttribute(56, "Margin", Margin.Dense);
                builder.AddAttribute(57, "Dense", true);
                builder.AddAttribute(58, "Class", "input-box-style");
                builder.AddAttribute(59, "Variant", Variant.Outlined);
                builder.AddAttribute(60, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<BankDetails>>>(SearchBanks));
                // Banks are displayed and matched by account number, not bank name.
                builder.AddAttribute(61, "ToStringFunc", new Func<BankDetails, string>(user => user.AccountNo));
                builder.AddAttribute(62, "CoerceText", false);
                builder.AddAttribute(63, "Value", model.PaymentMethodDTO.BankDetails);
                builder.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<BankDetails>(this, value => model.PaymentMethodDTO.BankDetails = value));
                builder.CloseComponent();
                AddSpacer(builder, 65);
            }
            else
            {
                // In cash mode the selection is forced to the bank entry named "Cash", or null if
                // the list has none.
                model.PaymentMethodDTO.BankDetails = bankList.FirstOrDefault(x => x.BankName == "Cash");
            }
            AddSpacer(builder, 66);

            AddLabel(builder, 67, "Notes");
            builder.OpenComponent<MudTextField<string>>(68);
            builder.AddAttribute(69, "Margin", Margin.Dense);
            builder.AddAttribute(70, "Lines", 3);
            builder.AddAttribute(71, "Class", "input-box-style");
            builder.AddAttribute(72, "Variant", Variant.Outlined);
            builder.AddAttribute(73, "Adornment", Adornment.Start);
            builder.AddAttribute(74, "Value", model.PaymentNotes);
            builder.AddAttribute(75, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.PaymentNotes = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives the label its own sequence scope starting at 0, so callers pass one
        /// sequence number per label without colliding with their own numbering.
        /// </summary>
        private static void AddLabel(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Class", "input-box-style2");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void AddSpacer(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<MudSpacer>(sequence);
            builder.CloseComponent();
        }

        /// <summary>
        /// Same region pattern as AddLabel, letting six items share inner sequences 0–3 while
        /// differing only by the outer sequence.
        /// </summary>
        private static void AddPaymentModeItem(RenderTreeBuilder builder, int sequence, string value, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSelectItem<string>>(0);
            builder.AddAttribute(1, "Value", value);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Validate runs every field's checks, including the form-level Validation delegate, before
        /// IsValid is read.
        /// </summary>
        private async Task Submit()
        {
            await form.Validate();

            if (form.IsValid)
            {

               
                // The server's response is held in result but does not affect what happens next.
                var result = await httpContext.PostItem<SalesReturnDTO>(model, "api/SalesReturn/AddPaymentAsync");

                // forceLoad true makes the browser fully reload the index page rather than doing
                // client-side routing.
                NavigationHelper.NavigateTo("/sales/salesreturn/index", true);
                Snackbar.Add("Submited!", MudBlazor.Severity.Info);
                StateHasChanged();
            }

        }
        /// <summary>
        /// Opens a drawer at the given anchor; only Anchor.End sets a 400px by 100% size, and other
        /// anchors keep whatever width and height were last set.
        /// </summary>
        void OpenDrawer(Anchor anchor)
        {
            open = true;
            this.anchor = anchor;

            if (anchor == Anchor.End)
            {
                width = "400px";
                height = "100%";
            }
        }
        bool _sortNameByLength;
      
        #region Bank popup
        /// <summary>
        /// True while the settings and bank requests are in flight, false once both have returned.
        /// </summary>
        bool isVisible = false;
        /// <summary>
        /// The two requests run one after the other. SortedBanks then holds the non-"Cash" banks
        /// ordered by account number, and SelectedItemBank holds the bank named "Cash".
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
            if (banks != null)
            {
                SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
            }
            SelectedItemBank = banks.FirstOrDefault(x=>x.BankName== "Cash");
            isVisible = false;
            StateHasChanged();
        }
        IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        BankDetails SelectedItemBank { get; set; }
        /// <summary>
        /// With typed text, returns non-cash banks whose account number contains it, ignoring case,
        /// e.g. "45a" matches "0045A12". With empty text, returns all non-cash banks unless the
        /// mode is "Cash", in which case it filters by the name "Cash". The token is not observed.
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return SortedBanks
                .Where(x => x.BankName != "Cash" && x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
                
            }
            if (model.PaymentMethodDTO.PaymentMode != "Cash")
            {
                return SortedBanks
             .Where(x => x.BankName != "Cash");
            }
            else
            return SortedBanks
                .Where(x => x.BankName == "Cash");

        }

        #endregion

        /// <summary>
        /// Validates a MaterialDto: MaterialName must have 1 to 25 characters and Rate must not be
        /// empty. Each entry of OrderDetails goes through ColumnBoxModelFluentValidator, so item
        /// errors are reported with the parent.
        /// </summary>
        public class ColumnBoxFluentValidator : AbstractValidator<MaterialDto>
        {
            public ColumnBoxFluentValidator()
            {
                RuleFor(x => x.MaterialName).NotEmpty().Length(1, 25);
                RuleFor(x => x.Rate).NotEmpty();
                RuleForEach(x => x.OrderDetails).SetValidator(new ColumnBoxModelFluentValidator());
            }

            private async Task<bool> IsUniqueAsync(string email)
            {
                await Task.Delay(2000);
                return email.ToLower() != "test@test.com";
            }

            /// <summary>
            /// Casts the object MudForm passes to MaterialDto and validates only the named property
            /// through IncludeProperties. It returns no messages when that property passes,
            /// otherwise each failure's message.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
            {
                var result = await ValidateAsync(ValidationContext<MaterialDto>.CreateWithOptions((MaterialDto)model, x => x.IncludeProperties(propertyName)));
                if (result.IsValid)
                    return Array.Empty<string>();
                return result.Errors.Select(e => e.ErrorMessage);
            };
        }

        /// <summary>
        /// Description needs 1 to 100 characters and Qty must be non-empty and strictly between 0
        /// and 999.
        /// </summary>
        public class ColumnBoxModelFluentValidator : AbstractValidator<ColumnBoxDetailsModel>
        {
            public ColumnBoxModelFluentValidator()
            {
                RuleFor(x => x.Description).NotEmpty().Length(1, 100);
                RuleFor(x => x.Qty).NotEmpty().GreaterThan(0).LessThan(999);
            }

            /// <summary>
            /// Same adapter as the outer validator's, for single ColumnBoxDetailsModel items, so it
            /// can be bound to a per-row form.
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
