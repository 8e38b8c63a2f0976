namespace NORDADEX.Shared.Models
{
    public class Roles
    {
        public long Id { get; set; }
        public string RoleName { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public long BranchId { get; set; }
    }
}
