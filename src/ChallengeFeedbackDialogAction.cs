/// <summary>
/// Feedback choices valued -1, 0 and 1; None and Dismiss sit at -100 and 100.
/// </summary>
public enum ChallengeFeedbackDialogAction
{
	None = -100,
	Sad = -1,
	Indifferent,
	Happy = 1,
	Dismiss = 100
}
