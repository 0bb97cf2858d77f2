/*
 * Scrolls a ScrollRect once to one of nine preset positions, one frame after the object starts, by
 * mapping the chosen Position to a normalized coordinate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helper to set the initial scroll position of a scroll rect.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class SetInitialScrollPosition : MonoBehaviour {
    /// <summary>
    /// The names form a 3x3 grid of rows (Top, Middle, Bottom) and columns (Left, Center, Right).
    /// </summary>
    public enum Position {
        TopLeft,
        TopCenter,
        TopRight,

        MiddleLeft,
        MiddleCenter,
        MiddleRight,

        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public Position position;

    // Local vars.
    ScrollRect scrollRect;

    // Use this for initialization
    IEnumerator Start() {
        // Wait a frame for the layout to be available.
        yield return null;
        // The ScrollRect is fetched after the wait; RequireComponent ensures there is one on this
        // object.
        scrollRect = GetComponent<ScrollRect>();
        // x runs from 0 (left) to 1 (right) and y from 0 (bottom) to 1 (top), so each row picks y
        // and each column picks x; for example, MiddleRight gives (1, 0.5).
        switch (position) {
            case Position.TopLeft:
                scrollRect.normalizedPosition = new Vector2(0f, 1f);
                break;
            case Position.TopCenter:
                scrollRect.normalizedPosition = new Vector2(0.5f, 1f);
                break;
            case Position.TopRight:
                scrollRect.normalizedPosition = new Vector2(1f, 1f);
                break;
            case Position.MiddleLeft:
                scrollRect.normalizedPosition = new Vector2(0f, 0.5f);
                break;
            case Position.MiddleCenter:
                scrollRect.normalizedPosition = new Vector2(0.5f, 0.5f);
                break;
            case Position.MiddleRight:
                scrollRect.normalizedPosition = new Vector2(1f, 0.5f);
                break;
            case Position.BottomLeft:
                scrollRect.normalizedPosition = new Vector2(0f, 0f);
                break;
            case Position.BottomCenter:
                scrollRect.normalizedPosition = new Vector2(0.5f, 0f);
                break;
            case Position.BottomRight:
                scrollRect.normalizedPosition = new Vector2(1f, 0f);
                break;
        }
    }
}
