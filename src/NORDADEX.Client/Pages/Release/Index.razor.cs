/*
 * Fetches the release records from the API once the page initializes and keeps them newest first;
 * only authorized users can open it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using NORDADEX.Client.Services;
using NORDADEX.Shared.Models;

namespace NORDADEX.Client.Pages.Release;

[Authorize]
[Route("/release/index")]
public partial class Index : ComponentBase
{
    [Inject]
    private ISnackbar snackbar { get; set; }

    [Inject]
    private HttpClientBase httpContext { get; set; }

    [Inject]
    private IDialogService _dialogService { get; set; }

    private TimelineAlign _timelineAlign { get; set; }

    /// <summary>
    /// Starts empty so the page can render before the fetch completes.
    /// </summary>
    private IEnumerable<VelneRelData>? Elements = new List<VelneRelData>();

    protected override async Task OnInitializedAsync()
    {
        Elements = await httpContext.GetListItems<VelneRelData>("api/VelneRelData/GetListAsync");
        // Sorting by descending CreatedAt puts the latest record first.
        Elements =
            Elements.OrderByDescending(x => x.CreatedAt).ToList();
    }
}
