/*
 * Code-behind for a purchase-return payment form: on initialization it loads settings and the bank
 * list from the API, keeps a sorted non-"Cash" bank list for the bank search box, and preselects
 * the "Cash" entry. Submit validates the MudForm, posts the bound model to the add-payment
 * endpoint, then force-reloads the return index page. Two nested FluentValidation validators each
 * expose a per-property ValidateValue delegate.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using NORDADEX.Client.Components;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;
using NORDADEX.Shared.Models;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using NORDADEX.Client.Shared;
using Severity = MudBlazor.Severity;

namespace NORDADEX.Client.Pages.Purchase.PurchaseReturn
{
    public partial class AddPRPayment
    {
        [Inject] private ISnackbar Snackbar { get; set; }
        private MudForm form;

        [Inject] private HttpClientBase httpContext { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        [Parameter]
        public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        /// <summary>
        /// The material validator applies the details validator to each OrderDetails entry, so
        /// detail rules run both on their own and as part of a material.
        /// </summary>
        private ColumnBoxFluentValidator orderValidator = new ColumnBoxFluentValidator();
        private ColumnBoxModelFluentValidator orderDetailsValidator = new ColumnBoxModelFluentValidator();
        string Category { get; set; }

        [Parameter]
        public PurhcaseReturnDTO model { get; set; } = new PurhcaseReturnDTO();

        /// <summary>
        /// Nothing is posted unless Validate has run first and left IsValid true.
        /// </summary>
        private async Task Submit()
        {
            await form.Validate();

            if (form.IsValid)
            {
                await httpContext.PostItem(model, "api/PurchaseReturn/AddPaymentAsync");

             
         
                // forceLoad true makes the browser do a full page load rather than in-app routing.
                NavigationHelper.NavigateTo("/purchase/purchasereturn/index", true);

                Snackbar.Add("Submited!", Severity.Info);
                StateHasChanged();
            }
        }
        private bool open;
        private Anchor anchor;
        private string width;
        private string height;
        private bool _sortNameByLength;

        /// <summary>
        /// Only Anchor.End sets a size; any other anchor keeps the previous width and height.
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



        public List<BankDetails> banks { get; set; } = new();
        protected override async Task OnInitializedAsync()
        {
            // isVisible is true while the settings and bank requests are pending.
            isVisible = true;
            settingsViewModel = await httpContext.GetItem<SettingsViewModel>("api/Settings/GetAsync");
            banks = await httpContext.GetListItems<BankDetails>("api/BankDetails/GetListAsync");
            if (banks != null)
            {
                // SortedBanks is left null when the bank request returns no list.
                SortedBanks = banks.Where(x => x.BankName != "Cash").OrderBy(x => x.AccountNo);
            }


            // The selected bank defaults to the entry whose BankName is exactly "Cash", or null if
            // there is none.
            SelectedItemBank = banks.FirstOrDefault(x => x.BankName == "Cash");

            isVisible = false;
            StateHasChanged();

        }
        IOrderedEnumerable<BankDetails> SortedBanks { get; set; }

        BankDetails SelectedItemBank { get; set; }

        /// <summary>
        /// With no search text the result depends on the payment mode; with text, non-"Cash" banks
        /// match on AccountNo containing it, ignoring case, so "ab" matches "XAB-01".
        /// </summary>
        private async Task<IEnumerable<BankDetails>> SearchBanks(string value, CancellationToken token)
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
            else
            {

                return SortedBanks.Where(x => x.BankName != "Cash" && x.AccountNo.Contains(value, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        private bool isVisible = false;

        public class ColumnBoxFluentValidator : AbstractValidator<MaterialDto>
        {
            public ColumnBoxFluentValidator()
            {
                // MaterialName must be non-empty and 1 to 25 characters long.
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
            /// Validates only the named property by passing it to IncludeProperties, so other
            /// invalid fields on the same object produce no messages here.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue =>
                       async (model, propertyName) =>
                       {
                           var result = await ValidateAsync(
                           ValidationContext<MaterialDto>.CreateWithOptions(
                         (MaterialDto)model, x => x.IncludeProperties(propertyName)));
                           // An empty array means valid; otherwise every failure message for that
                           // property is returned.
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
                // NotEmpty rejects the default 0, and the range is exclusive, so Qty must lie
                // strictly between 0 and 999.
                RuleFor(x => x.Qty).NotEmpty().GreaterThan(0).LessThan(999);

            }

            /// <summary>
            /// Same per-property validation as the material validator, for a single order detail
            /// row.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue =>
                   async (model, propertyName) =>
                   {
                       var result = await ValidateAsync(
                       ValidationContext<ColumnBoxDetailsModel>.CreateWithOptions(
                     (ColumnBoxDetailsModel)model, x => x.IncludeProperties(propertyName)));
                       if (result.IsValid)
                           return Array.Empty<string>();
                       return result.Errors.Select(e => e.ErrorMessage);
                   };
        }
    }
}
