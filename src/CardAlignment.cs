/// <summary>
/// Horizontal alignment choice for a card: left, center or right.
/// </summary>
public enum CardAlignment
{
	Left,
	Center,
	Right
}
