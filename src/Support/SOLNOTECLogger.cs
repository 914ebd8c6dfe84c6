namespace SOLNOTEC.Support
{
  using System;

  /// <summary>
  /// The shared log: while started, each entry goes to the display hook.
  /// </summary>
  public class SOLNOTECLogger
  {
    /// <summary>Whether the log is running.</summary>
    private bool running = false;

    /// <summary>Where entries are shown.</summary>
    public Action<string> displayMessage;

    /// <summary>Starts the log.</summary>
    public void Start()
    {
      running = true;
    }

    /// <summary>Stops the log; later entries are dropped.</summary>
    public void Stop()
    {
      running = false;
    }

    /// <summary>Writes one entry while the log runs.</summary>
    /// <param name="message">The text to write.</param>
    public void Log(string message)
    {
      if (running)
        displayMessage?.Invoke(message);
    }
  }
}
