namespace NORDADEX.Client.Pages.Ticket
{
    public partial class Index
    {

    }
}
