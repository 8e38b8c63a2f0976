namespace NORDADEX.Shared.DTO
{
    public class SettingsViewModel
    {
        public long Id { get; set; }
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
        public bool MaterialMasterGroupName { get; set; }
        public bool MaterialMasterShowTypeOfMaterialDropDown { get; set; }
        public bool MaterialMasterFeetInputBoxVisible { get; set; }
        public bool MaterialMasterShowTimeFix { get; set; }
        public bool MaterialMasterEstimateValueInputBox { get; set; }
        public bool MaterialMasterLoadingChargesInputBox { get; set; }
        public bool MaterialMasterUnLoadingChargesInputBox { get; set; }
        public string OutwardPrefix { get; set; }
        public int OutwardDueDateDays { get; set; }
        public int OutwardAllowDeleteOptionEligibleDays { get; set; }
        public bool IsOutwardTaxBill { get; set; }
        public bool OutwardMaterialIncludeExcludeEligible { get; set; }
        public bool EveryInOutInsertIntoStockEntryInOut { get; set; }
        public bool OutwardMaterialAutoCalculateEstimateValue { get; set; }
        public bool OutwardMaterialAutoCalculateLoadingCharges { get; set; }
        public bool OutwardFormScaffoldingCheckBoxVisible { get; set; }
        public bool OutwardFreightChargesVisible { get; set; }
        public bool OutwardLoadingChargesVisible { get; set; }
        public bool OutwardEstimateValueVisible { get; set; }
        public bool DisableOutwardCharges { get; set; }
        public bool OutwardRenewalButtonVisible { get; set; }
        public bool OutwardBulkRenewalButtonVisible { get; set; }
        public bool OutwardForceEditCheckBoxVisible { get; set; }
        public bool OutwardBillInwardMultipleEntriesAllowed { get; set; }
        public string OutwardWhatsApp { get; set; }
        public bool BulkInwardAdd { get; set; }
        public bool CompanyStockAllowMultipleEntry { get; set; }
    }

    public class CacheViewModel
    {
    }

    public class TransactionChartData
    {
    }
}
