/*
 * One advance payment to an employee. The level and the employee are each held both as an id and
 * as the selected detail object. EntryNo is the only field data annotations require, and new
 * instances start active.
 */
using System.ComponentModel.DataAnnotations;
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class AdvancePaymentDto
    {
        public long Id { get; set; }
        public long LevelId { get; set; }
        public LevelMaster SelectedLevelDetail { get; set; }
        public long EmpDetailId { get; set; }
        public EmpDetails SelectedEmployeeDetail { get; set; }
        public DateTime PaymentDate { get; set; }
        public int Code { get; set; }
        public string PrefixAdv { get; set; }
        [Required]
        public string EntryNo { get; set; }
        public string PaymentMode { get; set; }
        public decimal Amount { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
