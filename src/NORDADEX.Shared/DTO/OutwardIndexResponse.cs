namespace NORDADEX.Shared.DTO
{
    // The outward list of one tab, with the count of each tab.
    public class OutwardIndexResponse
    {
        public int Pending { get; set; }
        public int AdvancePending { get; set; }
        public int ReturnPending { get; set; }
        public int Renewal { get; set; }
        public int Completed { get; set; }
        public int All { get; set; }
        public List<OutwardIndexDTO> Elements { get; set; } = new();
    }
}
