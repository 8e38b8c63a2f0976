/*
 * An employee loan with its number, period, count of dues, due amount and loan amount. Every key,
 * date and amount is nullable, so a loan can be stored partly filled.
 */
namespace NORDADEX.Shared.Models
{
    public class Loan
    {
        public long Id { get; set; }
        public long? LevelId { get; set; }
        public long? EmpDetailId { get; set; }
        public EmpDetails EmployeeDetails { get; set; }
        public long? LoanNo { get; set; }
        public DateTime? LoanStartDate { get; set; }
        public DateTime? LoanEndDate { get; set; }
        public int? NoOfDues { get; set; }
        public decimal? LoanDueAmount { get; set; }
        public decimal? LoanAmount { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
