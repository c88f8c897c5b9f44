/*
 * Carries the criteria for selecting movements: an optional date range and creation start, lists
 * of employee ids, device ids and work codes, and several flags. The defaults are time movements
 * only, ApprovedFilter 1, Top 0, Order "ASC" and empty lists.
 */
namespace track.application.Models
{
    public class MovementAggregateFilter
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public List<Guid> EmployeeIds { get; set; } = new();

        public bool OnlyTimeMovements { get; set; } = true;

        public bool OnlyAccessMovements { get; set; } = false;

        public int ApprovedFilter { get; set; } = 1;

        public int Top { get; set; } = 0;

        public List<Guid> DeviceIds { get; set; } = new();

        public List<string> WorkCodes { get; set; } = new();

        public string Order { get; set; } = "ASC";

        public bool OnlyWithCoordinates { get; set; } = false;

        public DateTime? CreatedAtStart { get; set; }
    }
}
