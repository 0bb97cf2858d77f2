/*
 * Opens the main store on click when requests can be made, and otherwise shows the offline notice.
 * The button stays disabled until the store's completion handler re-enables it, so repeated clicks
 * cannot open a second store.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class StoreButton : MonoBehaviour
{
    Button button;

    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(ShowStore);
    }

    void ShowStore()
    {
        if (!PlayFabManager.IsSafeToMakeRequest)
        {
            InfoDialog.ShowFeatureOffline();
            return;
        }
        button.interactable = false;
        StoreCanvas.Show(delegate()
        {
            button.interactable = true;
        });
    }
}
