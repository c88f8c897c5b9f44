/*
 * Two rows with the same shape, a name with a count: one for totals per zone and one for totals
 * per device.
 */
namespace track.application.ViewModels
{
    public class TotalDistinctEntriesByZonesViewModel
    {
        public int Total { get; set; }
        public string Name { get; set; } = string.Empty;
    }

    public class TotalDistinctEntriesByDevicesViewModel
    {
        public int Total { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
