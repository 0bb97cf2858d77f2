/*
 * Runs a two-step review prompt. Show instantiates the dialog and stores the callback. The
 * greeting panel then leads to either the review request or the survey request, and each final
 * choice reports a ReviewResult to the callback before dismissing.
 */
using System;
using UnityEngine;

public class ReviewMeCanvas : PresentableCanvas
{
	public enum ReviewResult
	{
		Now,
		Later,
		Survey,
		DeclinedSurvey
	}

	public RectTransform greetingsPanel;
	public RectTransform reviewRequestPanel;
	public RectTransform surveyRequestPanel;

	private Action<ReviewResult> completionHandler;

	public static void Show( Action<ReviewResult> handler = null )
	{
		var prefab = Resources.Load<GameObject>("Prefabs/Dialogs/ReviewMeCanvas");
		var go = GameObject.Instantiate(prefab);

		var reviewDialog = go.GetComponent<ReviewMeCanvas>();
		reviewDialog.completionHandler = handler;
	}
	
	void Start()
	{
		greetingsPanel.gameObject.SetActive(true);
	}

	public void UserIsHavingFun()
	{
		// The greeting is hidden as the review panel is shown, swapping one step for the next.
		greetingsPanel.gameObject.SetActive(false);
		reviewRequestPanel.gameObject.SetActive(true);
	}

	public void UserIsHating()
	{
		greetingsPanel.gameObject.SetActive(false);
		surveyRequestPanel.gameObject.SetActive(true);
	}

	public void DeclinedSurvey()
	{
		// Each result method reports to the handler first, then calls Dismiss, which destroys the
		// canvas.
		completionHandler(ReviewResult.DeclinedSurvey);
		Dismiss();
	}

	public void ShowSurvey()
	{
		completionHandler(ReviewResult.Survey);
		Dismiss();
	}

	public void ReviewGame()
	{
		completionHandler(ReviewResult.Now);
		Dismiss();
	}

	public void ReviewLater()
	{
		completionHandler(ReviewResult.Later);
		Dismiss();
	}
}
