using System;
using UnityEngine;

/// <summary>
/// Base of the in-game dialogs. The dialog's dismiss animation calls DialogDismissed when it ends,
/// which tells the listeners of DialogFinished; the dialog object itself stays, so a scene dialog
/// can be shown again.
/// </summary>
public class DialogController : MonoBehaviour
{
	public event Action DialogFinished;

	protected Animator animator;

	/// <summary>
	/// The next sorting order for a dialog's canvas, shared with the presentable canvases so that
	/// the dialog shown last draws on top.
	/// </summary>
	public static int NextSortingId()
	{
		return LayerOrderTracker.NextOrderInLayer;
	}

	protected virtual void Awake()
	{
		animator = GetComponent<Animator>();
	}

	protected virtual void Start()
	{
		Canvas canvas = GetComponent<Canvas>();
		if (canvas != null)
		{
			canvas.sortingOrder = NextSortingId();
		}
	}

	public void DialogDismissed()
	{
		if (DialogFinished != null)
		{
			DialogFinished();
		}
	}

	/// <summary>
	/// Closes the dialog at once, without its animation, and removes it.
	/// </summary>
	public void Dismiss()
	{
		DialogDismissed();
		Destroy(gameObject);
	}
}
