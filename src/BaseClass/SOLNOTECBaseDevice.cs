namespace SOLNOTEC.BaseClass
{
  using System;

  /// <summary>
  /// A device the driver knows: its identity, availability and polling.
  /// </summary>
  public class SOLNOTECBaseDevice
  {
    /// <summary>Diagnostic trace.</summary>
    public Action<string> onConsole;
    /// <summary>Reports a failure together with what was being done.</summary>
    public Action<string, Exception> onException;

    /// <summary>Gets or sets the unique id.</summary>
    public string ID { get; set; } = string.Empty;
    /// <summary>Gets or sets the name.</summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>Gets or sets the network address.</summary>
    public string Address { get; set; } = string.Empty;
    /// <summary>Gets or sets the manufacturer.</summary>
    public string Manufacturer { get; set; } = string.Empty;
    /// <summary>Gets or sets the model.</summary>
    public string Model { get; set; } = string.Empty;
    /// <summary>Gets or sets the MAC address.</summary>
    public string MAC { get; set; } = string.Empty;
    /// <summary>Gets or sets the firmware version.</summary>
    public string FirmwareVersion { get; set; } = string.Empty;
    /// <summary>Gets or sets the help link.</summary>
    public string URL { get; set; } = string.Empty;
    /// <summary>Gets or sets whether the device answers.</summary>
    public bool isAvailable { get; set; }
    /// <summary>Gets or sets whether the device is set up.</summary>
    public bool isInitialized { get; set; }
    /// <summary>Gets or sets whether the device is polled.</summary>
    public bool hasPolling { get; set; }
    /// <summary>Gets or sets the polling interval (seconds).</summary>
    public int pollingSeconds { get; set; }
    /// <summary>Gets or sets the longest polling interval (seconds).</summary>
    public int pollingMax { get; set; }

    /// <summary>
    /// Runs actions for polling.
    /// </summary>
    public virtual void pollingUpdate()
    {
    }
  }
}
