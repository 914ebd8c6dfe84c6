using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// The driver that owns entity types and lists: its entity and its log switch.
    /// </summary>
    public interface ICPLLCOwner
    {
        /// <summary>The driver's entity, where types are registered.</summary>
        ReflectedAttributeDriverEntity Entity { get; }

        /// <summary>Whether the console trace is on.</summary>
        bool isTesting { get; }
    }
}
