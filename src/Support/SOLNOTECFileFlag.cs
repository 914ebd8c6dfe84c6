namespace SOLNOTEC.Support
{
  using System;
  using System.Threading;

  /// <summary>
  /// Watches one flag file: set while the file exists. Once started, each change is raised,
  /// the first look included.
  /// </summary>
  public class SOLNOTECFileFlag : IDisposable
  {
    /// <summary>How often the file is looked at (milliseconds).</summary>
    public const int checkMilliseconds = 1000;

    /// <summary>The folder.</summary>
    private readonly string folder;

    /// <summary>The file name.</summary>
    private readonly string name;

    /// <summary>The watch timer.</summary>
    private Timer timer;

    /// <summary>Whether the file existed at the last look.</summary>
    private bool set = false;

    /// <summary>Raised when the flag changes.</summary>
    public Action<bool> onChanged;

    /// <summary>Reports a failure together with what was being done.</summary>
    public Action<string, Exception> onException;

    /// <summary>
    /// Initialises the flag.
    /// </summary>
    /// <param name="folder">The folder.</param>
    /// <param name="name">The file name.</param>
    public SOLNOTECFileFlag(string folder, string name)
    {
      this.folder = folder;
      this.name = name;
    }

    /// <summary>Gets a value indicating whether the file exists.</summary>
    public bool isSet
    {
      get
      {
        return set;
      }
    }

    /// <summary>Starts watching: looks at once, before returning, then every second.</summary>
    public void Start()
    {
      check(null);
      timer = new Timer(check, null, checkMilliseconds, checkMilliseconds);
    }

    /// <summary>Stops watching.</summary>
    public void Dispose()
    {
      timer?.Dispose();
      timer = null;
    }

    /// <summary>Looks at the file and raises a change.</summary>
    /// <param name="state">Unused.</param>
    private void check(object state)
    {
      try
      {
        bool now = SOLNOTECFile.Exists(folder, name);

        lock (this)
        {
          if (now == set)
            return;

          set = now;
        }

        onChanged?.Invoke(now);
      }
      catch (Exception ex)
      {
        onException?.Invoke(nameof(SOLNOTECFileFlag) + " " + name, ex);
      }
    }
  }
}
