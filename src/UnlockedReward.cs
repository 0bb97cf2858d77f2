/*
 * Setting the write-only unlockId shows exactly one of two award objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Cribbage;

public class UnlockedReward : MonoBehaviour
{
  public Transform mugginsAward;
  public Transform shotgunAward;

  public string unlockId
  {
    set
    {
      // Only "locked.muggins" shows the muggins award; any other value, null included, shows the
      // shotgun award.
      if (value == "locked.muggins")
      {
        mugginsAward.gameObject.SetActive(true);
        shotgunAward.gameObject.SetActive(false);
      }
      else
      {
        mugginsAward.gameObject.SetActive(false);
        shotgunAward.gameObject.SetActive(true);
      }
    }
  }
}
