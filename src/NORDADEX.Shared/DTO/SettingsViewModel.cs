/*
 * Holds one settings record. It has flags that enable modules, show form controls and steer
 * outward handling. Each numbered document type has a current prefix and a list of prefixes to
 * choose from. Each printed document or report has a string choice, and two day counts apply to
 * outwards. Every prefix list and the ShowReports and CommonContents collections start empty
 * rather than null, so entries can be added without a null check. CacheViewModel and
 * TransactionChartData declare no members here.
 */
namespace NORDADEX.Shared.DTO
{
    public class SettingsViewModel
    {
        public long Id { get; set; }
        /// <summary>
        /// Eligibility flags for modules and menus, each false until it is set.
        /// </summary>
        public bool MainMenuRentalEligible { get; set; }
        public bool IsMonthlyBill { get; set; }
        public bool CustomerEligible { get; set; }
        public bool VendorEligible { get; set; }
        public bool SalesEligible { get; set; }
        public bool PurchaseEligible { get; set; }
        public bool PaymentsEligible { get; set; }
        public bool ExpensesEligible { get; set; }
        public bool OutwardsEligible { get; set; }
        public bool DiscountEligible { get; set; }
        public bool CreditNoteEligible { get; set; }
        public bool CustomerTypeDDVisible { get; set; }
        public bool ProjectCostVisible { get; set; }
        public bool TaxEligible { get; set; }
        /// <summary>
        /// Switches for which inputs the material master form offers. MaterialMasterGroupName is a
        /// bool like the rest, not a name.
        /// </summary>
        public bool MaterialMasterGroupName { get; set; }
        public bool MaterialMasterShowTypeOfMaterialDropDown { get; set; }
        public bool MaterialMasterFeetInputBoxVisible { get; set; }
        public bool MaterialMasterShowTimeFix { get; set; }
        public bool MaterialMasterEstimateValueInputBox { get; set; }
        public bool MaterialMasterLoadingChargesInputBox { get; set; }
        public bool MaterialMasterUnLoadingChargesInputBox { get; set; }
        /// <summary>
        /// Decide whether the expense form offers a customer dropdown, a vendor dropdown, or both.
        /// </summary>
        public bool ExpensesFormCustomerDropDownEligible { get; set; }
        public bool ExpensesFormVendorDropDownEligible { get; set; }
        /// <summary>
        /// Each document type pairs its current prefix with a list of prefixes to choose from. The
        /// pair is kept for every type from outward through proforma, twelve in all.
        /// </summary>
        public string OutwardPrefix { get; set; }
        public List<string> OutwardPrefixLists { get; set; } = new();
        public string InwardPrefix { get; set; }
        public List<string> InwardPrefixLists { get; set; } = new();
        public string RenewalPrefix { get; set; }
        public List<string> RenewalPrefixLists { get; set; } = new();
        public string InvoicePrefix { get; set; }
        public List<string> InvoicePrefixLists { get; set; } = new();
        public string MonthlyInvoicePrefix { get; set; }
        public List<string> MonthlyInvoicePrefixLists { get; set; } = new();
        public string MonthlyInvoiceGSTPrefix { get; set; }
        public List<string> MonthlyInvoiceGSTPrefixLists { get; set; } = new();
        public string ExpensesPrefix { get; set; }
        public List<string> ExpensesPrefixLists { get; set; } = new();
        public string PaymentPrefix { get; set; }
        public List<string> PaymentPrefixLists { get; set; } = new();
        public string SalesPrefix { get; set; }
        public List<string> SalesPrefixLists { get; set; } = new();
        public string DraftSalesPrefix { get; set; }
        public List<string> DraftSalesPrefixLists { get; set; } = new();
        public string QuotationPrefix { get; set; }
        public List<string> QuotationPrefixLists { get; set; } = new();
        public string ProformaPrefix { get; set; }
        public List<string> ProformaPrefixLists { get; set; } = new();
        public bool FilterIncludeAuditFieldsDates { get; set; }
        /// <summary>
        /// String settings, one for each report, printed document or outward message, each holding
        /// the choice made for it.
        /// </summary>
        public string InwardReport { get; set; }
        public string OutwardReport { get; set; }
        public string InvoiceGenerate { get; set; }
        public string InvoiceGenerateGST { get; set; }
        public string AdvanceReport { get; set; }
        public string CustomerStock { get; set; }
        public string CompanyStock { get; set; }
        public string ScaffoldingInvoice { get; set; }
        public string QuotationInvoice { get; set; }
        public string FeetInvoice { get; set; }
        public string FeetInvoiceGST { get; set; }
        public string CreditNote { get; set; }
        public string MonthlyInvoice { get; set; }
        public string MonthlyInvoiceGST { get; set; }
        public string OutwardWhatsApp { get; set; }
        /// <summary>
        /// ShowReports groups ReportStyles paths under a radio button name, and CommonContents
        /// groups CommonStyles template ids the same way.
        /// </summary>
        public List<ShowReport> ShowReports { get; set; } = new();
        public List<CommonContent> CommonContents { get; set; } = new();
        /// <summary>
        /// Plain int day counts that read as 0 unless a value has been stored.
        /// </summary>
        public int OutwardDueDateDays { get; set; }
        public int OutwardAllowDeleteOptionEligibleDays { get; set; }
        public bool IsOutwardTaxBill { get; set; }
        /// <summary>
        /// Outward handling switches: include or exclude of materials, a stock entry for every in
        /// or out, and auto-calculation of estimate value and loading charges.
        /// </summary>
        public bool OutwardMaterialIncludeExcludeEligible { get; set; }
        public bool EveryInOutInsertIntoStockEntryInOut { get; set; }
        public bool OutwardMaterialAutoCalculateEstimateValue { get; set; }
        public bool OutwardMaterialAutoCalculateLoadingCharges { get; set; }
        /// <summary>
        /// Visibility of outward form controls. DisableOutwardCharges is set apart from the three
        /// charge visibility flags.
        /// </summary>
        public bool OutwardFormScaffoldingCheckBoxVisible { get; set; }
        public bool OutwardFreightChargesVisible { get; set; }
        public bool OutwardLoadingChargesVisible { get; set; }
        public bool OutwardEstimateValueVisible { get; set; }
        public bool DisableOutwardCharges { get; set; }
        /// <summary>
        /// Show the renewal, bulk renewal and force-edit controls on outwards.
        /// </summary>
        public bool OutwardRenewalButtonVisible { get; set; }
        public bool OutwardBulkRenewalButtonVisible { get; set; }
        public bool OutwardForceEditCheckBoxVisible { get; set; }
        /// <summary>
        /// Multiple-entry switches for outward bills, bulk inward and company stock.
        /// </summary>
        public bool OutwardBillInwardMultipleEntriesAllowed { get; set; }
        public bool BulkInwardAdd { get; set; }
        public bool CompanyStockAllowMultipleEntry { get; set; }
        /// <summary>
        /// Credit report grid settings: the voucher button, read-only mode, cell edit mode, and
        /// whether a row click starts editing.
        /// </summary>
        public bool CreditReportAddVoucherButtonVisble { get; set; }
        public bool CreditReportReadonly { get; set; }
        public bool CreditReportIsCellEditMode { get; set; }
        public bool CreditReportEditTriggerRowClick { get; set; }
    }

    public class CacheViewModel
    {
    }

    public class TransactionChartData
    {
    }
}
