namespace SOLNOTEC.BaseClass
{
  using System;

  /// <summary>
  /// A service that finds devices and tells its owner about them.
  /// </summary>
  public class SOLNOTECBaseActions : IDisposable
  {
    /// <summary>Diagnostic trace.</summary>
    public Action<string> onConsole;
    /// <summary>Reports a failure together with what was being done.</summary>
    public Action<string, Exception> onException;
    /// <summary>Reports an error to the user.</summary>
    public Action<string> onError;
    /// <summary>Raised when a run begins.</summary>
    public Action onBegin;
    /// <summary>Raised when a run ends.</summary>
    public Action onEnd;
    /// <summary>Raised for a device found.</summary>
    public Action<SOLNOTECBaseDevice> onAdd;
    /// <summary>Raised for a device changed.</summary>
    public Action<SOLNOTECBaseDevice> onUpdate;

    /// <summary>
    /// Releases the service.
    /// </summary>
    public virtual void Dispose()
    {
    }
  }
}
