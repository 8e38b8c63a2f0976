namespace NORDADEX.Shared.Models
{
    // A stored activity log entry; the report page reads none of its fields.
    public class ActivityLogs
    {
    }
}
