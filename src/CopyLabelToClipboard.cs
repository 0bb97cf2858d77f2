/*
 * Copies the text of a serialized label to the system clipboard when the Button on the same object
 * is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopyLabelToClipboard : MonoBehaviour
{
    [SerializeField]
    Text labelToCopy; 

    // Use this for initialization
    void Start ()
    {
        GetComponent<Button>().onClick.AddListener(HandleClick);
    }

    private void HandleClick()
    {
        Debug.Log("Setting clipboard");
        SystemInfoManager.ClipboardContents = labelToCopy.text;
    }
}
