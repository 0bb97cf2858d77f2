using System;
using UnityEngine;

/// <summary>
/// A notification that stays in the scene and is shown again for each use. Its closing animation
/// calls NotificationFinished, which hides it and calls the handler given to Show.
/// </summary>
[RequireComponent(typeof(Animator))]
public class PersistantNotificationController : MonoBehaviour
{
	protected Animator animator;

	private Action finishedHandler;

	protected virtual void Awake()
	{
		animator = GetComponent<Animator>();
	}

	protected void Show(Action handler)
	{
		finishedHandler = handler;
		gameObject.SetActive(true);
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
	}

	public void NotificationFinished()
	{
		Action handler = finishedHandler;
		finishedHandler = null;
		gameObject.SetActive(false);
		if (handler != null)
		{
			handler();
		}
	}
}
