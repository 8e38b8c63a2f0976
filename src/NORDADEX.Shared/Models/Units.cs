namespace NORDADEX.Shared.Models
{
    public class Units
    {
        public long Id { get; set; }
        public string UnitName { get; set; }
        public bool IsActive { get; set; }
    }
}
