using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystemRenderer))]
public class SortParticlesBehindParent : MonoBehaviour {

    void Start() {
        var mySortRenderer = GetComponent<ParticleSystemRenderer>();
        // Uses the parent Image's canvas to find the sorting layer and order.
        var myCanvas = this.GetComponentInParent<Image>();

		if (myCanvas != null) {
			//Sort my layer to the same layer as the parent
	        mySortRenderer.sortingLayerName = myCanvas.canvas.sortingLayerName;

			//Sort my order to just in front of the parent
	        mySortRenderer.sortingOrder = myCanvas.canvas.sortingOrder - 1;
		}
    }
}
