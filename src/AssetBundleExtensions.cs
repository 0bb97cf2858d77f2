using UnityEngine;

public static class AssetBundleExtensions
{
  /// <summary>
  /// Returns the first asset name containing the given text, ignoring case; null for a null name or
  /// no match.
  /// </summary>
  public static string FindAssetPath (this AssetBundle assetBundle, string name)
  {
    string path = null;
    if (name != null)
    {
      foreach (var loc in assetBundle.GetAllAssetNames())
      {
        if (loc.IndexOf (name, System.StringComparison.InvariantCultureIgnoreCase) > -1)
        {
          path = loc;
          break;
        }
      }
    }
    return path;
  }

  public static bool HasAsset (this AssetBundle assetBundle, string name)
  {
    var loc = assetBundle.FindAssetPath (name);
    return loc != null;
  }
}
