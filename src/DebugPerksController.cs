/*
 * Creates one DebugPerkControl row per perk in PerkManager, giving each its perk before its Start
 * runs, then sizes the layout to fit.
 */
using UnityEngine;

[RequireComponent(typeof(VerticalFlowLayout))]
public class DebugPerksController : MonoBehaviour {
	public Transform perkControlPrefab;

	void Start () {
		foreach (var perk in PerkManager.AllPerks) {
			var control = Instantiate(perkControlPrefab);
			control.GetComponent<DebugPerkControl>().perk = perk;
			control.SetParent(transform, false);
		}
		GetComponent<VerticalFlowLayout>().SizeToFit();
	}
}
