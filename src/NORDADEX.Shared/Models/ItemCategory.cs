namespace NORDADEX.Shared.Models
{
    public class ItemCategory
    {
        public long Id { get; set; }
        public string CategoryName { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public long BranchId { get; set; }
        public long CompanyId { get; set; }
        public DateTime CreatedAt { get; set; }
        public long CreatedBy { get; set; }
        public bool IsDeleted { get; set; }
    }
}
