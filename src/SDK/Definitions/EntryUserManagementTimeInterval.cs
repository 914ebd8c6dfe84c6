using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// A time interval.
    /// </summary>
    [EntityDataType(Id = "entryUserManagement:TimeInterval")]
    public class EntryUserManagementTimeInterval
    {
        /// <summary>
        /// Constructs a new <see cref="EntryUserManagementTimeInterval"/>.
        /// </summary>
        /// <param name="startTime">The start time, encoded as "yyyyMMddHHmmss-00:00".</param>
        /// <param name="stopTime">The stop time, encoded as "yyyyMMddHHmmss-00:00".</param>
        public EntryUserManagementTimeInterval(string startTime, string stopTime)
        {
            StartTime = startTime;
            StopTime = stopTime;
        }

        /// <summary>
        /// The start time, encoded as "yyyyMMddHHmmss-00:00".
        /// </summary>
        [EntityProperty]
        public string StartTime { get; private set; }

        /// <summary>
        /// The stop time, encoded as "yyyyMMddHHmmss-00:00".
        /// </summary>
        [EntityProperty]
        public string StopTime { get; private set; }
    }
}
