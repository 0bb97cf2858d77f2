using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Convenient UI object that is shown by calling <see cref="PresentableGameObject.LoadPrefab{T}()"/>.
/// The component itself is the only class needed, no other class extension is needed.
/// The <see cref="RequireComponent"/> annotations will ensure that the other required components will be present.
/// Components example for proper PresentableCanvas: CanvasScaler, CanvasGroup, RectTransform...
/// Recommended CanvasScaler settings, Canvas Scaler: UI Scale Mode: Scale With Screen Size, Screen Match Mode: Expand.
/// Also recommended to allow screen orientation switch ( only if is true ) that would change the Reference Resolution accordingly. 
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Canvas))]
public class PresentableCanvas : PresentableGameObject
{
	// Visibility of the canvas is controlled by the alpha channel - over the entire canvas.
	[HideInInspector] public CanvasGroup canvasGroup;

	// Arrange that the items are presented in a consistent order.
	protected virtual void Awake()
	{
		// Each presented canvas takes the next sorting order, so one shown later draws above those
		// shown before it.
		GetComponent<Canvas>().sortingOrder = LayerOrderTracker.NextOrderInLayer;
		GetComponent<Canvas>().worldCamera = Camera.main;
		// Last sibling also puts it last among its siblings, matching the draw order chosen above.
		transform.SetAsLastSibling();

		// Set 'canvasGroup' if Unity hasn't already done so.
		canvasGroup = GetComponent<CanvasGroup>();

		// Create the canvasGroup component if it doesn't already exist.
		if (canvasGroup == null)
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
	}
}
