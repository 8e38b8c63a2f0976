using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    // A request to move materials from one godown to another, and who approved it.
    public class StockTransferRequestDTO
    {
        public long Id { get; set; }
        public DateTime EntryDate { get; set; }
        public OutSourceDetails SelectedSourceOutsourceDetail { get; set; }
        public OutSourceDetails SelectedDestinationOutsourceDetail { get; set; }
        public bool IsActive { get; set; } = true;
        public UserDetails ApproverDetails { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public List<StockTransferItemDetailDTO> Items { get; set; } = new();
    }
}
