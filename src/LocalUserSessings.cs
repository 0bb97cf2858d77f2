/*
 * Reads and writes three locally stored settings through StorageManager. Each getter returns 0 or
 * false when no value has been stored.
 */
using System;

public static class LocalUserSessings
{
	public static long LastFacebookLoginPromptSession
	{
		get
		{
			object val = StorageManager.LocalValue(LastFacebookLoginPromptSessionKey);
			// Unboxes straight to long, so the stored value must be a boxed long; a boxed int
			// would throw InvalidCastException.
			return val != null ? (long)val : 0L;
		}
		set
		{
			StorageManager.SetLocalValue(LastFacebookLoginPromptSessionKey, value);
		}
	}

	public static bool IntroAnimationCompleted
	{
		get
		{
			object val = StorageManager.LocalValue(IntroAnimationCompletedKey);
			// Convert.ToBoolean accepts a stored bool, a number (non-zero means true) or the
			// strings "True" and "False".
			return val != null ? System.Convert.ToBoolean(val) : false;
		}
		set
		{
			StorageManager.SetLocalValue(IntroAnimationCompletedKey, value);
		}
	}

	public static bool FTUEFacebookLoginDisplayed
	{
		get
		{
			object val = StorageManager.LocalValue(FTUEFacebookLoginDisplayedKey);
			return val != null ? System.Convert.ToBoolean(val) : false;
		}
		set
		{
			StorageManager.SetLocalValue(FTUEFacebookLoginDisplayedKey, value);
		}
	}

	private const string LastFacebookLoginPromptSessionKey = "LastFBLoginPromptSession";
	private const string IntroAnimationCompletedKey = "IntroAnimationCompleted";
	private const string FTUEFacebookLoginDisplayedKey = "FTUEFacebookLoginDisplayed";
}
