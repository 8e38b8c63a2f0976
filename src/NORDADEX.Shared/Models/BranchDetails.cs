namespace NORDADEX.Shared.Models
{
    public class BranchDetails
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public string BranchName { get; set; }
    }
}
