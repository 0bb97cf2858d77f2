/*
 * In Awake, caches the Text component that RequireComponent guarantees, for subclasses to use with
 * their serialized key and name strings.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab.PlayStreamModels;

[RequireComponent(typeof(Text))]
public class PlayFabValue : MonoBehaviour {

	[SerializeField]
	protected string		key;
	[SerializeField]
	protected string		name;
	 
	protected Text			textLabel;

	private void Awake()
	{
		textLabel = GetComponent<Text>();
	}
}
