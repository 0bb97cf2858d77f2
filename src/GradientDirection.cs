/// <summary>
/// The four directions a gradient can run: up, down, left, right.
/// </summary>
public enum GradientDirection
{
	Up,
	Down,
	Left,
	Right
}
