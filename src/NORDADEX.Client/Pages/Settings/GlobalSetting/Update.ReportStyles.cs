/*
 * Drives a settings page backed by one SettingsViewModel, held in the settingsViewModel member of
 * this partial class. OnInitializedAsync loads the model from api/Settings/GetAsync and, for each
 * report kind, finds the option object whose ReportPath (or TemplateId for WhatsApp) equals the
 * stored value, so the selection controls show the current choice. Each selection handler copies
 * the chosen option's key back into the model and calls Submit, which PUTs the whole model to
 * api/Settings/UpdateAsync. The prefix search and custom-value methods dedupe and extend prefix
 * lists on the same model, which reach the server only with the next Submit.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using NORDADEX.Shared.DTO;
using System.Reflection.Metadata;
using NORDADEX.Client.Services;

namespace NORDADEX.Client.Pages.Settings.GlobalSetting
{
    public partial class Update : ComponentBase
    {
        /// <summary>
        /// Holds the selected option object for the inward report; the model itself stores only the
        /// option's ReportPath string.
        /// </summary>
        private ReportStyles inwardDetails { get; set; }
        /// <summary>
        /// Every handler below follows this pattern: keep the option, copy its key into the model,
        /// then save. Submit is async void and is not awaited, so the StateHasChanged call here
        /// runs before the PUT completes. A null selectedOption throws a NullReferenceException at
        /// the ReportPath read, and nothing is saved.
        /// </summary>
        private void OnSelectedOptionChanged(ReportStyles selectedOption)
        {
            inwardDetails = selectedOption;
            settingsViewModel.InwardReport =inwardDetails.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles outwardDetails { get; set; }
        private void OnSelectedOptionChangedOutward(ReportStyles selectedOption)
        {
            outwardDetails = selectedOption;
            settingsViewModel.OutwardReport =outwardDetails.ReportPath;
            Submit();
            StateHasChanged();
        }

        /// <summary>
        /// The field and model property share the name InvoiceGenerate, so the handler qualifies
        /// the model side through settingsViewModel.
        /// </summary>
        private ReportStyles InvoiceGenerate { get; set; }
        private void OnSelectedOptionChangedInvoice(ReportStyles selectedOption)
        {
            InvoiceGenerate = selectedOption;
            settingsViewModel.InvoiceGenerate =InvoiceGenerate.ReportPath;
            Submit();
            StateHasChanged();
        }

        private ReportStyles InvoiceGenerateGST { get; set; }
        private void OnSelectedOptionChangedInvoiceGST(ReportStyles selectedOption)
        {
            InvoiceGenerateGST = selectedOption;
            settingsViewModel.InvoiceGenerateGST =InvoiceGenerateGST.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles Advance { get; set; }
        private void OnSelectedOptionChangedAdvance(ReportStyles selectedOption)
        {
            Advance = selectedOption;
            settingsViewModel.AdvanceReport =Advance.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles CustomerStock { get; set; }
        private void OnSelectedOptionChangedCustomerStock(ReportStyles selectedOption)
        {
            CustomerStock = selectedOption;
            settingsViewModel.CustomerStock = CustomerStock.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles CompanyStock { get; set; }
        private void OnSelectedOptionChangedCompanyStock(ReportStyles selectedOption)
        {
            CompanyStock = selectedOption;
            settingsViewModel.CompanyStock = CompanyStock.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles ScaffoldingInvoice { get; set; }
        private void OnSelectedOptionChangedScaffoldingInvoice(ReportStyles selectedOption)
        {
            ScaffoldingInvoice = selectedOption;
            settingsViewModel.ScaffoldingInvoice = ScaffoldingInvoice.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles QuotationInvoice { get; set; }
        private void OnSelectedOptionChangedQuotationInvoice(ReportStyles selectedOption)
        {
            QuotationInvoice = selectedOption;
            settingsViewModel.QuotationInvoice = QuotationInvoice.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles FeetInvoice { get; set; }
        private void OnSelectedOptionChangedFeetInvoice(ReportStyles selectedOption)
        {
            FeetInvoice = selectedOption;
            settingsViewModel.FeetInvoice = FeetInvoice.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles FeetInvoiceGST { get; set; }
        private void OnSelectedOptionChangedFeetInvoiceGST(ReportStyles selectedOption)
        {
            FeetInvoiceGST = selectedOption;
            settingsViewModel.FeetInvoiceGST = FeetInvoiceGST.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles CreditNote { get; set; }
        private void OnSelectedOptionChangedCreditNote(ReportStyles selectedOption)
        {
            CreditNote = selectedOption;
            settingsViewModel.CreditNote = CreditNote.ReportPath;
            Submit();
            StateHasChanged();
        }
        private ReportStyles MonthlyInvoice { get; set; }
        private void OnSelectedOptionChangedMonthlyInvoice(ReportStyles selectedOption)
        {
            MonthlyInvoice = selectedOption;
            settingsViewModel.MonthlyInvoice = MonthlyInvoice.ReportPath;
            Submit();
            StateHasChanged();
        }
        /// <summary>
        /// The field is spelled MonthlyInvoiceGst, but the handler writes to the model's
        /// MonthlyInvoiceGST.
        /// </summary>
        private ReportStyles MonthlyInvoiceGst { get; set; }
        private void OnSelectedOptionChangedMonthlyInvoiceGst(ReportStyles selectedOption)
        {
            MonthlyInvoiceGst = selectedOption;
            settingsViewModel.MonthlyInvoiceGST = MonthlyInvoiceGst.ReportPath;
            Submit();
            StateHasChanged();
        }
        /// <summary>
        /// Unlike the report fields, this one holds a CommonStyles option, and the model stores its
        /// TemplateId rather than a ReportPath.
        /// </summary>
        private CommonStyles WSOutward { get; set; }
        private void OnSelectedOptionChangedWSOutward(CommonStyles selectedOption)
        {
            WSOutward = selectedOption;
            settingsViewModel.OutwardWhatsApp = WSOutward.TemplateId;
            Submit();
            StateHasChanged();
        }
        /// <summary>
        /// Restores each selection in two steps. First it finds the option group in ShowReports
        /// whose RadioButtonName matches a fixed name, then it finds the option in that group whose
        /// ReportPath equals the stored value. For example, if InwardReport holds "B" and the
        /// InwardReport group lists options with paths "A" and "B", inwardDetails becomes the "B"
        /// option.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var item =  await httpClient.GetItem<NORDADEX.Shared.DTO.SettingsViewModel>("api/Settings/GetAsync");
            settingsViewModel=item;
            // FirstOrDefault returns null when no group has this RadioButtonName, and reading
            // .ReportStyles then throws. Each lookup below has the same behavior, so every named
            // group must be present in the response.
            List<ReportStyles> list1 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName== "InwardReport").FirstOrDefault().ReportStyles;
            // When no report is stored, the field stays null and the control shows no selection. A
            // stored path that matches no option also leaves it null, through FirstOrDefault.
            if (settingsViewModel.InwardReport != null)
            {
            inwardDetails=list1.Where(x => x.ReportPath == settingsViewModel.InwardReport).FirstOrDefault();
            }
            List<ReportStyles> list = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "OutwardReport").FirstOrDefault().ReportStyles;
            if (settingsViewModel.OutwardReport != null)
            {
                outwardDetails = list.Where(x => x.ReportPath == settingsViewModel.OutwardReport).FirstOrDefault();
            }
            List<ReportStyles> list2 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "AdvanceReport").FirstOrDefault().ReportStyles;
            if (settingsViewModel.AdvanceReport != null)
            {
                Advance = list2.Where(x => x.ReportPath == settingsViewModel.AdvanceReport).FirstOrDefault();
            }
            List<ReportStyles> list3 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "InvoiceGenerate").FirstOrDefault().ReportStyles;
            if (settingsViewModel.InvoiceGenerate != null)
            {
                InvoiceGenerate = list3.Where(x => x.ReportPath == settingsViewModel.InvoiceGenerate).FirstOrDefault();
            }
            List<ReportStyles> list4 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "InvoiceGenerateGST").FirstOrDefault().ReportStyles;
            if (settingsViewModel.InvoiceGenerateGST != null)
            {
                InvoiceGenerateGST = list4.Where(x => x.ReportPath == settingsViewModel.InvoiceGenerateGST).FirstOrDefault();
            }
            // Group names here differ from the model property names: CustomerStock is matched in
            // the "CustomerStockReport" group, and CompanyStock in "CompanyStockReport".
            List<ReportStyles> list5 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "CustomerStockReport").FirstOrDefault().ReportStyles;
            if (settingsViewModel.CustomerStock != null)
            {
                CustomerStock = list5.Where(x => x.ReportPath == settingsViewModel.CustomerStock).FirstOrDefault();
            }
            List<ReportStyles> list6 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "CompanyStockReport").FirstOrDefault().ReportStyles;
            if (settingsViewModel.CompanyStock != null)
            {
                CompanyStock = list6.Where(x => x.ReportPath == settingsViewModel.CompanyStock).FirstOrDefault();
            }
            List<ReportStyles> list7 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "ScaffoldingInvoice").FirstOrDefault().ReportStyles;
            if (settingsViewModel.ScaffoldingInvoice != null)
            {
                ScaffoldingInvoice = list7.Where(x => x.ReportPath == settingsViewModel.ScaffoldingInvoice).FirstOrDefault();
            }
            List<ReportStyles> list8 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "QuotationInvoice").FirstOrDefault().ReportStyles;
            if (settingsViewModel.QuotationInvoice != null)
            {
                QuotationInvoice = list8.Where(x => x.ReportPath == settingsViewModel.QuotationInvoice).FirstOrDefault();
            }
            List<ReportStyles> list9 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "FeetInvoice").FirstOrDefault().ReportStyles;
            if (settingsViewModel.FeetInvoice != null)
            {
                FeetInvoice = list9.Where(x => x.ReportPath == settingsViewModel.FeetInvoice).FirstOrDefault();
            }
            List<ReportStyles> list10 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "FeetInvoiceGST").FirstOrDefault().ReportStyles;
            if (settingsViewModel.FeetInvoiceGST != null)
            {
                FeetInvoiceGST = list10.Where(x => x.ReportPath == settingsViewModel.FeetInvoiceGST).FirstOrDefault();
            }
            List<ReportStyles> list11 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "CreditNote").FirstOrDefault().ReportStyles;
            if (settingsViewModel.CreditNote != null)
            {
                CreditNote = list11.Where(x => x.ReportPath == settingsViewModel.CreditNote).FirstOrDefault();
            }
            // The WhatsApp template choice comes from CommonContents rather than ShowReports and
            // is matched on TemplateId.
            List<CommonStyles> list12 = settingsViewModel.CommonContents.Where(x => x.RadioButtonName == "OutwardWhatsApp").FirstOrDefault().CommonStyles;
            if (settingsViewModel.OutwardWhatsApp != null)
            {
                WSOutward = list12.Where(x => x.TemplateId == settingsViewModel.OutwardWhatsApp).FirstOrDefault();
            }
            List<ReportStyles> list13 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "MonthlyInvoice").FirstOrDefault().ReportStyles;
            if (settingsViewModel.MonthlyInvoice != null)
            {
                MonthlyInvoice = list13.Where(x => x.ReportPath == settingsViewModel.MonthlyInvoice).FirstOrDefault();
            }
            List<ReportStyles> list14 = settingsViewModel.ShowReports.Where(x => x.RadioButtonName == "MonthlyInvoiceGST").FirstOrDefault().ReportStyles;
            if (settingsViewModel.MonthlyInvoiceGST != null)
            {
                MonthlyInvoiceGst = list14.Where(x => x.ReportPath == settingsViewModel.MonthlyInvoiceGST).FirstOrDefault();
            }
            // Re-renders so the controls reflect the selections resolved above.
            StateHasChanged();
        }
        /// <summary>
        /// Sends the entire model, not just the changed field, so any prefix lists edited since the
        /// last save go out as well. Because it is async void, callers cannot await it, and quick
        /// successive selections can issue overlapping PUTs. Failures are caught here and shown as
        /// an error snackbar instead of reaching the caller.
        /// </summary>
        private async void Submit()
        {
            try
            {
                await httpClient.PutItem<NORDADEX.Shared.DTO.SettingsViewModel>(settingsViewModel, "api/Settings/UpdateAsync");
            }
            catch (Exception ex)
            {
                snackbar.Add($"Settings update failed: {ex.Message}", MudBlazor.Severity.Error);
            }
            // Runs after the PUT either succeeds or fails, so the page re-renders once the save
            // attempt is done.
            StateHasChanged();
        }
        private void Cancel()
        {

        }

        /// <summary>
        /// Supplies suggestions for the outward prefix box. It replaces the stored list with a
        /// deduplicated copy and returns every entry, whatever the typed text. For example,
        /// ["OUT","INV","OUT"] becomes ["OUT","INV"] in the model and in the result. Task.Delay
        /// makes the method yield before producing the result.
        /// </summary>
        private async Task<IEnumerable<string>> Search(string value)
        {
            await Task.Delay(5);
            settingsViewModel.OutwardPrefixLists = settingsViewModel.OutwardPrefixLists.Distinct().ToList();

            return settingsViewModel.OutwardPrefixLists.Distinct().ToArray();
        }
        /// <summary>
        /// Adds the typed outward prefix to the suggestion list when it is not blank and not
        /// already present. List.Contains uses ordinal string equality, so "out" and "OUT" are both
        /// kept. The change reaches the server only when Submit next runs, because this method does
        /// not call it.
        /// </summary>
        private void HandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.OutwardPrefix) && !settingsViewModel.OutwardPrefixLists.Contains(settingsViewModel.OutwardPrefix))
            {
                settingsViewModel.OutwardPrefixLists.Add(settingsViewModel.OutwardPrefix);
            }
        }
        /// <summary>
        /// Same dedupe-and-return logic as the outward search, applied to the inward prefix list.
        /// </summary>
        private async Task<IEnumerable<string>> InwardPrefixSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.InwardPrefixLists = settingsViewModel.InwardPrefixLists.Distinct().ToList();

            return settingsViewModel.InwardPrefixLists.Distinct().ToArray();
        }
        /// <summary>
        /// Inward counterpart of HandleCustomValue: adds a non-blank, not-yet-listed InwardPrefix.
        /// </summary>
        private void InwardPrefixHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.InwardPrefix) && !settingsViewModel.InwardPrefixLists.Contains(settingsViewModel.InwardPrefix))
            {
                settingsViewModel.InwardPrefixLists.Add(settingsViewModel.InwardPrefix);
            }
        }
        /// <summary>
        /// Dedupes the renewal prefix list in place and returns all of its entries as suggestions.
        /// </summary>
        private async Task<IEnumerable<string>> RenewalPrefixSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.RenewalPrefixLists = settingsViewModel.RenewalPrefixLists.Distinct().ToList();

            return settingsViewModel.RenewalPrefixLists.Distinct().ToArray();
        }
        /// <summary>
        /// Adds a non-blank RenewalPrefix that is not already listed; the case-sensitive match
        /// allows entries that differ only by case.
        /// </summary>
        private void RenewalPrefixHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.RenewalPrefix) && !settingsViewModel.RenewalPrefixLists.Contains(settingsViewModel.RenewalPrefix))
            {
                settingsViewModel.RenewalPrefixLists.Add(settingsViewModel.RenewalPrefix);
            }
        }

        /// <summary>
        /// Dedupes the invoice prefix list in place and returns all of its entries as suggestions.
        /// </summary>
        private async Task<IEnumerable<string>> InvoicePrefixSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.InvoicePrefixLists = settingsViewModel.InvoicePrefixLists.Distinct().ToList();

            return settingsViewModel.InvoicePrefixLists.Distinct().ToArray();
        }
        /// <summary>
        /// Adds a non-blank InvoicePrefix that is not already listed; like the others, it waits for
        /// the next Submit to be saved.
        /// </summary>
        private void InvoicePrefixHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.InvoicePrefix) && !settingsViewModel.InvoicePrefixLists.Contains(settingsViewModel.InvoicePrefix))
            {
                settingsViewModel.InvoicePrefixLists.Add(settingsViewModel.InvoicePrefix);
            }
        }
        /// <summary>
        /// Dedupes the monthly invoice prefix list in place and returns all of its entries as
        /// suggestions.
        /// </summary>
        private async Task<IEnumerable<string>> MonthlyInvoicePrefixSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.MonthlyInvoicePrefixLists = settingsViewModel.MonthlyInvoicePrefixLists.Distinct().ToList();

            return settingsViewModel.MonthlyInvoicePrefixLists.Distinct().ToArray();
        }
        /// <summary>
        /// Adds a non-blank MonthlyInvoicePrefix that is not already listed.
        /// </summary>
        private void MonthlyInvoicePrefixHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.MonthlyInvoicePrefix) && !settingsViewModel.MonthlyInvoicePrefixLists.Contains(settingsViewModel.MonthlyInvoicePrefix))
            {
                settingsViewModel.MonthlyInvoicePrefixLists.Add(settingsViewModel.MonthlyInvoicePrefix);
            }
        }
        /// <summary>
        /// Dedupes the monthly GST invoice prefix list in place and returns all of its entries as
        /// suggestions.
        /// </summary>
        private async Task<IEnumerable<string>> MonthlyInvoiceGSTPrefixSearch(string value)
        {
            await Task.Delay(5);
            settingsViewModel.MonthlyInvoiceGSTPrefixLists = settingsViewModel.MonthlyInvoiceGSTPrefixLists.Distinct().ToList();

            return settingsViewModel.MonthlyInvoiceGSTPrefixLists.Distinct().ToArray();
        }
        /// <summary>
        /// Adds a non-blank MonthlyInvoiceGSTPrefix that is not already listed; whitespace-only
        /// input is ignored by the IsNullOrWhiteSpace check.
        /// </summary>
        private void MonthlyInvoiceGSTPrefixHandleCustomValue()
        {
            if (!string.IsNullOrWhiteSpace(settingsViewModel.MonthlyInvoiceGSTPrefix) && !settingsViewModel.MonthlyInvoiceGSTPrefixLists.Contains(settingsViewModel.MonthlyInvoiceGSTPrefix))
            {
                settingsViewModel.MonthlyInvoiceGSTPrefixLists.Add(settingsViewModel.MonthlyInvoiceGSTPrefix);
            }
        }
    }
}
