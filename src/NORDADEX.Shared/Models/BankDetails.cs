/*
 * A bank account entry: validation requires BankName and requires ConfirmBankAccountNo to match
 * AccountNo. OpeningBalance is nullable, so it can be left empty.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.Models
{
    public class BankDetails
    {
        public long Id { get; set; }
        [Required]
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string AccountNo { get; set; }
        /// <summary>
        /// Compare also fails when only one of the two account numbers is filled in, because null
        /// and a string are not equal.
        /// </summary>
        [Compare(nameof(AccountNo))]
        public string ConfirmBankAccountNo { get; set; }
        public string IFSCCode { get; set; }
        public string UPIID { get; set; }
        public string UPINumber { get; set; }
        public decimal? OpeningBalance { get; set; }
        public string Notes { get; set; }
        public bool IsDefault { get; set; }
    }
}
