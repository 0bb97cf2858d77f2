/*
 * Its Awake is empty, so adding this component has no effect at runtime.
 */
using UnityEngine;

public class DeleteIfFacebookBuild : MonoBehaviour
{
	void Awake()
	{
	}
}
