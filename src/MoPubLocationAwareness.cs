/// <summary>
/// Location awareness levels: truncated, disabled or normal, valued 0 to 2.
/// </summary>
public enum MoPubLocationAwareness
{
	TRUNCATED,
	DISABLED,
	NORMAL
}
