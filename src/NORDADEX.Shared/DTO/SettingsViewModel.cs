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
    }

    public class CacheViewModel
    {
    }

    public class TransactionChartData
    {
    }
}
