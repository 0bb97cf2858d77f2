using UnityEngine;

public class ExperienceLabel : MonoBehaviour
{
  /// <summary>
  /// Shows the current XP at once, then refreshes on each "ExperienceUpdated" notice.
  /// </summary>
  void Start ()
  {
    ExperienceUpdated ();
    NotificationManager.AddObserver ("ExperienceUpdated", (obj) =>
    {
      ExperienceUpdated ();
    });
  }

  void ExperienceUpdated ()
  {
    GetComponent<UnityEngine.UI.Text> ().text = LevelManager.awardedXP.ToString ();
  }

  void OnDestroy ()
  {
    // Unregisters so no callback reaches a destroyed label.
    NotificationManager.RemoveObserver (this);
  }
}
