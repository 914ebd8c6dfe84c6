namespace SOLNOTEC.Support
{
  /// <summary>
  /// The parts of a licence entry name.
  /// </summary>
  public class SkuKey
  {
    /// <summary>The product.</summary>
    public string sku;
    /// <summary>The product key.</summary>
    public string key;
    /// <summary>The bundle id.</summary>
    public string id;
    /// <summary>The driver version.</summary>
    public string version;
    /// <summary>Whether the name had the parts of an entry.</summary>
    public bool isEntry;
  }
}
