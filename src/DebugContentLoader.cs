/*
 * On Awake fills its vertical layout with debug controls: a Facebook control placed first, only
 * when signed in, then one control per A/B test name. The layout is sized after every row is
 * added.
 */
using UnityEngine;

[RequireComponent(typeof(VerticalFlowLayout))]
public class DebugContentLoader : MonoBehaviour {
	public Transform abTestPrefab;
	public Transform fbTestPrefab;

	void Awake () {
		LoadFacebook();
		LoadABTests();
	}

	private void LoadFacebook() {
		if (FacebookManager.IsSignedIn) {
			var control = Instantiate(fbTestPrefab);
			control.SetParent(transform, false);
			control.SetAsFirstSibling();
		}
	}

	private void LoadABTests() {
		foreach (var name in ABTestManager.testNames) {
			var control = Instantiate(abTestPrefab);
			control.SetParent(transform, false);
			// The test name is set right after instantiation, before the control's Start runs.
			control.GetComponent<DebugABTestControl>().testName = name;
		}
		GetComponent<VerticalFlowLayout>().SizeToFit();
	}
}
