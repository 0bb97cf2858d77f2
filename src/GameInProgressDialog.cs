/*
 * Records which button the user pressed; result stays Cancel, the enum's zero value, until a
 * handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInProgressDialog : DialogController
{
	public enum Result
	{
		Cancel,
		Start,
	}

	private Result m_result;
	public Result result { get { return m_result; } }

	public void UserSelectedStart()
	{
		m_result = Result.Start;
	}

	public void UserSelectedCancel()
	{
		m_result = Result.Cancel;
	}
}
