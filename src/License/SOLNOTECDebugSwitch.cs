namespace SOLNOTEC.License
{
  using System;
  using System.Reflection;
  using SOLNOTEC.Support;

  /// <summary>
  /// The file-flag switch and shared log plumbing for a control library: the log runs
  /// while the switch is on from the start, or while the library's own flag file or the
  /// shared flag file is set.
  /// Disposable; the owner's Dispose calls this.
  /// </summary>
  public class SOLNOTECDebugSwitch : IDisposable
  {
    /// <summary>Raised when the switch changes.</summary>
    public Action<bool> onChanged;

    /// <summary>Reports a failure together with what was being done.</summary>
    public Action<string, Exception> onException;

    /// <summary>Live diagnostic trace.</summary>
    public Action<string> onConsole;

    /// <summary>The shared log.</summary>
    private SOLNOTECLogger logger = new SOLNOTECLogger();

    /// <summary>The last switch state seen.</summary>
    private bool switchedOn = false;

    /// <summary>The control library being switched; supplies its name and version.</summary>
    private Assembly library;

    /// <summary>The name prefixed to console lines.</summary>
    private string moduleName;

    /// <summary>Whether the switch is on from the start regardless of the flag files.</summary>
    private bool alwaysOn;

    /// <summary>The library's own flag file.</summary>
    private SOLNOTECFileFlag libraryFlag;

    /// <summary>The shared flag file.</summary>
    private SOLNOTECFileFlag sharedFlag;

    /// <summary>Tags the driver version on log lines.</summary>
    private string version = "VER-UNKNOWN";

    /// <summary>
    /// Initialises the switch.
    /// </summary>
    /// <param name="assembly">The control library being switched; supplies its name and version.</param>
    /// <param name="module">The name prefixed to console lines.</param>
    /// <param name="atStart">Whether the switch is on from the start.</param>
    public SOLNOTECDebugSwitch(Assembly assembly, string module, bool atStart)
    {
      library = assembly;
      moduleName = module;
      alwaysOn = atStart;
      // With atStart set the switch is already on before Start, and the flag files can never turn
      // it off.
      setOn(atStart);

      if (isOn)
        startLogger();
    }

    /// <summary>Gets the shared log.</summary>
    public SOLNOTECLogger Logger
    {
      get
      {
        return logger;
      }
    }

    /// <summary>Sets the shared log.</summary>
    /// <param name="value">The shared log.</param>
    private void setLogger(SOLNOTECLogger value)
    {
      logger = value;
    }

    /// <summary>Gets a value indicating whether the last switch state seen is set.</summary>
    public bool isOn
    {
      get
      {
        return switchedOn;
      }
    }

    /// <summary>Sets the last switch state seen.</summary>
    /// <param name="value">The last switch state seen.</param>
    private void setOn(bool value)
    {
      switchedOn = value;
    }

    /// <summary>Gets the driver version read from the library.</summary>
    public string driverVersion
    {
      get
      {
        return version;
      }
    }

    /// <summary>Sets the driver version.</summary>
    /// <param name="value">The driver version.</param>
    private void setDriverVersion(string value)
    {
      version = value;
    }

    /// <summary>
    /// Releases the flag files and stops the log.
    /// </summary>
    public void Dispose()
    {
      onConsole?.Invoke(Messages.traceSwitchDispose);

      libraryFlag?.Dispose();
      sharedFlag?.Dispose();
      Logger?.Stop();
    }

    /// <summary>
    /// Reads the driver version and starts watching the two flag files.
    /// </summary>
    public void Start()
    {
      string module = library.GetName().Name;

      setDriverVersion(SOLNOTECLicenseFiles.driverVersion(library));

      if (driverVersion == string.Empty)
        setDriverVersion("VER-UNKNOWN");

      onConsole?.Invoke(Messages.traceSwitchStart + module);

      if (alwaysOn)
        global::Crestron.SimplSharp.CrestronConsole.PrintLine(moduleName + " " + driverVersion + " live diagnostic trace enabled - executes even with Debug Logger off.");

      // The library's own flag file is named after the assembly name, not the console module name.
      libraryFlag = new SOLNOTECFileFlag(SOLNOTECValues.LOG_FLAG_DIR, module);
      sharedFlag = new SOLNOTECFileFlag(SOLNOTECValues.LOG_FLAG_DIR, SOLNOTECValues.SHARED_LOG_FLAG);

      foreach (SOLNOTECFileFlag flag in new SOLNOTECFileFlag[] { libraryFlag, sharedFlag })
      {
        flag.onException = forwardException;
        flag.onChanged = flagChanged;
        flag.Start();
      }
    }

    /// <summary>
    /// Forwards one entry to the shared log.
    /// </summary>
    /// <param name="message">The text to write.</param>
    public void Log(string message)
    {
      Logger.Log(message);
    }

    /// <summary>
    /// Makes the switch match the start setting and the flag files, starting the
    /// logger when it turns on.
    /// </summary>
    private void reconcile()
    {
      onConsole?.Invoke(Messages.traceReconcile);

      // The start setting wins; otherwise either flag file turns logging on, and a flag not yet
      // created counts as clear.
      bool state = alwaysOn || ((libraryFlag?.isSet ?? false) || (sharedFlag?.isSet ?? false));

      if (state == isOn)
        return;

      global::Crestron.SimplSharp.CrestronConsole.PrintLine(moduleName + " " + driverVersion + " logging " + (state ? SOLNOTECValues.LOGGING_ON : SOLNOTECValues.LOGGING_OFF));

      setOn(state);

      // Turning off does not stop the logger; only Dispose stops it.
      if (state)
        startLogger();

      onChanged?.Invoke(state);
    }

    /// <summary>
    /// Starts the logger and routes its output.
    /// </summary>
    private void startLogger()
    {
      Logger.Start();

      // Output is routed to the console only when no display hook has been set yet, so a hook set
      // elsewhere is kept.
      if (Logger.displayMessage == null)
        Logger.displayMessage = print;
    }

    /// <summary>
    /// Passes a failure to the driver.
    /// </summary>
    /// <param name="phase">What was being done.</param>
    /// <param name="ex">The failure.</param>
    private void forwardException(string phase, Exception ex)
    {
      onException?.Invoke(phase, ex);
    }

    /// <summary>
    /// Re-reads the switch when either file changes state.
    /// </summary>
    /// <param name="set">The new state.</param>
    private void flagChanged(bool set)
    {
      // The flag's own state is ignored because both files are re-read, so one file clearing while
      // the other is set keeps logging on.
      reconcile();
    }

    /// <summary>
    /// Prints a message prefixed with the module name.
    /// </summary>
    /// <param name="message">The text to print.</param>
    private void print(string message)
    {
      global::Crestron.SimplSharp.CrestronConsole.PrintLine(moduleName + " " + message);
    }
  }
}
