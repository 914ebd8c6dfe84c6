namespace SOLNOTEC.Support
{
  using System;
  using System.IO;

  /// <summary>
  /// Folders, file names and console patterns shared by the licence, log switch and version helpers.
  /// The folders lie under one root: the control system's user folder, or the folder that the
  /// SOLNOTEC_ROOT environment variable names.
  /// </summary>
  public static class SOLNOTECValues
  {
    /// <summary>The root of every folder below.</summary>
    public static readonly string ROOT = Environment.GetEnvironmentVariable("SOLNOTEC_ROOT") ?? "/user";
    /// <summary>The user's licence folder.</summary>
    public static readonly string USER_DIR = Path.Combine(ROOT, "SOLNOTEC", "user");
    /// <summary>The system licence folder.</summary>
    public static readonly string SYSTEM_DIR = Path.Combine(ROOT, "SOLNOTEC", "system");
    /// <summary>The folder of the log flag files.</summary>
    public static readonly string LOG_FLAG_DIR = Path.Combine(ROOT, "SOLNOTEC", "logflags");
    /// <summary>The folder of the development flag.</summary>
    public static readonly string DEVELOPMENT_DIR = Path.Combine(ROOT, "SOLNOTEC");
    /// <summary>The development flag file.</summary>
    public const string AETHER_DEVELOPMENT_PATH = "aether.development";
    /// <summary>The flag file shared by every library.</summary>
    public const string SHARED_LOG_FLAG = "ALL";
    /// <summary>The ending of entry files: entries carry none, so every file of a folder is listed.</summary>
    public const string SOLNOTEC_EXT = "";
    /// <summary>The token of a product key that is not file-safe.</summary>
    public const string FILE_BAD_KEY = "BADKEY";
    /// <summary>The product of a site entry.</summary>
    public const string FILE_SITE = "SITE";
    /// <summary>The ending of the embedded summary resource's name.</summary>
    public const string SUMMARY_SUFFIX = ".summary";
    /// <summary>The version line of the summary: group 1 the version.</summary>
    public const string SUMMARY_VERSION = @"Version:\s*([0-9][0-9.]*)";
    /// <summary>Printed when logging turns on.</summary>
    public const string LOGGING_ON = "on";
    /// <summary>Printed when logging turns off.</summary>
    public const string LOGGING_OFF = "off";
    /// <summary>The console command that answers the version.</summary>
    public const string VERSION_COMMAND = "ver";
    /// <summary>The version line of a 4-series processor.</summary>
    public const string VERSION_PREFIX4 = "CP4 Cntrl Eng [v";
    /// <summary>The version line of a 5-series processor.</summary>
    public const string VERSION_PREFIX5 = "CP5 Cntrl Eng [v";
    /// <summary>After a prefix: group 1 the whole version, 2 the major, 3 the minor number.</summary>
    public const string VERSION_TAIL = @"((\d+)\.(\d+)[0-9.]*)";
  }
}
