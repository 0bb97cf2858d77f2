/*
 * Base component for an embedded web view that runs a fixed sequence. Start shows an activity
 * overlay and initializes the platform view, and a load requested before initialization is queued
 * and replayed from the init callback. The loaded page is then made visible, and Close undoes all
 * of it. Subclasses supply the platform calls, and the on* handlers take string messages and drive
 * the later steps.
 */
using UnityEngine;

public abstract class WebViewImpl : MonoBehaviour {

	public bool debugEnabled;
	WebViewRequest request;
	bool isInitialized;
	System.Action initCompletionHandler;
	public System.Action completionHandler;

	ActivityOverlay overlay;

	public abstract void InitInternal();
	public abstract void SetCenterPositionWithScale(Vector2 center, Vector2 scale);
	public abstract void SetMargins(int left, int top, int right, int bottom);
	public abstract void SetVisibility(bool visible);
	public abstract void EvaluateJS(string js);
	protected abstract void LoadRequestInternal(WebViewRequest request);

	void Start(){
		overlay = ActivityOverlay.Show();

		if (debugEnabled) Debug.Log("Initializing");
		Init(()=> {
			if (debugEnabled) Debug.Log("Initialization Complete");
			if(request != null) {
				isInitialized = true;
				if (debugEnabled) Debug.Log("Loading url post initialzation");
				LoadRequest(request);
				request = null;
			}
		});
	}

	void onInitComplete(string message) {
		if (debugEnabled) Debug.Log ("onInitComplete: " + message);
		// Runs the stored Init callback once, then clears it so a repeated report does nothing.
		if (initCompletionHandler != null) initCompletionHandler();
		initCompletionHandler = null;
	}

	void onLoadComplete(string message) {
		if (debugEnabled) Debug.Log ("onLoadComplete: " + message);
		SetVisibility(true);
	}

	void onNavigate(string url) {
		if (debugEnabled) Debug.Log ("onNavigate: " + url);
	}

	void onClosed(string message) {
		if (debugEnabled) Debug.Log ("onClosed: " + message);
		Close();
	}

	public void Init(System.Action initCompletionHandler) {
		this.initCompletionHandler = initCompletionHandler;
		InitInternal();
	}

	public void LoadRequest(WebViewRequest request) {
		if (isInitialized) {
			Time.timeScale = 0;
			if (debugEnabled) Debug.Log("Loading url: " + this.name);
			LoadRequestInternal(request);
		} else {
			if (debugEnabled) Debug.Log("Queuing url: " + this.name);
			// Only one request is held, so a second call before initialization replaces the first.
			this.request = request;
		}
	}

	public void CallFromJS(string message) {
		if (debugEnabled) Debug.Log ("CallFromJS: " + message);
	}

	public void Close() {
		if (debugEnabled) Debug.Log("Destroying: " + this.name);
		// Restores the time scale that LoadRequest set to 0, before running completionHandler and
		// destroying the GameObject.
		Time.timeScale = 1;
		overlay.Dismiss();
		if (completionHandler != null) completionHandler();
		GameObject.Destroy (this.gameObject);
	}
}
