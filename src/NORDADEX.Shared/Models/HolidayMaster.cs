namespace NORDADEX.Shared.Models
{
    public class HolidayMaster
    {
        public long Id { get; set; }
        public string Holiday { get; set; }
        public DateTime Date { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
