/*
 * Holds a concern's address, contact and tax identifiers, an optional active and expiry time, and
 * a PlanTypes record. That record is created empty along with the instance, so it is not null
 * unless it is set to null later.
 */
namespace NORDADEX.Shared.Models
{
    public class AccountDetails
    {
        public string ConcernName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PinCode { get; set; }
        public string MobileNumber { get; set; }
        public string GSTIN { get; set; }
        public string PANCard { get; set; }
        /// <summary>
        /// Both times are nullable, so an account can have no active time or expiry time at all.
        /// </summary>
        public DateTime? ActiveTime { get; set; }
        public DateTime? ExpiredTime { get; set; }
        public PlanTypes PlanTypes { get; set; } = new PlanTypes();
    }

    public class PlanTypes
    {
        public long Id { get; set; }
        public string PlanName { get; set; }
        public string PlanType { get; set; }
        public int Seq { get; set; }
        public int GroupOrder { get; set; }
        public bool IsMonthlyPlan { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public decimal Amount { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
