/*
 * One employee loan: its number, the amount, the number of dues, the amount per due, start and end
 * dates, and the employee's level. A non-null EmpDetailId below 1 fails the Range check. A null
 * one passes, because Range does not reject null.
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class LoanDto
    {
        public long Id { get; set; }
        public long? LevelId { get; set; }
        public LevelMaster SelectedLevelDetail { get; set; }
        [Range(1, long.MaxValue, ErrorMessage = "Select an employee")]
        public long? EmpDetailId { get; set; }
        public EmpDetails SelectedEmployeeDetail { get; set; }
        public long? LoanNo { get; set; }
        public DateTime? LoanStartDate { get; set; }
        public DateTime? LoanEndDate { get; set; }
        public int? NoOfDues { get; set; }
        public decimal? LoanDueAmount { get; set; }
        public decimal? LoanAmount { get; set; }
        public bool IsActive { get; set; }
    }
}
