namespace SOLNOTEC.License
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Reflection;
  using System.Text.RegularExpressions;
  using SOLNOTEC.Support;

  /// <summary>
  /// Ensures the licensing and logging directories exist, writes and deletes flag files,
  /// builds file-safe entry names from a product, product key, bundle id and driver
  /// version, and splits such names back into their parts.
  /// </summary>
  public static class SOLNOTECLicenseFiles
  {
    /// <summary>Trace output.</summary>
    public static Action<string> onConsole;

    /// <summary>Reports a failure together with what was being done.</summary>
    public static Action<string, Exception> onException;

    /// <summary>
    /// Ensures the licensing and logging directories exist.
    /// </summary>
    public static void ensureDirs()
    {
      onConsole?.Invoke(Messages.doDirs);

      try
      {
        SOLNOTECFile.EnsureDirectory(SOLNOTECValues.USER_DIR);
        SOLNOTECFile.EnsureDirectory(SOLNOTECValues.SYSTEM_DIR);
        SOLNOTECFile.EnsureDirectory(SOLNOTECValues.LOG_FLAG_DIR);
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.doDirs, ex);
      }
    }
    /// <summary>
    /// Deletes the entry files stored in a folder; the folder itself is kept.
    /// </summary>
    /// <param name="folder">The folder to clear.</param>
    public static void clearFolder(string folder)
    {
      onConsole?.Invoke(Messages.dpClear + folder);

      try
      {
        foreach (string name in SOLNOTECFile.List(folder, SOLNOTECValues.SOLNOTEC_EXT))
          delete(folder, name);
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.dpClearFailed, ex);
      }
    }

    /// <summary>
    /// Builds an entry name: the product key and product, then the bundle id and
    /// driver version as sanitised file-safe tokens; empty trailing parts are omitted.
    /// </summary>
    /// <param name="sku">The product this bundle is issued for.</param>
    /// <param name="key">The product key.</param>
    /// <param name="id">The bundle id.</param>
    /// <param name="version">The driver version.</param>
    /// <returns>The entry name.</returns>
    public static string entryName(string sku, string key, string id = "", string version = "")
    {
      onConsole?.Invoke(Messages.dfBundle + sku + " " + id + " " + version);

      // The key comes first so that parse can split the name back on the tilde.
      string stem = fileKey(key) + "~" + sku;
      string tid = fileId(id);
      string tver = fileVersion(version);

      // A version forces the id slot to be written even when it is empty, so parse still finds the
      // version fourth.
      if (tver != string.Empty)
        return stem + "~" + tid + "~" + tver;

      if (tid != string.Empty)
        return stem + "~" + tid;

      return stem;
    }
    /// <summary>
    /// Produces a safe driver version token: digits and period only, at most sixteen.
    /// </summary>
    /// <param name="version">The version.</param>
    /// <returns>The token.</returns>
    public static string fileVersion(string version)
    {
      onConsole?.Invoke(Messages.fsVersion);

      string clean = string.Empty;
      string text = (version ?? string.Empty).Trim();

      for (int i = 0; i < text.Length; i++)
      {
        char letter = text[i];

        // The length check comes before each character, so at most 16 characters are kept.
        if (clean.Length == 16)
          break;

        if (letter == '.' || (letter >= '0' && letter <= '9'))
          clean += letter;
      }

      return clean;
    }
    /// <summary>
    /// Produces a safe bundle id token: letters and digits only, at most 32.
    /// </summary>
    /// <param name="id">The bundle id.</param>
    /// <returns>The token.</returns>
    public static string fileId(string id)
    {
      onConsole?.Invoke(Messages.fsId);

      string clean = string.Empty;
      string text = (id ?? string.Empty).Trim();

      for (int i = 0; i < text.Length; i++)
      {
        char letter = text[i];

        if (clean.Length == 32)
          break;

        if ((letter >= '0' && letter <= '9') || (letter >= 'A' && letter <= 'Z') || (letter >= 'a' && letter <= 'z'))
          clean += letter;
      }

      return clean;
    }

    /// <summary>
    /// Produces the file-safe product key token: hex digits and dashes, at most 64.
    /// </summary>
    /// <param name="key">The product key.</param>
    /// <returns>The token.</returns>
    public static string fileKey(string key)
    {
      onConsole?.Invoke(Messages.fsKey);

      string clean = (key ?? string.Empty).Trim().ToUpper();

      // Keys longer than 64 characters, or containing anything other than hex digits and dashes,
      // all map to the same bad-key token. The key is uppercased first, so lower-case hex is
      // accepted.
      if (clean.Length > 64)
        return SOLNOTECValues.FILE_BAD_KEY;

      foreach (char letter in clean)
      {
        if (letter == '-')
          continue;

        if (letter >= '0' && letter <= '9')
          continue;

        if (letter >= 'A' && letter <= 'F')
          continue;

        return SOLNOTECValues.FILE_BAD_KEY;
      }

      return clean;
    }
    /// <summary>
    /// Builds the site entry name for a product key.
    /// </summary>
    /// <param name="key">The product key.</param>
    /// <returns>The entry name.</returns>
    public static string siteName(string key)
    {
      onConsole?.Invoke(Messages.fsSite);

      return entryName(SOLNOTECValues.FILE_SITE, key);
    }
    /// <summary>
    /// Writes a flag file; an existing file is left alone.
    /// </summary>
    /// <param name="folder">The destination folder.</param>
    /// <param name="name">The destination file name.</param>
    public static void writeFlag(string folder, string name)
    {
      onConsole?.Invoke(Messages.fwWrite + folder + " " + name);

      doWrite(folder, name);
    }

    /// <summary>
    /// Writes a file atomically; an existing file is left alone.
    /// </summary>
    /// <param name="folder">The destination folder.</param>
    /// <param name="name">The destination file name.</param>
    private static void doWrite(string folder, string name)
    {
      onConsole?.Invoke(Messages.fqWrite + folder + " " + name);

      try
      {
        // An existing file is left untouched, which makes writing a flag idempotent.
        if (SOLNOTECFile.Exists(folder, name))
          return;

        SOLNOTECFile.WriteAtomic(folder, name, string.Empty);
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.fqWriteFailed, ex);
      }
    }
    /// <summary>
    /// Deletes a file if present.
    /// </summary>
    /// <param name="folder">The source folder.</param>
    /// <param name="name">The target file name.</param>
    public static void delete(string folder, string name)
    {
      onConsole?.Invoke(Messages.goDelete + folder + " " + name);

      try
      {
        SOLNOTECFile.Delete(folder, name);
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.goDeleteFailed, ex);
      }
    }

    /// <summary>
    /// Splits a file name into the product key, product, optional bundle id and
    /// driver version.  Sets <c>isEntry</c> when the name has two to four parts.
    /// </summary>
    /// <param name="name">The file name.</param>
    /// <returns>The parts.</returns>
    public static SkuKey parse(string name)
    {
      onConsole?.Invoke(Messages.grName + name);

      string[] parts = (name ?? string.Empty).Split(new char[] { '~' });
      // Names with one part or more than four are not entries; their whole text goes into sku.
      bool entry = (parts.Length >= 2 && parts.Length <= 4);

      return new SkuKey()
      {
        sku = (entry ? parts[1] : (name ?? string.Empty)),
        key = (entry ? parts[0] : string.Empty),
        id = (entry && parts.Length >= 3 ? parts[2] : string.Empty),
        version = (entry && parts.Length == 4 ? parts[3] : string.Empty),
        isEntry = entry
      };
    }
    /// <summary>
    /// Retrieves the entry files in a folder as SKU keys.
    /// </summary>
    /// <param name="folder">The source.</param>
    /// <returns>The matching files.</returns>
    public static List<SkuKey> list(string folder)
    {
      onConsole?.Invoke(Messages.gvList + folder);

      List<SkuKey> bundles = new List<SkuKey>();

      try
      {
        foreach (string name in SOLNOTECFile.List(folder, SOLNOTECValues.SOLNOTEC_EXT))
          bundles.Add(parse(name));
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.boList, ex);
      }

      return bundles;
    }

    /// <summary>
    /// Reads the version embedded in the assembly's own project summary resource,
    /// or empty when unknown.
    /// </summary>
    /// <param name="assembly">The assembly to identify.</param>
    /// <returns>The version.</returns>
    public static string driverVersion(Assembly assembly)
    {
      onConsole?.Invoke(Messages.goVersion);

      try
      {
        string id = assembly.GetName().Name + SOLNOTECValues.SUMMARY_SUFFIX;

        foreach (string name in assembly.GetManifestResourceNames())
        {
          // The match is on the end of the resource name, because manifest names carry a namespace
          // prefix.
          if (!name.EndsWith(id, StringComparison.OrdinalIgnoreCase))
            continue;

          using (Stream stream = assembly.GetManifestResourceStream(name))
          using (StreamReader reader = new StreamReader(stream))
          {
            Match match = Regex.Match(reader.ReadToEnd(), SOLNOTECValues.SUMMARY_VERSION);

            if (match.Success)
              return match.Groups[1].Value;
          }
        }
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.goVersion, ex);
      }

      return string.Empty;
    }
    /// <summary>
    /// Determines whether the development flag file is present.
    /// </summary>
    /// <returns>true if the condition is met; otherwise, false.</returns>
    public static bool isDevelopment()
    {
      onConsole?.Invoke(Messages.ghDevelopment);

      try
      {
        return SOLNOTECFile.Exists(SOLNOTECValues.DEVELOPMENT_DIR, SOLNOTECValues.AETHER_DEVELOPMENT_PATH);
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.ghDevelopment, ex);
      }

      return false;
    }
    /// <summary>
    /// Determines whether the flag for an item, or the shared flag, exists in a folder.
    /// </summary>
    /// <param name="folder">The folder path.</param>
    /// <param name="sku">The requested item identifier.</param>
    /// <returns>true if the condition is met; otherwise, false.</returns>
    public static bool flagExists(string folder, string sku)
    {
      onConsole?.Invoke(Messages.hlExists + folder + " " + sku);

      try
      {
        if (SOLNOTECFile.Exists(folder, sku))
          return true;

        // The shared flag satisfies the check for every item.
        if (SOLNOTECFile.Exists(folder, SOLNOTECValues.SHARED_LOG_FLAG))
          return true;
      }
      catch (Exception ex)
      {
        onException?.Invoke(Messages.hlExistsFailed, ex);
      }

      return false;
    }
  }
}
