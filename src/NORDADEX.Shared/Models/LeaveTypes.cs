namespace NORDADEX.Shared.Models
{
    public class LeaveTypes
    {
        public long Id { get; set; }
        public string LeaveType { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
