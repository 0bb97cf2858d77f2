/*
 * Opens the free store canvas whenever the Button on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[DisallowMultipleComponent]
public class FreeStoreButton : MonoBehaviour
{
    void Awake()
    {
    }

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(HandleClick);
    }

    void HandleClick()
    {
        FreeStoreCanvas.Show();
    }
}
