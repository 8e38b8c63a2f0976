namespace NORDADEX.Shared.Models
{
    public class DepartmentMaster
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
