/*
 * Resizes the content to fit its horizontal layout on start and on each enable, in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(HorizontalLayoutGroup))]
public class ScrollContentResizer : MonoBehaviour {
	
	RectTransform rectTransform;
	HorizontalLayoutGroup horizontalLayoutGroup;
	
	void Awake() {
		rectTransform = transform as RectTransform;
		horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
	}
	
	void Start () {
		UpdateSize();
	}

  void OnEnable () {
    UpdateSize();
  }
	
	int ChildObjectCount() {
		int count = 0;
		foreach (Transform t in transform) {
			var rt = t as RectTransform;
			
			if (rt != null && rt.gameObject.activeInHierarchy) {
				count++;
			}
		}
		
		return count;
	}
	
	void UpdateSize() {
		var child_count = ChildObjectCount();
		
		// The width is the padding plus spacing for each active RectTransform child, with child
		// sizes not counted: padding of 10 and 10, spacing of 100 and three children give 320.
		float width = horizontalLayoutGroup.padding.left + child_count * horizontalLayoutGroup.spacing + horizontalLayoutGroup.padding.right;
		
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
	}
}
