/*
 * A note text of some type. The text is required to validate, and a note may be marked as the
 * default. New notes start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.DTO
{
    public class NotesDto
    {
        public long Id { get; set; }
        [Required]
        public string Note { get; set; }
        public string Type { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
