/*
 * An expense category whose name is required by validation; new categories start active.
 */
using System.ComponentModel.DataAnnotations;

namespace NORDADEX.Shared.Models
{
    public class ExpenseCategory
    {
        public long Id { get; set; }
        [Required]
        public string CategoryName { get; set; }
        public bool IsActive { get; set; } = true;
        public DateTime CreatedAt { get; set; }
    }
}
