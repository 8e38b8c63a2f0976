/*
 * Describes one shift for a batch and level: a numeric shift code and, as optional times of day,
 * in-time, grace after in-time, two breaks, lunch, out-time and a point before out-time. Each time
 * has its own NextDay flag, and a null time means that point is not set. New shifts start active.
 */
using NORDADEX.Shared.Models;

namespace NORDADEX.Shared.DTO
{
    public class ShiftMasterDto
    {
        public long Id { get; set; }
        public long BatchId { get; set; }
        public BatchMaster SelectedBatchDetail { get; set; }
        public long LevelId { get; set; }
        public LevelMaster SelectedLevelDetail { get; set; }
        public int ShiftCode { get; set; }
        /// <summary>
        /// A TimeSpan holds a time with no date, so a point after midnight needs its NextDay flag.
        /// For example, with a 22:00 in-time, an out-time of 06:00 is told apart from the same
        /// morning only by OutTimeNextDay.
        /// </summary>
        public TimeSpan? InTime { get; set; }
        public bool InTimeNextDay { get; set; }
        public TimeSpan? AfterInTimeGrace { get; set; }
        public bool AfterInTimeGraceNextDay { get; set; }
        public TimeSpan? Break1From { get; set; }
        public bool Break1FromNextDay { get; set; }
        public TimeSpan? Break1To { get; set; }
        public bool Break1ToNextDay { get; set; }
        public TimeSpan? LunchFrom { get; set; }
        public bool LunchFromNextDay { get; set; }
        public TimeSpan? LunchTo { get; set; }
        public bool LunchToNextDay { get; set; }
        public TimeSpan? Break2From { get; set; }
        public bool Break2FromNextDay { get; set; }
        public TimeSpan? Break2To { get; set; }
        public bool Break2ToNextDay { get; set; }
        public TimeSpan? OutTime { get; set; }
        public bool OutTimeNextDay { get; set; }
        public TimeSpan? BeforeOutTime { get; set; }
        public bool BeforeOutTimeNextDay { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
