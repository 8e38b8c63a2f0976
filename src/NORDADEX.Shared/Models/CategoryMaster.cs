/*
 * A category with its wages type and flags for in/out time punch, present hour and OT hour.
 */
namespace NORDADEX.Shared.Models
{
    public class CategoryMaster
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string WagesType { get; set; }
        public bool IntimeOutTimePunch { get; set; }
        public bool PresentHour { get; set; }
        public bool OTHour { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
