namespace SOLNOTEC.SDK
{
    /// <summary>
    /// An entity type the driver defines.
    /// </summary>
    public interface ICPLLCTypeDefinition
    {
    }
}
