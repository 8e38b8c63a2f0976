/*
 * Renders a dialog form for entering one voucher against a customer and hands the filled-in
 * VoucherDTO back to whoever opened the dialog. BuildRenderTree builds the dialog, form, grid and
 * overlay, and BuildFields and BuildButtons fill the grid. The AddSelect, AddTextField and
 * AddValidationMessage helpers emit the repeated controls. Every control writes straight into the
 * shared VoucherDTO as the user types. On each render, BuildFields reads DrCr and Type again to
 * decide which later fields appear, so choosing a voucher kind reshapes the form. A valid submit
 * closes the dialog with the DTO as its result; Cancel closes it with no data.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;

using Microsoft.AspNetCore.Authorization;

namespace NORDADEX.Client.Pages.Transactions.CreditNote
{
    /// <summary>
    /// Only authorized users can render the page; the check comes from the routing and
    /// authorization setup, not from code in this class.
    /// </summary>
    [Authorize]
    public class AddOrUpdate : ComponentBase
    {
        /// <summary>
        /// The four constants below are inline SVG markup, passed to MudBlazor as adornment icons.
        /// </summary>
        private const string DateIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";
        private const string CardIcon = "<path d=\"M0 0h24v24H0zm0 0h24v24H0zm0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 0H4v2h16V0zM4 24h16v-2H4v2zM20 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-8 2.75c1.24 0 2.25 1.01 2.25 2.25s-1.01 2.25-2.25 2.25S9.75 10.24 9.75 9 10.76 6.75 12 6.75zM17 17H7v-1.5c0-1.67 3.33-2.5 5-2.5s5 .83 5 2.5V17z\"/>";
        private const string AmountIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 8h2v8H5zm7 0H9c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4zm7-6h-3c-.55 0-1 .45-1 1v6c0 .55.45 1 1 1h3c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 6h-1v-4h1v4z\"/><path d=\"M4 6h16v12H4z\" fill=\"none\"/><path d=\"M2 4v16h20V4H2zm2 14V6h16v12H4z\"/>";
        private const string VoucherIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,12c0-5.52-4.48-10-10-10S2,6.48,2,12c0,5.52,4.48,10,10,10S22,17.52,22,12z M12,13l-4,0v-2l4,0V8l4,4l-4,4V13z\"/></g>";

        [Inject] private HttpClientBase httpContext { get; set; }
        /// <summary>
        /// Cascaded by the MudBlazor dialog service. Cancel and OnValidSubmit call it, so the
        /// component must be opened as a dialog.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Kept as text and turned into a number in OnInitializedAsync.
        /// </summary>
        [Parameter] public string CustomerId { get; set; }

       
        bool success;
       
        string button = "Save";
       
        /// <summary>
        /// A caller may pass an existing instance. Every ValueChanged callback below writes into
        /// this same object at once, before any submit, so it holds the edits even if the dialog is
        /// later cancelled.
        /// </summary>
        [Parameter]
        public VoucherDTO VoucherDTO { get; set; } = new VoucherDTO();
        private List<BreadcrumbItem> _breadcrumbItems = new List<BreadcrumbItem>()
        {
            new BreadcrumbItem("Home", href: "#", icon: Icons.Material.Filled.Home),
            new BreadcrumbItem("Voucher", href: "#", icon: VoucherIcon),
        };

        /// <summary>
        /// The tree is hand-written rather than Razor markup. Each nested RenderFragment numbers
        /// its sequences separately, so numbers such as 2 or 25 only have to be unique within their
        /// own lambda.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<EditForm>(2);
                dialog.AddAttribute(3, "Model", VoucherDTO);
                dialog.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // The EditContext argument is not read here. EditForm cascades it, and that lets
                // the DataAnnotationsValidator and the ValidationMessage components find the form
                // and VoucherDTO's annotations.
                dialog.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(6);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(7);
                    form.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(9);
                        grid.AddAttribute(10, "xs", 12);
                        grid.AddAttribute(11, "sm", 12);
                        grid.AddAttribute(12, "md", 12);
                        // Passing the method group means BuildFields runs again on each render, so
                        // the conditional branches always reflect the current DTO values.
                        grid.AddAttribute(13, "ChildContent", (RenderFragment)BuildFields);
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(14);
                        grid.AddAttribute(15, "xs", 12);
                        grid.AddAttribute(16, "sm", 12);
                        grid.AddAttribute(17, "md", 12);
                        grid.AddAttribute(18, "Class", "d-flex justify-center mb-2");
                        grid.AddAttribute(19, "ChildContent", (RenderFragment)BuildButtons);
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<MudOverlay>(20);
                    // Bound to isVisible, which OnValidSubmit sets, so the spinner covers the form
                    // once a valid submit begins.
                    form.AddAttribute(21, "Visible", isVisible);
                    form.AddAttribute(22, "DarkBackground", true);
                    form.AddAttribute(23, "Absolute", true);
                    form.AddAttribute(24, "ChildContent", (RenderFragment)(overlay =>
                    {
                        overlay.OpenComponent<MudProgressCircular>(25);
                        overlay.AddAttribute(26, "Color", Color.Secondary);
                        overlay.AddAttribute(27, "Indeterminate", true);
                        overlay.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The order of the branches matters. DrCr is checked first, and that branch may overwrite
        /// Type. The Type check then runs on that possibly forced value and may in turn overwrite
        /// Code.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(0);
            builder.AddAttribute(1, "T", "long");
            builder.AddAttribute(2, "Value", VoucherDTO.Id);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<long>(this, value => VoucherDTO.Id = value));
            builder.CloseComponent();

            builder.OpenComponent<MudDatePicker>(4);
            builder.AddAttribute(5, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(6, "Margin", Margin.Dense);
            builder.AddAttribute(7, "Variant", Variant.Outlined);
            builder.AddAttribute(8, "Adornment", Adornment.End);
            builder.AddAttribute(9, "AdornmentIcon", DateIcon);
            builder.AddAttribute(10, "Label", "Voucher Date");
            builder.AddAttribute(11, "Editable", true);
            builder.AddAttribute(12, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(13, "Date", (DateTime?)VoucherDTO.VoucherDate);
            // Only TextChanged is wired, not DateChanged, so the DTO gets a new date only when the
            // text parses in DateChanged.
            builder.AddAttribute(14, "TextChanged", EventCallback.Factory.Create<string>(this, DateChanged));
            builder.CloseComponent();

            AddSelect(builder, 15, "Type of Vouchers", false, () => VoucherDTO.DrCr, VoucherDTO.DrCr, value => VoucherDTO.DrCr = value,
                ("Dr", "Debit/Payment"),
                ("Cr", "Credit/Receipt"));

            // Only the exact string "Dr" opens the three debit choices. Any other DrCr value,
            // including null before a choice is made, falls to the credit branch.
            if (VoucherDTO.DrCr == "Dr")
            {
                AddSelect(builder, 16, "Select Voucher", false, () => VoucherDTO.Type, VoucherDTO.Type, value => VoucherDTO.Type = value,
                    ("CAV", "Advance (Db)"),
                    ("CDC", "Discount (Db)"),
                    ("OTH", "Others (Db)"));
            }
            else
            {
                // This assignment runs during rendering. For example, a user who picks "CAV" and
                // then switches DrCr to "Cr" gets Type reset to "OTH" on the next render, and the
                // payment-mode field then turns into a free text box.
                VoucherDTO.Type = "OTH";
                // The sequence is 17, not 16. The two "Select Voucher" dropdowns are therefore
                // different frames, and switching DrCr replaces the component instead of reusing
                // it with a different list of items.
                AddSelect(builder, 17, "Select Voucher", false, () => VoucherDTO.Type, VoucherDTO.Type, value => VoucherDTO.Type = value,
                    ("OTH", "Others (Cr)"));
            }
            AddValidationMessage(builder, 18, () => VoucherDTO.Type);

            if (VoucherDTO.Type == "CAV")
            {
                AddSelect(builder, 19, "Payment Mode", false, () => VoucherDTO.Code, VoucherDTO.Code, value => VoucherDTO.Code = value,
                    ("Cash", "Cash"),
                    ("Bank", "Bank"),
                    ("Check", "Check"),
                    ("UPI", "UPI"),
                    ("GPay", "Gpay"),
                    ("PhonePe", "PhonePe"));
            }
            else if (VoucherDTO.Type == "CDC")
            {
                // Code is overwritten on every render while Type is "CDC", which is why the select
                // just below is read-only and has one item.
                VoucherDTO.Code = "Discount";
                AddSelect(builder, 20, "Discount", true, () => VoucherDTO.Code, VoucherDTO.Code, value => VoucherDTO.Code = value,
                    ("Discount", "Discount"));
            }
            else
            {
                // Covers "OTH" and any Type value not handled above, so Code is typed freely here.
                AddTextField(builder, 21, "Payment Mode", null, VoucherDTO.Code, value => VoucherDTO.Code = value);
                AddValidationMessage(builder, 22, () => VoucherDTO.Code);
            }

            builder.OpenComponent<MudNumericField<decimal>>(23);
            builder.AddAttribute(24, "Margin", Margin.Dense);
            builder.AddAttribute(25, "Label", "Payment Amount");
            builder.AddAttribute(26, "Variant", Variant.Outlined);
            builder.AddAttribute(27, "Adornment", Adornment.End);
            builder.AddAttribute(28, "AdornmentIcon", AmountIcon);
            builder.AddAttribute(29, "Value", VoucherDTO.Amount);
            builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => VoucherDTO.Amount = value));
            builder.CloseComponent();
            // The lambda gives ValidationMessage the property to watch, so it shows the messages
            // the DataAnnotationsValidator records for Amount.
            AddValidationMessage(builder, 31, () => VoucherDTO.Amount);

            // Passing 3 turns the text field into a three-line box; AddTextField omits the Lines
            // attribute when this is null.
            AddTextField(builder, 32, "Narration", 3, VoucherDTO.Narration, value => VoucherDTO.Narration = value);
            AddValidationMessage(builder, 33, () => VoucherDTO.Narration);
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Size", Size.Small);
            builder.AddAttribute(2, "Variant", Variant.Filled);
            builder.AddAttribute(3, "Color", Color.Secondary);
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(7);
            builder.AddAttribute(8, "Size", Size.Small);
            builder.AddAttribute(9, "Variant", Variant.Filled);
            builder.AddAttribute(10, "Color", Color.Primary);
            // Submit type makes the EditForm run validation; OnValidSubmit runs only when the
            // validation passes.
            builder.AddAttribute(11, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, "Ok")));
            builder.CloseComponent();
        }

        /// <summary>
        /// validation is a delegate that reads the current property. It goes to MudSelect's
        /// Validation parameter unchanged, separate from the ValidationMessage that callers add
        /// after it.
        /// </summary>
        private void AddSelect(RenderTreeBuilder builder, int sequence, string label, bool readOnly, Func<string> validation, string value, Action<string> setValue, params (string Value, string Text)[] items)
        {
            // Wrapping the component in a region lets each call restart its inner sequences at 0
            // without clashing with the caller's numbers. The outer sequence tells the calls apart
            // from each other.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudSelect<string>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            if (readOnly)
            {
                // The attribute is left out entirely when readOnly is false, so the MudSelect
                // default applies.
                builder.AddAttribute(3, "ReadOnly", true);
            }
            builder.AddAttribute(4, "MultiSelection", false);
            builder.AddAttribute(5, "Variant", Variant.Outlined);
            builder.AddAttribute(6, "Adornment", Adornment.End);
            builder.AddAttribute(7, "AdornmentIcon", CardIcon);
            builder.AddAttribute(8, "Validation", validation);
            builder.AddAttribute(9, "Value", value);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(options =>
            {
                foreach (var item in items)
                {
                    // Every option shares sequence 12 and has no key, so on a change the options
                    // are matched by position.
                    options.OpenComponent<MudSelectItem<string>>(12);
                    options.AddAttribute(13, "Value", item.Value);
                    options.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, item.Text)));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Follows the same region pattern as AddSelect. Lines is added only when it is given, so
        /// single-line fields keep the component default.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, int? lines, string value, Action<string> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "Variant", Variant.Outlined);
            builder.AddAttribute(4, "Adornment", Adornment.End);
            builder.AddAttribute(5, "AdornmentIcon", CardIcon);
            if (lines.HasValue)
            {
                builder.AddAttribute(6, "Lines", lines.Value);
            }
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Static because it reads no instance state. The generic T comes from the expression, for
        /// example decimal for Amount and string for Code.
        /// </summary>
        private static void AddValidationMessage<T>(RenderTreeBuilder builder, int sequence, Expression<Func<T>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<T>>(0);
            builder.AddAttribute(1, "For", field);
            builder.AddAttribute(2, "style", "color:red");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        public void DateChanged(string value)
        {
            // Parsing uses the invariant culture and the formats listed in Constants.DateFormats.
            // When the text matches none of them, TryParseExact returns false and VoucherDate
            // keeps its previous value, so partial typing never clears the date.
            var issubDate = DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime validresultDate);
            if (issubDate)
            {
                this.VoucherDTO.VoucherDate = validresultDate;

            }

        }
        bool isVisible;
        /// <summary>
        /// Closes the dialog with a cancelled result. Edits already written into VoucherDTO stay in
        /// that object.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// No request is sent here. The DTO is returned as the dialog's result, and the caller
        /// decides what to do with it.
        /// </summary>
        void OnValidSubmit(EditContext context)
        {
            isVisible = true;
            success = true;
            // Re-renders first so the overlay is shown before Close removes the dialog.
            StateHasChanged();
            MudDialog.Close(DialogResult.Ok(VoucherDTO));

        }
        bool isReadOnly;
        /// <summary>
        /// Both isVisible assignments run before any await, so this step never shows the overlay.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isVisible = true;

            // Convert.ToInt64 returns 0 for a null CustomerId and throws FormatException for text
            // that is not a number. For example, "42" sets CustomerId on the DTO to 42.
            VoucherDTO.CustomerId = Convert.ToInt64(CustomerId);
            isVisible = false;
            StateHasChanged();
        }

    }
}
