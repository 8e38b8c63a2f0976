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
    }

    public class CacheViewModel
    {
    }

    public class TransactionChartData
    {
    }
}
