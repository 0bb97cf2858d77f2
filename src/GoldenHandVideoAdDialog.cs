using System;
using UnityEngine;

/// <summary>
/// The offer of a golden hand for watching a video. Its counters, kept in local storage, decide
/// when it is offered: the game it was last shown in, how many times in a row it was declined, the
/// game count from which it may show again, and a flag that forces the next display.
/// </summary>
public class GoldenHandVideoAdDialog : PresentableCanvas
{
	public static bool ForceNextDisplay
	{
		get { return StorageManager.LocalFlag("ghva:forceNextDisplay"); }
		set { StorageManager.SetLocalFlag("ghva:forceNextDisplay", value); }
	}

	public static int LastGameDisplayed
	{
		get { return Convert.ToInt32(StorageManager.LocalValue("ghva:lastGameDisplayed")); }
		set { StorageManager.SetLocalValue("ghva:lastGameDisplayed", value); }
	}

	public static int ConsecutiveRejectionCount
	{
		get { return Convert.ToInt32(StorageManager.LocalValue("ghva:consecutiveRejectionCount")); }
		set { StorageManager.SetLocalValue("ghva:consecutiveRejectionCount", value); }
	}

	public static int NextGameCount
	{
		get { return Convert.ToInt32(StorageManager.LocalValue("ghva:nextGameCount")); }
		set { StorageManager.SetLocalValue("ghva:nextGameCount", value); }
	}
}
