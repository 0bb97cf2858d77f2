using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystemRenderer))]
public class SortParticlesBehindParent : MonoBehaviour {

    void Start() {
        var mySortRenderer = GetComponent<ParticleSystemRenderer>();
        // Uses the parent Image's canvas to find the sorting layer and order.
        var parentImage = this.GetComponentInParent<Image>();

		if (parentImage != null) {
			//Sort my layer to the same layer as the parent
	        mySortRenderer.sortingLayerName = parentImage.canvas.sortingLayerName;

			//Sort my order to just behind the parent
	        mySortRenderer.sortingOrder = parentImage.canvas.sortingOrder - 1;
		}
    }
}
