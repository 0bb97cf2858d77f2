/*
 * Throttles a Facebook login prompt. Show skips it, calling the handler at once, when the prompt
 * was shown before and less time has passed than DisplayTimeThreshold, which grows with the stored
 * display count. Otherwise it instantiates the prompt; Awake stamps the current UTC time, and that
 * setter also bumps the count, so date and count persist together in local storage. Login and
 * SkipLogin fire the dismiss animation trigger; Dismiss runs the handler before the base close.
 */
using UnityEngine;
using System;

public class FacebookLoginPrompt : PresentableCanvas {
	private string source;
	private Action completionHandler;
	private Animator animator;

	public static void Reset() {
		// Storing null makes LastDisplayedDate fall back to DateTime.MinValue, which reads as
		// never shown.
		StorageManager.SetLocalValue("fbloginprompt-displayed", null);
		StorageManager.SetLocalValue("fbloginprompt-display-count", 0);
	}

	public static bool HasBeenDisplayed {
		get { 
			var yearOne = DateTime.MinValue;
			// DateTime.MinValue is the never-shown marker, so any other stored date counts as
			// displayed.
			return yearOne.CompareTo(LastDisplayedDate) != 0;
		}
	}

	public static DateTime LastDisplayedDate {
		get {
			var storedDate = StorageManager.LocalValue("fbloginprompt-displayed");
			if (storedDate == null) {
				storedDate = DateTime.MinValue;
			}
			return (DateTime)storedDate;
		}
		set {
			StorageManager.SetLocalValue("fbloginprompt-displayed", value);
			// Every assignment counts as one display, including the one in Awake.
			DisplayCount = DisplayCount + 1;
		}
	}

	private static int DisplayCount {
		get { 
			var value = StorageManager.LocalValue("fbloginprompt-display-count");
			// Convert.ToInt32 accepts whatever numeric type local storage hands back; a missing
			// value counts as 0.
			return (value == null) ? 0 : Convert.ToInt32(value);
		}
		set {
			StorageManager.SetLocalValue("fbloginprompt-display-count", value);
		}
	}

	private static double SecondsSinceLastDisplayed {
		get {
			var value = DateTime.UtcNow - LastDisplayedDate;
			return value.TotalSeconds;
		}
	}

	private static double DisplayTimeThreshold {
		get {
			var visits = DisplayCount;
			const double hour = 60*60;
			const double day = 24 * hour;
			const double week = 7 * day;

			// Example: counts 0 to 2 wait one day, 3 to 5 two days, 6 to 8 a week, 9 or more two
			// weeks.
			if (visits < 3) {
				return day;
			} else if (visits < 6) {
				return 2 * day;
			} else if (visits < 9) {
				return week;
			} else {
				return 2 * week;
			}
		}
	}

	public static void Show(string source, Action handler = null) {
		// Example: count 4 and last shown 30 hours ago gives 108000 s, which is below 172800 s, so
		// the prompt is skipped.
		if (HasBeenDisplayed && SecondsSinceLastDisplayed < DisplayTimeThreshold) {
			if (handler != null) {
				handler();
			}
		} else {
			var fbLoginPromptResource = Resources.Load<GameObject>("Prefabs/FBLoginPrompt");
			var fbLoginPromptGO = Instantiate(fbLoginPromptResource);
			var fbLoginPrompt = fbLoginPromptGO.GetComponent<FacebookLoginPrompt>();
			fbLoginPrompt.source = source;
			fbLoginPrompt.completionHandler = handler;
		}
	}

	protected override void Awake() {
		base.Awake();
		// Awake runs inside Instantiate, before Show assigns source and handler, so the display is
		// recorded as soon as the object exists.
		LastDisplayedDate = DateTime.UtcNow;
		animator = GetComponent<Animator>();
	}

	public void Login() {
		FacebookLoginDialog.Show(source, () => {
			// The prompt only animates away when sign-in succeeded or is in progress; otherwise it
			// stays up for another try.
			if (FacebookManager.IsSignedIn || FacebookManager.IsSigningIn) {
				animator.SetTrigger("Trig-PromptDismiss");
			}}
		);
	}

	public void SkipLogin() {
		animator.SetTrigger("Trig-PromptDismiss");
	}

	public override void Dismiss() {
		if (completionHandler != null) {
			completionHandler();
		}
		base.Dismiss();
	}
}
