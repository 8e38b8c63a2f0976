/*
 * A payment record tied to an employee and a level, with its date, code, prefix, entry number,
 * mode and amount. LevelId and EmpDetailId hold the keys that sit beside the LevelMaster and
 * EmployeeDetails references.
 */
namespace NORDADEX.Shared.Models
{
    public class AdvancePayment
    {
        public long Id { get; set; }
        public long LevelId { get; set; }
        public LevelMaster LevelMaster { get; set; }
        public long EmpDetailId { get; set; }
        public EmpDetails EmployeeDetails { get; set; }
        public DateTime PaymentDate { get; set; }
        public int Code { get; set; }
        public string PrefixAdv { get; set; }
        public string EntryNo { get; set; }
        public string PaymentMode { get; set; }
        public decimal Amount { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
