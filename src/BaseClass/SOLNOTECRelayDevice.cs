namespace SOLNOTEC.BaseClass
{
  /// <summary>
  /// The states of a relay.
  /// </summary>
  public enum SOLNOTECMoveState
  {
    /// <summary>Closed: power on.</summary>
    isOn,
    /// <summary>Open: power off.</summary>
    isOff,
  }

  /// <summary>
  /// A numbered relay that is switched on (closed) and off (open).
  /// </summary>
  public class SOLNOTECRelayDevice : SOLNOTECBaseDevice
  {
    /// <summary>Gets or sets the relay number.</summary>
    public int Number { get; set; }
    /// <summary>Gets or sets whether it is on.</summary>
    public bool isOn { get; set; }
    /// <summary>Gets or sets the state.</summary>
    public SOLNOTECMoveState state { get; set; } = SOLNOTECMoveState.isOff;
    /// <summary>Gets or sets whether it passes through a transition when switched.</summary>
    public bool hasTransition { get; set; }

    /// <summary>
    /// Switches on.
    /// </summary>
    public virtual void setClose()
    {
    }

    /// <summary>
    /// Switches off.
    /// </summary>
    public virtual void setOpen()
    {
    }
  }
}
