/*
 * One payment towards an employee loan: the loan is found by LoanNo, with the employee and level
 * given as ids and as objects. A null LoanNo fails the Required check. IsActive has no initializer
 * here, so a new payment starts false.
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class LoanPaymentDto
    {
        public long Id { get; set; }
        public long? LevelId { get; set; }
        public LevelMaster SelectedLevelDetail { get; set; }
        public long? EmpDetailId { get; set; }
        public EmpDetails SelectedEmployeeDetail { get; set; }
        [Required]
        public long? LoanNo { get; set; }
        public DateTime? LoanPaymentDate { get; set; }
        public string PaymentType { get; set; }
        public decimal? PaymentAmount { get; set; }
        public bool IsActive { get; set; }
    }
}
