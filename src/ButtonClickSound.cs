/*
 * Plays the sound named by identifier through SoundManager on each pointer click.
 */
using UnityEngine.EventSystems;

public class ButtonClickSound : UnityEngine.MonoBehaviour, IPointerClickHandler
{
	public string		identifier;

	#region IPointerClickHandler implementation

	public void OnPointerClick (PointerEventData eventData)
	{
		SoundManager.PlaySound(identifier);
	}

	#endregion
}
