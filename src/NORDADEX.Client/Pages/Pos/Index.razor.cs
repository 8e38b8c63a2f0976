using Microsoft.AspNetCore.Components;

namespace NORDADEX.Client.Pages.Pos;

[Route("/sales/pos/index")]
public partial class Index : ComponentBase
{
}
