using UnityEngine;

/// <summary>
/// The component on a perk's prefab: whether the perk is active, and what it does when it starts.
/// </summary>
public class PerkBase : MonoBehaviour
{
	public bool isActive;
	public PerkType OnStart;
}
