/*
 * Builds, in code, the edit form for one expense record, shows that record's payment history and
 * unpaid balance, and saves changes back to the server. OnInitializedAsync fills the form: it
 * loads settings, categories, customers, vendors and banks, sorts them for the autocomplete search
 * functions, and picks the payments to show. The render methods nest inside each other from
 * BuildRenderTree down, and every input writes straight into the shared model through its
 * ValueChanged callback. Submit uses the MudForm reference captured during rendering to validate
 * the form before it PUTs the model and navigates away.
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
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using Severity = MudBlazor.Severity;

namespace NORDADEX.Client.Pages.ExpensesPlus.Expense
{
    public class Edit : ComponentBase
    {
        /// <summary>
        /// SVG markup handed to the amount field's AdornmentIcon attribute; it is emitted as-is
        /// inside the icon element.
        /// </summary>
        private const string AmountIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M13.66,7C13.1,5.82,11.9,5,10.5,5L6,5V3h12v2l-3.26,0c0.48,0.58,0.84,1.26,1.05,2L18,7v2l-2.02,0c-0.25,2.8-2.61,5-5.48,5 H9.77l6.73,7h-2.77L7,14v-2h3.5c1.76,0,3.22-1.3,3.46-3L6,9V7L13.66,7z\"/></g></g>";
        private const string DateIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M20,4H4C2.9,4,2,4.9,2,6v12c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V6C22,4.9,21.1,4,20,4z M8,11H4V6h4V11z M14,11h-4V6h4V11z M20,11h-4V6h4V11z M8,18H4v-5h4V18z M14,18h-4v-5h4V18z M20,18h-4v-5h4V18z\"/></g>";

        /// <summary>
        /// HTTP wrapper used for every server call here: GetItem, GetListItems and PutItem against
        /// relative api paths.
        /// </summary>
        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Inject] private ISnackbar Snackbar { get; set; }

        /// <summary>
        /// Edited record shared by all render methods and Submit; input callbacks mutate it in
        /// place, so what Submit sends is whatever the fields last wrote.
        /// </summary>
        [Parameter] public ExpenseDetailDTO model { get; set; } = new ExpenseDetailDTO();
        /// <summary>
        /// Controls which optional dropdowns appear. OnInitializedAsync replaces any value the
        /// parent passes with the one fetched from the server.
        /// </summary>
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();

        /// <summary>
        /// Payments shown in the history table; it stays an empty list unless the model carries
        /// payments at initialization.
        /// </summary>
        IEnumerable<PaymentInOutDTO> Elements = new List<PaymentInOutDTO>();

        /// <summary>
        /// Set by the component reference capture in RenderForm, so it is null until the form has
        /// rendered once; Submit depends on it.
        /// </summary>
        MudForm form { get; set; }
        Edit.ColumnBoxFluentValidator orderValidator = new Edit.ColumnBoxFluentValidator();
        Edit.ColumnBoxModelFluentValidator orderDetailsValidator = new Edit.ColumnBoxModelFluentValidator();

        private string Category { get; set; }

        public List<ExpenseCategory> expenseCategories { get; set; }
        public List<CustomerDetail> customers { get; set; }
        public List<Vendor> vendors { get; set; }
        public List<BankDetails> banks { get; set; }

        /// <summary>
        /// Root of the render tree: a flat, zero-elevation card whose body is produced by
        /// RenderForm. The integers passed to each builder call are sequence numbers that Blazor's
        /// diffing uses, so each must stay constant for its place in the source.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderForm);
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudForm>(0);
            builder.AddAttribute(1, "Model", model);
            // The form calls this delegate with the model and a property name for each field it
            // validates.
            builder.AddAttribute(2, "Validation", orderValidator.ValidateValue);
            // A delay of zero means validation runs as soon as a value changes, with no debounce.
            builder.AddAttribute(3, "ValidationDelay", 0);
            builder.AddAttribute(4, "Style", "font-size:12px;");
            // Form body has two children: the content card with all fields and tables, and the
            // actions area holding the Submit button.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(formContent =>
            {
                formContent.OpenComponent<MudCardContent>(0);
                formContent.AddAttribute(1, "ChildContent", (RenderFragment)RenderCardContent);
                formContent.CloseComponent();
                formContent.OpenComponent<MudCardActions>(2);
                formContent.AddAttribute(3, "ChildContent", (RenderFragment)RenderCardActions);
                formContent.CloseComponent();
            }));
            // Stores the rendered MudForm instance so Submit can call Validate and read IsValid on
            // it.
            builder.AddComponentReferenceCapture(6, component => form = (MudForm)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Stacks three sections top to bottom: the editable fields, the payment history table and
        /// the unpaid total.
        /// </summary>
        private void RenderCardContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Spacing", 0);
            builder.AddAttribute(2, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderBasicDetails);
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(4);
            builder.AddAttribute(5, "Spacing", 0);
            builder.AddAttribute(6, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderPaymentHistory);
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(8);
            builder.AddAttribute(9, "Spacing", 0);
            builder.AddAttribute(10, "Class", "flex gap-1 flex-col mb-4");
            builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderUnpaid);
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds ExpenseDetailId through Value and ValueChanged, so the id stays on the model that
        /// Submit sends.
        /// </summary>
        private void RenderBasicDetails(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudHidden>(0);
            builder.AddAttribute(1, "T", "long");
            builder.AddAttribute(2, "Value", model.ExpenseDetailId);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<long>(this, value => model.ExpenseDetailId = value));
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(4);
            // Section title followed by a padded paper panel that holds the input fields.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(section =>
            {
                section.OpenComponent<MudText>(0);
                section.AddAttribute(1, "Class", "input-box-style2");
                section.AddAttribute(2, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Basic Details")));
                section.CloseComponent();

                section.OpenComponent<MudPaper>(3);
                section.AddAttribute(4, "Class", "pa-4 gap-2");
                section.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudStack>(0);
                    paper.AddAttribute(1, "Spacing", 2);
                    paper.AddAttribute(2, "Class", "gap-2");
                    paper.AddAttribute(3, "ChildContent", (RenderFragment)RenderBasicFields);
                    paper.CloseComponent();
                }));
                section.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the input fields in a fixed order: amount, date, category, optional customer
        /// and vendor pickers, then description. Each field reads from the model and writes back
        /// through its own callback.
        /// </summary>
        private void RenderBasicFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudNumericField<decimal>>(0);
            // The numeric field will not accept amounts below 1.
            builder.AddAttribute(1, "Min", decimal.One);
            builder.AddAttribute(2, "Margin", Margin.Dense);
            builder.AddAttribute(3, "IconSize", Size.Small);
            builder.AddAttribute(4, "Class", "input-box-style");
            builder.AddAttribute(5, "Adornment", Adornment.Start);
            builder.AddAttribute(6, "Placeholder", "Enter amount in ₹");
            builder.AddAttribute(7, "Label", "Expenses Amount");
            builder.AddAttribute(8, "Variant", Variant.Outlined);
            builder.AddAttribute(9, "AdornmentIcon", AmountIcon);
            builder.AddAttribute(10, "Value", model.TotalAmount);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => model.TotalAmount = value));
            builder.CloseComponent();

            builder.OpenComponent<MudDatePicker>(12);
            builder.AddAttribute(13, "Margin", Margin.Dense);
            builder.AddAttribute(14, "Class", "input-box-style");
            builder.AddAttribute(15, "PickerVariant", PickerVariant.Dialog);
            builder.AddAttribute(16, "Variant", Variant.Outlined);
            builder.AddAttribute(17, "Adornment", Adornment.End);
            builder.AddAttribute(18, "AdornmentIcon", DateIcon);
            builder.AddAttribute(19, "Label", "Expenses Date");
            // Editable lets the user type a date as well as pick one; typed text is read in the
            // day-month-year format given next.
            builder.AddAttribute(20, "Editable", true);
            builder.AddAttribute(21, "DateFormat", "dd-MM-yyyy");
            builder.AddAttribute(22, "Date", model.ExpenseDate);
            builder.AddAttribute(23, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => model.ExpenseDate = value));
            builder.CloseComponent();

            builder.OpenComponent<MudAutocomplete<ExpenseCategory>>(24);
            // Null MaxItems removes the cap on how many matches the dropdown lists.
            builder.AddAttribute(25, "MaxItems", (int?)null);
            builder.AddAttribute(26, "Margin", Margin.Dense);
            builder.AddAttribute(27, "Dense", true);
            builder.AddAttribute(28, "Class", "input-box-style");
            builder.AddAttribute(29, "Variant", Variant.Outlined);
            builder.AddAttribute(30, "Label", "Category");
            // Suggestions come from SearchUsers, which filters the sorted category list built in
            // OnInitializedAsync.
            builder.AddAttribute(31, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ExpenseCategory>>>(SearchUsers));
            builder.AddAttribute(32, "ToStringFunc", new Func<ExpenseCategory, string>(user => user.CategoryName));
            // With false, clearing the text box does not clear the selected category.
            builder.AddAttribute(33, "ResetValueOnEmptyText", false);
            builder.AddAttribute(34, "Value", model.Category);
            builder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<ExpenseCategory>(this, value => model.Category = value));
            builder.CloseComponent();

            // Shown only when the fetched settings enable it, so the customer value may go unset
            // when the flag is off.
            if (settingsViewModel.ExpensesFormCustomerDropDownEligible)
            {
                builder.OpenComponent<MudAutocomplete<CustomerDetail>>(36);
                builder.AddAttribute(37, "MaxItems", (int?)null);
                builder.AddAttribute(38, "Margin", Margin.Dense);
                builder.AddAttribute(39, "Dense", true);
                builder.AddAttribute(40, "Class", "input-box-style");
                builder.AddAttribute(41, "Variant", Variant.Outlined);
                builder.AddAttribute(42, "Label", "Customers");
                builder.AddAttribute(43, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CustomerDetail>>>(SearchCustomers));
                // Renders a customer as its name with the contact number in parentheses; a null
                // selection renders as null instead of throwing.
                builder.AddAttribute(44, "ToStringFunc", new Func<CustomerDetail, string>(e => e == null ? null : $"{e.CustomerName} ({e.ContactNumber})"));
                builder.AddAttribute(45, "ResetValueOnEmptyText", false);
                // Locked when the model says the customer is fixed; OnInitializedAsync preselects
                // that customer in the same case.
                builder.AddAttribute(46, "Disabled", model.CustomerDisable);
                builder.AddAttribute(47, "Value", model.CustomerDetail);
                builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<CustomerDetail>(this, value => model.CustomerDetail = value));
                builder.CloseComponent();
            }

            // Same pattern as the customer picker, gated by its own setting and searched through
            // SearchVendors.
            if (settingsViewModel.ExpensesFormVendorDropDownEligible)
            {
                builder.OpenComponent<MudAutocomplete<Vendor>>(49);
                builder.AddAttribute(50, "MaxItems", (int?)null);
                builder.AddAttribute(51, "Margin", Margin.Dense);
                builder.AddAttribute(52, "Dense", true);
                builder.AddAttribute(53, "Class", "input-box-style");
                builder.AddAttribute(54, "Variant", Variant.Outlined);
                builder.AddAttribute(55, "Label", "Vendor");
                builder.AddAttribute(56, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Vendor>>>(SearchVendors));
                builder.AddAttribute(57, "ToStringFunc", new Func<Vendor, string>(e => e == null ? null : $"{e.Name} ({e.PhoneNumber})"));
                builder.AddAttribute(58, "ResetValueOnEmptyText", false);
                builder.AddAttribute(59, "Value", model.Vendor);
                builder.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<Vendor>(this, value => model.Vendor = value));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudTextField<string>>(61);
            builder.AddAttribute(62, "Margin", Margin.Dense);
            builder.AddAttribute(63, "Lines", 3);
            builder.AddAttribute(64, "Class", "input-box-style");
            builder.AddAttribute(65, "Variant", Variant.Outlined);
            builder.AddAttribute(66, "Adornment", Adornment.Start);
            builder.AddAttribute(67, "Label", "Description");
            builder.AddAttribute(68, "Value", model.Notes);
            builder.AddAttribute(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Notes = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// Title row with the total paid, then a table of at most four payments from Elements.
        /// </summary>
        private void RenderPaymentHistory(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(history =>
            {
                history.OpenComponent<MudText>(0);
                history.AddAttribute(1, "Class", "input-box-style2");
                history.AddAttribute(2, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(0, "Payment History");
                    title.OpenComponent<MudText>(1);
                    title.AddAttribute(2, "Style", "text-align:end");
                    title.AddAttribute(3, "Class", "mud-td-column-bold");
                    // Green "Paid" chip followed by AmountPaid, formatted by RenderAmountWithChip.
                    title.AddAttribute(4, "ChildContent", (RenderFragment)(total => RenderAmountWithChip(total, Color.Success, " Paid", model.AmountPaid)));
                    title.CloseComponent();
                }));
                history.CloseComponent();

                history.OpenComponent<MudTable<PaymentInOutDTO>>(3);
                // Take(4) limits the table to the first four payments in the order the model holds
                // them.
                history.AddAttribute(4, "Items", Elements.Take(4));
                history.AddAttribute(5, "Striped", true);
                history.AddAttribute(6, "Breakpoint", Breakpoint.Sm);
                // Shows the table's progress bar while OnInitializedAsync is still loading.
                history.AddAttribute(7, "Loading", _loading);
                history.AddAttribute(8, "LoadingProgressColor", Color.Error);
                history.AddAttribute(9, "DragDropColumnReordering", true);
                history.AddAttribute(10, "HeaderContent", (RenderFragment)RenderPaymentHeader);
                history.AddAttribute(11, "RowTemplate", (RenderFragment<PaymentInOutDTO>)RenderPaymentRow);
                history.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderPaymentHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, "Amount")));
            builder.CloseComponent();
            builder.OpenComponent<MudTh>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, "Mode")));
            builder.CloseComponent();
            builder.OpenComponent<MudTh>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, "Payment#")));
            builder.CloseComponent();
            builder.OpenComponent<MudTh>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, "Payment Date")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a row template for one payment. The DataLabel values are the captions the table
        /// shows beside each cell when it collapses below the small breakpoint.
        /// </summary>
        private RenderFragment RenderPaymentRow(PaymentInOutDTO payment) => row =>
        {
            row.OpenComponent<MudTd>(0);
            row.AddAttribute(1, "DataLabel", "Name");
            row.AddAttribute(2, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudText>(0);
                cell.AddAttribute(1, "Style", "text-align:start");
                cell.AddAttribute(2, "Class", "mud-td-column-bold");
                cell.AddAttribute(3, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddMarkupContent(0, "₹&nbsp;");
                    // The "#.##" format keeps up to two decimals and drops trailing zeros: 1250.50
                    // shows as "1250.5", while 0 shows nothing after the rupee sign.
                    text.AddContent(1, payment.Amount.ToString("#.##"));
                }));
                cell.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<MudTd>(3);
            row.AddAttribute(4, "DataLabel", "Sign");
            row.AddAttribute(5, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "d-inline pa-2 mud-column-status-paid");
                cell.AddContent(2, payment.PaymentMode);
                cell.CloseElement();
            }));
            row.CloseComponent();

            row.OpenComponent<MudTd>(6);
            row.AddAttribute(7, "DataLabel", "Sign");
            row.AddAttribute(8, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, payment.DraftCode)));
            row.CloseComponent();

            row.OpenComponent<MudTd>(9);
            row.AddAttribute(10, "DataLabel", "Nr");
            row.AddAttribute(11, "ChildContent", (RenderFragment)(cell =>
            {
                // The null-conditional leaves the cell text empty when the payment has no date;
                // the display note follows in italics under a spacer.
                cell.AddContent(0, payment.PaymentDate?.ToString("dd-MMM-yyyy"));
                cell.OpenComponent<MudSpacer>(1);
                cell.CloseComponent();
                cell.OpenElement(2, "p");
                cell.AddAttribute(3, "style", "font-style: italic");
                cell.AddContent(4, payment.DisplayNote);
                cell.CloseElement();
            }));
            row.CloseComponent();
        };

        /// <summary>
        /// Right-aligned red "Un Paid" chip with AmountPayable.
        /// </summary>
        private void RenderUnpaid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudText>(0);
                stack.AddAttribute(1, "Style", "text-align:end");
                stack.AddAttribute(2, "Class", "mud-td-column-bold");
                stack.AddAttribute(3, "ChildContent", (RenderFragment)(total => RenderAmountWithChip(total, Color.Error, "Un Paid", model.AmountPayable)));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws a coloured chip with the label, then the rupee sign and the amount. Positive
        /// amounts use "#.#", so 1234.56 shows as "1234.6"; zero or negative amounts show "0",
        /// because "#.#" would print zero as nothing.
        /// </summary>
        private static void RenderAmountWithChip(RenderTreeBuilder builder, Color color, string label, decimal amount)
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddAttribute(1, "T", "string");
            builder.AddAttribute(2, "Color", color);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, label)));
            builder.CloseComponent();
            builder.AddMarkupContent(4, " ₹&nbsp;");
            builder.AddContent(5, amount > decimal.Zero ? amount.ToString("#.#") : "0");
        }

        private void RenderCardActions(RenderTreeBuilder builder)
        {
            // Bottom-fixed button whose click runs Submit through an EventCallback, so the
            // component re-renders when it finishes.
            builder.OpenComponent<MudFixedButtonBottom>(0);
            builder.AddAttribute(1, "Color", Color.Primary);
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, Submit));
            builder.AddAttribute(3, "Text", "Submit");
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once before the data is ready. It sets the loading flags, fetches all lookup lists,
        /// prepares sorted sources for the autocompletes, seeds the payment table and the locked
        /// customer, then clears the flags and re-renders.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Defaults the date to the current moment only when the model arrives without one; an
            // existing date is kept.
            model.ExpenseDate ??= DateTime.Now;
            _loading = true;
            isVisible = true;

            // The later fetch below assigns settingsViewModel again, and that second result is the
            // one the dropdown flags use.
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>($"api/Settings/GetAsync");

            expenseCategories = await httpContext.GetListItems<ExpenseCategory>($"api/ExpenseCategory/GetListAsync");
            customers = await httpContext.GetListItems<CustomerDetail>($"api/CustomerDetails/GetListAsync");
            vendors = await httpContext.GetListItems<Vendor>($"api/Vendor/GetListAsync");
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>($"api/Settings/GetAsync");


            // Each sort runs only when its fetch returned a list; otherwise the matching Sorted
            // property stays null.
            if (expenseCategories != null)
            {
                SortedUsers = expenseCategories.OrderBy(x => x.CategoryName);
            }

            if (customers != null)
            {
                SortedCustomers = customers.OrderBy(x => x.CustomerName);
            }

            if (vendors != null)
            {
                SortedVendors = vendors.OrderBy(x => x.Name);
            }

            banks = await httpContext.GetListItems<BankDetails>($"api/BankDetails/GetListAsync");
            // The bank source excludes the entry named "Cash" and is ordered by account number;
            // the Cash entry is kept separately as the default selection below.
            if (banks != null)
                SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);

            // The first bank named exactly "Cash" becomes the default bank, or null if banks is
            // null or has no such entry.
            SelectedItemBank = banks?.Where(x => x.BankName == "Cash").FirstOrDefault();


            if (model.PaymentsInOutDTOs.Any())
            {
                Elements = model.PaymentsInOutDTOs;
            }
            // A locked customer is resolved from the fetched list by id so the disabled picker
            // shows it; if the id is not found it becomes null.
            if (model.CustomerId > 0 && model.CustomerDisable)
                model.CustomerDetail = customers?.FirstOrDefault(x => x.Id == model.CustomerId);

            isVisible = false;
            _loading = false;
            // Forces a re-render so the table and dropdowns pick up the loaded data once the flags
            // are cleared.
            StateHasChanged();

        }

        /// <summary>
        /// Validates the whole form first; on success it PUTs the model, navigates to the model's
        /// RedirectURL with a full page load, and shows a success snackbar. Invalid input leaves
        /// the page unchanged.
        /// </summary>
        async Task Submit()
        {
            await form.Validate();
            if (form.IsValid)
            {

                var response = await httpContext.PutItem<ExpenseDetailDTO>(model, "api/ExpenseTransaction/UpdateAsync");

                // The true argument forces a full browser load of the target instead of in-app
                // routing.
                NavigationHelper.NavigateTo(model.RedirectURL, true);
                Snackbar.Add("Updated Successfully.!", Severity.Success);
                StateHasChanged();

            }

        }

        private IOrderedEnumerable<ExpenseCategory> SortedUsers { get; set; }
        private ExpenseCategory SelectedItemCategory { get; set; }
        /// <summary>
        /// Category search: empty text returns every category in name order; otherwise a
        /// case-insensitive substring match, so "tra" matches "Travel".
        /// </summary>
        private async Task<IEnumerable<ExpenseCategory>> SearchUsers(string value, CancellationToken token)
        {

            if (string.IsNullOrEmpty(value))
            {
                return SortedUsers;
            }
            return SortedUsers.Where(x => x.CategoryName.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }

        private IOrderedEnumerable<Vendor> SortedVendors { get; set; }

        /// <summary>
        /// Vendor search by name, the same way as SearchUsers: all vendors in name order for empty
        /// text, otherwise a case-insensitive substring filter that keeps that order.
        /// </summary>
        private async Task<IEnumerable<Vendor>> SearchVendors(string value, CancellationToken token)
        {

            if (string.IsNullOrEmpty(value))
            {
                return SortedVendors;
            }
            return SortedVendors.Where(x => x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }

        private IOrderedEnumerable<CustomerDetail> SortedCustomers { get; set; }

        /// <summary>
        /// Customer search by name with the same rules; the contact number shown in the picker is
        /// not searched.
        /// </summary>
        private async Task<IEnumerable<CustomerDetail>> SearchCustomers(string value, CancellationToken token)
        {

            if (string.IsNullOrEmpty(value))
            {
                return SortedCustomers;
            }
            return SortedCustomers.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Records a category by its name and copies the id of the first category whose name
        /// matches exactly (case-sensitive) into model.CategoryId. A null name changes nothing.
        /// </summary>
        public void ValueChanged(string category)
        {
            if (category != null)
            {
                Category = category;

                model.CategoryId = expenseCategories.Where(x => x.CategoryName == category).FirstOrDefault().Id;

            }
        }

        private bool open;
        private Anchor anchor;
        private string width;
        private string height;

        /// <summary>
        /// Marks the drawer open, remembers the anchor and sizes it for that side. Start is 300px
        /// wide and End is 400px wide, both at full height. Top is 200px tall and Bottom is 350px
        /// tall, both at full width. Any other anchor keeps the previous size.
        /// </summary>
        private void OpenDrawer(Anchor anchor)
        {

            open = true;
            this.anchor = anchor;

            switch (anchor)
            {
                default: break;
                case Anchor.Start:
                    {
                        width = "300px";
                        height = "100%";
                        break;
                    }

                case Anchor.End:
                    {
                        width = "400px";
                        height = "100%";
                        break;
                    }
                case Anchor.Top:
                    {
                        width = "100%";
                        height = "200px";
                        break;
                    }
                case Anchor.Bottom:
                    {
                        width = "100%";
                        height = "350px";
                        break;
                    }
            }
        }

        /// <summary>
        /// Accepts the text only if it exactly matches one of Constants.DateFormats under the
        /// invariant culture; text that does not match leaves the existing ExpenseDate untouched.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, Constants.DateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
            {
                model.ExpenseDate = result;
            }
        }

        private IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        private BankDetails SelectedItemBank { get; set; }
        /// <summary>
        /// Bank search that depends on the payment mode. With empty text it returns non-cash banks,
        /// or banks named "Cash" when the mode is "Cash". With text it always returns non-cash
        /// banks whose account number contains it, ignoring case.
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value)
        {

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
            return SortedBanks.Where(x => x.BankName != "Cash")
                .Where(x => x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }



        private bool _sortNameByLength;
        /// <summary>
        /// Set true at the start of OnInitializedAsync and false once loading completes.
        /// </summary>
        bool isVisible;
        bool _loading;

        /// <summary>
        /// Validates a MaterialDto: its name must be 1 to 25 characters, its rate must be
        /// non-empty, and each entry in OrderDetails is checked by the nested detail validator.
        /// </summary>
        public class ColumnBoxFluentValidator : AbstractValidator<MaterialDto>
        {
            public ColumnBoxFluentValidator()
            {
                RuleFor(x => x.MaterialName).NotEmpty().Length(1, 25);
                RuleFor(x => x.Rate).NotEmpty();
                RuleForEach(x => x.OrderDetails).SetValidator(new ColumnBoxModelFluentValidator());
            }

            /// <summary>
            /// Adapts FluentValidation to MudForm's per-field delegate. The object is cast to
            /// MaterialDto, so it must be one, and only the rules for the named property run. It
            /// returns an empty array when valid, otherwise the error messages.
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
        /// Validates one detail line: the description must be 1 to 100 characters and the quantity
        /// must be greater than 0 and less than 999, so 998 passes and 999 fails.
        /// </summary>
        public class ColumnBoxModelFluentValidator : AbstractValidator<ColumnBoxDetailsModel>
        {
            public ColumnBoxModelFluentValidator()
            {
                RuleFor(x => x.Description).NotEmpty().Length(1, 100);
                RuleFor(x => x.Qty).GreaterThan(0).LessThan(999);
            }

            /// <summary>
            /// Same per-property adapter as above, casting the object to ColumnBoxDetailsModel and
            /// returning no messages when that property is valid.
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
