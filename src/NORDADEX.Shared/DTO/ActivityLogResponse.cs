/*
 * A list of activity log rows, plus a separate item total for paging.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class ActivityLogResponse
    {
        public int TotalItems { get; set; }
        public List<ActivityLogs> Elements { get; set; } = new();
    }
}
