/*
 * Toggles sound on click and shows the sprite for the current volume level, refreshing the sprite
 * on each SoundUpdated notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour
{
	public Image soundButtonImage;
	public Sprite[] sprites;

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(Click);
		UpdateIcon();

		NotificationManager.AddObserver("SoundUpdated", (n) => {
			UpdateIcon();
		});
	}

	void Click()
	{
		AppController.ToggleSound();
	}

	void UpdateIcon()
	{
		// VolumeLevel is used directly as an index into sprites.
		soundButtonImage.sprite = sprites[AppController.VolumeLevel];
	}

	void OnDestroy()
	{
		// Always remove observers.
		NotificationManager.RemoveObserver(this);
	}
}
