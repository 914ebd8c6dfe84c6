namespace SOLNOTEC.Support
{
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;

  /// <summary>
  /// File operations on a folder and a file name.
  /// </summary>
  public static class SOLNOTECFile
  {
    /// <summary>Creates the folder when it is missing.</summary>
    /// <param name="folder">The folder.</param>
    public static void EnsureDirectory(string folder)
    {
      Directory.CreateDirectory(folder);
    }

    /// <summary>The names of the files in a folder that end with the extension; none for a missing folder.</summary>
    /// <param name="folder">The folder.</param>
    /// <param name="extension">The ending.</param>
    /// <returns>The file names.</returns>
    public static List<string> List(string folder, string extension)
    {
      if (!Directory.Exists(folder))
        return new List<string>();

      return Directory.GetFiles(folder, "*" + extension).Select(Path.GetFileName).OrderBy(p => p).ToList();
    }

    /// <summary>Whether the file exists.</summary>
    /// <param name="folder">The folder.</param>
    /// <param name="name">The file name.</param>
    /// <returns>true when it exists.</returns>
    public static bool Exists(string folder, string name)
    {
      return File.Exists(Path.Combine(folder, name));
    }

    /// <summary>Writes a file through a temporary file that is then moved into place.</summary>
    /// <param name="folder">The folder.</param>
    /// <param name="name">The file name.</param>
    /// <param name="text">The content.</param>
    public static void WriteAtomic(string folder, string name, string text)
    {
      EnsureDirectory(folder);

      string target = Path.Combine(folder, name);
      string temporary = target + ".tmp";

      File.WriteAllText(temporary, text);

      if (File.Exists(target))
        File.Delete(target);

      File.Move(temporary, target);
    }

    /// <summary>Deletes the file if present.</summary>
    /// <param name="folder">The folder.</param>
    /// <param name="name">The file name.</param>
    public static void Delete(string folder, string name)
    {
      File.Delete(Path.Combine(folder, name));
    }
  }
}
