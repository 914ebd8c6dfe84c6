namespace SOLNOTEC.License
{
  using System;
  using System.Text.RegularExpressions;
  using SOLNOTEC.Support;

  /// <summary>
  /// Establishes the running control software version by asking the control system
  /// console.  Cached after the first successful read; returns empty (and
  /// <c>atLeast</c> a caller-supplied unknown value) if the version cannot be determined.
  /// </summary>
  public static class SOLNOTECHomeVersion
  {
    /// <summary>Diagnostic trace.</summary>
    public static Action<string> onConsole;

    /// <summary>Reports a failure together with what was being done.</summary>
    public static Action<string, Exception> onException;

    /// <summary>The major version number.</summary>
    private static int major = 0;

    /// <summary>The minor version number.</summary>
    private static int minor = 0;

    /// <summary>The number of attempts made.</summary>
    private static int attempts = 0;

    /// <summary>Serialises reads of the version.</summary>
    private static readonly object sync = new object();

    /// <summary>The cached version; empty when not yet read or unknown.</summary>
    private static string cached = string.Empty;

    /// <summary>
    /// Gets the running software version, reading it from the control system the
    /// first time it is needed (and retrying while unknown); empty when not yet
    /// determined.
    /// </summary>
    /// <returns>The running version, empty when unknown.</returns>
    public static string version()
    {
      onConsole?.Invoke(Messages.traceVersion);

      lock (sync)
      {
        // Reads are retried inside the lock, so concurrent first callers make only one console
        // query.
        read();

        return cached;
      }
    }

    /// <summary>
    /// Determines whether the running version is at least major.minor.
    /// </summary>
    /// <param name="major">The major part of the version the running software must be at least.</param>
    /// <param name="minor">The minor part of the version the running software must be at least.</param>
    /// <param name="unknown">What to report when the version is unknown.</param>
    /// <returns>true if the condition is met; otherwise, false.</returns>
    public static bool atLeast(int major, int minor, bool unknown = false)
    {
      onConsole?.Invoke(string.Format(Messages.traceAtLeast, major, minor));

      lock (sync)
      {
        read();

        if (cached == string.Empty)
          return unknown;

        return (SOLNOTECHomeVersion.major > major || (SOLNOTECHomeVersion.major == major && SOLNOTECHomeVersion.minor >= minor));
      }
    }

    /// <summary>
    /// Reads the running version and, from it, the major and minor numbers, retrying
    /// while unknown up to a bounded number of attempts.
    /// </summary>
    private static void read()
    {
      if (cached != string.Empty)
        return;

      // The counter goes up before each query, so at most four queries are made; after that the
      // version stays unknown for the life of the process.
      if (attempts > 3)
        return;

      attempts += 1;

      onConsole?.Invoke(string.Format(Messages.traceReadAttempt, attempts));

      try
      {
        string resp = string.Empty;

        bool success = global::Crestron.SimplSharp.CrestronConsole.SendControlSystemCommand(SOLNOTECValues.VERSION_COMMAND, ref resp);
        Match match = findVersion(resp);

        onConsole?.Invoke(string.Format(Messages.traceReadAnswer, success, match.Success));

        // A response that does not parse leaves the cache empty, so a later call retries while
        // attempts remain.
        if (!match.Success)
          return;

        major = Int32.Parse(match.Groups[2].Value);
        minor = Int32.Parse(match.Groups[3].Value);
        // The cache is set last, so a parse failure on either number leaves the version unknown.
        cached = match.Groups[1].Value;
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.readVersionFailed, ex);
      }
    }

    /// <summary>
    /// Finds the version line in the console response, trying each known prefix.
    /// </summary>
    /// <param name="resp">The control-system console response.</param>
    /// <returns>The match.</returns>
    private static Match findVersion(string resp)
    {
      onConsole?.Invoke(Messages.traceFindVersion);

      Match match = Match.Empty;

      // Prefixes are tried in order and the first match wins.
      foreach (string prefix in new string[] { SOLNOTECValues.VERSION_PREFIX4, SOLNOTECValues.VERSION_PREFIX5 })
      {
        match = Regex.Match(resp ?? string.Empty, Regex.Escape(prefix) + SOLNOTECValues.VERSION_TAIL);

        if (match.Success)
          break;
      }

      return match;
    }
  }
}
