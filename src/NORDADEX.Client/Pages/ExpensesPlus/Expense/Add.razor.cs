/*
 * Code-behind for a Blazor page that adds an expense transaction. On initialization it loads
 * settings, expense categories, customers, vendors and bank accounts from the API. It keeps
 * name-sorted copies of these lists for the autocomplete search callbacks and preselects the bank
 * entry named "Cash". Selection handlers copy the chosen category id and a parsed date into the
 * bound model. Submit validates the form and posts the model only when it is valid. Two nested
 * FluentValidation validators each expose a ValidateValue delegate that checks one named property,
 * the signature MudBlazor form fields accept.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using MudBlazor;
using OneOf.Types;
using System.Globalization;
using System.Net.Http.Json;
using System.Reflection.Metadata;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.ExpensesPlus.Expense
{
    public partial class Add
    {
        private MudForm? form;
        /// <summary>
        /// Side the drawer opens from, set by OpenDrawer.
        /// </summary>
        Anchor anchor;
        [Inject]
        private ISnackbar Snackbar { get; set; }
        private string Category { get; set; }
        /// <summary>
        /// The form field is assigned by the markup's component reference. Validate must finish
        /// before IsValid is read, because IsValid reflects the most recent validation run.
        /// </summary>
        private async Task Submit()
        {

            await form.Validate();
            if (form.IsValid)
            {

                await httpContext.PostItem<ExpenseDetailDTO>(model, "api/ExpenseTransaction/AddAsync");
                NavigationHelper.NavigateTo(model.RedirectURL, true);
                Snackbar.Add("Submited!", MudBlazor.Severity.Info, null!, string.Empty);
                StateHasChanged();
            }
        }
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        /// <summary>
        /// A null category leaves both Category and model.CategoryId unchanged.
        /// </summary>
        public void ValueChanged(string category)
        {

            if (category != null)
            {
                Category = category;
                // Matches by exact name, taking the first match in list order. If no category has
                // that name, FirstOrDefault returns null and CategoryId becomes null.
                model.CategoryId = (long?)expenseCategories.Where(x => x.CategoryName == category).FirstOrDefault()?.Id;
            }

        }

        [Inject]
        private HttpClientBase httpContext { get; set; } = default!;
        /// <summary>
        /// Validator instances for the markup to bind through their ValidateValue delegates.
        /// </summary>
        ColumnBoxFluentValidator orderValidator = new();
        ColumnBoxModelFluentValidator orderDetailsValidator = new();
        [Parameter]
        public ExpenseDetailDTO model { get; set; } = new();
        void OpenDrawer(Anchor anchor)
        {
            this.anchor = anchor;
        }
        public List<ExpenseCategory> expenseCategories { get; set; }
        public List<CustomerDetail> customers { get; set; }
        public List<Vendor> vendors { get; set; }
        public List<BankDetails> banks { get; set; }
        /// <summary>
        /// The loading flag isVisible is raised before the API calls and cleared only after all of
        /// them have been awaited, followed by a re-render. Each Sorted* property is assigned only
        /// when its source list is non-null; otherwise it stays unset.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            model.ExpenseDate = DateTime.Now;
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            expenseCategories = await httpContext.GetListItems<ExpenseCategory>("api/ExpenseCategory/GetListAsync");
            customers = await httpContext.GetListItems<CustomerDetail>("api/CustomerDetails/GetListAsync");
            vendors = await httpContext.GetListItems<Vendor>("api/Vendor/GetListAsync");
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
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
            banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
            if (banks != null)
            {
                // The "Cash" entry is left out of the searchable list, which is ordered by account
                // number. That entry is instead held as the default SelectedItemBank.
                SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
            }
            SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");
            // When a customer id is preset and the customer field is disabled, the full customer
            // record is looked up in the loaded list. The result is null if no customer has that
            // id.
            if (model.CustomerId > 0 && model.CustomerDisable)
            {
                model.CustomerDetail = customers?.FirstOrDefault(x => x.Id == model.CustomerId);

            }

            isVisible = false;
            StateHasChanged();
        }

        IOrderedEnumerable<ExpenseCategory> SortedUsers { get; set; }
        ExpenseCategory SelectedItemCategory { get; set; }

        /// <summary>
        /// Empty or null text returns the whole sorted list. Otherwise the match is a
        /// case-insensitive substring of the category name, so "tra" matches "Travel". The token is
        /// not used, and no await occurs.
        /// </summary>
        async Task<IEnumerable<ExpenseCategory>> SearchUsers(string value, CancellationToken token)
        {
            string query = value;
            if (string.IsNullOrEmpty(query))
            {
                return SortedUsers;
            }
            return SortedUsers.Where(x => x.CategoryName.Contains(query, StringComparison.InvariantCultureIgnoreCase));
        }
        IOrderedEnumerable<Vendor> SortedVendors { get; set; }

        async Task<IEnumerable<Vendor>> SearchVendors(string value, CancellationToken token)
        {
            string query = value;
            if (string.IsNullOrEmpty(query))
            {
                return SortedVendors;
            }
            return SortedVendors.Where(x => x.Name.Contains(query, StringComparison.InvariantCultureIgnoreCase));
        }
        IOrderedEnumerable<CustomerDetail> SortedCustomers { get; set; }

        async Task<IEnumerable<CustomerDetail>> SearchCustomers(string value, CancellationToken token)
        {
            string query = value;
            if (string.IsNullOrEmpty(query))
            {
                return SortedCustomers;
            }
            return SortedCustomers.Where(x => x.CustomerName.Contains(query, StringComparison.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// The text must match one of Constants.DateFormats exactly under the invariant culture. A
        /// failed parse leaves ExpenseDate as it was.
        /// </summary>
        public void DateChanged(string value)
        {
            if (DateTime.TryParseExact(value, NORDADEX.Shared.Constants.DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                model.ExpenseDate = date;
            }
        }
        IOrderedEnumerable<BankDetails> SortedBanks { get; set; }
        BankDetails SelectedItemBank { get; set; }
        bool isVisible;
        bool _sortNameByLength;

        /// <summary>
        /// With empty text, the result depends on the current payment mode, and any mode other than
        /// "Cash" lists non-cash accounts. Typed text is matched case-insensitively against account
        /// numbers, and entries named "Cash" are excluded.
        /// </summary>
        async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
        {
            string query = value;
            if (string.IsNullOrEmpty(query))
            {
                if(model.PaymentMethodDTO.PaymentMode != "Cash")
                {
                    return SortedBanks.Where(x => x.BankName != "Cash");
                }
                return SortedBanks.Where(x => x.BankName == "Cash");
            }
                return SortedBanks.Where(x => x.BankName != "Cash" && x.AccountNo.Contains(query, StringComparison.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// Material name must be 1 to 25 characters and Rate must be non-empty. Each OrderDetails
        /// entry is checked by the detail validator.
        /// </summary>
        public class ColumnBoxFluentValidator : AbstractValidator<MaterialDto>
        {
            public ColumnBoxFluentValidator()
            {
                RuleFor(x => x.MaterialName).NotEmpty().Length(1, 25);
                RuleFor(x => x.Rate).NotEmpty();
                RuleForEach(x => x.OrderDetails).SetValidator(new ColumnBoxModelFluentValidator());
            }

            async Task<bool> IsUniqueAsync(string email)
            {
                await Task.Delay(2000);
                return email.ToLower() != "test@test.com";
            }

            public Func<object, string, Task<IEnumerable<string>>> ValidateValue
            {
                get
                {
                    return async (model, propertyName) =>
                    {
                        // IncludeProperties limits validation to the named property, so errors
                        // from other fields are not reported here. The model is cast, so an object
                        // of another type throws InvalidCastException.
                        var result = await ValidateAsync(ValidationContext<MaterialDto>.CreateWithOptions((MaterialDto)model,
                            x => x.IncludeProperties(propertyName)));
                        if (result.IsValid)
                            return Array.Empty<string>();
                        return result.Errors.Select(e => e.ErrorMessage);
                    };
                }
            }
        }

        public class ColumnBoxModelFluentValidator : AbstractValidator<ColumnBoxDetailsModel>
        {
            public ColumnBoxModelFluentValidator()
            {
                // NotEmpty also rejects whitespace-only text, and Length caps the description at
                // 100 characters.
                RuleFor(x => x.Description).NotEmpty().Length(1, 100);
                // Both bounds are exclusive: 1 and 998 pass, while 0 and 999 fail.
                RuleFor(x => x.Qty).GreaterThan(0).LessThan(999);
            }

            public Func<object, string, Task<IEnumerable<string>>> ValidateValue
            {
                get
                {
                    return async (model, propertyName) =>
                    {
                        // Same single-property check as the material validator, applied to one
                        // detail row.
                        var result = await ValidateAsync(ValidationContext<ColumnBoxDetailsModel>.CreateWithOptions((ColumnBoxDetailsModel)model,
                            x => x.IncludeProperties(propertyName)));
                        if (result.IsValid)
                            return Array.Empty<string>();
                        return result.Errors.Select(e => e.ErrorMessage);
                    };
                }
            }
        }
    }
}
