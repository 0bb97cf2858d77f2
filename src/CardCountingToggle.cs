/*
 * On enable, copies the dialog configuration's CountCards into the ManualCount bool.
 */
using UnityEngine;

public class CardCountingToggle : MonoBehaviour 
{
	public ConfigurationDialog 	configurationDialog;

	void OnEnable () 
	{
		Debug.Log("OnEnable");
		GetComponent<Animator>().SetBool("ManualCount", configurationDialog.Configuration.CountCards);
	}
}
