/*
 * Sets the named local flag to true in StorageManager when the component starts.
 */
using UnityEngine;

public class LocalFlagSetter : MonoBehaviour 
{
	public string flagName;

	void Start () 
	{
		StorageManager.SetLocalFlag(flagName, true);
	}
}
