/*
 * An employee's identity, contact, bank, statutory and family details, with keys and references to
 * category, department, designation and batch records.
 */
namespace NORDADEX.Shared.Models
{
    public class EmpDetails
    {
        public long Id { get; set; }
        public string EmployeeName { get; set; }
        public string TicketNo { get; set; }
        public string Mcid { get; set; }
        public string CardNo { get; set; }
        /// <summary>
        /// Each of these four Id keys sits beside its matching reference below: CategoryMaster,
        /// DepartmentMaster, DesignationMaster and BatchMaster.
        /// </summary>
        public long CategoryId { get; set; }
        public long DepartmentId { get; set; }
        public long DesignationId { get; set; }
        public long BatchId { get; set; }
        public string MobileNo { get; set; }
        public string AadharCard { get; set; }
        public string PanCard { get; set; }
        public string WeeklyOff { get; set; }
        /// <summary>
        /// DOB, DOJ and DOR are not nullable, so an unset date reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime DOB { get; set; }
        public DateTime DOJ { get; set; }
        public DateTime DOR { get; set; }
        public string PaymentMode { get; set; }
        public string Email { get; set; }
        public string AccountHolderName { get; set; }
        public string AccountNo { get; set; }
        public string IFSCCode { get; set; }
        public string EmpType { get; set; }
        public string Gender { get; set; }
        public string Region { get; set; }
        public string Nationality { get; set; }
        public string ESI { get; set; }
        /// <summary>
        /// Each eligibility flag has a date beside it; that date is not nullable, so it stays
        /// DateTime.MinValue when no date is set.
        /// </summary>
        public bool ESIEligible { get; set; }
        public DateTime ESIEligibleDate { get; set; }
        public string PF { get; set; }
        public bool PFEligible { get; set; }
        public DateTime PFEligibleDate { get; set; }
        public bool L1Eligible { get; set; }
        public bool L2Eligible { get; set; }
        public bool SuperVisor { get; set; }
        /// <summary>
        /// A plain long, so it holds 0 when no supervisor is set.
        /// </summary>
        public long SuperVisorId { get; set; }
        public string FatherName { get; set; }
        public string FatherOccupation { get; set; }
        public string MotherName { get; set; }
        public CategoryMaster CategoryMaster { get; set; }
        public DepartmentMaster DepartmentMaster { get; set; }
        public DesignationMaster DesignationMaster { get; set; }
        public BatchMaster BatchMaster { get; set; }
        public bool IsActive { get; set; }
    }
}
