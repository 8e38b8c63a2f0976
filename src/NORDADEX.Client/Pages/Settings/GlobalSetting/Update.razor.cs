/*
 * Backs six prefix settings (expenses, payment, sales, draft sales, quotation and proforma) held
 * on one settings view model. Each prefix has a search method that deduplicates its list in place
 * and returns all of it, and a handler that appends the currently entered prefix to that list when
 * it is non-blank and not already present. A value added by a handler shows up in the results of
 * the next search call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Newtonsoft.Json;
using System.Net.Http.Json;
using NORDADEX.Client.Services;
using NORDADEX.Shared.DTO;

namespace NORDADEX.Client.Pages.Settings.GlobalSetting
{
    public partial class Update
    {
        [Inject] private MudBlazor.ISnackbar snackbar { get; set; }
        [Inject] private NavigationManager NavigationHelper { get; set; }
        /// <summary>
        /// Defaults to a new instance so the methods below have a model to read before a parent
        /// supplies one.
        /// </summary>
        [Parameter] public SettingsViewModel settingsViewModel { get; set; } = new SettingsViewModel();
        [Inject] private HttpClientBase httpClient { get; set; }
        private async Task<IEnumerable<string>> ExpensesPrefixSearch(string value)
        {
            // Yields asynchronously before the work, so the returned task finishes after roughly 5
            // ms.
            await Task.Delay(5);
            // Replaces the list with a deduplicated copy in first-seen order, e.g.
            // ["INV","EXP","INV"] becomes ["INV","EXP"]; the value argument is never used, so
            // every stored prefix is returned.
            settingsViewModel.ExpensesPrefixLists = settingsViewModel.ExpensesPrefixLists.Distinct().ToList();
            // The array is a snapshot, so later handler calls that add to the list do not change
            // what was returned.
            return settingsViewModel.ExpensesPrefixLists.Distinct().ToArray();
        }
        private void ExpensesPrefixHandleCustomValue()
        {
            // Default string equality is case-sensitive, so "inv" is added even if "INV" exists;
            // empty, null or whitespace-only entries are skipped.
            if (!string.IsNullOrWhiteSpace(settingsViewModel.ExpensesPrefix) && !settingsViewModel.ExpensesPrefixLists.Contains(settingsViewModel.ExpensesPrefix))
            {
                settingsViewModel.ExpensesPrefixLists.Add(settingsViewModel.ExpensesPrefix);
            }
        }
        /// <summary>
        /// Same pattern as the expenses pair, applied to the payment prefix list.
        /// </summary>
        private async Task<IEnumerable<string>> PaymentPrefixSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.PaymentPrefixLists = settingsViewModel.PaymentPrefixLists.Distinct().ToList();
            return settingsViewModel.PaymentPrefixLists.Distinct().ToArray();
        }
        private void PaymentPrefixHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.PaymentPrefix) && !settingsViewModel.PaymentPrefixLists.Contains(settingsViewModel.PaymentPrefix))
            {
                settingsViewModel.PaymentPrefixLists.Add(settingsViewModel.PaymentPrefix);
            }
        }
        /// <summary>
        /// Same pattern, applied to the sales prefix list.
        /// </summary>
        private async Task<IEnumerable<string>> SalesPrefixSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.SalesPrefixLists = settingsViewModel.SalesPrefixLists.Distinct().ToList();
            return settingsViewModel.SalesPrefixLists.Distinct().ToArray();
        }
        private void SalesPrefixHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.SalesPrefix) && !settingsViewModel.SalesPrefixLists.Contains(settingsViewModel.SalesPrefix))
            {
                settingsViewModel.SalesPrefixLists.Add(settingsViewModel.SalesPrefix);
            }
        }
        /// <summary>
        /// Works on the draft sales prefix list.
        /// </summary>
        private async Task<IEnumerable<string>> DraftPrefixSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.DraftSalesPrefixLists = settingsViewModel.DraftSalesPrefixLists.Distinct().ToList();
            return settingsViewModel.DraftSalesPrefixLists.Distinct().ToArray();
        }
        private void DraftPrefixHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.DraftSalesPrefix) && !settingsViewModel.DraftSalesPrefixLists.Contains(settingsViewModel.DraftSalesPrefix))
            {
                settingsViewModel.DraftSalesPrefixLists.Add(settingsViewModel.DraftSalesPrefix);
            }
        }
        private async Task<IEnumerable<string>> QuotationSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.QuotationPrefixLists = settingsViewModel.QuotationPrefixLists.Distinct().ToList();
            return settingsViewModel.QuotationPrefixLists.Distinct().ToArray();
        }
        /// <summary>
        /// Updates the quotation prefix list from QuotationPrefix.
        /// </summary>
        private void DraftQuotationHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.QuotationPrefix) && !settingsViewModel.QuotationPrefixLists.Contains(settingsViewModel.QuotationPrefix))
            {
                settingsViewModel.QuotationPrefixLists.Add(settingsViewModel.QuotationPrefix);
            }
        }
        /// <summary>
        /// Same pattern, applied to the proforma prefix list.
        /// </summary>
        private async Task<IEnumerable<string>> ProformaSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.ProformaPrefixLists = settingsViewModel.ProformaPrefixLists.Distinct().ToList();
            return settingsViewModel.ProformaPrefixLists.Distinct().ToArray();
        }
        /// <summary>
        /// Updates the proforma prefix list from ProformaPrefix.
        /// </summary>
        private void DraftProformaHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.ProformaPrefix) && !settingsViewModel.ProformaPrefixLists.Contains(settingsViewModel.ProformaPrefix))
            {
                settingsViewModel.ProformaPrefixLists.Add(settingsViewModel.ProformaPrefix);
            }
        }
    }
}
