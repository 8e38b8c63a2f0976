/*
 * A loan payment carrying the level, employee key and loan number, with a date, type and amount;
 * all of these are nullable, so any of them may be absent.
 */
namespace NORDADEX.Shared.Models
{
    public class LoanPayment
    {
        public long Id { get; set; }
        public long? LevelId { get; set; }
        public long? EmpDetailId { get; set; }
        public EmpDetails EmployeeDetails { get; set; }
        public long? LoanNo { get; set; }
        public DateTime? LoanPaymentDate { get; set; }
        public string PaymentType { get; set; }
        public decimal? PaymentAmount { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
