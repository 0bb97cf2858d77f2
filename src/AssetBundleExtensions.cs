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
      foreach (var assetName in assetBundle.GetAllAssetNames())
      {
        if (assetName.IndexOf (name, System.StringComparison.InvariantCultureIgnoreCase) > -1)
        {
          path = assetName;
          break;
        }
      }
    }
    return path;
  }

  public static bool HasAsset (this AssetBundle assetBundle, string name)
  {
    var path = assetBundle.FindAssetPath (name);
    return path != null;
  }
}
