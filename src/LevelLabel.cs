/*
 * Shows LevelManager.level in this object's Text on Start and again on each LevelUpdated
 * notification, and removes the observer in OnDestroy so the handler does not outlive the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelLabel : MonoBehaviour
{
    Text levelLabel;

    void Start()
    {
        LevelUpdated();

        NotificationManager.AddObserver("LevelUpdated", (obj) =>
        {
            LevelUpdated();
        });
    }

    void LevelUpdated()
    {
        // Looks the Text up on every refresh rather than caching it once.
        levelLabel = GetComponent<Text>();
        levelLabel.text = LevelManager.level.ToString();
    }

    void OnDestroy()
    {
        NotificationManager.RemoveObserver(this);   
    }
}
