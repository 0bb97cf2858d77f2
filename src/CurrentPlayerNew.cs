/*
 * Switches an Image's sprite and a gradient's two vertex colors between an inactive set and an
 * active set. Setting IsCurrentPlayer to a new value reapplies the look, and Start applies it
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class CurrentPlayerNew : MonoBehaviour
{
	[HeaderAttribute("Inactive")]
	public Sprite inactiveImage;
	public Color inactiveStartColor;
	public Color inactiveEndColor;

	[HeaderAttribute("Active")]
	public Sprite activeImage;
	public Color activeStartColor;
	public Color activeEndColor;

	UIEffects.Gradient gradient;
	Image image;
	bool isCurrentPlayer;

	/// <summary>
	/// isCurrentPlayer starts false, so Start applies the inactive look. CurrentPlayerChanged
	/// fetches gradient itself when it runs before Start.
	/// </summary>
	void Start()
	{
		gradient = GetComponent<UIEffects.Gradient>();
		CurrentPlayerChanged();
	}

	private Image Image
	{
		// The Image is cached on first use, so CurrentPlayerChanged can run even before Start.
		get
		{
			if(null == image)
			{
				image = GetComponent<Image>();
			}

			return image;
		}
	}

	public bool IsCurrentPlayer
	{
		get { return isCurrentPlayer; }

		set
		{
			// Only a real change triggers a refresh, so assigning the same value again does
			// nothing.
			if(value != isCurrentPlayer)
			{
				isCurrentPlayer = value;
				CurrentPlayerChanged();
			}
		}
	}

	private void CurrentPlayerChanged()
	{
		if(null == gradient)
		{
			gradient = GetComponent<UIEffects.Gradient>();
		}

		// In both branches vertex1 takes the start color and vertex2 takes the end color.
		if(isCurrentPlayer)
		{
			Image.sprite = activeImage;
			gradient.vertex1 = activeStartColor;
			gradient.vertex2 = activeEndColor;
		}
		else
		{
			Image.sprite = inactiveImage;
			gradient.vertex1 = inactiveStartColor;
			gradient.vertex2 = inactiveEndColor;
		}
	}

}
