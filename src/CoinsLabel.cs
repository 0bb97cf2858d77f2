/*
 * Shows the coin balance in the attached Text, sets it at start and on each cmBalanceUpdated
 * notification, and unregisters when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsLabel : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        CoinsUpdated();

        NotificationManager.AddObserver("cmBalanceUpdated", (obj) => {
            CoinsUpdated();
        });
    }

    void CoinsUpdated() {
        GetComponent<Text>().text = CurrencyManager.CurrentBalance.ToString();
    }

    void OnDestroy()
    {
        NotificationManager.RemoveObserver(this);
    }
}
