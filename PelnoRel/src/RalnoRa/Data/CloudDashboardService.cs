using RalnoRa.GC.Widgets;

namespace RalnoRa.Data
{
    public class CloudDashboardService : SimpleObjectProvider<CloudWidget>
    {
        public CloudDashboardService() : base(widget => widget.Guid)
        {
        }

        /// <summary>
        /// The stored widget with that guid, or null.
        /// </summary>
        public ICloudWidget GetWidget(string guid)
        {
            return Get(guid);
        }
    }
}
