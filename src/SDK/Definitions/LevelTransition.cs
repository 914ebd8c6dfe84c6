using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// Level transition.
    /// </summary>
    [EntityDataType(Id = "crestron:LevelTransition")]
    public class LevelTransition
    {
        /// <summary>
        /// Constructs a new <see cref="LevelTransition"/>.
        /// </summary>
        /// <param name="target">The target level.</param>
        /// <param name="duration">The duration in seconds.</param>
        /// <param name="start">The optional starting level.</param>
        public LevelTransition(double target, long duration, double? start)
        {
            Target = target;
            Duration = duration;
            // A null start means the move begins from the current level.
            Start = start;
        }

        /// <summary>
        /// The target level.
        /// </summary>
        [EntityProperty]
        public double Target { get; private set; }

        /// <summary>
        /// The duration in seconds.
        /// </summary>
        [EntityProperty]
        public long Duration { get; private set; }

        /// <summary>
        /// The optional starting level.
        /// Leave it out to start from the current level.
        /// </summary>
        [EntityProperty]
        public double? Start { get; private set; }
    }
}
