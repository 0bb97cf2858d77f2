/*
 * Fades the attached Image by setting its alpha from alphaCurve at each progress value the base
 * animation passes in.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Animation_Flash : Animation_Base
{
    private Image image;
    public AnimationCurve alphaCurve;

	// Use this for initialization
    private void Awake()
    {
        image = GetComponent<Image>();
    }

    protected override void AnimationUpdate(float progress)
    {
        Color color = image.color;
        color.a = alphaCurve.Evaluate(progress);

        // Color is a struct copy, so it must be assigned back for the new alpha to show.
        image.color = color;
    }
}
