namespace NORDADEX.Shared.Models
{
    public class ItemCategory
    {
        public long Id { get; set; }
        public string CategoryName { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }
}
