using System;
using UnityEngine;

/// <summary>
/// The offer to finish a recharging challenge by watching a video. nextChallengeCount is the count
/// of collected challenges from which the offer may be made again; it is kept in local storage and
/// reads 0 when unset.
/// </summary>
public class RechargingChallenge : MonoBehaviour
{
	public static int nextChallengeCount
	{
		get { return Convert.ToInt32(StorageManager.LocalValue("rc:nextChallengeCount")); }
		set { StorageManager.SetLocalValue("rc:nextChallengeCount", value); }
	}
}
