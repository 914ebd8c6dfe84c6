using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// A lock event.
    /// </summary>
    [EntityDataType(Id = "lock:Event")]
    public class LockEvent
    {
        /// <summary>
        /// Constructs a new <see cref="LockEvent"/>.
        /// </summary>
        /// <param name="eventType">The type of event.</param>
        /// <param name="associatedUserId">The associated user ID.</param>
        public LockEvent(LockEventType eventType, string associatedUserId)
        {
            EventType = eventType;
            AssociatedUserId = associatedUserId;
        }

        /// <summary>
        /// The type of event.
        /// </summary>
        [EntityProperty]
        public LockEventType EventType { get; private set; }

        /// <summary>
        /// The associated user ID.
        /// This is generally the unique identifier of an access card,
        /// or (for a facepad lock feature instance) a locally cached ID of a push button user.
        /// </summary>
        [EntityProperty]
        public string AssociatedUserId { get; private set; }
    }
}
