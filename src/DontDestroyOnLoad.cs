using UnityEngine;

/// <summary>
/// Keeps this object across scene loads.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
  void Awake ()
  {
    DontDestroyOnLoad (gameObject);
  }
}
