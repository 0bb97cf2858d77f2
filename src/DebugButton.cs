/*
 * Wires the Button on this object to open the debug console when AppController.IsDebug is true,
 * and otherwise destroys the whole game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugButton : MonoBehaviour
{
    void Awake()
    {
        bool supportsConsole = false;
        supportsConsole |= AppController.IsDebug;

        if (supportsConsole)
        {
            this.GetComponent<Button>().onClick.AddListener(ShowDebugConsole);
        }
        else
        {
            DestroyObject(this.gameObject);
        }
    }

    void ShowDebugConsole()
    {
        DebugConsole.Show();
    }
}
