namespace NORDADEX.Shared.DTO
{
    public class ActivityLogRequest
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        // The table's MudBlazor TableState (page, page size, sort), sent as it is.
        public object TableState { get; set; }
        public string SearchString { get; set; }
    }
}
