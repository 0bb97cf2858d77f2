using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the time left until finishTime (UTC) in its Text, updated every frame, and stops at zero.
/// </summary>
[RequireComponent(typeof(Text))]
public class CountdownTimer : MonoBehaviour
{
	[HideInInspector]
	public DateTime finishTime;

	Text label;

	void Awake()
	{
		label = GetComponent<Text>();
	}

	void Update()
	{
		TimeSpan remaining = finishTime - DateTime.UtcNow;
		if (remaining < TimeSpan.Zero)
		{
			remaining = TimeSpan.Zero;
		}

		// Hours run past 24, e.g. 1 day 2 hours 5 minutes reads "26:05:00".
		label.text = string.Format("{0:00}:{1:00}:{2:00}", (int)remaining.TotalHours, remaining.Minutes, remaining.Seconds);
	}
}
