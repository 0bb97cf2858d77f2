/// <summary>
/// Video ad outcomes: not offered, accepted, rejected or failed.
/// </summary>
public enum VideoAdResult
{
	NotOffered,
	Accepted,
	Rejected,
	Failed
}
