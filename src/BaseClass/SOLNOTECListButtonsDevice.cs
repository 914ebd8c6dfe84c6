namespace SOLNOTEC.BaseClass
{
  /// <summary>
  /// A device shown as a list of buttons.
  /// </summary>
  public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice
  {
    /// <summary>Gets or sets the kind of cover the buttons show.</summary>
    public string coverType { get; set; } = string.Empty;
  }
}
