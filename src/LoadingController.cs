/*
 * Fires loadingCompleteTrigger once login succeeds or one second passes, whichever comes first;
 * for example, a login at 0.3 seconds fires it then, and no login fires it at about one second.
 * LoadingFinished then opens the main menu.
 */
using UnityEngine;
using System.Collections;

public class LoadingController : MonoBehaviour {
	public string loadingCompleteTrigger;

	Animator animator;

	IEnumerator Start() {
		animator = GetComponent<Animator>();	
	
		var continueTime = Time.time + 1;	
		while (!PlayFabManager.IsLoggedIn && continueTime > Time.time) {
			yield return null;	
		}

		animator.SetTrigger(loadingCompleteTrigger);
	}

	public void LoadingFinished() {
		AppController.ShowMainMenu ();
	}
}
