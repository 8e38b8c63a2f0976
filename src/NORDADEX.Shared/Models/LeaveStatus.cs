namespace NORDADEX.Shared.Models
{
    public class LeaveStatus
    {
    }
}
