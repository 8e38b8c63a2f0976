namespace NORDADEX.Shared.Models
{
    public class BranchDetails
    {
        public long Id { get; set; }
    }
}
