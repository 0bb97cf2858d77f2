/*
 * Card face view that swaps the sprite of its "CardBase" child and tints its child images.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayingCardFace : MonoBehaviour
{
    public string identifier;

    /// <summary>
    /// Only the first direct child named "CardBase" is used; without one, cb stays null and the
    /// assignment throws.
    /// </summary>
    public void SetBaseImage(Sprite sprite)
    {
        Image cb = null;
        foreach (Transform t in transform)
        {
            if (t.name == "CardBase")
            {
                cb = t.GetComponent<Image>();
                break;
            }
        }

        cb.sprite = sprite;
    }

    /// <summary>
    /// Tints each direct child Image with the colour's RGB while keeping that image's own alpha.
    /// </summary>
    public Color hilightColor
    {
        set
        {
            foreach (Transform t in transform)
            {
                Image im = t.GetComponent<Image>();
                if (im != null)
                {
                    float a = im.color.a;
                    Color c = value;
                    c.a = a;
                    im.color = c;
                }
            }
        }
    }
}
