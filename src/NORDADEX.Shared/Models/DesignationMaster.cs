namespace NORDADEX.Shared.Models
{
    public class DesignationMaster
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
