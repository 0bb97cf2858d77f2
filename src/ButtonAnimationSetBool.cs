/*
 * On each click of the required Button, sets the Animator bool propertyName to value; with no
 * Animator assigned, the click does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonAnimationSetBool : MonoBehaviour 
{
	public Animator 	animator;
	public string		propertyName;
	public bool			value;

	void Start()
	{
		Button button = GetComponent<Button>();
		button.onClick.AddListener(HandleClick);
	}

	void HandleClick()
	{
		if (animator != null)
		{
			animator.SetBool(propertyName, value);
		}
	}
}
