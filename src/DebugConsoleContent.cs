/*
 * Mirrors DebugListener.Console into the Text on this object, refreshing on each new log entry
 * until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleContent : MonoBehaviour
{
    Text consoleText;

    void Start()
    {
        consoleText = GetComponent<Text>();
        DebugListener.onNewLogEntry += HandleNewEntry;
        // This first call shows entries logged before the subscription.
        HandleNewEntry();
    }

    void HandleNewEntry()
    {
        consoleText.text = DebugListener.Console;
    }

    void OnDestroy()
    {
        DebugListener.onNewLogEntry -= HandleNewEntry;
    }
}
